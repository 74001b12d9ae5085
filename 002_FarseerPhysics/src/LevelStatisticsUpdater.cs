/*
 * Feeds gameplay events into the StatisticsProfile service. After awake obtains that service, it
 * subscribes to the portal and bounce analytics events. It also exposes calls that bump the
 * destruction and delivery counters. OnDestroyEx removes both handlers so the static events keep
 * no reference to this object.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class LevelStatisticsUpdater : SingletonInitializationBehaviour<LevelStatisticsUpdater>
{	
	StatisticsProfile statisticsProfile;
	
	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(ref statisticsProfile, null, false, true));
		
		PortalAnalytic.OnVehicleTeleported += PortalAnalytic_OnVehicleTeleported;
		BounceAnalytic.OnVehicleBounced += BounceAnalytic_OnVehicleBounced;
	}
	
	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();
		
		PortalAnalytic.OnVehicleTeleported -= PortalAnalytic_OnVehicleTeleported;
		BounceAnalytic.OnVehicleBounced -= BounceAnalytic_OnVehicleBounced;
	}

	/// <summary>
	/// Loop and ping-pong values are assigned directly. StatisticsProfile setters drop any value
	/// not above the stored one, so only new records stick.
	/// </summary>
	void PortalAnalytic_OnVehicleTeleported(int loop, int pingPong)
	{
		statisticsProfile.longestPortalLoop = loop;
		statisticsProfile.longestPortalPingPong = pingPong;
		
		statisticsProfile.portalDriveThroughs++;
	}

	void BounceAnalytic_OnVehicleBounced(int bounce)
	{
		statisticsProfile.longestBounceStreak = bounce;
	}
	
	public void EntityDestroyed(Portal2DEntityParent entity)
	{
		switch (entity.entityType)
		{
			case Portal2DEntityParent.EntityType.Vehicle:
				statisticsProfile.vehicleDestructions++;
				break;
			case Portal2DEntityParent.EntityType.Turret:
				statisticsProfile.turretDestructions++;
				break;
		}
	}

	public void VehicleReachedFinish()
	{
		statisticsProfile.vehicleDeliveries++;
	}
}
