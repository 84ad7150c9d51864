/*
 * Gives a collision shape a category and, on Awake, derives its active and passive bit masks from
 * that category, optionally taking rotation and size from the transform. Collision can be switched
 * off through ignoreCollision. Removal is deferred: MarkToDestroy only sets a flag, and LateUpdate
 * later unregisters the shape from the game's dynamic collision set and destroys the object.
 */
using UnityEngine;

public class CollisionObject : CollisionShape
{

    public enum ObjectType
    {
        UNDEF = 0,
        WALL = 1,
        PLAYER = 2,
        ENEMY = 3,
        SHOT_PLAYER = 4,
        SHOT_ENEMY = 5,
        POWERUP = 6,
        FLAME = 7,
        EXIT = 8,
        BOUNCER = 9,
        TRIGGER = 10,
        ENEMY_WEAPON = 11,
        SPIKES = 12,
		IRONMAIDEN = 13,
    }	
    ;

    public ObjectType objectType;
    public bool autoSizedCollision = false;
    public bool ignoreCollision = false;
    public bool rebound = false;
    public Vector2 bounceFactor;
    public bool bounce = true;

    bool destroy = false;

    void Awake()
    {
        // Rotation comes from the z Euler angle and size from local scale x and y, so scaling the
        // object sets its collision size directly.
        if (autoSizedCollision)
        {
            rotation = transform.eulerAngles.z;
            size = new Vector2(transform.localScale.x, transform.localScale.y);
        }

        // Defaults are active 0 and passive 65535, all 16 low bits set. ENEMY keeps active 0
        // because its case sets only the passive mask, and its 3 combines bits 1 and 2.
        colMaskActive = 0;
        colMaskPassive = 65535;

        switch (objectType)
        {
            case ObjectType.PLAYER:
                colMaskActive = 1;
                colMaskPassive = 4;
                break;

            case ObjectType.SHOT_PLAYER:
                colMaskActive = 2;
                colMaskPassive = 0;
                break;

            case ObjectType.SHOT_ENEMY:
                colMaskActive = 4;
                colMaskPassive = 1;
                break;

            case ObjectType.ENEMY:
                colMaskPassive = 3;
                break;

            case ObjectType.POWERUP:
            case ObjectType.FLAME:
            case ObjectType.EXIT:
            case ObjectType.TRIGGER:
            case ObjectType.ENEMY_WEAPON:
							case ObjectType.IRONMAIDEN:
                colMaskPassive = 1;
                break;

            // default shares the UNDEF and WALL branch, so BOUNCER, SPIKES and any unlisted type
            // get passive 65535 with active 0.
            default:
            case ObjectType.UNDEF:
            case ObjectType.WALL:
                colMaskPassive = 65535;
                break;
        }
    }

    public override bool IsActive()
    {
        return !ignoreCollision;
    }

    void LateUpdate()
    {
        if (destroy)
        {
            // The shape is unregistered before its object is destroyed, and this runs in
            // LateUpdate, after every Update of the frame.
            Game.GetCollision().RemoveDynamicCollisionShape((CollisionShape)GetComponent(typeof(CollisionShape)));
            Destroy(gameObject);
        }
    }

    public void MarkToDestroy()
    {
        destroy = true;
    }

    public bool IsMarkedToDestroy()
    {
        return destroy;
    }
}
