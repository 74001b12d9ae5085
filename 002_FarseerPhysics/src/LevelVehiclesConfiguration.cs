/*
 * Whenever services change and a level is selected, builds vehicle specs from that level's
 * configuration for the current difficulty and passes them to the vehicle service. VehicleSpecs
 * holds the spawn settings, and its field defaults apply only where ApplyConfiguration does not
 * assign a value.
 */
using UnityEngine;
using TordeRel;
using System.Collections.Generic;
using System;
using System.Collections;

[Serializable]
public class VehicleSpecs{
	public string vehicleID;

	/// <summary>
	/// The prefab is not serialized, so it must be assigned at runtime, as ApplyConfiguration does.
	/// </summary>
	[NonSerialized]
	public GameObject prefab;

	public float startSpeed;
	public float offsetBetweenVehicles = 3;
	public float timeOffsetBetweenVehicles = 2;
	public int runCount = 2;
}

public class LevelVehiclesConfiguration : InitializationBehaviour
{
	public GameObject vehiclePrefab;

	IBinding<LevelTargetInfo> selectedLevelBinding;
	Vehicles vehicles;
	LevelController levelController;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(ref selectedLevelBinding), GetService(ref vehicles), GetService(ref levelController));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		if (selectedLevelBinding.Data != null)
		{
			ApplyConfiguration();
		}
	}

	void ApplyConfiguration()
	{
		LevelTargetConfigEntry.LevelTargetDifficultyConfiguration difficultyConfiguration = selectedLevelBinding.Data.GetConfiguration(levelController.currentDifficulty);

		VehicleSpecs vehicleSpecs = new VehicleSpecs();
		vehicleSpecs.prefab = vehiclePrefab;
		// This overrides the default of 3 with zero. The count, spawn interval and start speed
		// come from the difficulty configuration instead.
		vehicleSpecs.offsetBetweenVehicles = 0;
		vehicleSpecs.runCount = difficultyConfiguration.carCount;
		vehicleSpecs.timeOffsetBetweenVehicles = difficultyConfiguration.timeBetweenSpawns;
		vehicleSpecs.startSpeed = difficultyConfiguration.startSpeed;

		vehicles.SetVehicleSpecs(vehicleSpecs);   
	}
}
