/*
 * Fades a cable material's _CableState value between 0 and 1 as a switch turns on or off. A full
 * transition takes lerpTime seconds either way. The switch callback only stores the target state,
 * and Update moves curTime toward it each frame. With the HIERARCHY name, the real switch name is
 * taken from a Switch service if one is found.
 */
using System.Collections;
using TordeRel;
using FarseerPhysics;
using FarseerPhysics.Factories;
using UnityEngine;

[SerializeWithLevel]
public class Cable3DColorLerpOnSwitch : TordeRel.InitializationBehaviour
{
    [SerializeFieldWithLevel(0)]
    public SwitchSystem.SwitchName switchName;

    public float lerpTime;

    private SwitchSystem switchSystem;
    private Material material;

    /// <summary>
    /// Completed fraction of the fade: curTime 0.5 with lerpTime 2 gives 0.25.
    /// </summary>
    private float curLerpVal { get { return Mathf.Clamp01(curTime / lerpTime); } }
    private float curTime;

    private bool on;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out switchSystem));

        if (switchName == SwitchSystem.SwitchName.HIERARCHY)
        {
            Switch switchRegistry;
            yield return TryGetService(out switchRegistry);
            if (switchRegistry != null)
            {
                switchName = switchRegistry.switchName;
            }
        }

        switchSystem.RegisterOnSwitch(switchName, OnSwitched);
        // Renderer.material hands back a per-renderer instance, which is why it is destroyed in
        // OnDestroyEx.
        material = GetComponent<Renderer>().material;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        switchSystem.UnRegisterOnSwitch(switchName, OnSwitched);
        Destroy(material);
    }

    private void OnSwitched(bool obj)
    {
        on = obj;
    }

    private void Update()
    {
        // Counts up while on and down while off, clamped to [0, lerpTime], so reversing mid-fade
        // continues from the current point.
        curTime = Mathf.Clamp(on ? curTime + Time.deltaTime : curTime - Time.deltaTime, 0f, lerpTime);

        SetValue(curLerpVal);
    }

    private void SetValue(float val)
    {
        if (material == null)
            return;

        // Writes the shader value only when it differs from the current one.
        if (material.GetFloat("_CableState") != val)
        {
            material.SetFloat("_CableState", val);
        }
    }

}
