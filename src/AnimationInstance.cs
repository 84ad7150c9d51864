/*
 * Serializable settings for one animation clip: its name, weight, particle effect and cross-fade
 * time.
 */
using System;

[Serializable]
public class AnimationInstance
{
	public string animName;

	public int weight;

	public string particleEffect;

	public float crossFadeSpeed = 0.2f;
}
