/*
 * Plays vehicle audio by subscribing to events from Vehicle, Portal2DEntityParent, DetectCollision
 * children and LevelStateManager. Update starts the starting and looping engine sounds when the
 * engine begins running, then sets the loop's pitch and volume each frame from the center-of-mass
 * speed. Destruction, disable and any level state change stop the loop. Collisions choose a speed
 * band for impact sounds, with an optional random bendy sound.
 */
using System;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public class VehicleSounds : InitializationBehaviour
{
    public string fallbackDestructionReasonAudioID;

    [Serializable]
    public struct DestructionReasonSound
    {
        public Portal2DEntityDestructionMeta.DestructionReason reason;
        public string audioID;
    }

    [Serializable]
    public class CollisionSoundInterval
    {
        /// <summary>
        /// Entries are chosen by FindLast on threshold ≤ delta, so with ascending thresholds the
        /// highest band reached wins. For thresholds 2, 5 and 10, a delta of 7 picks the entry with
        /// threshold 5.
        /// </summary>
        public float deltaSpeedThreshold;
        public string vehicleAudioItem;
        public string bendyAudioItem;
        public float bendyAudioProbability;
        public float volumeMultiplier = 1;
    }

    [SerializeField]
    private List<CollisionSoundInterval> collisionSoundIntervals;

    public List<DestructionReasonSound> destructionReasonSounds = new List<DestructionReasonSound>();
    public string startingSound, runningSound;

    public float runningSoundMaxPitch = 1.5f;
    public float runningSoundMinPitch = 1;

    public float runningSoundMaxVolume = 1;
    public float runningSoundMinVolume = 0.65f;

    Vehicle vehicle;
    /// <summary>
    /// Holds the pooled looping engine AudioObject from the last start, read through Get().
    /// </summary>
    PoolableReference<AudioObject> vehicleRunningSound = new PoolableReference<AudioObject>();
    LevelStateManager levelStateManager;
    Portal2DEntityParent entityParent;
    DetectCollision[] detectCollisions;
    VehicleBendies vehicleBendies;

    bool throttleStarted = false;
    float throttleSmoothVelocity;
    float currentThrottleFactor;
    bool previousGroundContact;

    float maxEngineVolume;

    bool isInitialized = false;

    void Initialize()
    {
        isInitialized = true;
        entityParent = GetComponent<Portal2DEntityParent>();
        vehicle = GetComponent<Vehicle>();
        detectCollisions = GetComponentsInChildren<DetectCollision>(true);
        vehicleBendies = GetComponent<VehicleBendies>();
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        // Component lookups happen once, on the first enable.
        if (!isInitialized)
        {
            Initialize();
        }
        if (levelStateManager == null)
        {
            levelStateManager = SingletonInitializationBehaviour<LevelStateManager>.instance;
        }
        levelStateManager.Changed += LevelStateManager_Changed;

        entityParent.OnDestroyed += PlayDestroyedSounds;
        vehicle.WheelsContactedGround += OnWheelsGroundContact;

        for (int i = 0; i < detectCollisions.Length; i++)
        {
            detectCollisions[i].OnImpact += OnCollisionSound;
        }
        throttleStarted = false;
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        StopEngineSound();

        throttleStarted = false;
        currentThrottleFactor = 0f;
        throttleSmoothVelocity = 0f;
        // Set to true so the next start treats the vehicle as grounded and does not see a landing
        // transition.
        previousGroundContact = true;
        if (levelStateManager != null)
        {
            levelStateManager.Changed -= LevelStateManager_Changed;
        }
        entityParent.OnDestroyed -= PlayDestroyedSounds;
        vehicle.WheelsContactedGround -= OnWheelsGroundContact;

        for (int i = 0; i < detectCollisions.Length; i++)
        {
            if (detectCollisions[i] != null)
            {
                detectCollisions[i].OnImpact -= OnCollisionSound;
            }
        }
    }

    private void LevelStateManager_Changed(IDependencyObject obj)
    {
        // StopEngineSound also clears throttleStarted, so if the engine is still running, the next
        // Update plays the start and loop sounds again.
        StopEngineSound();
    }

    void Update()
    {
        if (throttleStarted == false && vehicle.isEngineRunning)
        {
            throttleStarted = true;
            AudioController.Play(startingSound, this.transform);
            vehicleRunningSound.Set(AudioController.Play(runningSound, this.transform));
            if (vehicleRunningSound != null && vehicleRunningSound.Get() != null)
            {
                // The volume the loop starts with becomes the ceiling for later volume scaling.
                maxEngineVolume = vehicleRunningSound.Get().volume;
            }
            currentThrottleFactor = 0;
            throttleSmoothVelocity = 0;
            previousGroundContact = true;
        }

        if (throttleStarted)
        {
            ModifyEnginePitch();
        }
    }

    private void ModifyEnginePitch()
    {
        // Speed is mapped from 0 to 60 onto 0 to 1. At speed 30, with the defaults, pitch is 1.25
        // and volume is 0.825 × the captured maximum. At 60 or above, pitch is 1.5 and volume is
        // the full maximum.
        float interpolation = Mathf.InverseLerp(0, 60, vehicle.centerOfMassVelocity.magnitude);
        // On either change in ground contact, the smoothing velocity is zeroed. On landing, the
        // smoothed factor is also reset.
        if (previousGroundContact && !vehicle.hasGroundContact || !previousGroundContact && vehicle.hasGroundContact)
        {
            throttleSmoothVelocity = 0;
        }
        if (!previousGroundContact && vehicle.hasGroundContact)
        {
            currentThrottleFactor = 0;
        }

        currentThrottleFactor = Mathf.SmoothDamp(currentThrottleFactor, interpolation, ref throttleSmoothVelocity, 2f);

        float pitch = Mathf.Lerp(runningSoundMinPitch, runningSoundMaxPitch, interpolation);
        // A slow wobble of at most ±5%, since the sin × cos product stays within -1..1.
        pitch *= 1 + Mathf.Sin(Time.time) * Mathf.Cos(Time.time * 0.3f) * 0.05f;

        float volume = maxEngineVolume * Mathf.Lerp(runningSoundMinVolume, runningSoundMaxVolume, interpolation);
        if (vehicleRunningSound.Get() != null)
        {
            vehicleRunningSound.Get().pitch = pitch;
            vehicleRunningSound.Get().volume = volume;
        }
        
        
        previousGroundContact = vehicle.hasGroundContact;
    }
    private void OnWheelsGroundContact()
    {
        AudioController.Play("VehicleWheelsGroundContact", this.transform);
    }
    
    /// <summary>
    /// The first entry matching the reason wins. An empty audio ID there means silence, with no
    /// fallback. The fallback sound plays only when no entry matches.
    /// </summary>
    void PlayDestroyedSounds(Portal2DEntityDestructionMeta meta)
    {
        StopEngineSound();
        for (int i = 0; i < destructionReasonSounds.Count; i++)
        {
            DestructionReasonSound soundData = destructionReasonSounds[i];
            if (soundData.reason == meta.reason)
            {
                if (!string.IsNullOrEmpty(soundData.audioID))
                {
                    AudioController.Play(soundData.audioID, this.transform);
                }
                return;
            }
        }
        AudioController.Play(fallbackDestructionReasonAudioID, this.transform);
    }

    void StopEngineSound()
    {
        throttleStarted = false;
        if (vehicleRunningSound.Get() != null)
        {
            vehicleRunningSound.Get().Stop();
        }
    }

    private void OnCollisionSound(Portal2DEntity entity, float collisionDelta, Vector2 collisionWorldPosition)
    {
        // Impacts on clone entities are ignored, so a collision is not heard twice.
        if (!entityParent.IsMaster(entity))
            return;

        var soundInterval = collisionSoundIntervals.FindLast((p) => p.deltaSpeedThreshold <= collisionDelta);
        if (soundInterval != null)
        {
            //vehicle sound
            if (!string.IsNullOrEmpty(soundInterval.vehicleAudioItem))
            {
                AudioController.Play(soundInterval.vehicleAudioItem, collisionWorldPosition, null, soundInterval.volumeMultiplier);
            }

            //bendy sound
            if (!string.IsNullOrEmpty(soundInterval.bendyAudioItem) && vehicleBendies.areBendiesInVehicle && UnityEngine.Random.value > 1f - soundInterval.bendyAudioProbability)
            {
                AudioController.Play(soundInterval.bendyAudioItem, collisionWorldPosition, null, soundInterval.volumeMultiplier);
            }
        }
    }
}
