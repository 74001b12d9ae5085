/*
 * Tracks, per vehicle, repeated teleports through the same portal (loops) and reversals back
 * through the previous exit (ping-pongs), keeping the longest of each for the current run. The
 * root binding supplies one instance. VehicleFullyTeleported updates that vehicle's record and
 * raises a static event carrying the run maxima, not the vehicle's current counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TordeRel;

public class PortalAnalyticRootBinding : RootBinding<PortalAnalytic>
{
    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        base.SetImmediate(new PortalAnalytic());
    }
}

public class PortalAnalytic : TordeRel.DependencyObject
{
    private struct PortalInformation
    {
        public Portal2D enterPortal;
        public Portal2D exitPortal;

        int loopCount;
        int pingPongCount;

        public PortalInformation(Portal2D enterPortal, Portal2D exitPortal)
        {
            this.enterPortal = enterPortal;
            this.exitPortal = exitPortal;
            loopCount = 0;
            pingPongCount = 0;
        }

        public int PingPong()
        {
            Portal2D tempEnter = enterPortal;
            enterPortal = exitPortal;
            exitPortal = tempEnter;
            pingPongCount++;
            loopCount = 0;
            return pingPongCount;
        }

        public int Loop()
        {
            loopCount++;
            pingPongCount = 0;
            return loopCount;
        }
    }

    public static event System.Action<int, int> OnVehicleTeleported;

    Dictionary<int, PortalInformation> portalInfo = new Dictionary<int, PortalInformation>();

    int longestLoopThisRun;
    /// <summary>
    /// Only increases within a run and raises a change when a new maximum is set; ResetPortalInfos
    /// writes the backing field directly.
    /// </summary>
    int loop { get { return longestLoopThisRun; } set { if (value <= longestLoopThisRun) return; longestLoopThisRun = value; SetChanged(); } }

    int longestPingPongThisRun;
    int pingPong { get { return longestPingPongThisRun; } set { if (value <= longestPingPongThisRun) return; longestPingPongThisRun = value; SetChanged(); } }


    public void VehicleFullyTeleported(int vehicleId, Portal2D enterPortal, Portal2D exitPortal)
    {
        if (!portalInfo.ContainsKey(vehicleId))
        {
            portalInfo.Add(vehicleId, new PortalInformation(enterPortal, exitPortal));
        }

        PortalInformation info = portalInfo[vehicleId];

        // Example: A to B counts loop 1; entering B next swaps the record to enter B, exit A and
        // counts ping-pong 1; entering A then counts ping-pong 2. A portal that matches neither
        // leaves both counts unchanged.
        if(info.enterPortal == enterPortal)
        {
            loop = info.Loop();
        }
        else if(info.exitPortal == enterPortal) //Vehicle turned around mid-teleportation.
        {
            pingPong = info.PingPong();
        }

        // The record is a struct, so the modified copy has to be written back to the dictionary.
        portalInfo[vehicleId] = info;

        if (OnVehicleTeleported != null)
            OnVehicleTeleported(loop, pingPong);
    }

    public void ResetPortalInfos()
    {
        portalInfo.Clear();
        longestLoopThisRun = 0;
        longestPingPongThisRun = 0;
    }
}
