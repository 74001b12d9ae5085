/*
 * Base for scene assemblers: holds shared tuning values and per-ani-scene overrides, and answers
 * the per-scene questions that subclass AssembleCoroutine implementations ask. Awake indexes the
 * override list by scene id and marks the object as not assembled. Assemble starts the subclass
 * coroutine and keeps its handle, so TriggerAniSceneLoad can stop a run in progress.
 */
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Overrides for one scene id; visible false also forces instant assembly, zero start delay and
/// zero displacement rotation.
/// </summary>
[Serializable]
public class AniSceneAssemblyConfiguration
{
    public int aniSceneId;
    public float startDelay;
    public bool assembleInstantly;
    public Vector3 rotation;
    public bool visible = true;
}

public abstract class OfficeAssembler : InitializationBehaviour
{
    public float startDelay;
    public float assemblySpeed;
    public float verticalDisplacementDistance;
    public float horizontalDisplacementDistance;
    public AnimationCurve verticalAssemblyCurve;
    public AnimationCurve horizontalAssemblyCurve;
    public bool controlledByAnimator;
    public List<AniSceneAssemblyConfiguration> specialAssemblyConfigurations;
    public bool debugLog;

    /// <summary>
    /// False after awake; subclasses set it to true when an assembly run completes.
    /// </summary>
    public bool isAssembled
    {
        get;
        set;
    }

    /// <summary>
    /// Handle of the running assembly, used by StopAllCoroutines.
    /// </summary>
    protected CoroutineEx assembleCoroutine;

    protected Dictionary<int, AniSceneAssemblyConfiguration> assemblyConfigurations;
    protected Renderer[] renderers;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx());
        assemblyConfigurations = new Dictionary<int, AniSceneAssemblyConfiguration>();
        foreach (var assemblyConfig in specialAssemblyConfigurations)
        {
            // With duplicate ids the first entry is kept and later ones are ignored.
            if (!assemblyConfigurations.ContainsKey(assemblyConfig.aniSceneId))
            {
                assemblyConfigurations.Add(assemblyConfig.aniSceneId, assemblyConfig);
            }
        }

        isAssembled = false;
    }

    protected abstract IEnumerable AssembleCoroutine(int aniSceneId);

    public void Assemble(int aniSceneId)
    {
        assembleCoroutine = StartCoroutine(AssembleCoroutine(aniSceneId));
    }

    public void SetVisibility(bool visible)
    {
        // The renderer list is gathered on the first call and reused, so renderers added later are
        // not affected.
        if (renderers == null)
        {
            renderers = gameObject.GetComponentsInChildren<Renderer>();
        }

        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = visible;
        }
    }

    public void TriggerAniSceneLoad()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Virtual so subclasses can also stop coroutines they start themselves.
    /// </summary>
    protected virtual void StopAllCoroutines()
    {
        if (assembleCoroutine != null)
        {
            assembleCoroutine.Stop();
        }
    }

    public abstract void DisassembleAtCurrentPosition(int aniSceneId);

    public abstract void SetAssemblyPose(int id);

    public abstract void ResetToNeutral();

    /// <summary>
    /// Ids without an override never assemble instantly; invisible scenes always do, whatever the
    /// override's own flag says.
    /// </summary>
    protected bool DoesAssembleInstantly(int aniSceneId)
    {
        if (assemblyConfigurations.ContainsKey(aniSceneId))
        {
            if (!IsVisible(aniSceneId))
            {
                return true;
            }
            return assemblyConfigurations[aniSceneId].assembleInstantly;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// An invisible override gives 0, any other override gives its own delay, and ids without one
    /// use the class-wide startDelay.
    /// </summary>
    protected float GetStartDelay(int aniSceneId)
    {
        if (assemblyConfigurations.ContainsKey(aniSceneId))
        {
            if(!assemblyConfigurations[aniSceneId].visible)
            {
                return 0;
            }
            return assemblyConfigurations[aniSceneId].startDelay;
        }
        else
        {
            return startDelay;
        }
    }

    /// <summary>
    /// Returns the override's rotation only for visible scenes; all other cases give no rotation.
    /// </summary>
    protected Vector3 GetDisplacementEulerRotation(int aniSceneId)
    {
        if (assemblyConfigurations.ContainsKey(aniSceneId))
        {
            if (!assemblyConfigurations[aniSceneId].visible)
            {
                return Vector3.zero;
            }
            return assemblyConfigurations[aniSceneId].rotation;
        }
        else
        {
            return Vector3.zero;
        }
    }
    
    /// <summary>
    /// Applies only to ids that have no override.
    /// </summary>
    public bool visibleByDefault = true;

    /// <summary>
    /// Id -1 is always visible. Example: an override with visible false hides that scene even when
    /// visibleByDefault is true.
    /// </summary>
    public bool IsVisible(int aniSceneId)
    {
        if (aniSceneId == -1)
        {
            return true;
        }
        else
        {
            if (assemblyConfigurations.ContainsKey(aniSceneId))
            {
                return assemblyConfigurations[aniSceneId].visible;
            }
            else
            {
                return visibleByDefault;
            }
        }
    }
}
