/*
 * Builds a Farseer revolute joint that pins farseerRigidbodyB to this object's rigidbody at one
 * shared point, with optional angle limits and a motor. Create converts the anchor into each
 * body's local space once, stores it with the mirror flip divided out, and reapplies the current
 * flip on each build. Inspector limits and motor speed are in degrees and are converted to
 * radians, with the sign adjusted when body A is mirrored.
 */
using TordeRel;
using FarseerPhysics.Dynamics.Joints;
using UnityEngine;

[CloneableAttribute]
public class FarseerRevoluteJoint : FarseerJoint
{
	#region Inspector
	public FarseerRigidbody farseerRigidbodyB;

	private FarseerRigidbody farseerRigidbodyA;

	public Vector2 anchor = Vector2.zero;

	public bool useWorldCoordinates;

	[HideInInspector]
	public bool useSpecificReferenceAngle;

	[HideInInspector]
	public float specificReferenceAngle;

	public bool limitEnabled;

	public float lowerLimit;

	public float upperLimit;

	public bool motorEnabled;

	public float maxMotorTorque;

	public float motorImpulse;

	public float motorSpeed;

	#endregion
	private RevoluteJoint revoluteJoint;

	protected override FarseerPhysics.Dynamics.Joints.Joint joint
	{
		get
		{
			return this.revoluteJoint;
		}
	}

	/// <summary>
	/// Body A is looked up before registering, since registering may call Create at once.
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
		float farseerRigidbodyBFlip = this.farseerRigidbodyB.transform.ZFlipValue();
		Vector3 worldAnchor = base.transform.TransformPoint(this.anchor);
		if (!this.anchorsInitialized)
		{
			this.anchorsInitialized = true;
			Matrix4x4 tranformationMatrix = this.farseerRigidbodyA.GetTranformationMatrix();
			Matrix4x4 tranformationMatrix2 = this.farseerRigidbodyB.GetTranformationMatrix();
			this.anchorAUnflipped = tranformationMatrix.inverse.MultiplyPoint(worldAnchor).XY();
			this.anchorAUnflipped.x /= farseerRigidbodyAFlip;
			this.anchorBUnflipped = tranformationMatrix2.inverse.MultiplyPoint(worldAnchor).XY();
			this.anchorBUnflipped.x /= farseerRigidbodyBFlip;
		}
		Vector2 unityAnchorA = this.anchorAUnflipped;
		unityAnchorA.x *= farseerRigidbodyAFlip;
		Vector2 unityAnchorB = this.anchorBUnflipped;
		unityAnchorB.x *= farseerRigidbodyBFlip;
		this.revoluteJoint = new RevoluteJoint(this.farseerRigidbodyA.body, this.farseerRigidbodyB.body, unityAnchorA.ToXnaVector(), unityAnchorB.ToXnaVector(), false);
		this.revoluteJoint.LimitEnabled = this.limitEnabled;
		// Limits are entered in degrees; Mathf.Deg2Rad converts to radians, so 90 becomes about
		// 1.5708.
		float lowerLimitRadians = this.lowerLimit * Mathf.Deg2Rad;
		float upperLimitRadians = this.upperLimit * Mathf.Deg2Rad;
		// A mirrored body turns the other way, so the limits are negated and swapped to keep lower
		// below upper: 10 and 45 degrees become -45 and -10 degrees, in radians.
		if (farseerRigidbodyAFlip > 0f)
		{
			this.revoluteJoint.SetLimits(lowerLimitRadians, upperLimitRadians);
		}
		else
		{
			this.revoluteJoint.SetLimits(-upperLimitRadians, -lowerLimitRadians);
		}
		this.revoluteJoint.MotorEnabled = this.motorEnabled;
		this.revoluteJoint.MaxMotorTorque = this.maxMotorTorque;
		this.revoluteJoint.MotorImpulse = this.motorImpulse;
		// Motor speed is in degrees per second; with a flip value of -1, 180 becomes about -3.1416
		// radians per second.
		this.revoluteJoint.MotorSpeed = this.motorSpeed * Mathf.Deg2Rad * farseerRigidbodyAFlip;
		this.revoluteJoint.UserData = this;
		// The first build records the library's reference angle with the flip divided out, and
		// later builds reapply it. Dispose does not clear it, so restarts keep the original angle.
		if (!this.useSpecificReferenceAngle)
		{
			this.useSpecificReferenceAngle = true;
			this.specificReferenceAngle = this.revoluteJoint.ReferenceAngle / farseerRigidbodyAFlip;
		}
		else
		{
			this.revoluteJoint.ReferenceAngle = this.specificReferenceAngle * farseerRigidbodyAFlip;
		}
		return this.revoluteJoint;
	}

	public override void Dispose()
	{
		base.Dispose();
		if (this.revoluteJoint != null)
		{
			this.revoluteJoint = null;
		}
	}
}
