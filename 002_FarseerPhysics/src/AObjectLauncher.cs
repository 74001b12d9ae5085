/*
 * Spawns a prefab in a loop while its switch activation stays on. A switch turning on, or
 * Simulate/Drive start with no switches, starts a coroutine. Each cycle waits startOffset seconds,
 * fires an optional animator trigger, instantiates the prefab at the spawn transform and runs
 * LauncherExt on it. The loop repeats while the base active flag is true. An optional deactivation
 * switch resets the launcher and blocks launches until the next level reset.
 */
using System;
using System.Collections;
using TordeRel;
using FarseerPhysics.Dynamics;
using UnityEngine;

[SerializeWithLevel]
public abstract class AObjectLauncher : AMultiSwitchActivationBase
{
    public GameObject prefab;
    [SerializeFieldWithLevel(230)]
    public float startOffset;
    [SerializeFieldWithLevel(231)]
    public bool deactivateWhenSwitchOn;

    [SerializeFieldWithLevel(232)]
    public SwitchSystem.SwitchName deactivationSwitch;


    public string instancePrefabCategory = "<enter_cat_here>";

    protected Transform spawnTransform
    {
        get
        {
            // Falls back to this object's own transform when no child spawn point is assigned.
            return optionalChildSpawnTransform == null ? transform : optionalChildSpawnTransform;
        }
    }

    [Tooltip("This MUST be an applied child object or null to take this transform!")]
    [SerializeField]
    private Transform optionalChildSpawnTransform;

    public Animator triggerAnimatorOnLaunch;

    protected SwitchSystem switchSystem;

    protected FarseerCoroutine launchCoroutine;
    protected GameObject prefabInstance;

    public string triggerName;

    private bool deactivated;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out switchSystem));

        onMultiSwitchStateChanged += SetLauncher;
        // The deactivation listener is registered only when deactivateWhenSwitchOn is set.
        if (deactivateWhenSwitchOn)
        {
            switchSystem.RegisterOnSwitch(deactivationSwitch, Deactivate);
        }
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        onMultiSwitchStateChanged -= SetLauncher;
        switchSystem.UnRegisterOnSwitch(deactivationSwitch, Deactivate);
    }

    protected override void OnLevelStateReset(LS lastState, LS state)
    {
        base.OnLevelStateReset(lastState, state);
        ResetLauncher();
    }

    protected override void OnLevelStateStart(LS lastState, LS state)
    {
        base.OnLevelStateStart(lastState, state);

        if (state == LS.Simulate || state == LS.Drive)
        {
            InitLauncher();
        }
    }

    private void Deactivate(bool on)
    {
        if (!on)
            return;

        ResetLauncher();
        // Set after ResetLauncher because ResetLauncher clears it; it stays set until the next
        // level reset.
        deactivated = true;
    }

    protected void ResetLauncher()
    {
        deactivated = false;

        if (launchCoroutine != null && launchCoroutine.Active())
        {
            launchCoroutine.Abort();
            launchCoroutine = null;
        }

        // Only the most recent instance is held in prefabInstance, since each loop cycle
        // overwrites it.
        if (prefabInstance != null)
        {
            GlobalEntityInstantiator.DestroyOnEndOfFrame(prefabInstance);
        }
    }

    protected void InitLauncher()
    {
        if (switches.Count == 0)
        {
            SetLauncher(true);
        }
    }

    protected void SetLauncher(bool obj)
    {
        if (deactivated)
        {
            return;
        }

        // Only a switch turning on starts the loop; the loop itself checks active to stop.
        if (obj && launchCoroutine == null)
        {
            launchCoroutine = this.StartFarseerCoroutine(LaunchCoroutine());
        }
    }

    private IEnumerator LaunchCoroutine()
    {
        do
        {
            yield return new FarseerWaitForSeconds(startOffset);

            // The trigger fires only when both an animator and a non-empty trigger name are set.
            if (triggerAnimatorOnLaunch != null && !String.IsNullOrEmpty(triggerName))
            {
                triggerAnimatorOnLaunch.SetTrigger(triggerName);
            }

            prefabInstance = GlobalEntityInstantiator.InstantiateObject(prefab, instancePrefabCategory, spawnTransform.position, spawnTransform.rotation);

            // Waits for LauncherExt to finish, so cycles never overlap.
            yield return this.StartFarseerCoroutine(LauncherExt(prefabInstance));
        }
        while (active);

        // active is checked only after a full cycle, so each start spawns at least once; clearing
        // the field lets the next switch-on restart the loop.
        launchCoroutine = null;
    }

    protected abstract IEnumerator LauncherExt(GameObject prefabInstance);

}
