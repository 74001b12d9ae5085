/*
 * Counts bounces per vehicle for the current run and raises OnVehicleBounced after each one.
 * Dependents are notified through SetChanged only when the longest streak grows, and
 * ResetBounceInfos wipes both.
 */
using System;
using System.Collections.Generic;
using TordeRel;

public class BounceAnalytic : TordeRel.DependencyObject
{
    public static event Action<int> OnVehicleBounced;

    Dictionary<int, int> bounceInfo = new Dictionary<int, int>();

    private int longestBounceStreakThisRun = 0;

    /// <summary>
    /// Only ever rises: a value at or below the current record is ignored, so SetChanged fires only
    /// on a new record.
    /// </summary>
    private int bounce
    {
        get { return this.longestBounceStreakThisRun; }
        set {
            if (value <= this.longestBounceStreakThisRun)
                return;

            this.longestBounceStreakThisRun = value;
            this.SetChanged();
        }
    }

    public void VehicleBounced(int vehicleId)
    {
        if (!bounceInfo.ContainsKey(vehicleId))
        {
            bounceInfo.Add(vehicleId, 0);
        }
            
        ++bounceInfo[vehicleId];

        bounce = bounceInfo[vehicleId];
        if (OnVehicleBounced != null)
        {
            // Passes the run's record, not this vehicle's count: after vehicle 1 bounces 3 times
            // and vehicle 2 once, the event receives 3.
            OnVehicleBounced(bounce);
        }
    }

    public void ResetBounceInfos()
    {
        bounceInfo.Clear();

        this.longestBounceStreakThisRun = 0;
    }
}
