/*
 * Creates the shared BounceAnalytic during startup and clears its bounce records each time
 * Analytics reports a level being entered.
 */
using System.Collections;
using UnityEngine;
using TordeRel;

public class BounceAnalyticRootBinding: RootBinding<BounceAnalytic>
{
    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();

        SetImmediate(new BounceAnalytic());

        Analytics.OnLevelEntered += (reason) =>
            {
                get.ResetBounceInfos();
            };
    }
}
