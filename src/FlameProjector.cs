/*
 * Fades a Projector's colour in while other code keeps setting glow, and fades it out once glow
 * stops being set. Update clears glow after each frame. The projector is turned off entirely at
 * zero light.
 */
using UnityEngine;

public class FlameProjector : MonoBehaviour {
	
	public float fadeTimeIn = 0.5f;
	public float fadeTimeOut = 1.0f;
	[HideInInspector]
	public bool glow = false;
	
	public Color color;
	
	private Projector projector;
	private float counter;
	
	void Start() {
		projector = (Projector)GetComponent(typeof(Projector));
		// The material is copied so colour changes touch only this projector. OnDestroy destroys
		// that copy.
		projector.material = new Material(projector.material);
		counter = 0.0f;
		SetProjector(counter);
	}
	
	void OnDestroy() {
		if(projector != null) {
			DestroyImmediate(projector.material);
		}
	}
	
	void Update () {
		// Dividing by the negated fade-out time makes the counter fall. For example, fadeTimeIn
		// 0.5 reaches full colour in half a second.
		counter = Mathf.Clamp01(counter + Time.deltaTime/(glow ? fadeTimeIn : -fadeTimeOut));
		SetProjector(counter);
		glow = false;
	}
	
	private void SetProjector(float _light) {
		projector.enabled = _light > 0.0f;
		if(projector.enabled) {
			projector.material.SetColor("_Color", new Color(color.r*_light, color.g*_light, color.b*_light, color.a));
		}
	}
}
