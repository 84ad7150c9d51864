/*
 * Moves a platform around the child named center at rps revolutions per second, in the chosen
 * direction. Each step's displacement goes into movement, and z stays fixed at the centre's z.
 */
using UnityEngine;

public class RotatingFerry : IFerry {
	
	public float rps;
	public bool clockwise;
	
	private Vector3 center;
	private float radius;
	private float actAngel;
	
	void Start() {
		Transform cTransform = transform.FindChild("center");
		if(cTransform != null) {
			Vector2 vec = new Vector2(transform.position.x - cTransform.transform.position.x, transform.position.y - cTransform.transform.position.y);
			center = cTransform.transform.position;
			// The start angle is measured from the up axis to the ferry, seen from the centre.
			actAngel = Mathf.Atan2(vec.x, vec.y);
			radius = vec.magnitude;
		}
	}
	
	void FixedUpdate () {
		if(Game.GetState() != Game.State.play || !move || Game.paused) { return; }
		
		if(clockwise) {
			// Each revolution is 2 pi, so rps 0.5 adds pi per second. The angle wraps to stay
			// within 0 to 2 pi.
			actAngel += Time.fixedDeltaTime*(rps*2.0f*Mathf.PI);
			if(actAngel > 2.0f*Mathf.PI) { actAngel -= 2.0f*Mathf.PI; }
		}
		else {
			actAngel -= Time.fixedDeltaTime*(rps*2.0f*Mathf.PI);
			if(actAngel < 0.0f) { actAngel += 2.0f*Mathf.PI; }
		}
		
		Vector3 lastPos = transform.position;
		
		// Sin for x and Cos for y match the Atan2(x, y) start angle. A growing angle therefore
		// turns clockwise, with x to the right and y up.
		transform.position = new Vector3(center.x + Mathf.Sin(actAngel)*radius, center.y + Mathf.Cos(actAngel)*radius, center.z);
		
		movement = transform.position - lastPos;
	}
}
