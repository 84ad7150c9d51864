/*
 * Plays one looping ambient clip on the attached AudioSource and switches between clips. SetAtmo
 * either starts a clip at once or queues it in nextClip. Update then moves fadeCounter from -1 up
 * to 0 to fade the playing clip out, swaps in the new clip, and, if a fade-in was asked for, moves
 * the counter from 0 up to 1 to raise the volume. Each stage takes about one second.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AtmoPlayer : MonoBehaviour
{
	public float fadeTime = 1;
	private AudioClip actClip;
	private AudioClip nextClip;
	private float fadeCounter;
	private bool fade;
	
	void Start()
	{
		audio.loop = true;
		audio.volume = 1;
	}
	
	void Update()
	{
		if(nextClip != null)
		{
			// A negative counter marks the fade-out stage, and the volume follows -fadeCounter, so
			// -0.25 gives volume 0.25.
			if(fadeCounter < 0)
			{
				fadeCounter += Time.deltaTime;
				
				if(fadeCounter > 0)
				{
					audio.clip = nextClip;
					audio.Play();
					
					if(fade)
					{
						fadeCounter = 0f;
						audio.volume = 0;
					}
					else
					{
						audio.volume = 1;
						nextClip = null;
					}
				}
				else
				{
					audio.volume = -fadeCounter;
				}
			}
			else
			{
				fadeCounter += Time.deltaTime;
				
				if(fadeCounter > 1)
				{
					audio.volume = 1;
					nextClip = null;
				}
				else
				{
					audio.volume = fadeCounter;
				}
			}
		}
	}
	
	public void SetAtmo(AudioClip _clip, bool _fadeIn)
	{
		if(_clip == null)
		{
			audio.Stop();
			nextClip = null;
			return;
		}

		if(audio.clip == _clip && audio.isPlaying)
		{
			audio.volume = 1;
			return;
		}
		
		fade = _fadeIn;
		
		if(audio.clip != null && audio.isPlaying)
		{
			fadeCounter = -1f;
			nextClip = _clip;
		}
		else if(_fadeIn)
		{
			audio.clip = _clip;
			audio.Play();
			
			fadeCounter = 0f;
			audio.volume = 0;
			nextClip = _clip;
		}
		else
		{
			audio.clip = _clip;
			audio.Play();
			audio.volume = 1;
			nextClip = null;			
		}
	}
	
	public void PlayOneShot(AudioClip _clip)
	{
		audio.PlayOneShot(_clip);
	}
}
