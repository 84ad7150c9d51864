/*
 * A projectile that moves horizontally while the game is in play and unpaused. It marks itself for
 * removal once it has lived lifeTime seconds or touches an object other than a powerup, flame or
 * trigger. Init sets the direction and registers its collision shape.
 */
using UnityEngine;

public class Shot : ICollisionCallback {
	public enum Type {
		standard
	}

	public float speed = 10.0f;
	public float lifeTime = 1.0f;

	private float direction;
	private float age = 0.0f;

	public void Init(float _direction) {
		direction = _direction;
		InitCollision(this);
		Game.GetCollision().AddDynamicCollisionShape(collisionObject);
	}

	void FixedUpdate() {
		if(Game.GetState() == Game.State.play && !Game.paused) {
			// Moves against direction: direction 1 with speed 10 travels 10 units per second
			// toward negative x.
			transform.position = new Vector3(transform.position.x - direction * speed * Time.fixedDeltaTime, transform.position.y, transform.position.z);
			age += Time.fixedDeltaTime;
			// Age grows only during unpaused play, so pauses do not use up the lifetime.
			if(age >= lifeTime)
				MarkToDestroy();
		}
	}

	/// <summary>
	/// A null collider, a collider without a CollisionObject, or a powerup, flame or trigger
	/// returns true and leaves the shot alive. Any other object type marks the shot for removal and
	/// returns false.
	/// </summary>
	public override bool OnCollision(CollisionShape _collider) {
		if(_collider == null)
			return true;
		CollisionObject colComponent = (CollisionObject)_collider.transform.GetComponent(typeof(CollisionObject));
		if(colComponent == null)
			return true;
		switch(colComponent.objectType) {
			case CollisionObject.ObjectType.POWERUP:
			case CollisionObject.ObjectType.FLAME:
			case CollisionObject.ObjectType.TRIGGER:
				return true;
			default:
				MarkToDestroy();
				return false;
		}
	}

	public override bool OnEvade(CollisionShape _collider, Vector2 _evadeVector) {
		return true;
	}

	public override Vector3 OnSetEvadePosition(Vector3 _newPosition) {
		return _newPosition;
	}
}
