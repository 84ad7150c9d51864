/*
 * An enemy that guards its spawn point. It chases the player when the player is within
 * detectionRange.x horizontally and 0 to 2 units above it, stays between two child border markers,
 * and otherwise walks back home and faces forward. Speed and yaw ease toward targets each physics
 * step, and animation and looping audio change only when the state changes or it arrives home.
 * Touching the player or a player shot stuns it with collision off and spawns an explosion. After
 * stunDuration it plays "getup", and OnAnimationFinished lets it move again.
 */
using UnityEngine;

public class Skeleton : IEnemy 
{
	public float speed;
	public float speedIdle;
	public float turnSpeed;
	public float acceleration;
	public Vector2 detectionRange;
	public Transform model;
	public GameObject explosion;
	public Vector3 explosionOffset;
	public AudioClip sndWalk;
	public AudioClip sndRun;
	
	private float actSpeed;
	private float targetSpeed;
	private float actRotation;
	private float targetRotation;
	
	/// <summary>
	/// World positions of the child markers "border_left" and "border_right", captured once in
	/// Start.
	/// </summary>
	private Vector3 borderLeft;
	private Vector3 borderRight;
	private Vector3 posIdle;
	private bool atIdlePosition = true;

	private bool move = true;
	
	//test
	public float stunDuration = 3.0f;
	private float stunTimer;
	/// <summary>
	/// Together with move, this encodes three phases: moving, stunned (move false, this false), and
	/// getting up (move false, this true).
	/// </summary>
	private bool waitForGetUp = true;
	
	private enum State
	{
		idle,
		hunt,
		dead,
		range,
	}
	
	private State state;
	
	private AnimationQueue		anim;
	private CollisionObject		collision;
	
	private float soundCounter;
	
	// Use this for initialization
	void Start () 
	{
		model.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
		actRotation = 180.0f;
		targetRotation = 180.0f;
		
		posIdle = transform.position;
		borderLeft = transform.FindChild("border_left").position;
		borderRight = transform.FindChild("border_right").position;
		
		anim = (AnimationQueue)model.GetComponent(typeof(AnimationQueue));
		anim.SetCallback(this);
		anim.AddAnimation("idle", true);
		
		collision = (CollisionObject)transform.GetComponent(typeof(CollisionObject));
		
		// Audio is set up only when an AudioSource and sndRun both exist. Later clip changes use
		// the same check.
		if(audio != null && sndRun != null)
		{
			audio.clip = sndWalk;
			audio.loop = true;
		}
	}
	
	void FixedUpdate () 
	{
		if(Game.GetState() != Game.State.play || Game.paused || state == State.dead)
		{
			return;
		}
		
		if(move == true)
		{
			State lastState = state;
			bool lastAtIdlePosition = atIdlePosition;
			
			Vector3 dist = Game.GetPumpkin().transform.position - transform.position;
			
			// Hunting needs the player within detectionRange.x horizontally and 0 to 2 units
			// higher.
			if(Mathf.Abs(dist.x) < detectionRange.x && dist.y > 0.0f && dist.y < 2.0f)
			{
				targetSpeed = (dist.x <= 0.0f) ? -speed : speed;
				
				state = State.hunt;
				atIdlePosition = false;
			}
			else
			{
				state = State.idle;
				
				if(transform.position.x - posIdle.x > 0.2f)
				{
					targetSpeed = -speedIdle;
				}
				else if(transform.position.x - posIdle.x < 0.2f)
				{
					targetSpeed = speedIdle;
				}
				else
				{
					atIdlePosition = true;
					
					targetSpeed = 0.0f;
					actSpeed = 0.0f;
					targetRotation = 180.0f;
				}
			}
			
			if(atIdlePosition == false)
			{
				// Faces 270° when moving left and 90° when moving right; 180° faces the front at
				// home.
				targetRotation = (targetSpeed < 0.0f) ? 270.0f : 90.0f;
			}
			
			// Yaw changes at turnSpeed degrees per second; for example, 180 to 90 at 180/s takes
			// 0.5 s.
			if(actRotation < targetRotation)
			{
				actRotation += Time.fixedDeltaTime * turnSpeed;
				if(actRotation > targetRotation)
				{
					actRotation = targetRotation;
				}
				
				model.eulerAngles = new Vector3(0.0f, actRotation, 0.0f);
			}
			else if(actRotation > targetRotation)
			{
				actRotation -= Time.fixedDeltaTime * turnSpeed;
				if(actRotation < targetRotation)
				{
					actRotation = targetRotation;
				}
				
				model.eulerAngles = new Vector3(0.0f, actRotation, 0.0f);
			}
			
			if(atIdlePosition == false)
			{
				if(actSpeed < targetSpeed)
				{
					actSpeed += Time.fixedDeltaTime * acceleration;
					if(actSpeed > targetSpeed)
					{
						actSpeed = targetSpeed;
					}
				}
				else if(actSpeed > targetSpeed)
				{
					actSpeed -= Time.fixedDeltaTime * acceleration;
					if(actSpeed < targetSpeed)
					{
						actSpeed = targetSpeed;
					}
				}
				
				float pos = transform.position.x + Time.fixedDeltaTime * actSpeed;
				// Walking home snaps to posIdle as soon as the next step would pass it, then stops
				// and faces front.
				if
				(
					state == State.idle
					&&
					(
						(targetSpeed < 0.0f && pos < posIdle.x)
						||
						(targetSpeed > 0.0f && pos > posIdle.x)
					)
				)
				{
					pos = posIdle.x;
					atIdlePosition = true;
					
					targetSpeed = 0.0f;
					actSpeed = 0.0f;
					targetRotation = 180.0f;
				}
				else
				{
					// Outside the borders it clamps, stops, and switches to range, which shows the
					// idle animation.
					if(pos < borderLeft.x)
					{
						pos = borderLeft.x;
						actSpeed = 0.0f;
						state = State.range;
					}
					else if(pos > borderRight.x)
					{
						pos = borderRight.x;
						actSpeed = 0.0f;
						state = State.range;
					}
				}
				
				transform.position = new Vector3(pos, transform.position.y, transform.position.z);
			}
			
			// Animation and sound change only on a state change or on arriving home, so looping
			// clips are not restarted every step.
			if(lastState != state)
			{
				SetAnimationByState();
			}
			else if(lastAtIdlePosition == false && atIdlePosition == true)
			{
				anim.AddAnimation("idle", true);

				if(audio != null && sndRun != null)
				{
					audio.clip = soundIdle;
					audio.Play();
				}
			}
		}
		else if(waitForGetUp == false)
		{
			// When the stun expires, the getup animation is queued and collision is re-enabled.
			// move stays false until OnAnimationFinished sees "getup".
			stunTimer -= Time.fixedDeltaTime;
			if(stunTimer < 0.0f)
			{
				move = false;
				waitForGetUp = true;
				
				anim.StopAnimation();
				anim.AddAnimation("getup", false);
				SetAnimationByState();
				
				collision.ignoreCollision = false;
			}
		}
	}
	
	public override bool OnCollision(CollisionShape _collider) 
	{
		if(_collider != null)
		{
			CollisionObject collObj = (CollisionObject)_collider.transform.GetComponent(typeof(CollisionObject));
			if(collObj == null)
			{
				return true;
			}
			
			//hitting the player
			if(collObj.objectType == CollisionObject.ObjectType.PLAYER || collObj.objectType == CollisionObject.ObjectType.SHOT_PLAYER)
			{
				move = false;
				waitForGetUp = false;
				
				stunTimer = stunDuration;
				
				//animation
				anim.StopAnimation();
				anim.AddAnimation("hit", false);
				anim.AddAnimation("stunned", true);
				
				// Collision is ignored while stunned, so repeated contacts do not restart the
				// stun.
				collision.ignoreCollision = true;
				
				if(audio != null && soundOnDeath != null)
				{
					audio.PlayOneShot(soundOnDeath);
				}
				
				GameObject go = (GameObject)GameObject.Instantiate(explosion);
				go.transform.parent = transform.parent;
				go.transform.position = transform.position + explosionOffset;
				
				return true;
			}
		}
		
		return true;
	}
	
	public override void OnAnimationFinished(string _animation)
	{
		if(_animation.CompareTo("getup") == 0)
		{
			move = true;
			waitForGetUp = false;
		}
	}
	
	public override void OnAnimationEvent(string _animation, AnimationEvent _event)
	{
	}
	
	/// <summary>
	/// Weapon hits have no effect and always return true.
	/// </summary>
	public override bool OnWeaponCollision(Weapon _weapon, CollisionShape _collider)
	{
		return true;
	}
	
	/// <summary>
	/// Idle or range gives the idle animation, hunting gives the run animation, and walking back
	/// home gives the walk animation, each with its looping sound.
	/// </summary>
	private void SetAnimationByState()
	{
		if(atIdlePosition || state == State.range)
		{
			anim.AddAnimation("idle", true);

			if(audio != null && sndRun != null)
			{
				audio.clip = soundIdle;
				audio.Play();
			}
		}
		else if(state == State.hunt)
		{
			anim.AddAnimation("run", true);

			if(audio != null && sndRun != null)
			{
				audio.clip = sndRun;
				audio.Play();
			}
		}
		else
		{
			anim.AddAnimation("walk", true);

			if(audio != null && sndRun != null)
			{
				audio.clip = sndWalk;
				audio.Play();
			}
		}
	}
}
