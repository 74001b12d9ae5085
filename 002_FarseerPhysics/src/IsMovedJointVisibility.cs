/*
 * Shows its object while the joint mover is in control and currently moving this object's
 * BridgeJoint, updating on each mover change and once on enable.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class IsMovedJointVisibility : TordeRel.Visibility
{
	private BridgeJoint	bridgeJoint;
    private JointMover jointMover;

	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(out bridgeJoint));
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();

		// Looked up on the first enable only, then reused.
		if (jointMover == null)
		{
			GetService(out jointMover);
		}

		jointMover.Changed += jointMover_Changed;
        jointMover_Changed(null);
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();

		jointMover.Changed -= jointMover_Changed;
	}

	void jointMover_Changed(TordeRel.IDependencyObject obj)
	{
		SetVisible(jointMover.isInControl && jointMover.GetCurrentJoint() == bridgeJoint);
	}
}
