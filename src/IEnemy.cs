/*
 * Base enemy behaviour: Awake sets up collision and energy, and Start loops the idle sound.
 * OnCollision removes the enemy when the player touches it, or a player shot hits it while
 * hittable, provided dieOnPumpkinContact is set. Weapon hits go to OnCollision unless a subclass
 * overrides OnWeaponCollision.
 */
using UnityEngine;


/// <summary>
/// Ensures an AudioSource exists; the code still checks audio for null before each use.
/// </summary>
[RequireComponent(typeof (AudioSource))]
public class IEnemy : ICollisionCallback
{
    public float energyStart;
    public float damageOneTime;
    public float damagePerSecond;
    public bool dieOnPumpkinContact;
    /// <summary>
    /// Lets player shots, not only direct contact, trigger the death in OnCollision.
    /// </summary>
    public bool hittable;
    public GameObject particlePrefabObDeath;
    public AudioClip soundIdle;
    public AudioClip soundOnDeath;

    protected float energy;

	/// <summary>
	/// Collision is initialized in Awake so it exists before any Start runs.
	/// </summary>
	void Awake()
    {
        InitCollision(this);

        energy = energyStart;
	}

    void Start()
    {
        // setup sound
        if (audio != null && soundIdle != null)
        {
            audio.clip = soundIdle;
            audio.loop = true;
            audio.Play();
        }

    }

    public override bool OnEvade(CollisionShape _collider, Vector2 _evadeVector)
    {
        return true;
    }

    public override bool OnCollision(CollisionShape _collider)
    {
        // Zombie and pumpkin contact?
        if (_collider != null)
        {
            CollisionObject colComponent = (CollisionObject)_collider.transform.GetComponent(typeof(CollisionObject));
            if (colComponent == null)
            {
                return true;
            }

            // Pumpkin got in contact with zombie
            if (colComponent.objectType == CollisionObject.ObjectType.PLAYER ||
                (colComponent.objectType == CollisionObject.ObjectType.SHOT_PLAYER && hittable))
            {
                // Maybe this zombie transforms the pumpkin into something else
                if (dieOnPumpkinContact == true)
                {
                    // Now remove the Zombie 
                    MarkToDestroy();

                    // ignore in collision handling
                    collisionObject.ignoreCollision = true;

                    // play death particle
                    if (particlePrefabObDeath != null)
                    {
                        GameObject deathParticle = (GameObject)GameObject.Instantiate(particlePrefabObDeath);
                        deathParticle.transform.position = transform.position;
                    }

                    // play die sound
                    if (audio != null)
                    {
                        audio.Stop();
                        if (soundOnDeath != null)
                        {
                            audio.PlayOneShot(soundOnDeath);
                        }
                    }

                    // Returns false only for this death case; every other path returns true.
                    return false; // D'OH
                }
            }
        }
        return true;
    }

    public override Vector3 OnSetEvadePosition(Vector3 _newPosition)
    {
        return _newPosition;
    }

    /// <summary>
    /// The default treats a weapon hit like any collision; Knight overrides it to ignore weapons.
    /// </summary>
    public virtual bool OnWeaponCollision(Weapon _weapon, CollisionShape _collider)
    {
        return OnCollision(_collider);
    }
}
