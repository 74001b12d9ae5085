/*
 * Assembly animation for a single object: it moves assemblyRoot out to a displaced point and lerps
 * it back. AwakeEx records the root's world position and local transform, and turns up and
 * assemblyAxis into world directions. DisassembleAtCurrentPosition takes the current position as
 * the target and displaces the root along the rotated axis. AssembleCoroutine then waits the start
 * delay, sets visibility, and moves the root back, either at once or along a curve, before marking
 * it assembled. ResetToNeutral restores the recorded local transform.
 */
using UnityEngine;
using System.Collections;

public class SingleObjectOfficeAssembler : OfficeAssembler
{
	public Vector3 assemblyAxis;
	private Vector3 worldAssemblyAxis;

	public Transform assemblyRoot;
	private Vector3 aniScenePosition;
	private Vector3 originalLocalPosition;
	private Quaternion originalLocalRotation;
	private Vector3 originalLocalScale;

	private Vector3 displacedPosition;

    private Vector3 localUp;

	protected override IEnumerable AwakeEx()
	{
		yield return TordeRel.InitializationBehaviour.WaitAll(base.AwakeEx());
		
		Init();

        // Undoing the object's own local rotation before TransformDirection leaves only the
        // parent's rotation applied, so the axis is fixed to the parent, not to this object's
        // rotation.
        localUp = transform.TransformDirection(Quaternion.Inverse(transform.localRotation) * Vector3.up);
		worldAssemblyAxis = transform.TransformDirection(Quaternion.Inverse(transform.localRotation) * assemblyAxis);
	}

	private void Init()
	{
        // Taken at initialization, before any displacement, so these are the resting pose values.
        aniScenePosition = assemblyRoot.position;
		originalLocalPosition = assemblyRoot.localPosition;
		originalLocalRotation = assemblyRoot.localRotation;
		originalLocalScale = assemblyRoot.localScale;
	}

	protected override IEnumerable AssembleCoroutine(int aniSceneId)
	{
		bool assembleInstantly = DoesAssembleInstantly(aniSceneId);

        yield return new WaitForSeconds(GetStartDelay(aniSceneId));

		SetVisibility(IsVisible(aniSceneId));

		if (assembleInstantly)
		{
			MoveIn(1.0f);
		}
		else
		{
			float animationTime = 0.0f;
			
			// The vertical curve is used unless the axis has no y component. Min clamps curve
			// overshoot so the root never passes the target. Time advances by deltaTime ×
			// assemblySpeed, so at speed 2 the move takes about half a second.
			while (animationTime <= 1.0f)
			{
				float normalizedAnimationTime = verticalAssemblyCurve.Evaluate(animationTime);
				if (assemblyAxis.y == 0.0f)
				{
					normalizedAnimationTime = horizontalAssemblyCurve.Evaluate(animationTime);
				}
				
				MoveIn(Mathf.Min(1.0f, normalizedAnimationTime));
				
				animationTime += Time.deltaTime * assemblySpeed;
				
				yield return null;
			}
			
			// The last frame usually stops short of time 1, so this snaps the root exactly onto
			// the target.
			MoveIn(1.0f);
			// Short hold after arriving, scaled by speed: speed 2 gives 0.1 s.
			yield return new WaitForSeconds(0.2f / assemblySpeed);
		}
		
		isAssembled = true;
		
		assembleCoroutine = null;
	}

	public override void DisassembleAtCurrentPosition(int aniSceneId)
	{
		isAssembled = false;

		// The position at disassembly becomes the target, so assembling returns the root to where
		// it was when it was displaced.
		aniScenePosition = assemblyRoot.position;

		Displace(aniSceneId);
	}

	private void Displace(int aniSceneId)
	{
		Vector3 direction = Quaternion.Euler(GetDisplacementEulerRotation(aniSceneId)) * worldAssemblyAxis;

		// Counted as vertical only when the rotated axis equals local up or its opposite under
		// Unity's approximate vector equality. Distances are scaled by the world x scale, so an
		// object scaled by 2 moves twice as far.
		if (direction == localUp || direction == -localUp)
		{
			displacedPosition = aniScenePosition + direction * verticalDisplacementDistance * transform.lossyScale.x;
		}
		else
		{
			displacedPosition = aniScenePosition + direction * horizontalDisplacementDistance * transform.lossyScale.x;
		}

		assemblyRoot.position = displacedPosition;
	}

	private void MoveIn(float normalizedTime)
	{
		assemblyRoot.position = Vector3.Lerp(displacedPosition, aniScenePosition, normalizedTime);
	}

	public override void SetAssemblyPose(int id)
	{
		// The id is not used; when the animator drives the pose, the position is left unchanged.
		if (!controlledByAnimator)
		{
            assemblyRoot.position = aniScenePosition;
		}
	}

	public override void ResetToNeutral()
	{
		assemblyRoot.localPosition = originalLocalPosition;
		assemblyRoot.localRotation = originalLocalRotation;
		assemblyRoot.localScale = originalLocalScale;
	}
}
