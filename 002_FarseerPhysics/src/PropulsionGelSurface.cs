/*
 * Boosts vehicles while their wheels touch the gel trigger. On first contact a vehicle's current
 * max speed, acceleration and horizontal acceleration are multiplied and a surface sound starts.
 * When its last wheel leaves, the values are divided back and the sound stops. Contacts are
 * counted per vehicle instance id, so several wheels of one vehicle give one boost. A level state
 * reset ends every active boost and clears the counts.
 */
using UnityEngine;
using System.Collections;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Dynamics.Contacts;
using Dreamteck.Splines;

public class PropulsionGelSurface : LevelStateListeningInitializationBehaviour
{
    FarseerRigidbody farseerRigidbody;
    public float maxSpeedMultiplier = 2.0f;
    public float accelerationMultiplier = 2.0f;
    public float horizontalAccelerationMultiplier = 2.0f;

    /// <summary>
    /// Maps a vehicle instance id to the number of its wheels touching the gel; the three
    /// dictionaries are filled, emptied and cleared together, so they share keys.
    /// </summary>
    Dictionary<int, int> collisions = new Dictionary<int, int>();
    Dictionary<int, PoolableReference<AudioObject>> collisionSounds = new Dictionary<int, PoolableReference<AudioObject>>();
    Dictionary<int, Vehicle> collisionVehicles = new Dictionary<int, Vehicle>();


    protected override void OnLevelStateReset(LS lastState, LS state)
    {
        base.OnLevelStateReset(lastState, state);
        // EndBoost runs before the clears because it reads the sound entry for the same id.
        foreach (KeyValuePair<int, Vehicle> pair in collisionVehicles)
        {
            EndBoost(pair.Value, pair.Key);
        }
        collisionVehicles.Clear();
        collisions.Clear();
        collisionSounds.Clear();
    }

    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        farseerRigidbody = GetComponent<FarseerRigidbody>();
        farseerRigidbody.TriggerEntered += FarseerRigidbody_TriggerEntered;
        farseerRigidbody.TriggerExited += FarseerRigidbody_TriggerExited;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        if (farseerRigidbody != null)
        {
            farseerRigidbody.TriggerEntered -= FarseerRigidbody_TriggerEntered;
            farseerRigidbody.TriggerExited -= FarseerRigidbody_TriggerExited;
        }
    }

    void FarseerRigidbody_TriggerEntered(Fixture connected, Fixture other, Contact contact)
    {
        VehicleWheel wheel = (other.UserData as FarseerCollider).GetComponent<VehicleWheel>();
        if (wheel == null) 
        {
			return; 
		}
        // Friction is set per wheel, even when the vehicle is already counted.
        wheel.infiniteFriction = true;
        Vehicle veh = wheel.GetComponentInParent<Vehicle>();
        int colliderID = veh.GetInstanceID();
        // First wheel of a vehicle: with maxSpeedMultiplier 2, a max speed of 10 becomes 20, and
        // EndBoost later divides it back to 10.
        if (!collisions.ContainsKey(colliderID))
        {
            collisions.Add(colliderID, 1);
            collisionVehicles[colliderID] = veh;
            veh.currentMaxSpeed *= maxSpeedMultiplier;
            veh.currentAcceleration *= accelerationMultiplier;
            veh.currentMaxHorizontalAcceleration *= horizontalAccelerationMultiplier;

			using (TordeRelProfiling.Profile ("PoolableReference"))
			{
				collisionSounds[colliderID] = new PoolableReference<AudioObject> (AudioController.Play ("CarOnPropulsion"));
			}
        }
        else
        {
            // Later wheels only raise the count, so a two-wheel vehicle reaches 2 but is boosted
            // once.
            collisions[colliderID]++;
        }
    }

    void FarseerRigidbody_TriggerExited(Fixture connected, Fixture other)
    {
        VehicleWheel wheel = (other.UserData as FarseerCollider).GetComponent<VehicleWheel>();
        if (wheel == null)
        {
			return; 
		}
        wheel.infiniteFriction = false;
        Vehicle veh = wheel.GetComponentInParent<Vehicle>();
        int colliderID = veh.GetInstanceID();
        // An exit for an unknown vehicle id, as after a level reset cleared the counts, is
        // ignored; the reset already undid its boost and sound.
        if (!collisions.ContainsKey(colliderID))
        {
            return;
        }
        collisions[colliderID] -= 1;
        // The boost is undone only when the count drops to zero, after every wheel has left.
        if (collisions[colliderID] == 0)
        {
            collisions.Remove(colliderID);
            collisionVehicles.Remove(colliderID);
            EndBoost(veh, colliderID);
            // The sound entry is removed after EndBoost, which still reads it to stop the sound.
            collisionSounds.Remove(colliderID);
        }
    }

    // Undoes the speed boost of a vehicle on the gel and stops its surface sound.
    void EndBoost(Vehicle veh, int colliderID)
    {
        veh.currentMaxSpeed /= maxSpeedMultiplier;
        veh.currentAcceleration /= accelerationMultiplier;
        veh.currentMaxHorizontalAcceleration /= horizontalAccelerationMultiplier;

        AudioObject collisionSoundObject = collisionSounds[colliderID].Get();
        // When the pooled reference yields null there is nothing to stop.
        if (collisionSoundObject != null) 
        {
            collisionSoundObject.Stop();
        }
    }
}
