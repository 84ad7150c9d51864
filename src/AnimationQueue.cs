/*
 * Plays named sets of clips on the attached Animation component and holds at most one pending set
 * behind the current one. AddAnimation either starts a set at once or stores it as pending. Update
 * polls every frame. When the current clip has stopped, Update reports the finished set to the
 * callback and then starts the pending set or replays a looped one. The public handlers that take
 * an AnimationEvent let clip events spawn particle effects, play sounds, mark the current set
 * skippable or forward to the callback. StopAnimation halts playback until the next AddAnimation.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationQueue : MonoBehaviour
{
	private AnimationSet nextSet;

	private AnimationSet currentSet;

	private AnimationInstance currentAni;

	private IAnimationCallback callback;

	private bool currentSetSkipable;

	private bool currentLooped;

	private bool nextLooped;

	private bool stopped;

	public List<AnimationSet> anims = new List<AnimationSet>();

	public void AddAnimation(string _id, bool _looped)
	{
		this.stopped = false;
		// A skippable current set is replaced immediately, but only if no non-skippable set is
		// already pending.
		if (this.currentSetSkipable)
		{
			if (this.nextSet == null || this.nextSet.skipable)
			{
				this.nextSet = null;
				this.Play(_id, _looped);
				return;
			}
		}
		// Otherwise the request becomes the pending set, but it never overwrites a pending
		// non-skippable set. An unknown id stores null here, which also discards a skippable set
		// that was pending.
		if (this.nextSet == null || this.nextSet.skipable)
		{
			this.nextSet = this.GetSetByIdentifier(_id);
			this.nextLooped = _looped;
		}
	}

	public void Update()
	{
		// The body runs when nothing is playing or the current clip has ended. finished is true
		// only if a clip had been started, so an empty queue calls PlayNextAni each frame without
		// reporting completion.
		if (!this.stopped && (this.currentAni == null || !base.animation.IsPlaying(this.currentAni.animName)))
		{
			bool finished = this.currentAni != null;
			this.currentAni = null;
			if (finished && this.callback != null)
			{
				// This reads currentSet before PlayNextAni replaces it, so the callback gets the
				// identifier of the set that just ended.
				this.callback.OnAnimationFinished(this.currentSet.identifier);
			}
			this.PlayNextAni();
		}
	}

	private void PlayNextAni()
	{
		// A pending set takes precedence over looping the current one. With neither, nothing
		// starts and the current set is kept.
		if (this.nextSet != null)
		{
			this.Play(this.nextSet, this.nextLooped);
			this.nextSet = null;
			this.nextLooped = false;
		}
		else if (this.currentLooped)
		{
			this.Play(this.currentSet, true);
		}
	}

	private void Play(string _id, bool _looped)
	{
		AnimationSet set = this.GetSetByIdentifier(_id);
		if (set != null)
		{
			this.Play(set, _looped);
		}
	}

	/// <summary>
	/// Picks a clip from the set with GetRandomAni and cross-fades only when the previous clip is
	/// still playing and crossFadeSpeed is above zero. In every other case the clip plays outright.
	/// </summary>
	private void Play(AnimationSet _set, bool _looped)
	{
		// The previous clip's name must be read here, before currentAni is replaced below.
		string previousAnimName = string.Empty;
		bool hadPreviousAni = this.currentAni != null;
		if (hadPreviousAni)
		{
			previousAnimName = this.currentAni.animName;
		}
		this.currentLooped = _looped;
		this.currentSet = _set;
		this.currentSetSkipable = this.currentSet.skipable;
		this.currentAni = this.currentSet.GetRandomAni();
		AnimationClip clip = base.animation.GetClip(this.currentAni.animName);
		// If the component has no clip of that name, the name stored in the AnimationInstance is
		// rewritten with an "edit_" prefix. Update then checks IsPlaying against that rewritten
		// name.
		if (clip == null)
		{
			this.currentAni.animName = "edit_" + this.currentAni.animName;
			clip = base.animation.GetClip(this.currentAni.animName);
		}
		if (hadPreviousAni && base.animation.IsPlaying(previousAnimName) && this.currentAni.crossFadeSpeed > 0f)
		{
			base.animation.CrossFade(clip.name, this.currentAni.crossFadeSpeed);
		}
		else
		{
			base.animation.Play(clip.name);
		}
	}

	private AnimationSet GetSetByIdentifier(string _identifier)
	{
		// This is a linear search in which the first set with a matching identifier wins. A miss
		// logs a warning and returns null.
		for (int i = 0; i < this.anims.Count; i++)
		{
			if (this.anims[i].identifier == _identifier)
			{
				return this.anims[i];
			}
		}
		UnityEngine.Debug.LogWarning("animation identifier not found: " + _identifier);
		return null;
	}

	/// <summary>
	/// Starts the pending set, or restarts a looped current set, without the finished callback and
	/// regardless of skippability. With neither, the current clip keeps playing.
	/// </summary>
	public void SkipAnimation()
	{
		this.PlayNextAni();
	}

	public void StopAnimation()
	{
		base.animation.Stop();
		this.currentSet = null;
		this.currentAni = null;
		this.currentLooped = false;
		this.nextSet = null;
		// Marking the set skippable lets the next AddAnimation start its set at once instead of
		// queuing it.
		this.currentSetSkipable = true;
		this.stopped = true;
	}

	public AnimationSet GetCurrentSet()
	{
		return this.currentSet;
	}

	public AnimationInstance GetCurrentAnim()
	{
		return this.currentAni;
	}

	/// <summary>
	/// Clip animation events can call this and the handlers below by name. An empty stringParameter
	/// spawns nothing.
	/// </summary>
	public void StartParticleEffect(AnimationEvent _event)
	{
		if (_event.stringParameter.Length > 0)
		{
			Game.InstantiateParticleEffect(_event.stringParameter);
		}
	}

	/// <summary>
	/// Lets a clip declare from one frame on that the next AddAnimation may replace the current
	/// set. The next Play resets the flag from the new set's own value.
	/// </summary>
	public void SetSkippable(AnimationEvent _event)
	{
		this.currentSetSkipable = true;
	}

	public void OnEvent(AnimationEvent _event)
	{
		if (this.callback != null)
		{
			this.callback.OnAnimationEvent(this.currentSet.identifier, _event);
		}
	}

	public void OnPlaySound(AnimationEvent _event)
	{
		// The event's floatParameter is passed as the PlayOneShot volume scale.
		if (_event.objectReferenceParameter != null && _event.objectReferenceParameter is AudioClip)
		{
			base.audio.PlayOneShot((AudioClip)_event.objectReferenceParameter, _event.floatParameter);
		}
	}

	public void SetCallback(IAnimationCallback _callback)
	{
		this.callback = _callback;
	}
}
