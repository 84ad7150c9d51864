/*
 * Moves an axe that stays inert in the Hangman's hand until Fire, then flies from its current
 * position toward where the player was at release, falling under gravity and spinning about x. Its
 * collision shape joins the dynamic collision set only at release. Any contact other than a
 * powerup or flame spawns a particle and marks it for destruction.
 */
using UnityEngine;


public class HangmanAxe : IEnemy
{
    public float speed = 1.5f;
    /// <summary>
    /// Downward acceleration in units per second squared, taken off the vertical speed each step.
    /// </summary>
    public float gravitation = 1.0f;

    public Vector3 rotStart;
    /// <summary>
    /// Spin in degrees per second; Fire negates it for leftward throws so the axe rolls toward its
    /// flight direction.
    /// </summary>
    public float rotSpeedX;

    public GameObject prefabDeathParticle;

    private bool inHand;
    private Vector3 actSpeed;

    private float rot = 0.0f;


    void Start()
    {
        inHand = true;
    }

    public void Fire()
    {
        InitCollision(this);

        Game.GetCollision().AddDynamicCollisionShape(collisionObject);

        inHand = false;

        // Reparenting to the level data detaches the axe from the hand bone.
        transform.parent = Game.GetLevelData().transform;
        Vector3 direction = Game.GetPumpkin().transform.position - transform.position;
        direction.z = 0.0f;
        // z is zeroed to keep the flight in the x-y plane. Example: a player 3 right and 4 up with
        // speed 1.5 gives a velocity of (0.9, 1.2).
        actSpeed = direction.normalized * speed;

        transform.eulerAngles = rotStart;
        rot = rotStart.x;
        if (actSpeed.x < 0.0f)
        {
            rotSpeedX *= -1.0f;
        }
    }

    void FixedUpdate()
    {
        if (!inHand)
        {
            // Velocity is updated before position, so gravity already affects this step's move.
            actSpeed.y -= Time.fixedDeltaTime * gravitation;
            transform.position = new Vector3(transform.position.x + actSpeed.x * Time.fixedDeltaTime,
                                             transform.position.y + actSpeed.y * Time.fixedDeltaTime,
                                             transform.position.z);

            rot += rotSpeedX * Time.fixedDeltaTime;

            transform.eulerAngles = new Vector3(rot, rotStart.y, rotStart.z);
        }
    }

    public override bool OnCollision(CollisionShape _collider)
    {
        if (_collider != null)
        {
            CollisionObject colComponent = (CollisionObject)_collider.transform.GetComponent(typeof(CollisionObject));
            if (colComponent == null)
            {
                return true;
            }

            switch (colComponent.objectType)
            {
                case CollisionObject.ObjectType.POWERUP:
                case CollisionObject.ObjectType.FLAME:
                    return true;

                default:
                    // play death particle
                    if (prefabDeathParticle != null)
                    {
                        GameObject deathParticle = (GameObject)GameObject.Instantiate(prefabDeathParticle);
                        deathParticle.transform.position = transform.position;
                    }

                    // Die (pay 'later')
                    MarkToDestroy();
                    return false;
            }
        }
        return true;
    }

    public override bool OnEvade(CollisionShape _collider, Vector2 _evadeVector)
    {
        return true;
    }

    public override Vector3 OnSetEvadePosition(Vector3 _newPosition)
    {
        return _newPosition;
    }
}
