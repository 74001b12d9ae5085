/*
 * Reacts to events from the JointMover on the same GameObject. On selection it spawns the optional
 * effect at the joint's original position, converted to world coordinates. On each move it
 * refreshes the length, geometry transform and collider shape of every attached link.
 */
using System.Collections;
using TordeRel;
using UnityEngine;


public class JointMovementVisualizer : InitializationBehaviour
{
    [Tooltip("The effect object instantiated at the joint to indicate that the joint has been selected for movement.")]
    [SerializeField] private GameObject selectionEffect;

    private JointMover jointMover;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx());

        // Subscribing only after the base awake finishes means no events are handled before
        // initialization completes.
        jointMover = GetComponent<JointMover>();
        jointMover.JointSelected += OnJointSelected;
        jointMover.JointMoved += OnJointMoved;
    }

    private void OnJointSelected(JointMovement jointMovement)
    {
        if (selectionEffect == null)
            return;

        GameObjectHelper.Instantiate(selectionEffect, null, BridgeController.PlaneToWorldCoord(jointMovement.selectedJoint.GetOriginalPos()));
    }

    private void OnJointMoved(JointMovement jointMovement)
    {
        var links = jointMovement.links;

        for (int i = 0; i < links.Count; i++)
        {
            BridgeLink link = links[i];
            link.UpdateLength();
            link.UpdateGeometryTransform();
            link.UpdateColliderShape();
        }
    }
}
