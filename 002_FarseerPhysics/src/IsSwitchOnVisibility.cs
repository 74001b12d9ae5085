/*
 * Shows or hides its object according to the on state of one switch. The watched switch is the
 * serialized switchName or, when that is HIERARCHY, the name taken from a Switch service, else
 * from a DummySwitch service. Registration waits for the end of the frame after awake so other
 * switches can initialize first. Each switch event re-reads the switch state rather than trusting
 * the passed value.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

[SerializeWithLevel]
public class IsSwitchOnVisibility : TordeRel.Visibility
{
	SwitchSystem switchSystem;

	[SerializeFieldWithLevel(0)]
	public SwitchSystem.SwitchName switchName;

    Switch hierachySwitch;
    DummySwitch dummyHierarchySwitch;
    SwitchSystem.SwitchName? injectedHierarchySwitchName;

	public float CurTime { get; private set; }

    [Tooltip("invert value above gets overwritten by this value! this value gets serialized!")]
    [SerializeFieldWithLevel(2)]
    public bool visibleWhenSwitchOff;

	protected override IEnumerable AwakeEx()
	{
        yield return WaitAll(base.AwakeEx(), GetService(ref switchSystem));

        if (switchName == SwitchSystem.SwitchName.HIERARCHY)
        {
            yield return TryGetService<Switch>(ref hierachySwitch);

            if (hierachySwitch != null)
            {
                injectedHierarchySwitchName = hierachySwitch.switchName;
            }
            else
            {
                yield return TryGetService<DummySwitch>(ref dummyHierarchySwitch);

                injectedHierarchySwitchName = dummyHierarchySwitch.switchName;
            }
        }
        
        invert = visibleWhenSwitchOff;

        // It can not be ensured that all switches in the level are initialized during the AwakeWave
        // Maybe wait for one more wave, but could not find a better approach
        yield return new WaitForEndOfFrame();
        // The injected hierarchy name, when set, takes precedence over switchName here and in
        // OnSwitchTriggered.
        switchSystem.RegisterOnSwitch(injectedHierarchySwitchName ?? switchName, OnSwitchTriggered);
	}

	void OnSwitchTriggered(bool on)
	{
        SetVisible(switchSystem.IsSwitchOn(injectedHierarchySwitchName ?? switchName));
    }
}
