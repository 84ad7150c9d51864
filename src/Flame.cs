/*
 * A timed flame trap that loops through a hidden, growing, full and shrinking phase. It scales its
 * collision shape and model by sizeFactor, enables collision only while visible and keeps the
 * projector glowing while grown. It also fades the looping sound in and out. GetDamage turns dps
 * into per-step damage scaled by the current size. SetVisible switches the model, the flame
 * emitters and the start sounds only when visibility actually changes.
 */
using UnityEngine;

public class Flame : ICollisionCallback {
	
	public float projectorFadeTime = 0.5f;
	public float visibleDistance = 8.0f;
	
	public float timeGrow;
	public float timeShrink;
	public float timeStay;
	public float timeHide;
	
	public float timerOffset;
	public float dps;
	public Color projectorColor;
	
	public FlameProjector projector;
	
	public AudioClip sndIn;
	public AudioClip sndLoop;
	
	public ParticleEmitter[] flames;
	public ParticleEmitter[] smoke;
	
	private float counterMax;
	private float counter;
	private float sizeFactor;
	private Vector3 scalingMax;
	private Vector2 sizeMax;
	
	private Renderer mRenderer;
	
	private CollisionObject collision;
	
	private float soundCounter;
	private bool visible = true;
	
	void Awake() {
		scalingMax = transform.localScale;
		// One full cycle of the four phases. The counter wraps at this value.
		counterMax = timeGrow + timeShrink + timeStay + timeHide;
		
		Transform mT = transform.FindChild("modell");
		if(mT != null) {
			mRenderer = mT.renderer;
		}
		collision = (CollisionObject)transform.GetComponent(typeof(CollisionObject));
		sizeMax = collision.size;
		
		// timerOffset shifts the phase, so flames with the same timings can burn out of step.
		counter = timerOffset;
	}
	
	void Start() {
		if(audio != null && sndLoop != null) {
			audio.clip = sndLoop;
			audio.loop = true;
		}
	}
	
	void FixedUpdate () {
		if(Game.GetState() != Game.State.play || Game.paused) { return; }
	
		counter += Time.fixedDeltaTime;
		if(counter > counterMax) { counter -= counterMax; }
		
		// The phases run hide, grow, stay, shrink. With hide 1, grow 0.5, stay 2 and shrink 0.5,
		// the cycle is 4. At counter 1.25 the flame is growing with sizeFactor 0.5. At 3.75 it is
		// shrinking with 1 - (3.75 - 3.5)/0.5 = 0.5.
		if(counter > timeHide + timeGrow + timeStay) {
			SetVisible(true);
			sizeFactor = 1.0f - (counter - timeHide - timeGrow - timeStay)/timeShrink;
			collision.size = sizeMax*sizeFactor;
			collision.ignoreCollision = false;
			
			if(mRenderer != null) {
				transform.localScale = scalingMax*sizeFactor;
			}
		}
		else if(counter > timeHide + timeGrow) {
			SetVisible(true);
			sizeFactor = 1.0f;
			collision.ignoreCollision = false;
			collision.size = sizeMax;
			
			if(mRenderer != null) {
				transform.localScale = scalingMax;
			}
			
			// FlameProjector clears glow after each Update, so glow has to be set again every step
			// to keep the light on.
			if(projector != null) {
				projector.glow = true;
			}
		}
		else if(counter > timeHide) {
			SetVisible(true);
			sizeFactor = (counter - timeHide)/timeGrow;
			collision.size = sizeMax*sizeFactor;
			collision.ignoreCollision = false;
			
			if(mRenderer != null) {
				transform.localScale = scalingMax*sizeFactor;
			}
			
			if(projector != null) {
				projector.glow = true;
			}
		}
		else {
			SetVisible(false);
			if(mRenderer != null) {
				sizeFactor = 1.0f;
			}
			// While the flame is hidden, collision is switched off and the collision size is left
			// as it was.
			collision.ignoreCollision = true;
		}
		
		if(audio != null) {
			// Volume changes by fixedDeltaTime per step, so a full fade takes one second. After
			// fading out, the loop is stopped, and SetVisible restarts it.
			if(visible && soundCounter < 1.0f) {
				soundCounter = Mathf.Clamp01(soundCounter + Time.fixedDeltaTime);
				audio.volume = soundCounter;
			}
			else if(!visible && soundCounter > 0.0f) {
				soundCounter = Mathf.Clamp01(soundCounter - Time.fixedDeltaTime);
				audio.volume = soundCounter;
				if(soundCounter <= 0.0f) {
					audio.Stop();
				}
			}
		}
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
	
	public float GetDamage() {
		// Gives damage for one fixed step. For example, dps 10 at sizeFactor 0.5 with a 0.02 step
		// gives 0.1.
		return dps*sizeFactor*Time.fixedDeltaTime;
	}
	
	private void SetVisible(bool _visible) {
		if(visible == _visible) { return; }
		visible = _visible;
		
		if(visible) {
			Vector3 pos = transform.position - Cam.instance.transform.position;
			// Beyond visibleDistance on either axis from the camera, the method returns right
			// after recording the new state.
			if(Mathf.Abs(pos.x) > visibleDistance || Mathf.Abs(pos.y) > visibleDistance) { 
				return;
			}

			if(audio != null && sndLoop != null) {
				audio.Play();
			}
			
			if(audio != null && sndIn != null) {
				audio.PlayOneShot(sndIn);
			}
		}
		
		if(mRenderer != null) {
			mRenderer.enabled = _visible;
		}
		
		foreach(ParticleEmitter pEmitter in flames) {
			pEmitter.emit = visible;
		}
	}
}
