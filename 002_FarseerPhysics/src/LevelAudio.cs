/*
 * Chooses background music from the player's progress and switches between build and drive tracks
 * as the level state changes. At wake it waits for the level-state and statistics services, picks
 * one packet per list from the highest succeeded level, and draws one track from each. Moving into
 * drive or back out stores the outgoing track's playback time, so each track resumes where it
 * stopped. Level end plays a one-shot success or failure sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using TordeRel.Math;
using UnityEngine;

public class LevelAudio : LevelStateListeningInitializationBehaviour
{
    [Serializable]
    public class LevelMusicPacket
    {
        [Serializable]
        public class MusicProbability
        {
            public string audioItem;
            public float probability;
        }

        public Int32 startLevel;
        public List<MusicProbability> audioItems;

        private ProbabilityList<String> probabilityList;

        /// <summary>
        /// Must run before GetRandomElement, which draws from the list built here; each item is
        /// added with its probability value.
        /// </summary>
        public void InitializeProbabilityList()
        {
            probabilityList = new ProbabilityList<string>();
            for (int i = 0; i < audioItems.Count; i++)
            {
                MusicProbability mp = audioItems[i];
                probabilityList.Add(mp.audioItem, mp.probability);
            }
        }

        public String GetRandomElement()
        {
            return probabilityList.GetRandomElement();
        }
    }

    [SerializeField]
    private List<LevelMusicPacket> buildMusic;
    [SerializeField]
    private List<LevelMusicPacket> driveMusic;

    private LevelMusicPacket buildMusicPacket;
    private LevelMusicPacket driveMusicPacket;

    // active drive audio object
    private AudioObject driveMusicObject;
    // active build audio object
    private AudioObject buildMusicObject;

    /// <summary>
    /// Saved playback positions, used as start times when a track is started again.
    /// </summary>
    private float driveMusicTime;
    private float buildMusicTime;
    
    private StatisticsProfile statisticsProfile;
    private string buildMusicAudioItem;
    private string driveMusicAudioItem;

    protected override IEnumerable AwakeEx()
    {
        int highestSucceededLevel;

        yield return WaitAll(base.AwakeEx(),
        GetService(out levelStateManager),
        GetService(out statisticsProfile));
       
        highestSucceededLevel = statisticsProfile.highestSucceededLevel;

        InitializePacket(ref buildMusicPacket, buildMusic, highestSucceededLevel);
        InitializePacket(ref driveMusicPacket, driveMusic, highestSucceededLevel);

        buildMusicAudioItem = buildMusicPacket.GetRandomElement();
        driveMusicAudioItem = driveMusicPacket.GetRandomElement();

        if (string.IsNullOrEmpty(buildMusicAudioItem))
        {
            Debug.LogError("No build music defined for this level in " + gameObject.name + "!", gameObject);
        }
        if (string.IsNullOrEmpty(driveMusicAudioItem))
        {
            Debug.LogError("No drive music defined for this level in " + gameObject.name + "!", gameObject);
        }
    }

    private void InitializePacket(ref LevelMusicPacket musicPacket, List<LevelMusicPacket> musicPackets, Int32 highestSucceededLevel)
    {
        int levelThreshold = highestSucceededLevel + 1;
        // Example: highestSucceededLevel 4 gives threshold 5; packets with startLevel 0, 3 and 8
        // in that order yield the one at 3, the last whose start is at or below 5.
        musicPacket = musicPackets.FindLast(p => p.startLevel <= levelThreshold);
        musicPacket.InitializeProbabilityList();
    }

    protected override void OnLevelStateStart(LS lastState, LS state)
    {
        base.OnLevelStateStart(lastState, state);

        switch (state)
        {
            case LS.Build:
            case LS.Simulate:
            case LS.Intro:
                // Moving among Intro, Build and Simulate keeps the current build track running
                // instead of restarting it.
                if (lastState.Equals(LS.Intro) || lastState.Equals(LS.Simulate) || lastState.Equals(LS.Build))
                {
                    return;
                }

                // Store the drive track's position before the build track takes over.
                if (driveMusicObject != null && driveMusicObject.IsPlaying())
                {
                    driveMusicTime = driveMusicObject.audioTime;
                }

                if (!string.IsNullOrEmpty(buildMusicAudioItem))
                {
                    // Resumes from buildMusicTime, which stays 0 until Drive has interrupted the
                    // build track once.
                    buildMusicObject = AudioController.PlayMusic(buildMusicAudioItem, 1f, 0f, buildMusicTime);
                }
                break;
            case LS.Drive:
                // Re-entering Drive from Drive, Pause or Win keeps the drive track playing and
                // skips the EnterDrive sound.
                if (lastState.Equals(LS.Drive) || lastState.Equals(LS.Pause) || lastState.Equals(LS.Win))
                {
                    return;
                }

                if (buildMusicObject != null && buildMusicObject.IsPlaying())
                {
                    buildMusicTime = buildMusicObject.audioTime;
                }

                if (!string.IsNullOrEmpty(driveMusicAudioItem))
                {
                    driveMusicObject = AudioController.PlayMusic(driveMusicAudioItem, 1f, 0f, driveMusicTime);
                }

                AudioController.Play("EnterDrive");
                break;
        } 
    }

    protected override void OnLevelFinished()
    {
        // A finished level is treated as a success.
        OnLevelSuccess();
    }

    protected override void OnLevelFailed()
    {
        AudioController.Play("LevelFail");
    }

    private void OnLevelSuccess()
    {
        AudioController.Play("LevelSuccess");
    }
}
