/*
 * Slides a decoration into place. On startup it hides its renderers, records the root's position
 * as the resting point and moves the root away along the assembly axis. AssembleCoroutine waits
 * for a selected target and then startDelay. It shows the renderers only when the last unlocked
 * target's consecutiveNumber lies within minProgress to maxProgress. It then moves the root back
 * along a curve.
 */
using TordeRel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public class DecorationAssembler : InitializationBehaviour
{

	public float startDelay;
	public float assemblySpeed;
	public float verticalDisplacementDistance;
	public float horizontalDisplacementDistance;
	public AnimationCurve verticalAssemblyCurve;
	public AnimationCurve horizontalAssemblyCurve;

	/// <summary>
	/// Local axis; its y component also chooses between the vertical and horizontal curves.
	/// </summary>
	public Vector3 assemblyAxis;
	private Vector3 worldAssemblyAxis;

	public Transform assemblyRoot;
	private Vector3 originalPosition;
	private Vector3 displacedPosition;
	private Vector3 localUp;

	public int minProgress = 0;
	public int maxProgress = 0;

	private Renderer[] renderers;
	private TargetManager targetManager;

	protected override System.Collections.IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(ref targetManager));
		// Undoing localRotation before TransformDirection leaves only the parent's rotation, so
		// the axis is expressed in parent space.
		worldAssemblyAxis = transform.TransformDirection(Quaternion.Inverse(transform.localRotation) * assemblyAxis);
		localUp = transform.TransformDirection(Quaternion.Inverse(transform.localRotation) * Vector3.up);
		SetVisibility(false);
		DisassembleAtCurrentPosition();

		StartCoroutine(AssembleCoroutine());
	}

	private void DisassembleAtCurrentPosition()
    {
		originalPosition = assemblyRoot.position;
		Displace();
	}

	private void Displace()
	{
		// Uses Unity's approximate vector equality. Only an axis along up or down uses the
		// vertical distance, and both distances scale with lossyScale.x.
		if(worldAssemblyAxis == localUp || worldAssemblyAxis == -localUp)
        {
			displacedPosition = originalPosition + worldAssemblyAxis * verticalDisplacementDistance * transform.lossyScale.x;
		}
		else
        {
			displacedPosition = originalPosition + worldAssemblyAxis * horizontalDisplacementDistance * transform.lossyScale.x;
		}

		assemblyRoot.position = displacedPosition;
	}

	private bool IsVisible()
	{
		int number = SingletonInitializationBehaviour<LevelPackages>.instance.lastUnlockedTarget.consecutiveNumber;
		return number >= minProgress && number <= maxProgress;
	}

	public void SetVisibility(bool visible)
    {
		if(renderers == null)
        {
			renderers = gameObject.GetComponentsInChildren<Renderer>();
		}

        for (int i = 0; i < renderers.Length; ++i)
        {
			renderers[i].enabled = visible;
		}
	}

	protected System.Collections.IEnumerable AssembleCoroutine()
	{
		while(targetManager.SelectedTarget == null)
        {
			yield return null;
		}

		yield return new WaitForSeconds(startDelay);
		SetVisibility(IsVisible());

		float animationTime = 0f;

		// Time runs from 0 to just past 1 at assemblySpeed per second, so a speed of 2 takes about
		// half a second. Curve values are capped at 1, and the final MoveIn(1) snaps the root to
		// its original position.
		while(animationTime <= 1f)
        {
			float normalizedAnimationTime = verticalAssemblyCurve.Evaluate(animationTime);

			// Any axis without a y component uses the horizontal curve instead.
			if(assemblyAxis.y == 0)
            {
				normalizedAnimationTime = horizontalAssemblyCurve.Evaluate(animationTime);
            }

			MoveIn(Mathf.Min(1, normalizedAnimationTime));
			animationTime += Time.deltaTime * assemblySpeed;
			yield return null;
		}

		MoveIn(1);	
	}

	

	private void MoveIn(float normalizedTime)
    { 
		assemblyRoot.position = Vector3.Lerp(displacedPosition, originalPosition, normalizedTime);
	}
}
