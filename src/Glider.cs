/*
 * Shifts the object along x each fixed step by the device's y-acceleration times speed.
 */
using UnityEngine;

public class Glider : MonoBehaviour {
	
	public float speed = 1.0f;
	
	void Start() {
		
	}
	
	void FixedUpdate () {
		Vector3 pos = transform.position;
		pos.x -= Input.acceleration.y*speed;
		transform.position = pos;
	}
}
