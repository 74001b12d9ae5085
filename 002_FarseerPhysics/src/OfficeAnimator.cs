/*
 * Drives an Animator through named parameters and triggers, and spawns effect prefabs from a named
 * configuration list. Awake obtains the Animator, sets IsAssembled to false and creates the
 * spawned-effect list, so calls made before awake finishes have no animator or list to use. Loop
 * changes and ani-scene loads destroy every effect spawned so far. Outline highlighting is
 * switched on named child objects.
 */
using System;
using UnityEngine;
using HighlightingSystem;
using System.Collections;
using TordeRel;
using System.Collections.Generic;

/// <summary>
/// parent is a path searched under this object's transform; position is passed as an offset from
/// that parent, or as-is when there is no parent.
/// </summary>
[Serializable]
public class FxConfiguration
{
	public string name;
	public string parent;
	public bool attachToParent;
	public bool matchRotation;
	public Vector3 position;
	public GameObject prefab;
}

public class OfficeAnimator : InitializationBehaviour
{
	public FxConfiguration[] fxConfigurations;

	List<GameObject> spawnedFx;

	private Animator animator;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(ref animator));
		SetIsAssembled(false);

		spawnedFx = new List<GameObject>();
	}

	#region Animation control methods

	public void SetLoop(int value)
	{
		animator.SetInteger("Loop", value);
	}

	public void TriggerLoopChanged()
	{
		animator.SetTrigger("LoopChanged");
		DestroyAllFx();
	}

	public void SetEnabled(bool value)
	{
		animator.enabled = value;
	}

	public void SetIsAssembled(bool value)
	{
		animator.SetBool("IsAssembled", value);
	}

	public void TriggerAniSceneLoad()
	{
		animator.SetTrigger("AniSceneLoaded");
		DestroyAllFx();
	}

	public void SetAssemblyPose(int id)
	{
		animator.SetInteger("AssemblyPose", id);
	}

	/// <summary>
	/// Always false during a transition on layer 0. Id -1 checks for the state named
	/// "PickAniScene"; other ids check a tag with a two-digit number, so id 3 checks
	/// "AssemblyPose03".
	/// </summary>
	public bool IsInAssemblyPose(int id)
	{
		if (animator.IsInTransition(0))
		{
			return false;
		}
		else if (id == -1)
		{
			return animator.GetCurrentAnimatorStateInfo(0).IsName("PickAniScene");
		}
		return animator.GetCurrentAnimatorStateInfo(0).IsTag(string.Format("AssemblyPose{0:00}", id));
	}

	public void OnPlayerInput(int type)
	{
		// The type is set before the trigger so transitions fired by the trigger can read it.
		animator.SetInteger("PlayerInputType", type);
		animator.SetTrigger("PlayerInput");
	}

	#endregion

	/// <summary>
	/// Every configuration with a matching name spawns an effect, so duplicate names spawn several.
	/// </summary>
	public void TriggerFx(string id)
	{
		for (int i = 0; i < fxConfigurations.Length; ++i)
		{
			if (fxConfigurations[i].name == id)
			{
				FxConfiguration fxConfig = fxConfigurations[i];
				if (fxConfig.parent != string.Empty)
				{
					var parent = transform.Find(fxConfig.parent);
					if (parent != null)
					{
                        // Attached effects receive the parent itself; the other two branches pass
                        // no parent and a world position of parent.position plus the offset, and
                        // only matchRotation also passes the parent's rotation.
                        if (fxConfig.attachToParent)
                        {
							spawnedFx.Add(GameObjectHelper.Instantiate(fxConfig.prefab, parent, fxConfig.position));
						}
						else if (fxConfig.matchRotation)
						{
							spawnedFx.Add(GameObjectHelper.Instantiate(fxConfig.prefab, null, parent.position + fxConfig.position, parent.rotation));
						}
						else
						{
							spawnedFx.Add(GameObjectHelper.Instantiate(fxConfig.prefab, null, parent.position + fxConfig.position));
						}
					}
					else
					{
						// A missing parent is logged and the effect is spawned with the configured
						// position alone.
						Debug.LogWarning("Fx parent does not exist: " + fxConfig.parent);
						spawnedFx.Add(GameObjectHelper.Instantiate(fxConfig.prefab, null, fxConfig.position));
					}
				}
				else
				{
					spawnedFx.Add(GameObjectHelper.Instantiate(fxConfig.prefab, null, fxConfig.position));
				}
			}
		}
	}

	public void DestroyAllFx()
	{
        for (int j = 0; j < spawnedFx.Count; j++)
        {
            // Effects already destroyed elsewhere compare equal to null in Unity and are skipped;
            // the list is then emptied in every case.
            if (spawnedFx[j] != null)
            {
                Destroy(spawnedFx[j]);
            }
        }
        spawnedFx.Clear();
	}

    public void ActivateOutlineShader(string name)
    {
		Transform fx =  transform.Find(name);
        if (fx != null)
        {
            // Objects without a HighlighterConstant are left unchanged, and the Highlighter
            // component is expected to be present whenever it exists.
            var constHighlight = fx.GetComponent<HighlighterConstant>();
            if (constHighlight != null)
            {
                constHighlight.enabled = true;
                fx.GetComponent<Highlighter>().enabled = true;
            }
        }
    }

    public void DeactivateOutlineShader(string name)
    {
        Transform fx = transform.Find(name);
        if (fx != null)
        {
            var constHighlight = fx.GetComponent<HighlighterConstant>();
            if (constHighlight != null)
            {
                constHighlight.enabled = true;
                fx.GetComponent<Highlighter>().enabled = false;
            }
        }
    }
}
