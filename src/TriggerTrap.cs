/*
 * Runs a trap cycle: idle, delay, activated, cooldown, returnToIdle, then idle again. OnHit starts
 * the cycle from idle, and FixedUpdate advances it only while the game is playing, not paused and
 * the player alive. On activation, the collision box switches to the trap size and centre and
 * becomes spikes or iron-maiden damage. After damageTime, collision is ignored until cooldown ends
 * and the open or down animation plays. Once that animation stops, the original box, the TRIGGER
 * type and collision are restored.
 */
using UnityEngine;

[RequireComponent(typeof (AudioSource))]

public class TriggerTrap : ISpikes 
{
	public enum TrapState
	{
		idle,
		delay,
		activated,
		cooldown,
		returnToIdle,
	}
		
	public enum TrapType
	{
		spikes,
		ironMaiden,
		trap,
	}
	public TrapType trapType;

	public bool OneHitDamage;
	
	public Vector2 sizeTrap;
	public Vector2 centerTrap;

	public AudioClip soundOpen;
	public AudioClip soundClose;
	
	CollisionObject collision;
	GameObject model;
	
	TrapState state;
	float counter;
	
	Vector2 sizeTrapOrg;
	/// <summary>
	/// Captured from the collision object in Start so returnToIdle can restore the resting box.
	/// </summary>
	Vector2 centerTrapOrg;

	float damageCounter;

	public float delay = 0.2f;
	/// <summary>
	/// With the default -1, the activated and cooldown phases never end by time; a trap stays in
	/// them until OnHit moves it.
	/// </summary>
	public float cooldown = -1.0f;
	public float damageTime = -1.0f;
	
	// Use this for initialization
	void Start () 
	{
		model = transform.FindChild("model").gameObject;
		if( model == null )
			{ Debug.LogError( "SpikeTrap model not found!" ); }
		
		collision = (CollisionObject)transform.GetComponent( typeof(CollisionObject) );
		
		sizeTrapOrg = collision.size;
		centerTrapOrg = collision.center;
		
		switch( trapType ) 
		{
			case TrapType.spikes:
				model.animation.Play( "idledown" );
				break;

			case TrapType.ironMaiden:
			default:
				model.animation.Play( "idle_opened" );
				break;
		}
	}
	
	void FixedUpdate()
	{
		// Pausing or leaving play state freezes every counter and state.
		if( Game.GetPumpkin().dead || Game.GetState() != Game.State.play || Game.paused ) 
			return;
		
		if( state == TrapState.delay )
		{
			counter -= Time.fixedDeltaTime;
			// The test is strict: with the default 0.2 delay and a 0.02 step, activation comes
			// after about ten steps.
			if( counter < 0.0f )
			{
				state = TrapState.activated;

				collision.size = sizeTrap;
				collision.center = centerTrap;
				
				// The counter is reloaded with damageTime for the activated phase.
				counter = damageTime;
				
				switch( trapType ) 
				{
					case TrapType.spikes:
						model.animation.Play( "up" );
						collision.objectType = CollisionObject.ObjectType.SPIKES;
						
						if( audio != null && soundClose != null )
							{ audio.PlayOneShot( soundClose ); }
						break;

					case TrapType.ironMaiden:
					default:
						collision.objectType = CollisionObject.ObjectType.IRONMAIDEN;
						break;
				}
				
				collision.size = sizeTrap;
				collision.center = centerTrap;
			}
		}
		else if( state == TrapState.activated )
		{
			if( damageTime > 0.0f )
			{
				counter -= Time.fixedDeltaTime;
				if( counter < 0.0f )
				{
					// Ignoring collision ends the damage window before cooldown starts.
					collision.ignoreCollision = true;

					counter = cooldown;
					state = TrapState.cooldown;
				}
			}
		}
		else if( state == TrapState.cooldown )
		{
			if( cooldown > 0.0f )
			{
				counter -= Time.fixedDeltaTime;
				if( counter < 0.0f )
				{
					state = TrapState.returnToIdle;

					if( audio != null && soundOpen != null )
						{ audio.PlayOneShot( soundOpen ); }
					
					switch( trapType ) 
					{
						case TrapType.spikes:
							model.animation.Play( "down" );
							break;

						case TrapType.ironMaiden:
						default:
							model.animation.Play( "open" );
							break;
					}
				}
			}
		}
		else if( state == TrapState.returnToIdle )
		{
			// Waits for the open or down animation to finish before the trap can be hit again.
			if( model.animation.isPlaying == false )
			{
				state = TrapState.idle;
			
				collision.size = sizeTrapOrg;
				collision.center = centerTrapOrg;
				collision.objectType = CollisionObject.ObjectType.TRIGGER;
				collision.ignoreCollision = false;
			}
		}
	}
	
	/// <summary>
	/// Only idle and activated react. From idle, spikes start silently while other types close with
	/// a sound, then the delay begins. While activated, spikes replay idleup, the trap type jumps
	/// straight to cooldown, and OneHitDamage stops further collisions.
	/// </summary>
	public void OnHit()
	{
		if( state == TrapState.activated )
		{
			switch( trapType ) 
			{
				case TrapType.spikes:
					model.animation.Play( "idleup" );
					break;

				case TrapType.trap:
					collision.ignoreCollision = true;
					counter = cooldown;
					state = TrapState.cooldown;
					break;
					
				default:
					break;
			}
			
			if( OneHitDamage ) {
				collision.ignoreCollision = true;
			}
		}
		else if( state == TrapState.idle )
		{
			switch( trapType ) 
			{
				case TrapType.spikes:
					break;

				case TrapType.ironMaiden:
				default:
					model.animation.Play( "close" );

					if( audio != null && soundClose != null )
						{ audio.PlayOneShot( soundClose ); }
					break;
			}
				
			state = TrapState.delay;
			counter = delay;
		}
	}
}
