/*
 * Shows or hides its visibility target to match an AObjectActivator's isActive, re-reading it
 * whenever services report a change.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class AObjectActivatorActiveVisibility : Visibility
{
    AObjectActivator objectActivator;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out objectActivator));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        SetVisible(objectActivator.isActive);
    }
}
