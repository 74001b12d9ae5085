/*
 * Plays an on or off sound whenever the destroy trigger on the same object reports a change in its
 * multi-switch state. The handler is subscribed during the awake step and removed on destroy; the
 * null check skips removal when no trigger was stored.
 */
using UnityEngine;

using TordeRel;
using System.Collections;

public class LaserGridSound : InitializationBehaviour
{
    Portal2DEntityDestroyTrigger portal2DEntityDestroyTrigger;

    protected override IEnumerable AwakeEx()
    {
        portal2DEntityDestroyTrigger = GetComponent<Portal2DEntityDestroyTrigger>();
        portal2DEntityDestroyTrigger.onMultiSwitchStateChanged += OnMultiSwitchStateChanged;
        return base.AwakeEx();
    }

    protected override void OnDestroyEx()
    {
        if (portal2DEntityDestroyTrigger != null)
        {
            portal2DEntityDestroyTrigger.onMultiSwitchStateChanged -= OnMultiSwitchStateChanged;
        }

        base.OnDestroyEx();
    }

    void OnMultiSwitchStateChanged(bool isOn)
    {
        if (isOn)
        {
            AudioController.Play("LaserOn", transform);
        }
        else
        {
            AudioController.Play("LaserOff", transform);
        }
    }
}
