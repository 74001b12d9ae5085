/*
 * Welds the rigidbody on this GameObject to farseerRigidbodyB with a soft Farseer weld joint tuned
 * by frequency and dampingRatio. Create maps the single anchor to the same world point on both
 * bodies and caches each body-local result once with the Z-flip divided out. It restores the flip
 * on every call.
 */
using UnityEngine;

[Cloneable]
public class FarseerWeldJoint : FarseerJoint 
{
	public FarseerRigidbody farseerRigidbodyB;
    FarseerRigidbody farseerRigidbodyA;
    public Vector2 anchor;
    public float dampingRatio = 0.5f;
	public float frequency = 3.0f;
    public bool useWorldCoordinates;
	[HideInInspector]
    public bool useSpecificReferenceAngle;
	[HideInInspector]
    public float specificReferenceAngle;

	private FarseerPhysics.Dynamics.Joints.WeldJoint weldJoint;

    protected override FarseerPhysics.Dynamics.Joints.Joint joint{
		get { return weldJoint; }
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

		// Runs once; the same global point becomes anchor A and anchor B, so the bodies are welded
		// at one shared spot.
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

		var anchorA = anchorAUnflipped;
		anchorA.x *= farseerRigidbodyAFlip;

		var anchorB = anchorBUnflipped;
		anchorB.x *= farseerRigidbodyBFlip;

        weldJoint = new FarseerPhysics.Dynamics.Joints.WeldJoint(farseerRigidbodyA.body, farseerRigidbodyB.body, anchorA.ToXnaVector(), anchorB.ToXnaVector(), false);
        weldJoint.FrequencyHz = frequency;
        weldJoint.DampingRatio = dampingRatio;
        weldJoint.UserData = this;
		// On the first creation the angle the joint computed is stored with A's flip removed, and
		// the flag is set. Later creations write it back scaled by the current flip, so the welded
		// angle stays fixed across rebuilds.
		if(!useSpecificReferenceAngle)
		{
			useSpecificReferenceAngle = true;
			specificReferenceAngle = (weldJoint.ReferenceAngle) / farseerRigidbodyAFlip;
		}
		else
		{
			weldJoint.ReferenceAngle = specificReferenceAngle * farseerRigidbodyAFlip;
		}

		return weldJoint;
	}

    public override void Dispose()
    {
        base.Dispose();

		if(weldJoint != null) 
		{
            weldJoint = null;
        }
    }
}
