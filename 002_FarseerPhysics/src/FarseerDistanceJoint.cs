/*
 * Builds a Farseer distance joint that holds a point on this object's rigidbody at a set length
 * from a point on farseerRigidbodyB, with spring softness. OnEnable finds body A and registers
 * with FarseerWorld, which calls Create while a world exists. Create converts both anchors into
 * each body's local space once and stores them with the mirror flip divided out. It then reapplies
 * the current flip on every build.
 */
using TordeRel;
using FarseerPhysics.Dynamics.Joints;
using UnityEngine;

[CloneableAttribute]
public class FarseerDistanceJoint : FarseerJoint
{
	#region Inspector

	public FarseerRigidbody farseerRigidbodyB;

	private FarseerRigidbody farseerRigidbodyA;

	public Vector2 anchor = Vector2.zero;

	public Vector2 connectedAnchor = Vector2.zero;

	public bool useWorldCoordinates;

	public float dampingRatio = 0.5f;

	public float frequency = 3f;

	public float length;
	#endregion

	private DistanceJoint distanceJoint;

	protected override FarseerPhysics.Dynamics.Joints.Joint joint
	{
		get
		{
			return this.distanceJoint;
		}
	}

	/// <summary>
	/// Body A is looked up before registering, because registering can call Create at once while a
	/// world is running.
	/// </summary>
	protected override void OnEnable()
	{
		if (this.farseerRigidbodyA == null)
		{
			this.farseerRigidbodyA = base.GetComponent<FarseerRigidbody>();
		}
		base.OnEnable();
	}

	/// <summary>
	/// Both anchor and connectedAnchor go through this object's transform, so connectedAnchor is
	/// given in this object's local space, not body B's.
	/// </summary>
	public override FarseerPhysics.Dynamics.Joints.Joint Create(FarseerPhysics.Dynamics.World world)
	{
		float farseerRigidbodyAFlip = this.transform.ZFlipValue();
		float farseerRigidbodyBFlip = this.farseerRigidbodyB.transform.ZFlipValue();
		// Coincident anchors are moved 0.0001 up on y, and the field keeps that change, so the two
		// points never start identical.
		if (this.anchor == this.connectedAnchor)
		{
			this.connectedAnchor += new Vector2(0f, 0.0001f);
		}
		Vector3 worldAnchor = base.transform.TransformPoint(this.anchor);
		Vector3 worldAnchor2 = base.transform.TransformPoint(this.connectedAnchor);
		if (!this.anchorsInitialized)
		{
			this.anchorsInitialized = true;
			Matrix4x4 tranformationMatrix = this.farseerRigidbodyA.GetTranformationMatrix();
			Matrix4x4 tranformationMatrix2 = this.farseerRigidbodyB.GetTranformationMatrix();
			this.anchorAUnflipped = tranformationMatrix.inverse.MultiplyPoint(worldAnchor).XY();
			this.anchorAUnflipped.x /= farseerRigidbodyAFlip;
			this.anchorBUnflipped = tranformationMatrix2.inverse.MultiplyPoint(worldAnchor2).XY();
			this.anchorBUnflipped.x /= farseerRigidbodyBFlip;
		}
		Vector2 unityAnchorA = this.anchorAUnflipped;
		unityAnchorA.x *= farseerRigidbodyAFlip;
		Vector2 unityAnchorB = this.anchorBUnflipped;
		unityAnchorB.x *= farseerRigidbodyBFlip;
		
		this.distanceJoint = new DistanceJoint(this.farseerRigidbodyA.body, this.farseerRigidbodyB.body, unityAnchorA.ToXnaVector(), unityAnchorB.ToXnaVector(), false);
		// Length is clamped to at least 0.0001, so 0 or a negative value becomes 0.0001.
		this.distanceJoint.Length = Mathf.Max(0.0001f, this.length);
		distanceJoint.DampingRatio = dampingRatio;
		distanceJoint.Frequency = frequency;
		distanceJoint.UserData = this;
		return this.distanceJoint;
	}

	public override void Dispose()
	{
		base.Dispose();
		if (this.distanceJoint != null)
		{
			this.distanceJoint = null;
		}
	}
}
