/*
 * Passes each collision to the owning enemy's OnWeaponCollision along with itself, always accepts
 * evasion, and leaves the evade position unchanged.
 */
using UnityEngine;

public class Weapon : ICollisionCallback
{
    public IEnemy weaponOwner;
		public float damage;

    void Awake()
    {
        InitCollision(this);
    }
		
		public override bool OnEvade(CollisionShape _collider, Vector2 _evadeVector)
		{
			return(true);
		}

    public override bool OnCollision(CollisionShape _collider)
    {
				return(weaponOwner.OnWeaponCollision(this, _collider));
    }

    public override Vector3 OnSetEvadePosition(Vector3 _newPosition)
    {
        return _newPosition;
    }
}
