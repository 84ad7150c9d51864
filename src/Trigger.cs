/*
 * Fires a level event when OnTrigger is called and the player is alive and holds every needed
 * item. It plays its own animation, particle and sound, marks itself triggered, then acts by type:
 * an exit loads a level, a goal completes the section, a trap calls the TriggerTrap on the same
 * object, and a plain trigger activates a TriggerTarget. That activation happens at once, or, when
 * moveCamToTarget is set, is handed to Game.ShowTrigger; OnCamAtTarget later activates the target
 * found by name. Start gives unnamed triggers a generated id and disables once-only triggers that
 * Game already records as set.
 */
using UnityEngine;

public class Trigger : ICollisionCallback 
{
	public string id;
	public string triggerTarget;
	public int triggerTargetLevel;
	public bool triggered;
	
	public enum Type
	{
		undef,
		exit,
		trigger,
		goal,
		trap,
	}	
	public Type type;
	public bool triggerOnce = true;
	
	public string stringParam;
	public float floatParam;
	public int intParam;
	public bool boolParam;
	
	public bool moveCamToTarget = false;
	public float targetCamDistance = -4.0f;
	
	public string triggerAnimation = "";
	public GameObject animatedObject;
	public GameObject prefeabParticleEffect;
	
	public AudioClip sound;
	
	public string[] neededItems;
	
	private CollisionObject collision;
	private bool naturalID = false;
	
	void Start()
	{
		collision = (CollisionObject)GetComponent( typeof(CollisionObject) );
		if( collision == null )
			{ Debug.LogError( "Trigger \"" + gameObject.name + "\" no CollisionObject found" ); }

		// workaround: create natural id if neccessary
		if( Game.GetLevelData() != null )
		{
			// The generated id truncates the position toward zero, e.g. level id L3 at (12.7,
			// -4.2) gives trigger_L3_12_-4, so two unnamed triggers in the same whole-unit cell
			// share an id.
			if( id == null || id.Length == 0 )
				{ id = "trigger_" + Game.GetLevelData().id + "_" + ((int)transform.position.x) + "_" + ((int)transform.position.y); naturalID = true; }

			// A once-only trigger already recorded by Game starts triggered with collision
			// ignored, so it cannot fire again after the level reloads.
			if(
				triggerOnce == true &&
				Game.WasTriggerSet( id ) == true
			) {
				triggered = true;
				collision.ignoreCollision = true;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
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
	
	public void OnTrigger()
	{
		// Nothing happens while the player is dead, so neither the triggered flag nor the
		// collision state changes.
		if( Game.GetPumpkin().dead == true ) 
			return;
		
		// check for needed items
		foreach( string s in neededItems )
		{
			if( Game.WasItemCollected( s ) == true || Game.GetPumpkin().HasItem( s ) == true )
				continue;

			// item lost
			return;
		}

		// Repeatable triggers fire on every call; once-only triggers fire only until triggered is
		// set.
		if(
			triggerOnce == false ||
			triggered == false
		) {
			// Only this object is searched here; if no TriggerTarget is found, ActivateTarget
			// falls back to a lookup by name.
			TriggerTarget target = (TriggerTarget)gameObject.GetComponent( typeof(TriggerTarget) );
			
			if( triggerAnimation.Length > 0 )
			{
				// Without an animatedObject, the animation plays on this trigger's own object.
				if( animatedObject == null )
					{ animation.Play( triggerAnimation ); }
				else
					{ animatedObject.animation.Play( triggerAnimation ); }
			}
			
			if( prefeabParticleEffect != null )
			{
				GameObject go = (GameObject)Object.Instantiate( prefeabParticleEffect );
				go.transform.position = transform.position;
			}
			
			if( audio != null && sound != null )
				{ audio.PlayOneShot( sound ); }
			
			triggered = true;
			if( triggerOnce == true ) 
			{
				collision.ignoreCollision = true;
			}
			
			switch( type )
			{
				case Type.exit:
					Game.LoadLevel( triggerTargetLevel, triggerTarget );
					break;
				
				case Type.trigger:
					if( moveCamToTarget == true )
					{
						// In the camera path, nothing is activated now; OnCamAtTarget does it
						// later.
						Game.ShowTrigger( this, triggerTarget, triggerTargetLevel, targetCamDistance );
					}
					else
					{
						ActivateTarget( target );
					}
					break;
					
				case Type.goal:
					Game.OnSectionComplete();
					break;

				case Type.trap:
					// The trap case needs a TriggerTrap component on the same object.
					TriggerTrap trap = (TriggerTrap)GetComponent( typeof(TriggerTrap) );
					trap.OnHit();
					break;
					
				default:
					break;
			}
			
			// Only generated ids are stored on the player here.
			if( id != null && id.Length > 0 && naturalID == true ) 
			{
				if( Game.GetPumpkin() != null )
					{ Game.GetPumpkin().AddTriggerID( id ); }
				else
					{ return; }
			}
		}
	}
	
	public void OnCamArrived()
	{
		
	}
	
	public void OnEffectFinished()
	{
		
	}
	
	/// <summary>
	/// With a null target, finds the GameObject named triggerTarget and takes its TriggerTarget; if
	/// either is missing an error is logged and nothing is activated. The four parameter fields are
	/// passed on to TriggerTarget.OnTrigger.
	/// </summary>
	void ActivateTarget( TriggerTarget _target )
	{
		// check for target
		if( _target == null )
		{
			GameObject go = GameObject.Find( triggerTarget );
			
			if( go == null )
			{ 
				Debug.LogError( "TriggerTarget \"" + triggerTarget + "\" not found!" );
				return;
			}

			_target = (TriggerTarget)go.GetComponent( typeof(TriggerTarget) );
		}
		
		if( _target == null )
			{ Debug.LogError( "In TriggerTarget\"" + triggerTarget + "\" no TriggerTarget found!" ); }
		else
			{ _target.OnTrigger( this, stringParam, floatParam, intParam, boolParam ); }
	}

	/// <summary>
	/// Passes null, so the target is always resolved by name here, even if this object has its own
	/// TriggerTarget.
	/// </summary>
	public void OnCamAtTarget()
	{
		ActivateTarget( null );
	}
}
