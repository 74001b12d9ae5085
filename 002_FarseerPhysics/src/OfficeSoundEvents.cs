/*
 * Data for sound cues timed along named animations. An asset lists animations, each with its sound
 * events, and GetSoundEvents expands an event's repeats into separate events at fixed intervals.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class OfficeSoundEvent
{
    public float time;
    public string sound;
    public bool isMusic;
    public float interval;
    public bool retrigger = true;
    public int repeats = 1;
}

[Serializable]
public class OfficeSoundAnimation
{
    public string animationName;

    public OfficeSoundEvent[] soundEvents;

    [NonSerialized]
    List<OfficeSoundEvent> soundEventsWithRepeats;

    /// <summary>
    /// Rebuilds the list on each call. Each original event is added unchanged, and only events with
    /// repeats above 1 and a positive interval gain copies. Example: time 1, interval 0.5 and
    /// repeats 3 give events at 1, 1.5 and 2. Copies carry the sound, retrigger and isMusic,
    /// keeping the default interval 0 and repeats 1.
    /// </summary>
    public List<OfficeSoundEvent> GetSoundEvents()
    {
        soundEventsWithRepeats = new List<OfficeSoundEvent>();
        for (int i = 0; i < soundEvents.Length; ++i)
        {
            soundEventsWithRepeats.Add(soundEvents[i]);
            if (soundEvents[i].repeats > 1 && soundEvents[i].interval > 0)
            {
                for (int j = 1; j < soundEvents[i].repeats; ++j)
                {
                    var newSoundEvent = new OfficeSoundEvent();
                    newSoundEvent.time = soundEvents[i].time + j * soundEvents[i].interval;
                    newSoundEvent.sound = soundEvents[i].sound;
                    newSoundEvent.retrigger = soundEvents[i].retrigger;
                    newSoundEvent.isMusic = soundEvents[i].isMusic;
                    soundEventsWithRepeats.Add(newSoundEvent);
                }
            }
        }
        return soundEventsWithRepeats;
    }
}

[Serializable]
public class OfficeSoundEvents : ScriptableObject
{
    public OfficeSoundAnimation[] animations;
}
