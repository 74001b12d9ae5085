/*
 * Combines several named switches from the global switch system into one on/off state and reports
 * changes to subscribers of onMultiSwitchStateChanged. After the base awake work and the
 * GlobalSwitchSystem lookup finish, Switched is subscribed to every listed switch; on destroy it
 * is unsubscribed if the service was found. Each switch event recomputes the combined state and
 * fires the delegate only when it differs from multiSwitchState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TordeRel;

[SerializeWithLevel]
public abstract class AMultiSwitchActivationBase : LevelStateListeningInitializationBehaviour
{
	public enum ActivationType {
		ANY,
		ALL
	}

	[SerializeFieldWithLevel(243)]
	public ActivationType activateOn;
	[SerializeFieldWithLevel(244)]
	public List<SwitchSystem.SwitchName> switches;
	public System.Action<bool> onMultiSwitchStateChanged;

	protected bool multiSwitchState;
	SwitchSystem globalSwitchSystem;

	bool CheckAnySwitch()
	{
		for (int i = 0; i < switches.Count; ++i)
        {
			if (globalSwitchSystem.IsSwitchOn (switches [i]))
            {
                return true;
            }
        }
        return false;
    }

	bool CheckAllSwitches()
	{
		for (int i = 0; i < switches.Count; ++i)
		{
			if (!globalSwitchSystem.IsSwitchOn (switches [i]))
			{
				return false;
			}
		}
		return true;
	}

	protected bool active
	{
		get {
			// With no switches listed the combined state is always true, whichever activation type
			// is chosen.
			if (switches.Count > 0) {
				switch (activateOn) {
				case ActivationType.ANY:
					return CheckAnySwitch ();
				case ActivationType.ALL:
					return CheckAllSwitches ();
				}
			} 
			return true;
		}
	}

    protected override IEnumerable AwakeEx()
	{
        yield return WaitAll(base.AwakeEx(),
                             GetService(ref globalSwitchSystem, "GlobalSwitchSystem"));
        for (int i = 0; i < switches.Count; ++i)
		{
			globalSwitchSystem.RegisterOnSwitch (switches [i], Switched);
		}
	}

	protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
		if (globalSwitchSystem != null)
		{
			for (int i = 0; i < switches.Count; ++i)
			{
				globalSwitchSystem.UnRegisterOnSwitch (switches [i], Switched);
			}
		}
	}

	void Switched(bool obj)
	{
		// The event's own value is ignored and the state is read fresh, so with ALL over two
		// switches, turning one on leaves it false and nothing fires.
		if (active != multiSwitchState) 
		{
			multiSwitchState = active;
			if (onMultiSwitchStateChanged != null)
            {
                onMultiSwitchStateChanged(multiSwitchState);
            }
		}
	}
}
