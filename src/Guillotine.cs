/*
 * A guillotine trap with two modes. In fall mode the blade waits at the top, drops with growing
 * speed to the bottom, waits there, then rises at a steady speed. In pendular mode the rope and
 * blade swing sinusoidally around the pivot. In both modes the collision centre follows the blade,
 * and sounds play on landing or at the lowest point of the swing.
 */
using UnityEngine;

public class Guillotine : IEnemy {
	
	public enum GuillotineType {
		fall,
		pendular
	}
	
	private enum State {
		waitTop,
		down,
		waitBottom,
		up
	}
	
	public GuillotineType type;
	
	public float pendularOffset;
	public float maxPendularAngle = 30.0f;
	
	public float speed;
	public float gravitation;
	public float minDistanceTop = -0.3f;
	public float minDistanceBottom = 0.3f;
	public float timeWaitBottom;
	public float timeWaitTop;
		
	public Transform rope;
	public Transform blade;
	public Transform ground;
	
	public AudioClip soundFall;
	public AudioClip soundBottom;
	
	private float posTop;
	private float posBottom;
	private Vector2 collisionOffset;
	private float radius;
	private float radiusCollision;
	
	private float counter;
	private State state;
	private float downSpeed;
	
	void Start() {
		// This keeps the authored collision centre. Later centres are placed relative to the blade
		// using its y.
		collisionOffset = collisionObject.center;
		
		if(type == GuillotineType.fall) {
			counter = 0.0f;
			// These are local y limits below the pivot, so both are usually negative. Move clamps
			// the blade between them.
			posTop = minDistanceTop;
			posBottom = ground.transform.localPosition.y + minDistanceBottom;
			
			rope.transform.localScale = new Vector3(1.0f, radius, 1.0f);
			Move(posTop);
		}
		else {
			counter = pendularOffset;
			radius = blade.transform.localPosition.magnitude;
			rope.transform.localScale = new Vector3(1.0f, radius, 1.0f);
		}
	}
	
	void FixedUpdate () {
		if(Game.GetState() != Game.State.play || Game.paused) { return; }
	
		if(type == GuillotineType.fall) {
			// The counter grows by speed times time in every state, so wait times are scaled too.
			// For example, speed 2 with timeWaitTop 1 waits half a second.
			counter += speed*Time.fixedDeltaTime;
			switch(state) {
				//waiting on top
				case State.waitTop:
					if(counter > timeWaitTop) {
						state = State.down;
						downSpeed = 0.0f;
						
						if(audio != null && soundFall != null) {
							audio.clip = soundFall;
							audio.loop = false;
							audio.Play();
						}
					}
					break;
				//falling down
				case State.down:
					// Velocity rises by gravitation each second, and the blade moves down by that
					// velocity.
					downSpeed += gravitation*Time.fixedDeltaTime;
					float newDown = blade.transform.localPosition.y - downSpeed*Time.fixedDeltaTime;
					// On the step that reaches posBottom, the state switches and Move clamps the
					// blade exactly to posBottom.
					if(newDown <= posBottom) {
						state = State.waitBottom;
						counter = 0.0f;
						
						if(audio != null && soundBottom != null) {
							audio.clip = soundBottom;
							audio.loop = false;
							audio.Play();
						}
					}
					Move(newDown);
					break;
				//waiting on bottom
				case State.waitBottom:
					if(counter > timeWaitBottom) {
						state = State.up;
					}
					break;
				//moving up
				case State.up:
					float newUp = blade.transform.localPosition.y + speed*Time.fixedDeltaTime;
					if(newUp >= posTop) {
						state = State.waitTop;
						counter = 0.0f;
					}
					Move(newUp);
					break;
			}
		}
		else {		
			float lastCounter = counter;
			// The counter is a phase in radians that advances pi times speed per second. At speed
			// 1, a half swing takes one second and a full cycle takes two.
			counter += Mathf.PI*speed*Time.fixedDeltaTime;
			if(counter > 2.0f*Mathf.PI) {
				counter -= 2.0f*Mathf.PI;
				if(audio != null && soundBottom != null) {
					audio.PlayOneShot(soundBottom);
				}
			}
			else if(counter > Mathf.PI && lastCounter < Mathf.PI) {
				if(audio != null && soundBottom != null) {
					audio.PlayOneShot(soundBottom);
				}
			}

			float sinus = Mathf.Sin(counter);
			rope.transform.eulerAngles = new Vector3(0.0f, 0.0f, sinus*maxPendularAngle);
			blade.transform.eulerAngles = new Vector3(0.0f, 0.0f, sinus*maxPendularAngle);
			// Places the blade on a circle of the given radius. At 30 degrees, for example, it
			// sits at (0.5r, -0.866r).
			float newX = Mathf.Sin(sinus*maxPendularAngle*Mathf.Deg2Rad);
			float newY = Mathf.Cos(sinus*maxPendularAngle*Mathf.Deg2Rad);
			blade.transform.localPosition = new Vector3(newX*radius, newY*-radius, 0.0f);
			// The collision centre turns with the blade, at a distance taken from the y of the
			// authored offset.
			collisionObject.center = new Vector2(newX*-collisionOffset.y, newY*collisionOffset.y);
		}
	}
	
	/// <summary>
	/// Rope scale is -_y, so the rope reaches from the pivot to the blade. A blade at y -2 gives a
	/// rope of length 2.
	/// </summary>
	private void Move(float _y) {
		_y = Mathf.Clamp(_y, posBottom, posTop);
		
		blade.transform.localPosition = new Vector3(0.0f, _y, 0.0f);
		rope.transform.localScale = new Vector3(1, -_y, 1);
		collisionObject.center = new Vector2(0.0f, _y + collisionOffset.y);
	}
}
