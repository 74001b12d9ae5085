/*
 * Tracks one sound's progress against its item's clipLength. Begin sets the state; Update first
 * uses up the delay, then advances the time and either loops or stops. Stop or OnDestroy
 * unregisters the object from its AudioController once.
 */
using UnityEngine;

// The handle of one playing audio item. It counts its play time on the unscaled clock and goes back
// to the pool when it ends or is stopped.
public class AudioObject : MonoBehaviour
{
	private AudioController _controller;
	private bool _playing;
	private float _delay;
	private float _audioTime;

	public string audioID { get; private set; }
	public AudioItem audioItem { get; private set; }
	public AudioCategory category { get; private set; }
	public AudioChannelType channel { get; private set; }
	public float volume { get; set; }
	public float pitch { get; set; }

	public float audioTime
	{
		get { return _audioTime; }
	}

	public float timeUntilEnd
	{
		get
		{
			if (!IsPlaying())
			{
				return 0f;
			}
			if (audioItem.loop)
			{
				return float.PositiveInfinity;
			}
			// Counts the pending delay too: delay 0.5, length 3 and time 1 give 2.5 seconds.
			return Mathf.Max(0f, _delay + audioItem.clipLength - _audioTime);
		}
	}

	// A sound waiting for its delay counts as playing.
	public bool IsPlaying()
	{
		// The second test uses the engine's null check, so a destroyed object reads as not
		// playing.
		return _playing && this != null;
	}

	public void Stop()
	{
		if (!_playing)
		{
			return;
		}
		// Cleared before unregistering, so OnDestroy during the pool release does not unregister
		// again.
		_playing = false;
		if (_controller != null)
		{
			_controller.Unregister(this);
		}
		if (this != null)
		{
			ObjectPoolController.Destroy(gameObject);
		}
	}

	internal void Begin(AudioController controller, string id, AudioItem item, AudioCategory itemCategory, AudioChannelType playChannel, float playVolume, float delay, float startTime)
	{
		_controller = controller;
		audioID = id;
		audioItem = item;
		category = itemCategory;
		channel = playChannel;
		volume = playVolume;
		pitch = 1f;
		_delay = Mathf.Max(0f, delay);
		// A looping start time wraps: 7 seconds into a 3 second clip starts at 1. A non-looping
		// start past the end stops on the first update.
		_audioTime = item.loop && item.clipLength > 0f ? startTime % item.clipLength : startTime;
		_playing = true;
	}

	private void Update()
	{
		if (!_playing)
		{
			return;
		}
		float deltaTime = Time.unscaledDeltaTime;
		if (_delay > 0f)
		{
			_delay -= deltaTime;
			if (_delay > 0f)
			{
				return;
			}
			// The part of the frame left after the delay ran out still counts: a delay of 0.1 and
			// a 0.25 frame advance the time by 0.15.
			deltaTime = -_delay;
			_delay = 0f;
		}
		_audioTime += deltaTime;
		float length = audioItem.clipLength;
		if (_audioTime < length)
		{
			return;
		}
		if (audioItem.loop)
		{
			// Keeps the overshoot: 3.2 in a 3 second clip becomes 0.2; a zero-length clip stays at
			// 0.
			_audioTime = length > 0f ? _audioTime % length : 0f;
		}
		else
		{
			Stop();
		}
	}

	private void OnDestroy()
	{
		// Destroyed while still playing, so the controller's list entry and channel slot are
		// released here.
		if (_playing)
		{
			_playing = false;
			if (_controller != null)
			{
				_controller.Unregister(this);
			}
		}
	}
}
