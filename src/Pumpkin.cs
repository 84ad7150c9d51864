/*
 * Runs the player character for each physics step: steering from the HUD, tilt or arrow keys,
 * gravity, bouncing off surfaces, turn and salto rotation, health and energy, pickups, death, and
 * shrinking away at a level exit. The collision system calls OnEvade to push the body out of
 * shapes. A push from below starts a new bounce. Other pushes are summed into evade and bounce,
 * and the next FixedUpdate turns them into a reflection of dir. OnCollision applies damage and
 * pickups. Diamonds, keys, items and trigger IDs are buffered and only handed to Game at an exit
 * or goal trigger; death discards them.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

public class Pumpkin : ICollisionCallback
{
	public float gravity;
	public float speedMax;
	
	/// <summary>
	/// Indexed by jumpStage, which OnEvade sets: 0 for a plain bounce, 1 while jump is held, 2
	/// while dribble is held. FixedUpdate also uses jumpSpeed[1] as the falling-speed cap and as
	/// the wall-jump boost.
	/// </summary>
	public float[] jumpSpeed = new float[3];
	public float[] jumpSpeedHmin = new float[3];
	public float[] jumpSpeedH = new float[3];
	
	public float saltoSpeed;
	public float rotationSpeed;
	public float maxRotation;
	/// <summary>
	/// Per jumpStage, how long the body stays frozen on the ground after a landing that plays the
	/// jump animation.
	/// </summary>
	public float[] groundTime = new float[3];
	
	public float[] powerBounceGravityFactor = new float[2];	//0: Platform jump, 1: dribble jump
	public float depth = -0.25f;
	public float minAccelerationForJump; //if acceleration is less, no horizontal movement
	public float maxAccelerationForJump; //if acceleration is greater, steering = +/- 1
	/// <summary>
	/// Blends momentum with steering in the horizontal move. With 0.75, a quarter of the horizontal
	/// speed comes from dir.x and three quarters from jumpSpeedH times steering.
	/// </summary>
	public float userSteeringFactor = 0.75f;
	
	public int healthStart;
	public int healthMax;
	public float energyStart;
	public float energyMax;
	
	public float deathRestartTime;
	public CombinedParticlePlayer particlesFlameDeath;
	public CombinedParticlePlayer particlesExplodeDeath;
	public CombinedParticlePlayer particlesBleedingDeath;
	public CombinedParticlePlayer particlesHit;

	public float shrinkAtDoorSpeed = 2.0f;
	
	public GameObject [] modelParts;
	
	public ShotData [] shots = new ShotData[3];
	
	public AudioClip sndPowerupDiamond;
	public AudioClip sndPowerupKey;
	public AudioClip sndPowerupHealth;
	public AudioClip sndPowerupEnergy;
	public AudioClip[] sndJump = new AudioClip[3];
	public AudioClip sndDeathStd;
	public AudioClip sndDeathFlame;
	public AudioClip sndDeathSpikes;
	public AudioClip sndDeathLaugh;
	public AudioClip sndHit;
	
	/// <summary>
	/// Authoritative position: OnEvade and FixedUpdate both change it and copy it to the transform,
	/// and OnSetEvadePosition hands it back to the collision system.
	/// </summary>
	private Vector3 pos;
	private Vector3 startPos;
	/// <summary>
	/// Velocity in units per second: x is momentum, y is vertical speed.
	/// </summary>
	private Vector2 dir;
	
	/// <summary>
	/// Sum of the side and ceiling push vectors that OnEvade received since the last step;
	/// FixedUpdate uses it once and then clears it.
	/// </summary>
	private Vector2 evade;
	private Vector2 FerryEvade;
	/// <summary>
	/// Bounce factors of the last side or ceiling contact, added along the direction of motion when
	/// the collision is resolved.
	/// </summary>
	private Vector2 bounce;
	private bool collision;
	private bool collisionRebound;
	
	private int jumpStage;
	private bool saltoMode;
	private float saltoDirection;
	/// <summary>
	/// Salto rotation in whole turns; FixedUpdate multiplies it by 360 to get the pitch angle.
	/// </summary>
	private float saltoProgress;
	
	private float rotationTarget;
	/// <summary>
	/// Current yaw blend; it moves toward rotationTarget and is scaled by maxRotation for the
	/// model's y angle.
	/// </summary>
	private float rotationProgress;
	
	private float steering;
	
	private bool levelActive;
	
	private bool jump;
	private bool dribble;
	
	public bool dead { get; private set; }
	public bool atDoor { get; private set; }
	
	private float deathFadeCounter = 1.0f;
	private float deathFadeSpeed = 0.5f;
	
	private AnimationQueue animQueue;
	
	/// <summary>
	/// Negative means airborne and moving. A value of zero or more counts down a ground pause
	/// during which the position is not advanced.
	/// </summary>
	private float activeGroundTime = -1.0f;
	
	private Shot.Type activeShotType;
	/// <summary>
	/// Keeps the body turned toward the shot direction while steering is zero, until the rotation
	/// reaches its target.
	/// </summary>
	private bool turnToShoot;
	
	public float health { get; private set; }
	public float energy { get; private set; }
	
	public int diamonds { get; private set; }
	public int keys { get; private set; }
	
	private ParticleEmitter pEmitterSpeed;
	private ParticleEmitter pEmitterExplode;
	
	private List<string> items = new List<string>();
	private List<string> triggers = new List<string>();
	
	/// <summary>
	/// +1 after negative steering and -1 after positive steering; Shoot uses it as the shot
	/// direction.
	/// </summary>
	private float lastDirection = 1.0f;
	
	//Power ups
	float mirrorMode = 0.0f;
	/// <summary>
	/// Side of the last wall jump (-1 or 1). It is reset to 0 on landing, so two wall jumps in a
	/// row off the same side are not allowed.
	/// </summary>
	int lastWallJump = 0;
	
	//death
	float deathRestartCounter = 0.0f;
	/// <summary>
	/// Height below which the body dies a flame death.
	/// </summary>
	float deathLevel = 0.0f;
	/// <summary>
	/// Set only for a death on SPIKES, so FixedUpdate keeps the head on the pole.
	/// </summary>
	ISpikes spikesAttached;
	
	//leveexit
	float shrinkStart = 0.0f;
	/// <summary>
	/// Runs from 1 down to 0 while shrinking at the exit; the scale is shrinkStart times this
	/// value.
	/// </summary>
	float shrinkCounter = 0.0f;
	
	//menu mode
	bool alwaysSpeedlines = false;
	
	//test-level-exit
	bool levelExitActive = false;
	
	public void Awake() 
	{
		dir = new Vector2(0, 0);
		pos = transform.position;
		collision = false;
		evade = new Vector2(0, 0);
		jump = false;
		
		// Needs an AnimationQueue on the same object and a child named "speedline" with a
		// ParticleEmitter; both are used without null checks.
		animQueue = (AnimationQueue)GetComponent(typeof(AnimationQueue));
		
		Transform TFspeedline = transform.FindChild("speedline");
		pEmitterSpeed = (ParticleEmitter)TFspeedline.GetComponent(typeof(ParticleEmitter));
		pEmitterSpeed.emit = alwaysSpeedlines;
		
		animQueue.AddAnimation("idle", true);
		
		InitCollision(this);
		
		health = healthStart;
		energy = energyStart;
		
		dead = false;
		atDoor = false;
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	/// <summary>
	/// Steps in order: the exit shrink, the pause gate, the death countdown, steering input, the
	/// levelActive gate, resolving last step's collisions, gravity and movement, the fall cap,
	/// death checks, then rotation. Each early return skips everything after it.
	/// </summary>
	public void FixedUpdate()
	{
		//shrink at door
		if(atDoor)
		{
			// Example: with shrinkStart 1 and shrinkAtDoorSpeed 2, the scale is 0.5 after 0.25 s
			// and the model is hidden after 0.5 s. The return means nothing else moves while at
			// the door.
			if(shrinkCounter > 0.0f)
			{
				shrinkCounter -= Time.fixedDeltaTime * shrinkAtDoorSpeed;
				
				if(shrinkCounter <= 0.0f)
				{
					ShowModel(false);
				}
				else
				{
					transform.localScale = new Vector3(shrinkStart * shrinkCounter, shrinkStart * shrinkCounter, shrinkStart * shrinkCounter);
				}
			}
			
			return;
		}
	
		//level finished or game paused
		if(Game.GetState() != Game.State.play || Game.paused)
		{
			return;
		}
		
		//death
		if(dead)
		{
			// For a spike death, the head follows the spike's death position every step, and eyes
			// and mouth fade from white to black over one second.
			if(spikesAttached != null)
			{
				//place head on the pole
				transform.position = spikesAttached.GetDeathPosition(transform.position);
				
				//fade face
				deathFadeCounter = Mathf.Clamp01(deathFadeCounter - Time.fixedDeltaTime);
				Material mat = transform.FindChild("eyes").renderer.material;
				mat.color = new Color(deathFadeCounter, deathFadeCounter, deathFadeCounter, 1.0f);
				mat = transform.FindChild("mouth").renderer.material;
				mat.color = new Color(deathFadeCounter, deathFadeCounter, deathFadeCounter, 1.0f);
			}
			
			deathRestartCounter -= Time.fixedDeltaTime;
			if(deathRestartCounter < 0.0f)
			{
				Game.RestartLevel();
				// Setting the counter to MaxValue stops RestartLevel from being called again on
				// later steps; OnDeath sets the counter again.
				deathRestartCounter = float.MaxValue;
			}
			
			return;
		}
	
		//calculate steering
		if(Game.GetSteering() == 1 || Game.GetSteering() == 2)
		{
			// Steering modes 1 and 2 read the HUD value; any other mode reads device tilt.
			steering = Game.hud.acceleration;
		}
		else  
		{
			// Tilt below minAccelerationForJump is a dead zone, and tilt above the maximum gives
			// full steering. In between it rises linearly. Example with min 0.1, max 0.5 and
			// acceleration.y -0.3: (0.3-0.1)/0.4 = 0.5, and the inverted sign gives +0.5.
			if(Mathf.Abs(Input.acceleration.y) < minAccelerationForJump)
			{
				steering = 0.0f;
			}
			else if(Mathf.Abs(Input.acceleration.y) > maxAccelerationForJump)
			{
				steering = -Input.acceleration.y / Mathf.Abs(Input.acceleration.y);	//+/- 1
			}
			else
			{
				float range = maxAccelerationForJump - minAccelerationForJump;
				steering = ((Mathf.Abs(Input.acceleration.y)- minAccelerationForJump) / range);
				
				float dirSign = -Input.acceleration.y / Mathf.Abs(Input.acceleration.y);	//+/- 1
				steering *= dirSign;
			}
		}
		
		//steering direction
		if(Screen.orientation == ScreenOrientation.LandscapeRight && Game.GetSteering() == 0)
		{
			// Tilt is flipped for LandscapeRight only in tilt mode (steering mode 0).
			steering *= -1.0f;
		}
		
		//keyboard controls (simulator)
		if(Input.GetKey(KeyCode.LeftArrow))
		{
			// Arrow keys override HUD and tilt input, but mirror mode below still inverts them.
			steering = -1.0f;
		}
		else if(Input.GetKey(KeyCode.RightArrow))
		{
			steering = 1.0f;
		}
		
		//mirror mode
		if(mirrorMode > 0.0f)
		{
			// mirrorMode holds the seconds left from a MIRROR powerup.
			mirrorMode -= Time.fixedDeltaTime;
			
			steering *= -1.0f;
		}
		
		pEmitterSpeed.emit = jump || alwaysSpeedlines;
		
		float timePortion = Time.fixedDeltaTime * 1.5f;		//1.5f -> fix for slow-down
		
		// Before the level is active, input and speed lines still update, but nothing moves and
		// pending collisions are kept.
		if(!levelActive)
		{
			return;
		}
		
		//evade->movement
		if(collision == true)
		{
			// Reflects dir across the surface given by the summed push: dir - 2(dir·n)n. Example
			// with n=(1,0) and dir=(-3,2): dot -3, so dir becomes (3,2).
			float scaFactor = Vector2.Dot(evade.normalized, dir) * 2;
			dir -= scaFactor * evade.normalized;
		
			if(Mathf.Abs(dir.x) > 0.001f)
			{
				// The bounce factor is added in the direction of travel. The salto direction is
				// set opposite to the new horizontal sign.
				dir.x += bounce.x * (dir.x / Mathf.Abs(dir.x));
				saltoDirection = -Mathf.Abs(dir.x) / dir.x;
			}
			if(Mathf.Abs(dir.y) > 0.001f)
			{
				dir.y += bounce.y * (dir.y / Mathf.Abs(dir.y));
			}
			if(collisionRebound == true)
			{
				// A wall jump needs a wall on the other side from the last one, or any wall after
				// a landing.
				if((evade.x < 0 && lastWallJump >= 0) || (evade.x > 0 && lastWallJump <= 0))
				{
					lastWallJump = (evade.x < 0) ? -1 : 1;
					if(Mathf.Abs(dir.normalized.x) > 0.1f)
					{
						// The boost needs a purely horizontal push, upward motion, jump held and
						// an active salto.
						if(Mathf.Abs(evade.normalized.y) < 0.01f && dir.y > 0 && jump == true && saltoMode == true)
						{
							dir.y = jumpSpeed[1];
						}
					}
				}
			}
			// Cleared here so each push is applied once.
			evade.Set(0.0f, 0.0f);
			bounce.Set(0.0f, 0.0f);
			collision = false;
		}
		
		//control horizontal movement by steering AND bounce factor
		if(activeGroundTime < 0.0f)
		{
			float rememberUp = dir.y;
			// While falling with jump or dribble held, gravity is scaled by the matching
			// powerBounceGravityFactor.
			if(dir.y < 0.0f && jump)
			{
				dir.y += gravity * powerBounceGravityFactor[0] * timePortion;
			}
			else if(dir.y < 0.0f && dribble)
			{
				dir.y += gravity * powerBounceGravityFactor[1] * timePortion;
			}
			else
			{
				dir.y += gravity * timePortion;
			}
			
			// Crossing from rising to falling queues the fall animation.
			if(rememberUp > 0.0f && dir.y <= 0.0f)
			{
				animQueue.AddAnimation("fall", true);
			}
			
			// Example with userSteeringFactor 0.75, dir.x 4, jumpSpeedH 6 and steering 1: 0.25*4 +
			// 6*0.75 = 5.5 units per second, times timePortion.
			pos.x += ((1.0f - userSteeringFactor) * dir.x + jumpSpeedH[jumpStage] * steering * userSteeringFactor) * timePortion; 
			pos.y += dir.y * timePortion;
			
			transform.position = pos;
		}
		else
		{
			// During the ground pause the position stays fixed until the counter drops below zero.
			activeGroundTime -= timePortion;
		}
		
		//limit falling speed
		if(dir.y < -jumpSpeed[1])
		{
			dir.y = -jumpSpeed[1];
		}
		
		//bot died?
		if(pos.y < deathLevel || energy < 0.0f)
		{
			OnDeath(DeathType.flame);
		}
		
		//rotation
		if(steering < 0)
		{
			// Steering and the target yaw have opposite signs; full left steering gives a target
			// of +1.
			rotationTarget = -steering;
			lastDirection = 1.0f;
		}
		else if(steering > 0)
		{
			rotationTarget = -steering;
			lastDirection = -1.0f;
		}
		else if(turnToShoot == false)
		{
			rotationTarget = 0;
		}
		
	
		// The yaw moves toward the target by rotationSpeed*timePortion and clamps on overshoot,
		// and that clamp is what ends turnToShoot.
		if(rotationProgress < rotationTarget)
		{
			rotationProgress += rotationSpeed * timePortion;
			if(rotationProgress > rotationTarget)
			{
				rotationProgress = rotationTarget;
				
				turnToShoot = false;
			}
		}
		else if(rotationProgress > rotationTarget)
		{
			rotationProgress -= rotationSpeed * timePortion;
			if(rotationProgress < rotationTarget)
			{
				rotationProgress = rotationTarget;
				
				turnToShoot = false;
			}
		}
		
		//salto rotation
		if(saltoMode == true || saltoProgress > 0.001f || saltoProgress < -0.001f)
		{
			saltoProgress -= saltoSpeed * timePortion;
			if(saltoProgress > 1.0f)
			{
				if(saltoMode == false)
				{
					saltoProgress = 0.0f;
				}
				else
				{
					saltoProgress++;
				}
			}
		}
		
		if(saltoProgress > 0.001f || saltoProgress < -0.001f)
		{
			// During a salto, pitch comes from the progress (-0.25 gives -90°) and yaw is fixed at
			// ±90° by saltoDirection, overriding the steering yaw.
			transform.eulerAngles = new Vector3(saltoProgress * 360.0f, 90.0f * saltoDirection, 0);
		}
		else
		{	
			transform.eulerAngles = new Vector3(0.0f, rotationProgress * maxRotation, 0);
		}
	}
	
	/// <summary>
	/// Returns true for enemy contacts, enemy weapons and unlisted object types, and false for
	/// powerups, triggers, flames and spikes. Dead bodies return false at once.
	/// </summary>
	public override bool OnCollision(CollisionShape _collider) 
	{
		if(dead == true)
		{
			return false;
		}
	
		CollisionObject collObj = (CollisionObject)_collider.transform.GetComponent(typeof(CollisionObject));
		
		if(collObj.objectType == CollisionObject.ObjectType.ENEMY || collObj.objectType == CollisionObject.ObjectType.SHOT_ENEMY)
		{
			IEnemy enemy = (IEnemy)collObj.GetComponent(typeof(IEnemy));
			
			// Both damage values are applied on every contact; the hit effect plays only for
			// single hits above 10.
			if(enemy.damageOneTime > 10)
			{
				PlayHitEffects();
			}
			
			AddHealth(-enemy.damageOneTime, DeathType.enemy);
			AddHealth(-enemy.damagePerSecond * Time.fixedDeltaTime, DeathType.enemy);
			
			return true;
		}
		else if(collObj.objectType == CollisionObject.ObjectType.ENEMY_WEAPON)
		{
			Weapon weapon = (Weapon)collObj.GetComponent(typeof(Weapon));
			AddHealth(-weapon.damage, DeathType.weapon);
			
			PlayHitEffects();
			
			return true;
		}
		else if(collObj.objectType == CollisionObject.ObjectType.POWERUP)
		{
			Powerup powerup = (Powerup)collObj.GetComponent(typeof(Powerup));
			switch(powerup.type)
			{
				case Powerup.Type.ENERGY:
				{
					AddEnergy(powerup.amount);
					audio.PlayOneShot(sndPowerupEnergy);
					break;
				}
				case Powerup.Type.HEALTH:
				{
					AddHealth(powerup.amount, DeathType.undef);
					audio.PlayOneShot(sndPowerupHealth);
					break;
				}
				case Powerup.Type.LIFE:
				{
					break;
				}
				case Powerup.Type.WEAPON_STD:
				{
					break;
				}
				case Powerup.Type.MIRROR:
				{
					// The powerup amount becomes the seconds of inverted steering.
					mirrorMode = powerup.amount;
					break;
				}
				case Powerup.Type.ITEM:
				{
					// Buffered items only reach Game at an exit or goal; death clears them.
					items.Add(powerup.id);
					break;
				}
				case Powerup.Type.DIAMOND:
				{
					items.Add(powerup.id);
					diamonds++;
					audio.PlayOneShot(sndPowerupDiamond);
					break;
				}
				case Powerup.Type.KEY:
				{
					items.Add(powerup.id);
					keys++;
					audio.PlayOneShot(sndPowerupKey);
					break;
				}
			}
			
			return false;
		}
		else if(collObj.objectType == CollisionObject.ObjectType.TRIGGER)
		{
			Trigger trigger = (Trigger)collObj.GetComponent(typeof(Trigger));
			if(trigger != null)
			{
				trigger.OnTrigger();

				// An exit or goal commits the buffered pickups, turns the body to face the door
				// and starts the shrink. boolParam decides what IsAtLevelExit reports.
				if(trigger.type == Trigger.Type.exit || trigger.type == Trigger.Type.goal)
				{
					ClearCollectedItems(true);

					//level exit
					transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
					shrinkStart = transform.localScale.x;
					shrinkCounter = 1.0f;
					atDoor = true;
					
					pEmitterSpeed.emit = false;
					
					levelExitActive = trigger.boolParam;
				}
			}
			
			return false;
		}
		else if(collObj.objectType == CollisionObject.ObjectType.FLAME)
		{
			Flame flame = (Flame)collObj.GetComponent(typeof(Flame));
			AddHealth(-flame.GetDamage(), DeathType.flame);
			
			return false;
		}
		else if(collObj.objectType == CollisionObject.ObjectType.SPIKES || collObj.objectType == CollisionObject.ObjectType.IRONMAIDEN)
		{
			ISpikes spikes = (ISpikes)collObj.GetComponent(typeof(ISpikes));
			// Spikes deal their dps per second of contact; a one-hit trap deals it once.
			AddHealth(-spikes.dps * ((spikes is TriggerTrap && ((TriggerTrap)spikes).OneHitDamage) ? 1.0f : Time.fixedDeltaTime), collObj.objectType == CollisionObject.ObjectType.SPIKES ? DeathType.spikes : DeathType.ironmaiden);
			
			// On death, only SPIKES keep the head attached for later steps; an iron maiden places
			// and rotates it once.
			if(dead)
			{
				if(collObj.objectType == CollisionObject.ObjectType.SPIKES)
				{
					spikesAttached = spikes;
				}
				
				transform.position = spikes.GetDeathPosition(transform.position);
				transform.eulerAngles = spikes.GetDeathRotation();
				
				animQueue.StopAnimation();
				
				//stop spike animation in case of spike trap
				SpikeTrap spiketrap = (SpikeTrap)collObj.GetComponent(typeof(SpikeTrap));
				if(spiketrap != null)
				{
					spiketrap.StopAnimation();
				}
			}
			else
			{
				// A trap the body survives plays hit effects and is told it hit.
				TriggerTrap triggerTrap = (TriggerTrap)collObj.GetComponent(typeof(TriggerTrap));
				
				PlayHitEffects();
				
				if(triggerTrap != null)
				{
					triggerTrap.OnHit();
				}
			}
			
			return false;
		}
		
		return true;
	}
	
	public override bool OnEvade(CollisionShape _collider, Vector2 _evadeVector)
	{
		// A null collider returns true right away. Shapes without a CollisionObject, or with
		// bounce off, return false and leave the body alone.
		if(_collider != null)
		{
			CollisionObject collObj = (CollisionObject)_collider.transform.GetComponent(typeof(CollisionObject));
			if(collObj == null || collObj.bounce == false)
			{
				return false;
			}

			// A push whose normalized y is above 0.5 (a surface within 60° of straight up) counts
			// as a landing and starts a new bounce.
			if(_evadeVector.normalized.y > 0.5f)
			{
				lastWallJump = 0;
				
				if(jump == true)
				{
					jumpStage = 1;
				}
				else if(dribble == true)
				{
					jumpStage = 2;
				}
				else
				{
					jumpStage = 0;
				}
				
				dir.y = jumpSpeed[jumpStage];
				
				pos.x += _evadeVector.x;
				pos.y += _evadeVector.y;
				// Steering beyond the dead zone launches sideways at the stage's full jumpSpeedH
				// in the steering direction. A salto starts only on a jump-stage bounce.
				if(Mathf.Abs(steering) > minAccelerationForJump)
				{
					dir.x = jumpSpeedH[jumpStage] * Mathf.Abs(steering) / steering;
					
					saltoMode = (jumpStage == 1);
					saltoDirection = -Mathf.Abs(steering) / steering;
				}
				else
				{
					dir.x = 0;
					
					rotationTarget = 0;
					
					saltoMode = false;
					saltoProgress = 0;
				}
				
				if(saltoMode == false)
				{
					saltoProgress = 0;
				}
				
				if(jumpStage == 1)
				{
					audio.PlayOneShot(saltoMode ? sndJump[2] : sndJump[1]);
				}
				else
				{
					audio.PlayOneShot(sndJump[0]);
				}
				
				// The jump animation and ground pause start only when no salto is spinning and no
				// pause is already running.
				if(saltoMode == false && Mathf.Abs(saltoProgress) < 0.001f && activeGroundTime < 0.0f)
				{
					animQueue.AddAnimation("jump", false);
					animQueue.AddAnimation("fly", true);
					activeGroundTime = groundTime[jumpStage];
				}
				
				//move up - if platform is also moving
				dir.y += collObj.bounceFactor.y;
			}
			else
			{
				// For side or ceiling pushes, the body is moved out now, and the reflection is
				// left for the next FixedUpdate.
				pos.x += _evadeVector.x;
				pos.y += _evadeVector.y;
				
				evade += _evadeVector;
				
				collision = true;
				collisionRebound = collObj.rebound;
				
				//handle other direction
				if(Mathf.Abs(_evadeVector.x) > 0.0f)
				{
					// A bounce factor is taken only for the axes on which the push is nonzero.
					bounce.x = collObj.bounceFactor.x;
				}
				if(Mathf.Abs(_evadeVector.y) > 0.0f)
				{
					bounce.y = collObj.bounceFactor.y;
				}
			}
			
			//move additional with ferry
			IFerry ferry = (IFerry)_collider.GetComponent(typeof(IFerry));
			if(ferry != null)
			{
				// The body is carried with a ferry on each axis where the push and the ferry move
				// the same way. The carry is at least 0.1 in size, and for x only when horizontal
				// motion dominates. Example: ferry.movement.y 0.03 with an upward push adds 0.1 to
				// pos.y.
				if((_evadeVector.x > 0.0f && ferry.movement.x > 0.0f) || (_evadeVector.x < 0.0f && ferry.movement.x < 0.0f))
				{
					float corMove = ferry.movement.x;
					
					if(Mathf.Abs(ferry.movement.x) > Mathf.Abs(ferry.movement.y))
					{
						if(Mathf.Abs(ferry.movement.x) < 0.1f)
						{
							corMove = (ferry.movement.x < 0.0f) ? -0.1f : 0.1f;
						}
					}
					
					pos.x += corMove;
				}
				if((_evadeVector.y > 0.0f && ferry.movement.y > 0.0f) || (_evadeVector.y < 0.0f && ferry.movement.y < 0.0f))
				{
					float corMove = ferry.movement.y;
					
					if(Mathf.Abs(ferry.movement.y) < 0.1f)
					{
						corMove = (ferry.movement.y < 0.0f) ? -0.1f : 0.1f;
					}
					
					pos.y += corMove;
				}
			}
	
			transform.position = pos;
		}
		return true;
	}
	
	public int GetJumpStage()
	{
		return jumpStage;
	}
	
	public void SetLevelActive(bool _active)
	{
		levelActive = _active;
	}
	
	public void SetDeathLevel(float _deathLevel)
	{
		deathLevel = _deathLevel;
	}
	
	public void SetStartPosition(Transform _obj)
	{
		// Resets health, energy, position (with z set to depth), velocity and death state for a
		// fresh start at _obj.
		health = healthStart;
		energy = energyStart;
		
		transform.position = _obj.position;
		startPos = _obj.position;
		startPos.z = depth;
		pos = startPos;
		dir = new Vector2(0, 0);
		
		dead = false;
		spikesAttached = null;
		particlesBleedingDeath.Stop();
		
		Show(true);
		
		levelExitActive = false;
	}
	
	public void Shoot()
	{
		if(dead)
		{
			return;
		}
	
		// The first ShotData matching activeShotType is used. If it costs more than the current
		// energy, nothing is fired.
		GameObject shot = null;
		ShotData data = null;
		
		//search shot
		for(int i = 0; i < shots.Length; i++)
		{
			//mode
			if(shots[i].type == activeShotType)
			{
				data = shots[i];
				
				if(data.costs <= energy)
				{
					shot = (GameObject)GameObject.Instantiate(shots[i].prefab);
				}
				
				break;
			}
		}
		
		//create
		if(shot != null)
		{
			shot.transform.position = transform.position;
			
			Shot s = (Shot)shot.GetComponent(typeof(Shot));
			if(s != null)
			{
				s.Init(lastDirection);
			}
		
			//animation
			animQueue.AddAnimation("attack", false);
					
			//rotation
			turnToShoot = true;
			// Turns the body toward the shot direction even without steering; FixedUpdate keeps
			// this target until it is reached.
			rotationTarget = lastDirection;
			
			//costs
			AddEnergy(-data.costs);
			
			//sound
			audio.PlayOneShot(data.sound);
		}
	}
	
	//NOTE: set to public for debugging
	public void AddHealth(float _value, DeathType _type)
	{
		// Health is clamped to the range 0 to 100.
		health += _value;
		
		if(health > 100.0f)
		{
			health = 100.0f;
		}
		
		// Only the first call reaching zero or less calls OnDeath.
		if(health <= 0.0f)
		{
			health = 0.0f;
			if(!dead)
			{
				OnDeath(_type);
			}
		}
	}
	
	//NOTE: set to public for debugging
	public void AddEnergy(float _value)
	{
		// Energy is clamped to the range 0 to 100; for example, 30 plus -50 gives 0.
		energy += _value;
		
		if(energy > 100.0f)
		{
			energy = 100.0f;
		}
		
		if(energy <= 0.0f)
		{
			energy = 0.0f;
		}
	}
	
	public void OnDeath(DeathType _type)
	{
		// Starts the restart countdown that FixedUpdate counts down, and discards uncommitted
		// pickups.
		deathRestartCounter = deathRestartTime;
		dead = true;
		
		pEmitterSpeed.emit = false;
		
		ClearCollectedItems(false);
		
		Game.atmoPlayer.PlayOneShot(sndDeathLaugh);
		
		deathFadeCounter = 1.0f;
		
		switch(_type)
		{
			case DeathType.flame:
			{
				transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
				
				particlesFlameDeath.Emit();
				pEmitterSpeed.emit = false;
				
				ShowModel(false);
				
				if(sndDeathFlame != null)
				{
					audio.PlayOneShot(sndDeathFlame);
				}
				
				break;
			}
			case DeathType.spikes:
			{
				// A spike death keeps the model visible, because the head stays on the pole; flame
				// and default deaths hide it.
				transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
				
				particlesBleedingDeath.Emit();
				pEmitterSpeed.emit = false;
				
				if(sndDeathSpikes != null)
				{
					audio.PlayOneShot(sndDeathSpikes);
				}
				
				break;
			}
			default:
			{
				transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
				
				particlesExplodeDeath.Emit();
				pEmitterSpeed.emit = false;
				
				ShowModel(false);
				
				if(sndDeathStd != null)
				{
					audio.PlayOneShot(sndDeathStd);
				}
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns pos, which already includes the push from OnEvade, instead of the proposed position.
	/// </summary>
	public override Vector3 OnSetEvadePosition(Vector3 _newPosition)
	{
		return pos;
	}
	
	private void ShowModel(bool _show)
	{
		//hide all child meshes
		foreach(GameObject part in modelParts)
		{
			part.renderer.enabled = _show;
		}
	}
	
	void ClearCollectedItems(bool _commit)
	{
		// Commit hands the buffered pickups to Game; both paths then clear the buffers.
		if(_commit)
		{
			Game.AddDiamonds(diamonds);
			Game.AddKeys(keys);
			
			foreach(string item in items)
			{
				Game.AddItem(item);
			}
			
			foreach(string trigger in triggers)
			{
				Game.SetTriggerID(trigger);
			}
		}
		
		diamonds = 0;
		keys = 0;
		items.Clear();
		triggers.Clear();
	}
	
	public void AddTriggerID(string _id)
	{
		// Buffered like items, and only committed to Game at an exit or goal.
		triggers.Add(_id);
	}
	
	public bool HasItem(string _item)
	{
		return items.Contains(_item);
	}
	
	//test function for dynamic collectables
	public void AddDiamonds(int _amount)
	{
		diamonds += _amount;
	}
	
	public void SetJump(bool _active)
	{
		jump = _active;
	}
	
	public void SetDribble(bool _active)
	{
		dribble = _active;
	}
	
	private void PlayHitEffects()
	{
		if(sndHit != null)
		{
			audio.PlayOneShot(sndHit);
		}
		
		particlesHit.Emit();
	}
	
	public bool IsAtLevelExit()
	{
		return levelExitActive;
	}
	
	public bool IsAtDoor()
	{
		// True only while shrinking; it becomes false once the shrink ends, even though atDoor
		// stays set.
		return shrinkCounter > 0.0f;
	}
}
