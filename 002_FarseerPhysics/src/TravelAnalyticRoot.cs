/*
 * Accumulates distance travelled and time in air for a run, is supplied by a root binding, and
 * forwards each delta to static listeners.
 */
using UnityEngine;
using System.Collections;
using System;
using TordeRel;

public class TravelAnalyticRootBinding : RootBinding<TravelAnalytic>
{
    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        base.SetImmediate(new TravelAnalytic());
    }
}

public class TravelAnalytic : TordeRel.DependencyObject
{
    /// <summary>
    /// These events are static, so listeners receive deltas from every instance; they get the
    /// delta, not the running total.
    /// </summary>
    public static event Action<float> OnDistanceTravelled;
    public static event Action<float> OnTimeInAir;
   
    float _distanceTravelled;
    public float DistanceTravelled
    {
        get { return _distanceTravelled; }
        private set
        {
            if (_distanceTravelled == value)
                return;
            _distanceTravelled = value;
            SetChanged();
        }
    }

    float _timeInAirMS;
    public float TimeInAirMS
    {
        get { return _timeInAirMS; }
        private set
        {
            if (_timeInAirMS == value)
                return;
            _timeInAirMS = value;
            SetChanged();
        }
    }



    public void ResetTravelData()
    {
        // Writes the backing fields directly, so unlike the setters no change is raised on reset.
        _distanceTravelled = 0;
        _timeInAirMS = 0;
    }


    public void AddTravelDistance(float dTravelled)
    {
        DistanceTravelled += dTravelled;
        if (OnDistanceTravelled != null)
            OnDistanceTravelled(dTravelled);
    }

    public void AddAirTime(float dAirTime)
    {
        // Listeners are notified before the total is updated, while distance listeners are
        // notified after.
        if (OnTimeInAir != null)
            OnTimeInAir(dAirTime);
        TimeInAirMS += dAirTime;
    }
}
