/*
 * Connects the rigidbody on this GameObject to farseerRigidbodyB with a Farseer wheel joint:
 * motion along axis, a spring tuned by frequency and dampingRatio, and an optional motor. Create
 * caches each body-local anchor once with its Z-flip removed and reapplies the current flip. It
 * then fills in a default-constructed joint property by property.
 */
using UnityEngine;

[Cloneable]
public class FarseerWheelJoint : FarseerJoint 
{
	public FarseerRigidbody farseerRigidbodyB;
    FarseerRigidbody farseerRigidbodyA;
    public Vector2 anchor;
    public Vector2 axis = Vector2.right;
    public float dampingRatio = 0.5f;
	public float frequency = 3.0f;
    public bool useWorldCoordinates;
    public bool motorEnabled;
    public float motorSpeed;
    public float maxMotorTorque;

    private FarseerPhysics.Dynamics.Joints.WheelJoint wheelJoint;

    protected override FarseerPhysics.Dynamics.Joints.Joint joint{
		get { return wheelJoint; }
	}

    protected override void OnEnable()
    {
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

        Vector3 anchorGlobal = transform.TransformPoint(anchor);
        // Only the x component of axis follows body A's flip; the result is still in body A's
        // local frame and becomes a world direction when assigned to the joint.
        Vector2 axisFlipped = axis;
        axisFlipped.x *= farseerRigidbodyAFlip;

		// Both anchors come from the same global point, so at creation the wheel centre sits at
		// one spot on both bodies.
		if(!anchorsInitialized)
		{
			anchorsInitialized = true;

			Matrix4x4 aTranslationMatrix = farseerRigidbodyA.GetTranformationMatrix();
			Matrix4x4 bTranslationMatrix = farseerRigidbodyB.GetTranformationMatrix();

			anchorAUnflipped = aTranslationMatrix.inverse.MultiplyPoint(anchorGlobal).XY();
			anchorAUnflipped.x /= farseerRigidbodyAFlip;

			anchorBUnflipped = bTranslationMatrix.inverse.MultiplyPoint(anchorGlobal).XY();
			anchorBUnflipped.x /= farseerRigidbodyBFlip;
		}

		// Flip the x values of the anchors;
		var anchorA = anchorAUnflipped;
		anchorA.x *= farseerRigidbodyAFlip;

		var anchorB = anchorBUnflipped;
		anchorB.x *= farseerRigidbodyBFlip;

        FarseerPhysics.Dynamics.Body bodyA = farseerRigidbodyA.body;
        FarseerPhysics.Dynamics.Body bodyB = farseerRigidbodyB.body;

        wheelJoint = new FarseerPhysics.Dynamics.Joints.WheelJoint();
        wheelJoint.BodyA = bodyA;
        wheelJoint.BodyB = bodyB;
        // The anchors have already been computed in body-local space above.
        wheelJoint.LocalAnchorA = anchorA.ToXnaVector();
        wheelJoint.LocalAnchorB = anchorB.ToXnaVector();
        wheelJoint.Axis = bodyA.GetWorldVector(axisFlipped.ToXnaVector());
        wheelJoint.MotorEnabled = motorEnabled;
        wheelJoint.MotorSpeed = motorSpeed;
        wheelJoint.MaxMotorTorque = maxMotorTorque;
        wheelJoint.DampingRatio = dampingRatio;
        wheelJoint.Frequency = frequency;
        // UserData points back to this component, so code holding the physics joint can reach its
        // settings.
        wheelJoint.UserData = this;

        return wheelJoint;
    }

    public override void Dispose()
    {
        base.Dispose();

		// Only drops this component's reference after the base cleanup; the object it pointed to
		// is not touched here.
		if(wheelJoint != null)
		{
            wheelJoint = null;
        }
    }
}
