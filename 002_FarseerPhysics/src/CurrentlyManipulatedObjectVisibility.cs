/*
 * Shows its object while the parent BridgeLink is a building UI element or is part of the joint
 * mover's current movement, re-checking whenever the link reports manipulation or the mover
 * changes.
 */
using UnityEngine;

public class CurrentlyManipulatedObjectVisibility : TordeRel.Visibility
{
	private BridgeLink link;
	private JointMover jointMover;

	protected override void OnEnableEx()
	{
		base.OnEnableEx();

		if (jointMover == null)
		{
			GetService(out jointMover);
		}

		if (link == null)
		{
			link = GetComponentInParent<BridgeLink>();
		}

		link.elementManipulated += Manipulated;
		jointMover.Changed += JointMover_Changed;

		// Sets the initial state on enable.
		Manipulated();
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();

		link.elementManipulated -= Manipulated;
		jointMover.Changed -= JointMover_Changed;
	}

	void JointMover_Changed(TordeRel.IDependencyObject obj)
	{
		Manipulated();
	}

	void Manipulated()
	{
		SetVisible(link.IsBuildingUIElement || jointMover.CurrentMovementContainsLink(link));
	}
}
