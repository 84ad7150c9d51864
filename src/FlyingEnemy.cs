/*
 * Moves a flying enemy along one of two kinds of path: a circle around a child named "center", or
 * a line between its start and a child named "target". Start builds the path from the scene, while
 * OnSpawn sets up a runtime one-way flight between given points. FixedUpdate advances the path
 * only while the game is in play and not paused. Straight flight cycles through move, turn, move,
 * turn. In oneway mode the enemy disappears with particles and MarkToDestroy on reaching an
 * endpoint.
 */
using UnityEngine;

public class FlyingEnemy : IEnemy 
{
    public enum FlyMode
    {
        straight,
        clockwise,
        anticlockwise,
        oneway,
    }

    private enum State
    {
        moveRight,
        turnToLeft,
        moveLeft,
        turnToRight,
    }

    public FlyMode      mode = FlyMode.straight;
    public Transform    visibleObject;
    public float        speed = 1f;
    public float        turnTime = 0.5f;
    public string       animationMove;
    public string       animationTurn;
    public bool         turnRotation = true;
    public GameObject   spawnParticles;
    public GameObject   disappearParticles;

    /// <summary>
    /// Used only by the two circular modes.
    /// </summary>
    private Vector3     center;
    private float       radius;
    private float       actAngel;
    
    private Vector3     leftPosition;
    private Vector3     rightPosition;
    /// <summary>
    /// A 0..1 fraction of the current move or turn. movePerSecond is speed divided by the path
    /// length, so speed is in world units per second: with speed 2 over a length of 8 it is 0.25,
    /// and each leg takes 4 seconds.
    /// </summary>
    private float       progress;
    private float       movePerSecond;
    private State       state;
    
    void Start()
    {
        // Loops the idle sound when both an AudioSource and a clip are present.
        if(audio != null)
        {
            if(soundIdle != null)            
            {
                audio.clip = soundIdle;
                audio.loop = true;
                audio.Play();
            }            
        }

        if (mode == FlyMode.clockwise || mode == FlyMode.anticlockwise)
        {
            // find connected circle target
			Transform child = transform.FindChild("center");
			
			if(child != null)
			{
				// This is the offset from the center to the enemy. Atan2 takes x before y, so the
				// angle is measured from the +y axis, which matches the Sin-for-x and Cos-for-y
				// placement in FixedUpdate.
				Vector2 centerDistance = new Vector2(transform.position.x - child.transform.position.x,transform.position.y - child.transform.position.y);
				
				center		= child.transform.position;
				// The start angle puts the enemy where it stands, seen from the center.
				actAngel	= Mathf.Atan2(centerDistance.x, centerDistance.y);
				radius		= centerDistance.magnitude;
			}

        }
        else if(mode == FlyMode.straight)
        {
			// find connected translation target
			Transform child = transform.FindChild("target");
			if(child != null)
			{
				// A target left of the start means the first leg runs left, with the enemy turned
				// to yaw 180.
				if(child.position.x < transform.position.x)
				{
					leftPosition    = child.position;
					rightPosition   = transform.position;
					
                    transform.eulerAngles	= new Vector3(0, 180f, 0);  // look left
					state					= State.moveLeft;
				}
				else
				{
					leftPosition    = transform.position;
					rightPosition   = child.position;
					
                    transform.eulerAngles	= new Vector3(0, 0, 0);  // look right
					state					= State.moveRight;
				}    
                
			}
            
            movePerSecond = speed / (leftPosition - rightPosition).magnitude;
            progress      = 0;
        }

        PlayAnimation(animationMove);
    }

    void FixedUpdate()
    {
        // Nothing advances while the game is paused or not in play, so motion resumes from where
        // it stopped.
        if (Game.GetState() != Game.State.play || Game.paused)
        {
            return;
        }

        if (mode == FlyMode.clockwise)
        {
            // The angle grows by speed × 2π per second, so speed counts laps per second: 0.5 gives
            // one lap every 2 seconds.
            actAngel += Time.fixedDeltaTime * ((speed*2f) * Mathf.PI);

            // Wrapping keeps the angle within 0..2π.
            if (actAngel > 2f * Mathf.PI)
            {
                actAngel -= 2f * Mathf.PI;
            }

            // With Sin for x and Cos for y, angle 0 is straight above the center, and a growing
            // angle moves from +y toward +x. z stays at the center's z.
            transform.position = new Vector3(center.x + Mathf.Sin(actAngel) * radius, center.y + Mathf.Cos(actAngel) * radius, center.z);
        }
        else if (mode == FlyMode.anticlockwise)
        {
            actAngel -= Time.fixedDeltaTime * ((speed * 2f) * Mathf.PI);

            if (actAngel < 0f)
            {
                actAngel += 2f * Mathf.PI;
            }
        
            transform.position = new Vector3(center.x + Mathf.Sin(actAngel) * radius, center.y + Mathf.Cos(actAngel) * radius, center.z);
        }
        else
        {
            // progress state
            if (state == State.moveLeft || state == State.moveRight)
            {
                progress += Time.fixedDeltaTime * movePerSecond;
            }
            else
            {
                // Turn states advance by 1/turnTime per second, so a turn lasts turnTime seconds
                // whatever the speed.
                progress += Time.fixedDeltaTime / turnTime;
            }

            if (progress >= 1)
            {
                // Any progress beyond 1 is dropped, and the position is snapped to the exact
                // endpoint so that errors do not build up over many legs.
                progress = 0;

                if (state == State.moveLeft)
                {
                    transform.position = leftPosition;
                
                    PlayAnimation(animationTurn);
                    
                    if( mode == FlyMode.oneway)
                    {
                        Disappear();
                    }
                    else                
                    {
                        // With turnRotation off, the turn states are skipped: the enemy reverses
                        // at once and keeps its current facing.
                        if(turnRotation)
                        {
                            state       = State.turnToRight;
                        }
                        else
                        {
                            state       = State.moveRight;
                        }
                    }
                }
                else if (state == State.turnToRight)
                {
                    transform.eulerAngles	= new Vector3(0, 0, 0);  // look right
                    PlayAnimation(animationMove);
                    state = State.moveRight;
                }
                else if (state == State.moveRight)
                {
                    transform.position = rightPosition;
					
                    PlayAnimation(animationTurn);
                    
                    if( mode == FlyMode.oneway)
                    {
                        Disappear();
                    }
                    else
                    {
                        if(turnRotation)
                        {
                            state       = State.turnToLeft;
                        }
                        else
                        {
                            state       = State.moveLeft;
                        }
                    }
                }
                else
                {
                    transform.eulerAngles   = new Vector3(0, 180f, 0);  // look left
                    PlayAnimation(animationMove);
                    state = State.moveLeft;
                }
            }
            else
            {
                // move
                if (state == State.moveLeft)
                {
                    // Progress 0 is rightPosition and 1 is leftPosition, with linear interpolation
                    // in between.
                    transform.position = leftPosition * progress + rightPosition * (1f - progress);
                }
                else if (state == State.turnToRight)
                {
                    // The yaw runs from 180 down to 0, so progress 0.25 gives 135.
                    transform.eulerAngles = new Vector3(0, 180f * (1f - progress), 0);
                }
                else if (state == State.moveRight)
                {
                    transform.position = rightPosition * progress + leftPosition * (1f - progress);
                }
                else
                {
                    // This is the turnToLeft state: the yaw runs from 0 up to 180.
                    transform.eulerAngles = new Vector3(0, 180f * progress, 0);
                }
            }
        }    
    }

    //---------------------------------------------------------------------

    private void PlayAnimation(string _animation)
    {
        // An empty name plays nothing. The animation plays on visibleObject if one is set,
        // otherwise on this object's own Animation.
        if(_animation.Length > 0)
        {
            if(visibleObject == null)
            {
                animation.Play(_animation);
            }
            else
            {
                visibleObject.animation.Play(_animation);
            }
        }        
    }

    //---------------------------------------------------------------------
    // CALLED FROM OUTSIDE
    //---------------------------------------------------------------------

    public void OnSpawn(Transform _parent, Vector3 _start, Vector3 _target)
    {
        // Turns this enemy into a one-way flyer from _start to _target under _parent. Its
        // collision is set up and registered as a dynamic shape, its facing and first state depend
        // on which side the target lies, and spawn particles are placed at the start.
        InitCollision(this);

        transform.parent    = _parent;
        transform.position  = _start;            
        mode                = FlyMode.oneway;

        Game.GetCollision().AddDynamicCollisionShape(collisionObject);

        if (_target.x < _start.x)
        {
            leftPosition    = _target;
            rightPosition   = _start;
            
            transform.eulerAngles   = new Vector3(0, 180f, 0);  // look left
            state                   = State.moveLeft;
        }
        else
        {
            leftPosition    = _start;
            rightPosition   = _target;

            transform.eulerAngles   = new Vector3(0, 0, 0);  // look right
            state                   = State.moveRight;
        }

        movePerSecond = speed / (leftPosition - rightPosition).magnitude;
        progress      = 0;

        if (spawnParticles != null)
        {
            GameObject particles = (GameObject)GameObject.Instantiate(spawnParticles);
			// The particles are parented to the level data rather than to the enemy, so destroying
			// the enemy does not take them with it.
			particles.transform.parent = Game.GetLevelData().transform;
            particles.transform.position = transform.position;
        }
    }

    //---------------------------------------------------------------------

    private void Disappear()
    {
        if (disappearParticles != null)
        {
            GameObject particles = (GameObject)GameObject.Instantiate(disappearParticles);
			particles.transform.parent = Game.GetLevelData().transform;
            particles.transform.position = transform.position;
        }

        MarkToDestroy();
    }
}
