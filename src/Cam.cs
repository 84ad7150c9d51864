/*
 * A singleton camera that follows a target in the xy plane and uses its z as the zoom distance.
 * Static setters switch among three modes: pumpkinTarget follows the pumpkin plus pumpkinOffset,
 * triggerTarget follows a given object, and fixedTarget holds a set position and skips Update.
 * Each frame the target is projected to screen space, and its offset from the screen center,
 * scaled to -1..1, picks a pan speed per axis. z eases toward a distance chosen from the trigger,
 * the level exit or the jump stage.
 */
using UnityEngine;

public class Cam : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake; every static method below goes through it, so none of them may run before
    /// Awake.
    /// </summary>
    [HideInInspector]public static Cam   instance;
    private Pumpkin     pumpkin;
    private float       speed;
    private float       distance;
    private float       targetDistance;
    private bool        move;
    private GameObject  triggerTarget;
    private float       triggerDistance;

    private Mode mode = Mode.fixedTarget;
    
    public float zoomSpeed;
    public float moveSpeedMin;
    public float moveSpeedMax;
    public float moveSpeedLevelExit = 10f;

    public float[] distances = new float[3];
    
    public float distanceLevelExit;
    
    public Vector2 rectMinSpeed;
    public Vector2 rectMaxSpeed;
    public Vector3 pumpkinOffset;

    public enum Mode
    {
        pumpkinTarget,
        triggerTarget,
        fixedTarget,
    }


    public void Awake()
    {
        instance = this;
        GameObject.DontDestroyOnLoad( this );
        distance = distances[0];
    }

    public void Update()
    {
        Vector2 target;

        // target position in screen space
        if (instance.mode == Mode.triggerTarget)
        {
            target = Game.WorldToScreenPoint(instance.triggerTarget.transform.position);
        }
        else if (instance.mode == Mode.pumpkinTarget)
        {
            target = Game.WorldToScreenPoint(pumpkin.transform.position + pumpkinOffset);
        }
        else
        {
            return;
        }
        
        Vector2 move;
        float x     = instance.transform.position.x;
        float y     = instance.transform.position.y;

        // In stereo the horizontal span used for scaling is twice screenWidth.
        float width = Game.IsStereo ? 2.0f * Game.screenWidth : Game.screenWidth;

        // This is the offset from the screen center, scaled so the edges are -1 and 1: with a
        // width of 800, a target at x=600 gives move.x 0.5.
        move.x = (target.x - width * 0.5f) / ((width) * 0.5f);
        move.y = (target.y - Game.screenHeight * 0.5f) / ((Game.screenHeight) * 0.5f);

        // Inside the rectMinSpeed dead zone the camera does not pan on this axis.
        if ( Mathf.Abs( move.x ) > rectMinSpeed.x )
        {
            float speed;

            // Beyond rectMaxSpeed on either side the speed is capped at moveSpeedMax. Between the
            // two limits it rises linearly: with min 0.2, max 0.6 and move.x 0.4 it lies halfway
            // between moveSpeedMin and moveSpeedMax.
            if ( move.x > rectMaxSpeed.x )
                speed = moveSpeedMax;
            else if ( move.x < -rectMaxSpeed.x )
                speed = moveSpeedMax;
            else
                speed = moveSpeedMin + ( moveSpeedMax - moveSpeedMin ) * ( ( Mathf.Abs(move.x) - rectMinSpeed.x ) / ( rectMaxSpeed.x - rectMinSpeed.x ) );

            // Abs(move.x)/move.x is the sign of the offset, so the camera pans toward the target.
            // move.x cannot be 0 here while rectMinSpeed.x is zero or more.
            x += speed * Time.deltaTime * ( Mathf.Abs( move.x ) / move.x );
        }

        if ( Mathf.Abs( move.y ) > rectMinSpeed.y )
        {
            float speed;

            if ( move.y > rectMaxSpeed.y )
                speed = moveSpeedMax;
            else if ( move.y < -rectMaxSpeed.y )
                speed = moveSpeedMax;
            else
                speed = moveSpeedMin + ( moveSpeedMax - moveSpeedMin ) * ( ( Mathf.Abs(move.y) - rectMinSpeed.y ) / ( rectMaxSpeed.y - rectMinSpeed.y ) );

            // The sign is flipped for y, so a positive move.y lowers the camera's y.
            y += -speed * Time.deltaTime * ( Mathf.Abs( move.y ) / move.y );
        }

        // A trigger distance takes precedence, then the level-exit distance, then distances
        // indexed by jump stage. GetJumpStage must return a valid index into distances.
        if(triggerTarget != null)
            targetDistance = triggerDistance;
        else if(pumpkin.IsAtLevelExit())
            targetDistance	= distanceLevelExit;
        else
            targetDistance	= distances[pumpkin.GetJumpStage()];

        // The zoom steps toward the target at zoomSpeed, or at moveSpeedLevelExit at the level
        // exit, and is clamped so it never overshoots.
        if(targetDistance < distance)
        {
            if(pumpkin.IsAtLevelExit())
                distance	-= moveSpeedLevelExit * Time.deltaTime;        
            else
                distance	-= zoomSpeed       * Time.deltaTime;

            if(distance < targetDistance)
                distance 	= targetDistance;
        }
        else if(targetDistance > distance)
        {
            if(pumpkin.IsAtLevelExit())
                distance	+= moveSpeedLevelExit * Time.deltaTime;        
            else
                distance	+= zoomSpeed       * Time.deltaTime;

            if(distance > targetDistance)
                distance 	= targetDistance;
        }

        instance.transform.position	= new Vector3(x,y,distance);
    }

    /// <summary>
    /// Snaps the camera onto the pumpkin's x and y plus the offset, at distances[0]. Update reads
    /// pumpkin in both follow modes, so this must run before either is used.
    /// </summary>
    public static void SetPumpkin( Pumpkin _pumpkin )
    {
        instance.pumpkin				    = _pumpkin;		
        instance.distance				    = instance.distances[0];
        instance.targetDistance		        = instance.distance;
        instance.transform.position	        = new Vector3(instance.pumpkin.transform.position.x + instance.pumpkinOffset.x, instance.pumpkin.transform.position.y + instance.pumpkinOffset.y, instance.distance);
        instance.transform.rotation         = Quaternion.identity;

        instance.mode = Mode.pumpkinTarget;
    }
    
    /// <summary>
    /// Switches to following _target; Update then eases the zoom to the given distance until
    /// ResetTriggerTarget returns to the pumpkin.
    /// </summary>
    public static void SetTriggerTarget(GameObject _caller, GameObject _target, float distance)
    {
        instance.triggerTarget              = _target;
        instance.triggerDistance            = distance;
        instance.mode                       = Mode.triggerTarget;
        
        instance.transform.rotation         = Quaternion.identity;
    }

    public static void ResetTriggerTarget()
    {
        instance.triggerTarget              = null;
        instance.mode                       = Mode.pumpkinTarget;
    }

    public static void SetFixedPosition(Vector3 _pos)
    {
        instance.mode = Mode.fixedTarget;
        instance.transform.position = _pos;
    }

    /// <summary>
    /// Unlike the Vector3 overload, this one also copies the rotation.
    /// </summary>
    public static void SetFixedPosition(Transform _pos)
    {
        instance.mode = Mode.fixedTarget;
        instance.transform.position = _pos.position;
        instance.transform.rotation = _pos.rotation;
    }
}
