/*
 * Holds lifetime gameplay statistics as properties over a SerializedStatistics object taken from
 * the Profile service in AwakeEx, so every property read or write needs that awake step to have
 * completed. Most setters keep a running maximum: a value not above the stored one is ignored,
 * otherwise it is stored, the matching static event fires and SetChanged is called. Counters
 * raised with ++ go through the same setter. highestSucceededLevel is the exception and stores any
 * value, leaving UpdateHighesSucceededLevel to guard it.
 */
using System;
using System.Collections;
using TordeRel;
using TordeRel.CheatGui;
using UnityEngine;

public class StatisticsProfile : SingletonInitializationBehaviour<StatisticsProfile>
{
	/// <summary>
	/// Static events let listeners subscribe without holding the instance. Each fires after its new
	/// value has been stored.
	/// </summary>
	public static event Action TurretDestructionsChanged;
	public static event Action PortalDriveThroughsChanged;
	public static event Action VehicleDestructionsChanged;
	public static event Action HighestSucceededLevelChanged;
	public static event Action LongestPortalLoopChanged;
	public static event Action LongestPortalPingPongChanged;
	public static event Action LongestBounceStreakChanged;
	public static event Action ConvoysDeliveredChanged;
	public static event Action OnVehicleDeliveryChanged;
	public static event Action OnOverallProgressChanged;

	/// <summary>
	/// This component does not serialize it. It is assigned in AwakeEx and read by every property
	/// below.
	/// </summary>
	[NonSerialized]
	SerializedStatistics serializedStatistics;

	[CheatGuiDisplayable(true, true)]
	public int portalDriveThroughs
	{
		get { return serializedStatistics.portalsPassed; }
		set
		{
			// Rejecting equal or lower values keeps the counter from going down. For example, with
			// 7 stored, setting 7 or 3 does nothing, while setting 8 stores 8, fires
			// PortalDriveThroughsChanged and calls SetChanged.
			if(value <= serializedStatistics.portalsPassed)
			{
				return;
			}	

			serializedStatistics.portalsPassed = value;
			if (PortalDriveThroughsChanged != null) PortalDriveThroughsChanged();
			SetChanged();
		}
	}

	[CheatGuiDisplayable(true, true)]
	public int vehicleDestructions
	{
		get { return serializedStatistics.vehicleDestructions; }
		set
		{
			if(value <= serializedStatistics.vehicleDestructions)
			{
				return;
			}	

			serializedStatistics.vehicleDestructions = value;
			if (VehicleDestructionsChanged != null) VehicleDestructionsChanged();
			SetChanged();
		}
	}
	
	[CheatGuiDisplayable(true, true)]
	public int vehicleDeliveries
	{
		get { return serializedStatistics.vehiclesDelivered; }
		set
		{
			if(value <= serializedStatistics.vehiclesDelivered)
			{
				return;
			}	

			serializedStatistics.vehiclesDelivered = value;
			if (OnVehicleDeliveryChanged != null) OnVehicleDeliveryChanged();
			SetChanged();
		}
	}
	
	/// <summary>
	/// The same rule applies to this float, so progress can only rise; for example, 0.5 followed by
	/// 0.4 stays 0.5.
	/// </summary>
	[CheatGuiDisplayable(true, true)]
	public float overallProgress
	{
		get { return serializedStatistics.overallProgress; }
		set
		{
			if(value <= serializedStatistics.overallProgress)
			{
				return;
			}	

			serializedStatistics.overallProgress = value;
			if (OnOverallProgressChanged != null) OnOverallProgressChanged();
			SetChanged();
		}
	}

	[CheatGuiDisplayable(true, true)]
	public int turretDestructions
	{
		get { return serializedStatistics.turretDestructions; }
		set
		{
			if(value <= serializedStatistics.turretDestructions)
			{
				return;
			}	

			serializedStatistics.turretDestructions = value;
			if (TurretDestructionsChanged != null) TurretDestructionsChanged();
			SetChanged();
		}
	}
	
	[CheatGuiDisplayable(true, true)]
	public int highestSucceededLevel
	{
		get { return serializedStatistics.highestSucceededLevel; }
		set
		{
			// There is no comparison here. Any value, including a lower one, is stored and raises
			// the event and SetChanged.
			serializedStatistics.highestSucceededLevel = value;
			if (HighestSucceededLevelChanged != null) HighestSucceededLevelChanged();
			SetChanged();
		}
	}

	[CheatGuiDisplayable(true, true)]
	public int longestPortalLoop
	{
		get { return serializedStatistics.longestPortalLoop; }
		set
		{
			if(value <= serializedStatistics.longestPortalLoop)
			{
				return;
			}	

			serializedStatistics.longestPortalLoop = value;
			if (LongestPortalLoopChanged != null) LongestPortalLoopChanged();
			SetChanged();
		}
	}
	
	[CheatGuiDisplayable(true, true)]
	public int longestPortalPingPong
	{
		get { return serializedStatistics.longestPortalPingPong; }
		set
		{
			if(value <= serializedStatistics.longestPortalPingPong)
			{
				return;
			}	

			serializedStatistics.longestPortalPingPong = value;
			if (LongestPortalPingPongChanged != null) LongestPortalPingPongChanged();
			SetChanged();
		}
	}

	[CheatGuiDisplayable(true, true)]
	public int longestBounceStreak
	{
		get { return serializedStatistics.longestBounceStreak; }
		set
		{
			if(value <= serializedStatistics.longestBounceStreak)
			{
				return;
			}	

			serializedStatistics.longestBounceStreak = value;
			if (LongestBounceStreakChanged != null) LongestBounceStreakChanged();
			SetChanged();
		}
	}
	
	[CheatGuiDisplayable(true, true)]
	public int convoysDelivered
	{
		get { return serializedStatistics.convoysDelivered; }
		set
		{
			if(value <= serializedStatistics.convoysDelivered)
			{
				return;
			}

			serializedStatistics.convoysDelivered = value;
			if (ConvoysDeliveredChanged != null) ConvoysDeliveredChanged();
			SetChanged();
		}
	}

	protected override IEnumerable AwakeEx()
	{
		// The profile is local: only its statistics object is kept after the service is obtained.
		Profile profile = null;
		yield return WaitAll(base.AwakeEx(), GetService(ref profile, null, false, true));

		serializedStatistics = profile.serializedProfile.serializedStatistics;
	}

	public void UpdateHighesSucceededLevel(TargetInfo level)
	{
		// The target's id is compared with the stored level first. For example, with 12 stored and
		// id 9, the level stays 12 and nothing is raised.
		if (level.id > highestSucceededLevel)
		{
			highestSucceededLevel = level.id;
		}
	}
}
