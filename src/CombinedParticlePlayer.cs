/*
 * Drives every ParticleEmitter in this object's hierarchy as one effect. Start gathers them and
 * switches their emission off. Emit then fires a single burst or turns on continuous emission,
 * depending on oneShot. Stop switches emission off and clears the particles that are still alive.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombinedParticlePlayer : MonoBehaviour
{
	public bool oneShot = true;
    private List<ParticleEmitter> emitters = new List<ParticleEmitter>();
	
	private void Start ()
	{
		// collect all emitters of the combined emitter system
        List<ParticleEmitter> emitterList = ToolFunctions.CollectChildObjects<ParticleEmitter>(this.gameObject);
        foreach (ParticleEmitter emitter in emitterList)
        {
            emitter.emit = false;
            emitters.Add(emitter);
        }
	}
	
	private void Update ()
	{
	}
	
	public void Emit()
	{
		foreach(ParticleEmitter e in emitters)
		{
			if(oneShot)
				e.Emit();
			else
				e.emit = true;
		}
	}
	
	public void Stop() 
	{
		foreach (ParticleEmitter e in emitters)
		{
			e.emit = false;
			e.ClearParticles();
		}
	}
}
