/*
 * Plays sounds timed to animator states. Awake indexes the configured sound animations by name.
 * HandleSounds takes a state name and restarts a coroutine that walks that animation's sound
 * events, playing each one once its time is reached. Time advances with the animator's speed
 * multiplier, and a paused state with speed 0 starts nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class MenuBackgroundSoundPlayer : MonoBehaviour
{
	public OfficeSoundEvents soundEvents;
	private Dictionary<string, OfficeSoundAnimation> animationSounds;
	private Animator animator;

	private void Awake()
	{
		animationSounds = new Dictionary<string, OfficeSoundAnimation>();

		for (int i = 0; i < soundEvents.animations.Length; ++i)
		{
			// Dictionary.Add throws if two animations share an animationName.
			animationSounds.Add(soundEvents.animations[i].animationName, soundEvents.animations[i]);
		}

		animator = GetComponent<Animator>();
	}

	public void HandleSounds(string animationName)
	{
		if(animator.GetCurrentAnimatorStateInfo(0).speed == 0f)
        {
			return;
        }

		if (animationSounds.ContainsKey(animationName))
		{
			// Stops the previous sound timeline, so only one runs at a time.
			StopAllCoroutines();
			StartCoroutine(SoundCoroutine(animationSounds[animationName]));
		}
	}

	private IEnumerator SoundCoroutine(OfficeSoundAnimation aniSounds)
	{
		// Works on a new list, so removing played events leaves the configured events intact.
		List<OfficeSoundEvent> soundEvents = new List<OfficeSoundEvent>(aniSounds.GetSoundEvents());

		float aniTime = 0f;

		while (soundEvents.Count > 0)
		{
			for (int i = 0; i < soundEvents.Count; ++i)
			{
				// Each played event is removed, so it fires at most once after the scaled elapsed
				// time reaches its time.
				if (aniTime >= soundEvents[i].time && soundEvents[i].sound != string.Empty)
				{
					if (soundEvents[i].retrigger)
					{
						Sound(soundEvents[i]);
					}
					else
					{
						SoundDontRetrigger(soundEvents[i]);
					}
					soundEvents.RemoveAt(i);
				}
			}

			aniTime += Time.deltaTime * animator.GetCurrentAnimatorStateInfo(0).speedMultiplier;
			yield return null;
		}
	}

	private void Sound(OfficeSoundEvent officeSoundEvent)
	{
		if (officeSoundEvent.isMusic)
		{
			AudioController.PlayMusic(officeSoundEvent.sound, 1f, 0f, 0f);
		}
		else
		{
			AudioController.Play(officeSoundEvent.sound);
		}
	}

	private void SoundDontRetrigger(OfficeSoundEvent officeSoundEvent)
    {
		// A non-retriggering event plays only when its sound is not already playing.
		if (!AudioController.IsPlaying(officeSoundEvent.sound))
		{
			if (officeSoundEvent.isMusic)
			{
				AudioController.PlayMusic(officeSoundEvent.sound, 1f, 0f, 0f);
			}
			else
			{
				AudioController.Play(officeSoundEvent.sound);
			}
		}
	}
}
