/*
 * Spike hazard callback. It refuses evasion and contact responses, stays where it is, and supplies
 * a death pose for whatever dies on it.
 */
using UnityEngine;

public class ISpikes : ICollisionCallback {
	
	public Vector3 deathPosition;
	public float deathPositionRangeX;
	public Vector3 deathRotation;
	public float dps = 500.0f;
	
	void Start () {

	}
	
	void Update () {

	}
	
	public override bool OnEvade(CollisionShape _collider, Vector2 _evadeVector) {
		return false;
	}
	
	public override bool OnCollision(CollisionShape _collider) {
		return false;
	}

    public override Vector3 OnSetEvadePosition(Vector3 _newPosition) {
		return transform.position;
	}
	
	/// <summary>
	/// x is clamped to deathPosition.x ± deathPositionRangeX around the spikes, while y and z are
	/// fixed offsets. With range 1 and offset 0 on spikes at x 5, a victim at 5.4 stays at 5.4 and
	/// one at 7 moves to 6.
	/// </summary>
	public Vector3 GetDeathPosition(Vector3 _pos) {
		return new Vector3(Mathf.Clamp(_pos.x, transform.position.x + deathPosition.x - deathPositionRangeX, transform.position.x + deathPosition.x + deathPositionRangeX),
		                   transform.position.y + deathPosition.y,
		                   transform.position.z + deathPosition.z);
	}
	
	public Vector3 GetDeathRotation() {
		return deathRotation;
	}
}
