/*
 * A collision callback that lets other shapes evade it and accept contact. On each collision it
 * plays its optional clip once through the attached audio source.
 */
using UnityEngine;

public class Bouncer : ICollisionCallback {
	
	public AudioClip sound;
	
	void Awake() {
		InitCollision(this);
	}

	public override bool OnEvade(CollisionShape _collider, Vector2 _evadeVector) {
		return true;
	}
	public override bool OnCollision(CollisionShape _collider) {
		if(audio != null && sound != null) {
			audio.PlayOneShot(sound);
		}
		return true;
	}
    public override Vector3 OnSetEvadePosition(Vector3 _newPosition) { return _newPosition; }
}
