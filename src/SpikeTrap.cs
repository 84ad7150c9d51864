/*
 * Spikes that stay up and collidable for timeStay, then go down with collision ignored for
 * timeHide, then repeat. Each change plays an animation and an optional sound. staticMode holds
 * them up from the start. Player contact or StopAnimation freezes the cycle in its current state.
 */
using UnityEngine;

public class SpikeTrap : ISpikes {
	
	public float timeStay;
	public float timeHide;
	public float timerOffset;
	public bool staticMode;
	
	public AudioClip soundUp;
	public AudioClip soundDown;
	
	private float counter;
	private CollisionObject collision;
	private Transform model;
	
	private bool stopped;
	
	/// <summary>
	/// Both the child named model and a CollisionObject are required. Without either one, the trap
	/// logs an error and destroys itself.
	/// </summary>
	void Awake() {
		model = transform.FindChild("model");
		if(model == null) { 
			Debug.LogError("SpikeTrap model not found!");
			Destroy(gameObject);
			return;
		}
		collision = (CollisionObject)transform.GetComponent(typeof(CollisionObject));
		if(collision == null) { 
			Debug.LogError("SpikeTrap collision not found!");
			Destroy(gameObject);
			return;
		}
		
		if(staticMode) {
			stopped = true;
			if(model.animation != null && model.animation.clip != null) {
				model.animation.Play("idleup");
			}
		}
		else {
			counter = timerOffset;
			// This reduces the offset to a single cycle. With stay 1, hide 2 and offset 7.5, the
			// counter becomes 1.5, so the trap starts down.
			while(counter > timeStay + timeHide) {
				counter -= timeStay + timeHide;
			}
			if(counter > timeStay) {
				collision.ignoreCollision = true;
				model.animation.Play("idledown");
			}
			else {
				collision.ignoreCollision = false;
				model.animation.Play("idleup");
			}
		}
	}
	
	void Start () {

	}
	
	void FixedUpdate () {
		if(stopped || Game.GetState() != Game.State.play || Game.paused) { return; }
		
		counter += Time.fixedDeltaTime;
		if(counter > timeStay + timeHide) {
			counter -= timeStay + timeHide;
		}
		
		// The phase is compared with ignoreCollision, so each animation and sound fires only once
		// per change.
		if(counter > timeStay && !collision.ignoreCollision) {
			collision.ignoreCollision = true;
			model.animation.Play("down");
			
			if(audio != null && soundDown != null) {
				audio.PlayOneShot(soundDown);
			}
		}
		else if(counter < timeStay && collision.ignoreCollision) {
			collision.ignoreCollision = false;
			model.animation.Play("up");
			
			if(audio != null && soundUp != null) {
				audio.PlayOneShot(soundUp);
			}
		}
	}
	
	public override bool OnEvade(CollisionShape _collider, Vector2 _evadeVector) {
		return false;
	}
	
	public override bool OnCollision(CollisionShape _collider) {
		if(_collider != null) {
			CollisionObject colObj = (CollisionObject)_collider.transform.GetComponent(typeof(CollisionObject));
			if(colObj == null) { return true; }

			if(colObj.objectType == CollisionObject.ObjectType.PLAYER) {
				// Touching the player freezes the trap in whatever state it is in.
				stopped = true;
			}
		}
		// Every collision returns true, including ones from objects without a CollisionObject.
		return true;
	}

    public override Vector3 OnSetEvadePosition(Vector3 _newPosition) {
		return transform.position;
	}
	
	public void StopAnimation() {
		stopped = true;
	}
}
