/*
 * Shows this object only while the JointMover service holds a joint (isInControl). Visibility is
 * refreshed on each mover change and once when enabled.
 */
using UnityEngine;
using TordeRel;

public class BridgeElementMovingVisibility : Visibility
{
    private JointMover jointMover;

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        if (jointMover == null)
        {
            this.GetService<JointMover>(ref this.jointMover);
        }
        jointMover.Changed += this.JointMover_Changed;
        JointMover_Changed(null);
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        jointMover.Changed -= this.JointMover_Changed;
    }

    private void JointMover_Changed(TordeRel.IDependencyObject obj)
    {
        this.SetVisible(jointMover.isInControl);
    }
}
