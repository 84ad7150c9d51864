/*
 * Drives an enemy that runs between its spawn point and a child named "target" and turns in place
 * at each end. It is never killed here, only stunned by contact with the player or a player shot.
 * Two child collision objects are toggled so the lower sword is active while running and the upper
 * sword while turning. When stunTimer runs out, FixedUpdate queues getup followed by the run or
 * turn loop and re-enables the colliders. OnAnimationFinished restarts movement after getup if a
 * target exists.
 */
using UnityEngine;
using System;


public class Knight : IEnemy
{
    /// <summary>
    /// Seconds a hit keeps the knight down before getup starts.
    /// </summary>
    public float stunDuration = 3.0f;

    /// <summary>
    /// Run speed in world units per second, turned into a progress rate in Start.
    /// </summary>
    public float speed;
    /// <summary>
    /// Seconds each 180 degree turn takes.
    /// </summary>
    public float rotationTime;

    public Transform knight;
    public AudioClip sndRun;
    public AudioClip sndTurn;
    public AudioClip sndHit;

    private Vector3 leftPosition;
    private Vector3 rightPosition;
	private float progress = 0.0f;
    private float movePerSecond;
    /// <summary>
    /// Keeps its value through a stun, so movement resumes where it stopped.
    /// </summary>
    private State state;

    private AnimationQueue anim;

    private Transform transform_sword_up;
    private CollisionObject collision_sword_up;
    private CollisionObject collision_sword_down;

    private bool move = true;
    /// <summary>
    /// Starts true so a knight without a target, which never moves, does not count down a stun
    /// until its first hit.
    /// </summary>
    private bool waitForGetUp = true;
    /// <summary>
    /// Positive while stunned, which makes OnCollision ignore hits; it is left negative after
    /// recovery.
    /// </summary>
    private float stunTimer;
    private Vector2 colSizeOrg;
    private Vector2 colCenterOrg;

    /// <summary>
    /// Cycle order is moveRight, turnToLeft, moveLeft, turnToRight, with no wait states.
    /// </summary>
    private enum State
    { 
        moveRight, 
        turnToLeft, 
        moveLeft, 
        turnToRight
    }

    void Start()
    {
        Transform target = gameObject.transform.FindChild("target");

        // Both sword children must exist; their CollisionObject components are read without a null
        // check.
        transform_sword_up = gameObject.transform.FindChild("collision_sword_up");
        collision_sword_up = (CollisionObject)transform_sword_up.GetComponent(typeof(CollisionObject));

        Transform transform_sword_down = gameObject.transform.FindChild("collision_sword_down");
        collision_sword_down = (CollisionObject)transform_sword_down.GetComponent(typeof(CollisionObject));

        anim = (AnimationQueue)knight.GetComponent(typeof(AnimationQueue));
        anim.SetCallback(this);

        colSizeOrg = collisionObject.size;
        colCenterOrg = collisionObject.center;

        if (target != null)
        {
            // The target is left of the start position
            if (target.position.x < transform.position.x)
            {
                leftPosition = target.position;
                rightPosition = transform.position;
                transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                state = State.moveLeft;
            }
            else
            {
                leftPosition = transform.position;
                rightPosition = target.position;
                transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                state = State.moveRight;
            }
            // While running only the lower sword hurts; while turning only the upper one. FixedUpdate
            // keeps the two opposite.
            collision_sword_up.ignoreCollision = true;
            collision_sword_down.ignoreCollision = false;

            SetSoundLoop();
			anim.AddAnimation("run", true);

			move = true;
		}
		else
		{
			move = false;
		}

		progress = 0.0f;
        // Fraction of the path per second. Example: speed 3 with ends 6 units apart gives 0.5, so
        // each run lasts 2 seconds.
        movePerSecond = speed / Mathf.Abs(leftPosition.x - rightPosition.x);
	}

    private void FixedUpdate()
    {
        if (Game.GetState() != Game.State.play || Game.paused)
        {
            return;
        }

        if (move)
        {
            // Running advances by movePerSecond and turning by 1/rotationTime; with rotationTime
            // 0.5 and a 0.02 s step a turn takes 25 steps.
            if (state == State.moveLeft || state == State.moveRight)
            {
                progress += Time.fixedDeltaTime * movePerSecond;
            }
            else
            {
                // wait some time when changing direction
                progress += Time.fixedDeltaTime / rotationTime;
            }

            if (progress >= 1.0f)
            {
                // Overshoot past 1 is dropped and the knight is snapped to the end point.
                progress = 0.0f;

                if (state == State.moveLeft)
                {
                    transform.position = leftPosition;

                    // The upper sword switches on for a turn and off for a run; after this chain
                    // the lower sword is set to the opposite.
                    collision_sword_up.ignoreCollision = false;
                    anim.AddAnimation("turn", true);
                    state = State.turnToRight;
                    SetSoundLoop();
                }
                else if (state == State.turnToRight)
                {
                    transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);

                    collision_sword_up.ignoreCollision = true;
                    anim.AddAnimation("run", true);
                    state = State.moveRight;
                    SetSoundLoop();
                }
                else if (state == State.moveRight)
                {
                    transform.position = rightPosition;

                    collision_sword_up.ignoreCollision = false;
					anim.AddAnimation("turn", true);
                    state = State.turnToLeft;
                    SetSoundLoop();
                }
                else
                {
                    transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);

                    collision_sword_up.ignoreCollision = true;
					anim.AddAnimation("run", true);
                    state = State.moveLeft;
                    SetSoundLoop();
                }

                collision_sword_down.ignoreCollision = !collision_sword_up.ignoreCollision;
            }
            else
            {
                if (state == State.moveLeft)
                {
                    // Progress 0 is rightPosition and 1 is leftPosition.
                    transform.position = leftPosition * progress + rightPosition * (1.0f - progress);
                }
                else if (state == State.turnToRight)
                {
                    // Yaw falls from 180 to 0 while turning to face right; turnToLeft raises it
                    // from 0 to 180.
                    transform.eulerAngles = new Vector3(0.0f, 180.0f * (1.0f - progress), 0.0f);
                }
                else if (state == State.moveRight)
                {
                    transform.position = rightPosition * progress + leftPosition * (1.0f - progress);
                }
                else if (state == State.turnToLeft)
                {
                    transform.eulerAngles = new Vector3(0.0f, 180.0f * progress, 0.0f);
                }
            }
        }
        else if (waitForGetUp == false)
        {
            stunTimer -= Time.fixedDeltaTime;

            if (stunTimer < 0.0f)
            {
                // waitForGetUp stops this countdown from running again, and move stays false until
                // the getup animation ends.
                move = false;
                waitForGetUp = true;

                anim.StopAnimation();
                anim.AddAnimation("getup", false);
                // The hit left state unchanged, so the loop queued after getup matches the phase
                // the knight was in, with the matching sword active.
                if (state == State.moveLeft || state == State.moveRight)
                {
                    collision_sword_up.ignoreCollision = true;
                    anim.AddAnimation("run", true);
                }
                else
                {
                    collision_sword_up.ignoreCollision = false;
                    anim.AddAnimation("turn", true);
                }

                collision_sword_down.ignoreCollision = !collision_sword_up.ignoreCollision;
                // The body becomes hittable as soon as getup starts, since stunTimer is already
                // negative.
                collisionObject.ignoreCollision = false;
            }
        }
    }

    /// <summary>
    /// Always returns true. Ignores every contact while stunTimer is positive, so repeat hits do
    /// not restart the stun.
    /// </summary>
    public override bool OnCollision(CollisionShape _collider)
    {
        if (_collider != null &&
            stunTimer <= 0.0f)
        {
            CollisionObject colComponent = (CollisionObject)_collider.transform.GetComponent(typeof(CollisionObject));
            if (colComponent == null)
            {
                return true;
            }

            // Ouch
            if (colComponent.objectType == CollisionObject.ObjectType.PLAYER || 
                colComponent.objectType == CollisionObject.ObjectType.SHOT_PLAYER)
            {
				move = false;
				waitForGetUp = false;
                stunTimer = stunDuration;

                anim.StopAnimation();
				anim.AddAnimation("hit", false);
				anim.AddAnimation("stunned", true);

                // All three colliders are disabled for the stun; FixedUpdate restores them when it
                // expires.
                collision_sword_down.ignoreCollision = true;
                collision_sword_up.ignoreCollision = true;
                collisionObject.ignoreCollision = true;

                if (audio != null && sndHit != null)
                {
                    audio.PlayOneShot(sndHit);
                }
            }
        }
        return true;
    }

    public override void OnAnimationFinished(string _animation)
    {
        // Only getup matters here; without a target the knight stays in place after getting up.
        if (_animation.CompareTo("getup") == 0 && transform.FindChild("target") != null)
		{
			move = true;
			waitForGetUp = false;
            SetSoundLoop();
        }
    }

    public override void OnAnimationEvent(string _animation, AnimationEvent _event)
    {}

    /// <summary>
    /// Weapon hits have no effect on the knight, unlike the base class, which forwards them to
    /// OnCollision.
    /// </summary>
    public override bool OnWeaponCollision(Weapon _weapon, CollisionShape _collider)
    {
        return true;
    }

    /// <summary>
    /// Called after each state change: picks the run or turn clip and restarts it looping.
    /// </summary>
    private void SetSoundLoop()
    {
        if (audio != null)
        {
            audio.loop = true;
            if (state == State.moveLeft || state == State.moveRight)
            {
                audio.clip = sndRun;
            }
            else
            {
                audio.clip = sndTurn;
            }
            audio.Play();
        }
    }
}
