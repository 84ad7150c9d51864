/*
 * Serves as the base for components that react to collisions and evasion pushes of a
 * CollisionObject on the same GameObject. Subclasses call InitCollision to register themselves as
 * its callback. MarkToDestroy sets ignoreCollision before the object is marked.
 */
using UnityEngine;

[RequireComponent(typeof(CollisionObject))]
public abstract class ICollisionCallback : IAnimationCallback
{
	protected CollisionObject collisionObject;

	public abstract bool OnCollision(CollisionShape _collider);

	public abstract bool OnEvade(CollisionShape _collider, Vector2 _evadeVector);

	public abstract Vector3 OnSetEvadePosition(Vector3 _newPosition);

	protected void InitCollision(ICollisionCallback _class)
	{
		this.collisionObject = (CollisionObject)base.GetComponent(typeof(CollisionObject));
		this.collisionObject.callback = _class;
	}

	protected void MarkToDestroy()
	{
		if (this.collisionObject != null)
		{
			this.collisionObject.ignoreCollision = true;
			this.collisionObject.MarkToDestroy();
		}
	}
}
