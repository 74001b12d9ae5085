/*
 * Builds a Farseer prismatic joint that lets farseerRigidbodyB slide relative to this object's
 * rigidbody along axis, with optional limits and a motor. Both bodies share one anchor point,
 * which is converted once into each body's local space with the mirror flip divided out. The first
 * Create also records the library's reference angle the same way. Later builds reapply that angle,
 * so restarts keep the angle the bodies first had.
 */
using TordeRel;
using FarseerPhysics.Dynamics.Joints;
using UnityEngine;

[CloneableAttribute]
public class FarseerPrismaticJoint : FarseerJoint
{
	#region Inspector

	public FarseerRigidbody farseerRigidbodyB;

	private FarseerRigidbody farseerRigidbodyA;

	public Vector2 anchor = Vector2.zero;

	public bool useWorldCoordinates;

	public Vector2 axis = Vector2.right;

	[HideInInspector]
	public bool useSpecificReferenceAngle;

	[HideInInspector]
	public float specificReferenceAngle;

	public bool limitEnabled;

	public float lowerLimit;

	public float upperLimit;

	public bool motorEnabled;

	public float maxMotorForce;

	public float motorImpulse;

	public float motorSpeed;

	#endregion
	private PrismaticJoint prismaticJoint;

	protected override FarseerPhysics.Dynamics.Joints.Joint joint
	{
		get
		{
			return this.prismaticJoint;
		}
	}

	/// <summary>
	/// Body A is looked up before registering, since registering may call Create right away.
	/// </summary>
	protected override void OnEnable()
	{
		if (this.farseerRigidbodyA == null)
		{
			this.farseerRigidbodyA = base.GetComponent<FarseerRigidbody>();
		}
		base.OnEnable();
	}

	public override FarseerPhysics.Dynamics.Joints.Joint Create(FarseerPhysics.Dynamics.World world)
	{
		float farseerRigidbodyAFlip = this.transform.ZFlipValue();
		// The same world point, taken from this object's transform, is stored for both bodies.
		// Once set, moving the objects does not change it until Dispose clears the flag.
		if (!this.anchorsInitialized)
		{
			Vector3 worldAnchor = base.transform.TransformPoint(this.anchor);
			this.anchorsInitialized = true;
			Matrix4x4 tranformationMatrix = this.farseerRigidbodyA.GetTranformationMatrix();
			Matrix4x4 tranformationMatrix2 = this.farseerRigidbodyB.GetTranformationMatrix();
			this.anchorAUnflipped = tranformationMatrix.inverse.MultiplyPoint(worldAnchor).XY();
			this.anchorAUnflipped.x /= farseerRigidbodyAFlip;
			this.anchorBUnflipped = tranformationMatrix2.inverse.MultiplyPoint(worldAnchor).XY();
			this.anchorBUnflipped.x /= this.farseerRigidbodyB.transform.ZFlipValue();
		}
		// The axis is mirrored on a copy, so the stored field keeps its original direction.
		Vector2 unityAxis = this.axis;
		unityAxis.x *= farseerRigidbodyAFlip;
		Vector2 unityAnchorA = this.anchorAUnflipped;
		unityAnchorA.x *= farseerRigidbodyAFlip;
		Vector2 unityAnchorB = this.anchorBUnflipped;
		unityAnchorB.x *= this.farseerRigidbodyB.transform.ZFlipValue();
		this.prismaticJoint = new PrismaticJoint(this.farseerRigidbodyA.body, this.farseerRigidbodyB.body, unityAnchorA.ToXnaVector(), unityAnchorB.ToXnaVector(), unityAxis.ToXnaVector(), false);
		this.prismaticJoint.LimitEnabled = this.limitEnabled;
		// Limits are passed unchanged as distances along the axis, unlike the revolute joint's
		// degree limits.
		this.prismaticJoint.SetLimits(this.lowerLimit, this.upperLimit);
		this.prismaticJoint.MotorEnabled = this.motorEnabled;
		this.prismaticJoint.MaxMotorForce = this.maxMotorForce;
		this.prismaticJoint.MotorImpulse = this.motorImpulse;
		this.prismaticJoint.MotorSpeed = this.motorSpeed;
		this.prismaticJoint.UserData = this;
		// useSpecificReferenceAngle and specificReferenceAngle are not reset by Dispose. The angle
		// stored on the first build therefore survives stop and restart, while the anchors are
		// recomputed.
		if (!this.useSpecificReferenceAngle)
		{
			this.useSpecificReferenceAngle = true;
			this.specificReferenceAngle = this.prismaticJoint.ReferenceAngle / farseerRigidbodyAFlip;
		}
		else
		{
			this.prismaticJoint.ReferenceAngle = this.specificReferenceAngle * farseerRigidbodyAFlip;
		}
		return this.prismaticJoint;
	}

	public override void Dispose()
	{
		base.Dispose();
		if (this.prismaticJoint != null)
		{
			this.prismaticJoint = null;
		}
	}
}
