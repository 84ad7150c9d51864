/*
 * Drives an enemy hanging on a thread: its animal child moves only vertically between a top and a
 * bottom limit, while the silk child's y scale and the collision center follow it. FixedUpdate
 * picks the direction by mode. A hit from the player or a player shot switches to retreat, which
 * climbs to the top and then hides for durationHide seconds with collision ignored, after which
 * standard mode resumes.
 */
using UnityEngine;

public class Spider : IEnemy
{
    public bool idleTop = true;
    public float minDistanceTop = -0.3f;
    public float minDistanceBottom = 0.3f;
    public float detectionRange;
    public float speed;
    public float speedRetreat;		
    public float durationHide;

    private Transform silk;		
    private Transform animal;
    private float posTop;
    private float posBottom;
    private float hideCounter;
    private Vector2 collisionOffset;

    public enum Mode 
    {
        standard,
        retreat,		
        hide,
    }

    private Mode mode = Mode.standard;
    private Vector3 actAnimalPosition;
    private float posY;

    void Start()
    {
        silk = transform.FindChild("silk");
        animal = transform.FindChild("animal");

        Transform ground = transform.FindChild("ground");

        collisionOffset = collisionObject.center;
        // posTop lies below the root by default, since minDistanceTop is -0.3. With the root at y
        // 5 and ground at y 1, posTop is 4.7 and posBottom 1.3. Clamp in Move expects posBottom
        // not above posTop.
        posTop = transform.position.y + minDistanceTop;
        posBottom = ground.transform.position.y + minDistanceBottom;

        actAnimalPosition = animal.transform.position;
        posY = transform.position.y;

        // hack to initialize the silkQuad
        animal.animation.Play("idle");
        // Move(0) applies the clamp and sets the silk scale and collision center once, before the
        // first FixedUpdate.
        Move(0.0f);
    }

    void FixedUpdate()
    {
        if (Game.GetState() != Game.State.play || Game.paused) return;

        switch (mode)
        {
            case Mode.standard:
                if (Game.GetPumpkin() != null)
                {
                    Vector3 sub = Game.GetPumpkin().transform.position - animal.transform.position;
                    bool rangeCheck = (sub.x < detectionRange)
                                   && (sub.y < detectionRange)
                                   && (sub.magnitude < detectionRange);
                    // Positive Move raises the spider. It climbs when the pumpkin is out of range
                    // and idleTop is set, or in range and above it. Otherwise it descends, for
                    // example when the pumpkin is in range but level or lower.
                    if ((!rangeCheck && idleTop) || (rangeCheck && (sub.y > 0.0f)))
                        Move(Time.fixedDeltaTime * speed);
                    else
                        Move(-(Time.fixedDeltaTime * speed));
                }
                break;

            case Mode.retreat:
                Move(Time.fixedDeltaTime * speedRetreat);
                break;

            case Mode.hide:
                // Nothing moves while hiding, so the animal stays at posTop and collision stays
                // off until the counter drops below zero.
                hideCounter -= Time.fixedDeltaTime;
                if (hideCounter < 0.0f)
                {
                    mode = Mode.standard;
                    collisionObject.ignoreCollision = false;
                    animal.animation.Play("idle");
                }
                break;
        }

    }

    void Move(float _dir)
    {
        actAnimalPosition.y += _dir;
        
        // The test uses the unclamped value, so overshooting posTop still triggers hide before the
        // clamp.
        if (mode == Mode.retreat &&
            actAnimalPosition.y >= posTop)
        {
            mode = Mode.hide;
            hideCounter = durationHide;
        }

        actAnimalPosition.y = Mathf.Clamp(actAnimalPosition.y, posBottom, posTop);

        // subY is negative below the root. With the root at 5 and the animal at 3, subY is -2, the
        // silk y scale becomes 2 and the collision center y becomes -2 plus the starting offset.
        float subY = actAnimalPosition.y - posY;
        animal.transform.position = actAnimalPosition;
        silk.transform.localScale = new Vector3(1.0f, -subY, 1.0f);

        collisionObject.center = new Vector2(0.0f, (subY + collisionOffset.y));
    }

    public override bool OnCollision(CollisionShape _collider)
    {
        if (_collider != null)
        {
            CollisionObject otherObject = (CollisionObject)_collider.transform.GetComponent(typeof(CollisionObject));
            if (otherObject == null)
                return true;

            if (otherObject.objectType == CollisionObject.ObjectType.PLAYER ||
                otherObject.objectType == CollisionObject.ObjectType.SHOT_PLAYER)
            {
                mode = Mode.retreat;
                animal.animation.Play("die");
                collisionObject.ignoreCollision = true;

                if ((audio != null) && (soundOnDeath != null))
                    audio.PlayOneShot(soundOnDeath);

                // Returns false only for this hit. Null colliders and objects without a
                // CollisionObject return true.
                return false;
            }
        }

        return true;
    }
}
