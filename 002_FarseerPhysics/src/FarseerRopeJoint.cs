/*
 * Attaches a Farseer rope joint between the rigidbody on this GameObject and farseerRigidbodyB,
 * with the distance between two anchor points capped at maxLength. Create converts the anchors
 * once into each body's local space and caches them with the Z-flip factor divided out. On every
 * call it multiplies the current flip back in before building the joint.
 */
using UnityEngine;

[Cloneable]
public class FarseerRopeJoint : FarseerJoint
{
    public FarseerRigidbody farseerRigidbodyB;
    FarseerRigidbody farseerRigidbodyA;
    public Vector2 anchor;
    public Vector2 connectedAnchor;
    public bool useWorldCoordinates;
    public float maxLength;
    FarseerPhysics.Dynamics.Joints.RopeJoint ropeJoint;

    protected override FarseerPhysics.Dynamics.Joints.Joint joint
    {
        get { return ropeJoint; }
    }

    protected override void OnEnable()
    {
        // Create reads farseerRigidbodyA.body, so body A is filled in from this GameObject before
        // the base enable logic runs.
        if (farseerRigidbodyA == null)
        {
            farseerRigidbodyA = GetComponent<FarseerRigidbody>();
        }

        base.OnEnable();
    }

    public override FarseerPhysics.Dynamics.Joints.Joint Create(FarseerPhysics.Dynamics.World world)
    {
        float farseerRigidbodyAFlip = transform.ZFlipValue();
        float farseerRigidbodyBFlip = farseerRigidbodyB.transform.ZFlipValue();

        // Both anchors go through this same transform, so equal values would give coinciding
        // points; the small y nudge keeps them apart.
        if (anchor == connectedAnchor)
        {
            connectedAnchor += new Vector2(0.0f, 0.0001f);
        }

        Vector3 anchorGlobal = transform.TransformPoint(anchor);
        Vector3 connectedAnchorGlobal = transform.TransformPoint(connectedAnchor);

        // Only the first Create converts the anchors; later calls reuse the cached values, so
        // moving the transforms afterwards does not shift them.
        if (!anchorsInitialized)
        {
            anchorsInitialized = true;

            Matrix4x4 aTranslationMatrix = farseerRigidbodyA.GetTranformationMatrix();
            Matrix4x4 bTranslationMatrix = farseerRigidbodyB.GetTranformationMatrix();

            anchorAUnflipped = aTranslationMatrix.inverse.MultiplyPoint(anchorGlobal).XY();
            anchorAUnflipped.x /= farseerRigidbodyAFlip;

            anchorBUnflipped = bTranslationMatrix.inverse.MultiplyPoint(connectedAnchorGlobal).XY();
            anchorBUnflipped.x /= farseerRigidbodyBFlip;
        }

        var anchorA = anchorAUnflipped;
        anchorA.x *= farseerRigidbodyAFlip;

        var anchorB = anchorBUnflipped;
        anchorB.x *= farseerRigidbodyBFlip;

        ropeJoint = new FarseerPhysics.Dynamics.Joints.RopeJoint(
            farseerRigidbodyA.body,
            farseerRigidbodyB.body,
            anchorA.ToXnaVector(),
            anchorB.ToXnaVector(),
            false);

        ropeJoint.MaxLength = maxLength;

        ropeJoint.UserData = this;

        return ropeJoint;
    }

    public override void Dispose()
    {
        base.Dispose();

        if (ropeJoint != null)
        {
            ropeJoint = null;
        }
    }
}
