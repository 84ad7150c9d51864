/*
 * Applies a level change when a Trigger activates it: toggling collision, showing or hiding
 * renderers, destroying the object or granting diamonds. OnTrigger either plays the animation and
 * starts the effect at once, or, with a positive delay, leaves both to the FixedUpdate countdown.
 * When an animation runs and effectAfterAnimation is set, FixedUpdate waits for it to stop plus
 * camWaitAfterAnimation before calling StartEffect. StartEffect reports triggerID to Game and
 * stores it on the player, and Start replays the effect without particles for ids Game already
 * records. IsActive derives an on/off state from the type and the triggered flag.
 */
using UnityEngine;

public class TriggerTarget : ICollisionCallback 
{
	public string triggerID;
	
	public enum Type
	{
		collisionOn,
		collisionOff,
		destroy,
		move,
		animation,
		show,
		hide,
		activate,
		treasure,
	}
	public Type type;
	
	public GameObject animatedObject;
	public string animationToPlay;
	public string animationToPlayFast;
	public string initialAnimation;
	/// <summary>
	/// When true and an animation started, the effect waits until the animation has stopped.
	/// </summary>
	public bool effectAfterAnimation = true;
	
	public float delay;
	public GameObject prefeabParticleEffect;
	
	public AudioClip soundOnAnimation;
	public AudioClip soundOnParticle;
	
	public int amount;
	/// <summary>
	/// Seconds counted down in place after the animation stops; the field is consumed and not
	/// reset.
	/// </summary>
	public float camWaitAfterAnimation = 0.5f;
	
	bool triggered = false;
	/// <summary>
	/// Set by StartEffect so the post-animation check in FixedUpdate runs the effect only once.
	/// </summary>
	bool triggerEffectDone = false;
	
	bool animationStarted = false;
	
	float counter;
	/// <summary>
	/// Together with counter, drives the delayed start that OnTrigger sets up.
	/// </summary>
	bool executeAfterCounter;
	
	CollisionObject collision;
	
	void Start()
	{
		collision = (CollisionObject)GetComponent( typeof(CollisionObject) );
		
		// The initial animation plays for every type, before the pre-trigger state is set.
		if( animatedObject != null && animatedObject.animation != null && initialAnimation.Length > 0 )
			{ animatedObject.animation.Play( initialAnimation ); }
		
		// modify level on start game depending on TriggerTarget type
		switch( type )
		{
			// Types that reveal or enable something start in the opposite state: collisionOn
			// starts with collision ignored, and show starts hidden with collision ignored.
			case Type.collisionOn:
				if( collision != null )
					{ collision.ignoreCollision = true; }
				break;
				
			case Type.show:
				ShowModel( false );
				if( collision != null )
					{ collision.ignoreCollision = true; }
				break;
		}
		
		// check if trigger was allready triggered and immeaditally execute effect if neccessary
		if( 
			triggerID != null && triggerID.Length > 0 &&
			Game.GetLevelData() != null && 
			Game.WasTriggerSet( triggerID ) == true
		) {
			// Restoring an earlier activation skips the particle and its sound but still applies
			// the type's effect, reports to Game and stores the id again.
			StartEffect( false );
			triggered = true;
		}
	}
	
	void FixedUpdate()
	{
		// Delay countdown, e.g. delay 0.5 with a 0.02 fixed step reaches zero after about 25
		// steps; this then repeats the immediate branch of OnTrigger.
		if( executeAfterCounter == true && counter > 0 )
		{
			counter -= Time.fixedDeltaTime;
			if( counter <= 0.0f )
			{
				executeAfterCounter = false;
				
				// now play the animation
				if( animatedObject != null && animatedObject.animation != null && animationToPlay.Length > 0 )
				{
					animatedObject.animation.Play( animationToPlay );
					animationStarted = true;

					if( audio != null && soundOnAnimation != null )
						{ audio.PlayOneShot( soundOnAnimation ); }
				}
				
				// check if we are setting the effect
				if( animationStarted == false || effectAfterAnimation == false )
				{
					StartEffect( true );
				}
			}
		}

		// animatedObject is non-null here because animationStarted is only set when it exists.
		// E.g. camWaitAfterAnimation 0.5 with a 0.02 step fires the effect about 26 steps after
		// the animation stops.
		if( triggerEffectDone == false && animationStarted == true && animatedObject.animation.isPlaying == false )
		{
			if( camWaitAfterAnimation < 0.0f ) {
				StartEffect( true );
			}
			else {
				camWaitAfterAnimation -= Time.fixedDeltaTime;
			}
		}
	}
	
	public void OnTrigger( Trigger _trigger, string _stringParam, float _floatParam, int _intParam, bool _boolParam )
	{
		// A positive delay postpones both the animation and the effect; only the triggered flag
		// below is set now.
		if( delay > 0.0f )
		{
			counter = delay;
			executeAfterCounter = true;
		}
		else
		{
			// play the animation
			if( animatedObject != null && animatedObject.animation != null && animationToPlay.Length > 0 )
			{
				animatedObject.animation.Play( animationToPlay );
				animationStarted = true;

				if( audio != null && soundOnAnimation != null )
					{ audio.PlayOneShot( soundOnAnimation ); }
			}

			// check if we are setting the effect
			if( animationStarted == false || effectAfterAnimation == false )
			{
				StartEffect( true );
			}
		}
		
		// Set at once even when delayed, so IsActive changes before the effect is visible.
		triggered = true;
	}
	
	void StartEffect( bool _full )
	{
		// start the effect
		if( prefeabParticleEffect != null && _full == true )
		{
			GameObject go = (GameObject)Object.Instantiate( prefeabParticleEffect );
			go.transform.position = transform.position;

			if( audio != null && soundOnParticle != null )
				{ audio.PlayOneShot( soundOnParticle ); }
		}
		
		switch( type ) 
		{
			case Type.destroy:
				MarkToDestroy();
				break;

			case Type.collisionOn:
			case Type.collisionOff:
				if( collision != null )
					{ collision.ignoreCollision = (type == Type.collisionOn) ? false : true; }
				break;
				
			case Type.show:
			case Type.hide:
				// show enables renderers and collision, hide disables both.
				ShowModel( (type == Type.show) ? true : false );
				if( collision != null )
					{ collision.ignoreCollision = (type == Type.show) ? false : true; }
				break;
				
			case Type.treasure:
				Game.GetPumpkin().AddDiamonds( amount );
				break;
				
			default:
				break;
		}
		
		triggerEffectDone = true;
		// Game.OnTrigger is called on every effect, while only a non-empty id is stored on the
		// player.
		Game.OnTrigger( triggerID );
		if( triggerID != null && triggerID.Length > 0 ) 
			{ Game.GetPumpkin().AddTriggerID( triggerID ); }
	}
	
	public override bool OnCollision( CollisionShape _collider ) 
	{
		return false;
	}
	
	public override bool OnEvade( CollisionShape _collider, Vector2 _evadeVector ) 
	{
		return true;
	}
	
	public override Vector3 OnSetEvadePosition( Vector3 _newPosition ) 
	{
		return _newPosition;
	}
	
	/// <summary>
	/// collisionOn, show and activate become active once triggered; collisionOff and hide are
	/// active until triggered; every other type always reports true.
	/// </summary>
	public bool IsActive()
	{
		switch( type ) 
		{
			case Type.collisionOn:
			case Type.show:
				return triggered;
			
			case Type.collisionOff:
			case Type.hide:
				return !triggered;
				
			case Type.activate:
				return triggered;
				
			default:
				return true;
		}
		
	}
	
	/// <summary>
	/// Toggles only the Renderers that ToolFunctions.CollectChildObjects returns for this object;
	/// collision is handled by the callers.
	/// </summary>
	void ShowModel( bool _show )
	{
		System.Collections.Generic.List<Renderer> renderers = ToolFunctions.CollectChildObjects<Renderer>( gameObject );
		foreach( Renderer renderer in renderers )
		{
			renderer.enabled = _show;
		}
	}
}
