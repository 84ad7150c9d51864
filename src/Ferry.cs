/*
 * Moves a platform back and forth between its start position and a child named target. Each step's
 * displacement goes into the inherited movement property. Without a target, move stays false and
 * the platform never moves.
 */
using UnityEngine;

public class Ferry : IFerry {
	
	public float speed;
	
	private bool moveRight;
	
	private float progress = 0.0f;
	
	private Vector3 leftPosition;
	private Vector3 rightPosition;
	
	void Start() {
		progress = 0.0f;
		Transform target = transform.FindChild("target");
		if(target != null) {
			// The ends are sorted by x, so leftPosition has the smaller x. moveRight is false when
			// the ferry starts at the right end, because interpolation at progress 0 yields the
			// start point.
			if(target.position.x < transform.position.x) {
				leftPosition = target.transform.position;
				rightPosition = transform.position;
				moveRight = false;
			}
			else {
				leftPosition = transform.position;
				rightPosition = target.transform.position;
				moveRight = true;
			}
			move = true;
		}
		else {
			move = false;
		}
		progress = 0.0f;
	}
	
	void FixedUpdate () {
		if(Game.GetState() != Game.State.play || !move || Game.paused) { return; }
	
		if(move) {
			progress += Time.fixedDeltaTime*speed;
			// Past 1, progress wraps and the direction flips, so the next leg starts from the end
			// just reached. For example, speed 0.5 gives two-second legs.
			if(progress >= 1.0f) {
				progress -= 1.0f;
				moveRight = !moveRight;
			}
			
			Vector3 lastPos = transform.position;
			
			if(moveRight) {
				transform.position = rightPosition*progress + leftPosition*(1.0f - progress);
			}
			else {
				transform.position = leftPosition*progress + rightPosition*(1.0f - progress);
			}
			
			movement = transform.position - lastPos;
		}
	}
}
