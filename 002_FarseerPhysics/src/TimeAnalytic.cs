/*
 * Holds this round's elapsed time in whole milliseconds as a bindable object created by its root
 * binding; AddMS adds a delta and ResetTime zeroes it, raising a change only when the total
 * actually moves.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

public class TimeAnalyticRootBinding : RootBinding<TimeAnalytic>
{
    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        base.SetImmediate(new TimeAnalytic());
    }
}

public class TimeAnalytic : TordeRel.DependencyObject
{
    int _timeThisRoundMS;
    public int TimeThisRoundMS
    {
        get { return _timeThisRoundMS; }
        private set
        {
            if (_timeThisRoundMS == value)
                return;
            _timeThisRoundMS = value;
            SetChanged();
        }
    }



    public void ResetTime()
    {
        TimeThisRoundMS = 0;
    }


    public void AddMS(int deltaInMS)
    {
        TimeThisRoundMS += deltaInMS;
    }
}
