/*
 * Drives an entity's dissolve value from 0 to 1 after its parent reports destruction. While
 * enabled, StartDissolve listens to Portal2DEntityParent.OnDestroyed and starts one Dissolve
 * coroutine. DissolveInitiated listeners can lengthen the wait before it starts. Each step then
 * adds the physics delta time and publishes the ratio through dissolveValue, which raises
 * dissolveStep and SetChanged. Once the duration is exceeded, the parent entity is deactivated.
 * Disable and level reset abort the coroutine and zero the progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeRel;

public class Portal2DEntityDissolver : LevelStateListeningInitializationBehaviour
{

    public delegate void DissolveInitiatedCallback(Portal2DEntityDestructionMeta portal2DEntityDestructionMeta, ref float delay);
    public event DissolveInitiatedCallback DissolveInitiated;
    public event System.Action<float> dissolveStep;

    private float _dissolveValue;
    /// <summary>
    /// Seconds of dissolving since the initial delay ended.
    /// </summary>
    private float curDissolveDuration;

    private Portal2DEntityParent entityParent;

    private FarseerCoroutine dissolveCoroutine;

    public float dissolveValue
    {
        get
        {
            return _dissolveValue;
        }
        private set
        {
            // Notifies only on real changes.
            if (_dissolveValue == value)
                return;
            
            _dissolveValue = value;
            if (dissolveStep != null)
            {
                dissolveStep(value);
            }
            SetChanged();
        }
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        if (entityParent == null)
        {
            entityParent = GetComponentInParent<Portal2DEntityParent>();
        }

        entityParent.OnDestroyed += StartDissolve;
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        // Zeroing a value that was not zero raises dissolveStep(0), so listeners return to the
        // undissolved look.
        dissolveValue = 0f;
        curDissolveDuration = 0f;

        if (dissolveCoroutine != null)
        {
            dissolveCoroutine.Abort();
            dissolveCoroutine = null;
        }

        if (entityParent != null)
        {
            entityParent.OnDestroyed -= StartDissolve;
        }
    }

    protected override void OnLevelStateReset(LS lastState, LS state)
    {
        base.OnLevelStateReset(lastState, state);

        curDissolveDuration = 0f;
        dissolveValue = 0;

        if (dissolveCoroutine != null)
        {
            dissolveCoroutine.Abort();
            dissolveCoroutine = null;
        }
    }

    private void StartDissolve(Portal2DEntityDestructionMeta meta)
    {
        if (dissolveCoroutine == null)
        {
            dissolveCoroutine = PortalExtensions.StartFarseerCoroutine(this, Dissolve(meta));
        }
        else
        {
            // A second destruction during a dissolve is ignored rather than restarting it.
            Debug.LogError("Already dissolving!");
        }
    }

    private IEnumerator Dissolve(Portal2DEntityDestructionMeta meta)
    {
        float delay = 0f;
        if (DissolveInitiated != null)
        {
            // delay starts at 0, and each listener receives the value left by the previous one.
            DissolveInitiated(meta, ref delay);
        }

        if (delay > 0)
        {
            yield return new FarseerWaitForSeconds(delay);
        }

        while (true)
        {
            this.curDissolveDuration += PhysicsSynchronizer.instance.deltaTime;
            // Lerp clamps to [0,1]; for example, a duration of 2 with 1 second elapsed gives 0.5.
            this.dissolveValue = Mathf.Lerp(0f, 1f, this.curDissolveDuration / meta.dissolveDuration);

            // Strictly greater, so the step that crosses the duration publishes 1 and then
            // deactivates.
            if (this.curDissolveDuration > meta.dissolveDuration)
            {
                entityParent.DeactivateEntity();
                // Cleared so a later StartDissolve can begin again.
                dissolveCoroutine = null;
                yield break;

            }
            yield return null;
        }
    }

}
