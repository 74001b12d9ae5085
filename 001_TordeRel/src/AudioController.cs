/*
 * Looks sounds up by name across the configured categories, creates a pooled AudioObject for each
 * play and tracks it in a live list and, for non-default channels, in one slot per channel. Every
 * Play overload funnels into PlayItem. AudioObject.Begin then runs the sound, and the object calls
 * Unregister when it stops or is destroyed, which takes it off the list and frees its channel
 * slot. Queries prune finished objects before they answer.
 */
using System.Collections.Generic;
using UnityEngine;

// Plays configured audio items by name and keeps the record of what is playing. Sounds without a
// position play at the controller; music and ambience channels hold one sound each, so a new one
// there stops the one before.
public class AudioController : SingletonMonoBehaviour<AudioController>
{
	/// <summary>
	/// Searched in array order by FindCategory and FindItem. When two items share a name, the first
	/// one found wins, and a category with a null item array is skipped.
	/// </summary>
	public AudioCategory[] audioCategories;

	/// <summary>
	/// Holds every started object until it unregisters; entries that no longer report playing are
	/// also pruned by GetPlayingAudioObjects.
	/// </summary>
	private readonly List<AudioObject> _playingObjects = new List<AudioObject>();
	/// <summary>
	/// One slot per channel, indexed by the channel's enum value; the Default channel is never
	/// stored here.
	/// </summary>
	private readonly AudioObject[] _channelObjects = new AudioObject[3];
	/// <summary>
	/// Hidden template for the pooled instances, built on the first play.
	/// </summary>
	private GameObject _audioObjectPrefab;

	public static AudioObject Play(string audioID, AudioChannelType channel = AudioChannelType.Default)
	{
		return Instance.PlayItem(audioID, 1f, null, null, 0f, 0f, channel);
	}

	public static AudioObject Play(string audioID, Transform parentObj, AudioChannelType channel = AudioChannelType.Default)
	{
		// A null parent gives no position, so the sound plays at the controller and under it
		// rather than under the null parent.
		Vector3? position = parentObj != null ? parentObj.position : (Vector3?)null;
		return Instance.PlayItem(audioID, 1f, position, parentObj, 0f, 0f, channel);
	}

	public static AudioObject Play(string audioID, Vector3 position, Transform parentObj = null, AudioChannelType channel = AudioChannelType.Default)
	{
		return Instance.PlayItem(audioID, 1f, position, parentObj, 0f, 0f, channel);
	}

	public static AudioObject Play(string audioID, Vector3 position, Transform parentObj, float volume, float delay = 0f, float startTime = 0f, AudioChannelType channel = AudioChannelType.Default)
	{
		return Instance.PlayItem(audioID, volume, position, parentObj, delay, startTime, channel);
	}

	public static AudioObject Play(string audioID, float volume, float delay = 0f, float startTime = 0f, AudioChannelType channel = AudioChannelType.Default)
	{
		return Instance.PlayItem(audioID, volume, null, null, delay, startTime, channel);
	}

	public static AudioObject PlayMusic(string audioID, float volume = 1f, float delay = 0f, float startTime = 0f)
	{
		return Instance.PlayItem(audioID, volume, null, null, delay, startTime, AudioChannelType.Music);
	}

	// Stops every playing object of the item; false if none was playing.
	public static bool Stop(string audioID)
	{
		bool stopped = false;
		foreach (AudioObject audioObject in GetPlayingAudioObjects())
		{
			if (audioObject.audioID == audioID)
			{
				audioObject.Stop();
				stopped = true;
			}
		}
		return stopped;
	}

	// Fades are not rendered: the sounds of the category stop at once.
	public static void StopCategory(string categoryName, float fadeOut = 0f)
	{
		foreach (AudioObject audioObject in GetPlayingAudioObjects())
		{
			if (audioObject.category.name == categoryName)
			{
				audioObject.Stop();
			}
		}
	}

	public static bool IsPlaying(string audioID)
	{
		foreach (AudioObject audioObject in GetPlayingAudioObjects())
		{
			if (audioObject.audioID == audioID)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The live list is pruned, then copied, so callers can Stop objects while looping over the
	/// result; Stop removes entries from the live list through Unregister.
	/// </summary>
	public static List<AudioObject> GetPlayingAudioObjects()
	{
		List<AudioObject> playing = Instance._playingObjects;
		// IsPlaying is false for stopped objects and for destroyed ones, so both kinds are dropped
		// here.
		playing.RemoveAll(audioObject => !audioObject.IsPlaying());
		return new List<AudioObject>(playing);
	}

	public static float GetCategoryVolume(string name)
	{
		AudioCategory category = Instance.FindCategory(name);
		// An unknown category reads as 0, after FindCategory has logged a warning.
		return category != null ? category.volume : 0f;
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		AudioCategory category = Instance.FindCategory(name);
		// An unknown name only logs a warning; the volume is not clamped here.
		if (category != null)
		{
			category.volume = volume;
		}
	}

	public static AudioItem GetAudioItem(string audioID)
	{
		AudioCategory category;
		// Returns null without a warning when no item has that name.
		return Instance.FindItem(audioID, out category);
	}

	internal void Unregister(AudioObject audioObject)
	{
		_playingObjects.Remove(audioObject);
		int channel = (int)audioObject.channel;
		// Clears the slot only if this object still holds it, so an object replaced on its channel
		// cannot free its successor's slot.
		if (ReferenceEquals(_channelObjects[channel], audioObject))
		{
			_channelObjects[channel] = null;
		}
	}

	private AudioObject PlayItem(string audioID, float volume, Vector3? position, Transform parentObj, float delay, float startTime, AudioChannelType channel)
	{
		AudioCategory category;
		AudioItem item = FindItem(audioID, out category);
		if (item == null)
		{
			Debug.LogWarning("Audio item '" + audioID + "' does not exist.");
			return null;
		}
		// A non-default channel holds one sound: the current one is stopped first, and its
		// Unregister empties the slot before the new object fills it.
		if (channel != AudioChannelType.Default && _channelObjects[(int)channel] != null)
		{
			_channelObjects[(int)channel].Stop();
		}
		if (_audioObjectPrefab == null)
		{
			_audioObjectPrefab = new GameObject("AudioObject");
			// The template is kept inactive, so each copy starts inactive until it is switched on
			// below.
			_audioObjectPrefab.SetActive(false);
			_audioObjectPrefab.AddComponent<AudioObject>();
			_audioObjectPrefab.transform.SetParent(transform, false);
		}
		// A positioned sound goes under parentObj (the scene root when that is null); an
		// unpositioned one goes under the controller, at its position.
		Transform parent = position.HasValue ? parentObj : transform;
		GameObject obj = ObjectPoolController.Instantiate(_audioObjectPrefab, position ?? transform.position, Quaternion.identity, parent);
		obj.SetActive(true);
		AudioObject audioObject = obj.GetComponent<AudioObject>();
		// Effective volume is the item's volume times the call's: an item at 0.8 played at 0.5
		// starts at 0.4. The category volume is not folded in here.
		audioObject.Begin(this, audioID, item, category, channel, item.volume * volume, delay, startTime);
		// Added after Begin, so the object already reports playing when it enters the list.
		_playingObjects.Add(audioObject);
		if (channel != AudioChannelType.Default)
		{
			_channelObjects[(int)channel] = audioObject;
		}
		return audioObject;
	}

	private AudioCategory FindCategory(string name)
	{
		if (audioCategories != null)
		{
			foreach (AudioCategory category in audioCategories)
			{
				if (category.name == name)
				{
					return category;
				}
			}
		}
		Debug.LogWarning("Audio category '" + name + "' does not exist.");
		return null;
	}

	private AudioItem FindItem(string audioID, out AudioCategory category)
	{
		if (audioCategories != null)
		{
			foreach (AudioCategory itemCategory in audioCategories)
			{
				if (itemCategory.audioItems == null)
				{
					continue;
				}
				foreach (AudioItem item in itemCategory.audioItems)
				{
					if (item.name == audioID)
					{
						category = itemCategory;
						return item;
					}
				}
			}
		}
		category = null;
		return null;
	}
}
