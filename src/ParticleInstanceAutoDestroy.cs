/*
 * Destroys its GameObject once its ParticleSystem is missing or done. Normally that is when
 * IsAlive turns false; in strokeMode it is when the system has stopped playing and has no
 * particles left.
 */
using UnityEngine;

public class ParticleInstanceAutoDestroy : MonoBehaviour 
{
	public bool strokeMode = false;

    void Update()
    {
		ParticleSystem ps = (ParticleSystem)gameObject.GetComponent(typeof(ParticleSystem));

		if( !strokeMode )
		{
			if( ps == null || !ps.IsAlive() )
			{
				GameObject.Destroy( gameObject );
			}
		}
		
		if( strokeMode )
		{
			if( ps == null || (!ps.isPlaying && ps.particleCount == 0))
			{
				GameObject.Destroy( gameObject );
			}
		}
    }
}
