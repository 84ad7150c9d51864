using UnityEngine;

/// <summary>
/// An enemy that waits facing yaw 180 until the pumpkin comes within detectionRange. It then runs,
/// loops the hunt sound and chases the pumpkin in a straight line while turning its model toward
/// the pumpkin's side. When the pumpkin dies it goes back to idle, stops its audio and stays where
/// it is, ready to detect again.
/// </summary>
public class Ghost : IEnemy
{
    public float detectionRange;
    public float speed;
    public Transform transModel;
    public float turnSpeed;
    
    public AudioClip sndHunt;
    
    bool playerDetected = false;

    float actRotation;
    float targetRotation;
    
	private void Start ()
    {
        transModel.eulerAngles = new Vector3( 0, 180f, 0 );
        actRotation = 180f;
        targetRotation = 180f;
	}

    private void FixedUpdate()
    {
        if (Game.GetState() != Game.State.play || Game.paused)
        {
            return;
        }

        if (Game.GetPumpkin() == null)
        {
            return;
        }
        
        Vector3 distance = Game.GetPumpkin().transform.position - transform.position;

        if(!playerDetected)
        {
            if (!Game.GetPumpkin().dead)
            {
                // The per-axis checks only reject early; the magnitude test decides, so the
                // detection zone is a sphere of radius detectionRange.
                if (Mathf.Abs(distance.x) < detectionRange &&
                    Mathf.Abs(distance.y) < detectionRange &&
				    distance.magnitude < detectionRange )
                {
                    //detected
                    playerDetected = true;
                    transModel.animation.CrossFade("run", 0.2f);
					
					if(audio != null && sndHunt != null)
					{
						audio.clip = sndHunt;
						audio.loop = true;
						audio.Play();
					}
                }
            }
        }
        else if(Game.GetPumpkin().dead)
        {
            transModel.animation.CrossFade("idle", 0.2f);
            playerDetected = false;
            if(audio != null)
            {
                audio.Stop();
            }
        }

        if (playerDetected)
        {
            // move

            transform.position += Time.fixedDeltaTime * speed * distance.normalized;

            // turn
            targetRotation = (distance.x < 0) ? 270f : 90f;

            if(actRotation < targetRotation)
            {
                actRotation += Time.fixedDeltaTime * turnSpeed;
                if(actRotation > targetRotation)
                {
                    actRotation = targetRotation;
                }

                transModel.eulerAngles = new Vector3( 0, actRotation, 0 );                        
            }
            else if(actRotation > targetRotation)
            {
                actRotation -= Time.fixedDeltaTime * turnSpeed;
                if(actRotation < targetRotation)
                {
                    actRotation = targetRotation;
                }

				transModel.eulerAngles = new Vector3( 0, actRotation, 0 );                        
            }
        }
    }
}
