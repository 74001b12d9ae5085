/*
 * Drives one seat's spawn animation from vehicle events. After the Animator, the vehicles service
 * and the selected-level binding are ready, it subscribes to the reset and step events. The car
 * count of the level's NORMAL configuration decides on each reset whether this seat's position or
 * 0 goes to the Animator.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class BendySpawnStepAnimation : InitializationBehaviour
{
	private Vehicles vehicles;

	private Animator animator;

	[SerializeField]
	private int position;

	private IBinding<LevelTargetInfo> selectedLevelBinding;

	private int carCount;

	protected override IEnumerable AwakeEx()
	{
		animator = GetComponent<Animator>();
		yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(out vehicles), GetService(out selectedLevelBinding));
		vehicles.ResetSpawnAnimation += OnReset;
		vehicles.StepSpawnAnimation += OnStepSpawnAnimation;
	}

	protected override void OnDestroyEx()
	{
		if (vehicles != null)
		{
			vehicles.ResetSpawnAnimation -= OnReset;
			vehicles.StepSpawnAnimation -= OnStepSpawnAnimation;
		}
		base.OnDestroyEx();
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		if (HasChanged(selectedLevelBinding))
		{
			carCount = selectedLevelBinding.Data.GetConfiguration(SerializedLevel.Mode.NORMAL).carCount;
		}
	}

	private void OnReset(float speed)
	{
		animator.SetFloat("speed", speed);
		// For example, with 2 cars a seat at position 3 gets 0.
		if (carCount < position)
		{
			animator.SetInteger("position", 0);
		}
		else
		{
			animator.SetInteger("position", position);
		}
		animator.SetTrigger("reset");
		// Clearing a pending step keeps a step sent before the reset from firing after it.
		animator.ResetTrigger("step");
	}

	private void OnStepSpawnAnimation()
	{
		animator.SetTrigger("step");
	}
}
