/*
 * Simulates one joint of a bridge made of links, driving a Farseer rigidbody in plane coordinates.
 * InitElement registers the joint with bridgeController, subscribes to collisions and takes the
 * joint's own mass. AttachLink and DetachLink add or remove half of each link's mass, and the new
 * total is pushed to the rigidbody. Each PhysicsUpdate applies the summed force from
 * _ComputeForce, then overwrites the velocity with a damped value plus any impulses queued since
 * the last update. Grounded joints report zero velocity and force, and they are kept when their
 * last link is detached.
 */
using UnityEngine;
using System.Collections.Generic;
using TordeRel;
using System.Linq;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

/// <summary>
/// a connection point for links.
/// </summary>
[SerializeWithLevel]
public class BridgeJoint : BridgeConstructionElement {
	[SerializeFieldWithLevel(0)]
	public TrackBuildType TrackBuildType;

	public bool Grounded ;

	private class _LinkData {
		public BridgeLink 	link;
		public int			jointID;
	}

	float 					_massSum;
	float 					_massSelf;
	float					_massFromLinks;
	Vector2					_planePos;
	List<_LinkData>			_brLinks = new List<_LinkData>();
	FarseerCollider			farseerCollider;

	Vector2					_requestVelocityChange = Vector2.zero;

	public static bool pinAllJoints = false;
	public static Color gizmoTrackColor = new Color(1.0f, 30.0f/100.0f, 20.0f/100.0f);

	public override ConstructionElementType elementType
	{
		get
		{
			return ConstructionElementType.Joint;
		}
	}

	/// <summary>
	/// The isInitialized guard stops a repeat call from registering twice or adding OnCollision a
	/// second time. DeInitElement clears the flag, so a later call runs the whole setup again.
	/// </summary>
	public override void InitElement () {
		if(isInitialized) {
			return;
		}

		base.InitElement();
		if (farseerCollider == null) {
			farseerCollider = GetComponent<FarseerCollider>();
		}

		_planePos   						= GetCurrentPos();
		_massSelf   						= bridgeController.Joint_Mass;
		_brLinks.Clear();
		_requestVelocityChange 				= Vector2.zero;

		bridgeController.RegisterJoint(this);
		farseerCollider.OnCollision += OnCollision;

		// Joints that only serve as building UI elements get their rigidbody disabled, so they are
		// not simulated.
		if(IsBuildingUIElement) {
			EnableRigidbody(false);
		}
	}

	protected override void DeInitElement () {
		if(bridgeController != null) {
			bridgeController.UnregisterJoint(this);
		}
		if(farseerCollider != null) {
			farseerCollider.OnCollision -= OnCollision;
		}

		bridgeController   		 			= null;
		_requestVelocityChange 				= Vector2.zero;
		_massFromLinks		= 0f;
		_massSum     		= 0f;
		_massSelf    		= 0f;
		isInitialized 		= false;
	}

	protected override void OnEnableEx() {
		base.OnEnableEx();
		// Only grounded joints initialize themselves here, and non-grounded ones are not
		// initialized by this method.
		if(Grounded) {
			InitElement();	
		}
	}

	public override float GetMass() {
        return _massSum;
    }

    public float GetMassFromLinks() {
        return _massFromLinks;
    }

    protected void SetMassFromLinks(float m) {
		_massFromLinks = m;
		_ComputeAndSetTotalMass();
	}

	/// <summary>
	/// The total is the link share plus the joint's own mass, for example 2 + 0.5·4 + 0.5·4 = 6 for
	/// two links of mass 4. A non-positive total stores 0 but gives the rigidbody a mass of 1.
	/// </summary>
	protected void _ComputeAndSetTotalMass() {
		float m = _massFromLinks + _massSelf;
		if (m > 0) {
			_massSum = m;
			if (farseerRigidbody.isInitialized && IsDynamic()) {
				farseerRigidbody.mass = _massSum;
			}
		} else {
			_massSum = 0f;
			if (farseerRigidbody.isInitialized && IsDynamic()) {
				farseerRigidbody.mass = 1f;    // a mass of 0 is considered invalid - so let's use an absolute minimum
			}
		}
	}

	public void AttachLink(BridgeLink link, int jointID) {
		_LinkData data = new _LinkData();
		data.link = link;
		data.jointID = jointID;
		_brLinks.Add(data);

		// Each link has two joints (ends 0 and 1), and each end carries half of the link's mass.
		SetMassFromLinks(GetMassFromLinks() + link.Mass * 0.5f);
	}

	public void DetachLink(BridgeLink link) {
		// SingleOrDefault throws if the same link was attached twice.
		_LinkData data = _brLinks.SingleOrDefault(x => x.link == link);
		if(data == null) {
			Debug.LogWarning("Tried to detach unknown link from joint");
			return;
		}

		_brLinks.Remove(data);
		SetMassFromLinks(GetMassFromLinks() - link.Mass * 0.5f);

		// A non-grounded joint with no links left destroys itself.
		if(_brLinks.Count == 0 && !Grounded) {
			DestroyElement(false);
		}
	}

	public bool IsValid() {
		return bridgeController != null && isInitialized;
	}

	public Vector2 GetCurrentPos() {
		return BridgeController.WorldToPlaneCoord(transform.position);
	}

	public Vector2 GetCurrentRigidbodyPos() {
		// Falls back to the transform position when the rigidbody is not initialized or not
		// dynamic.
		if(!farseerRigidbody.isInitialized || !IsDynamic()) {
			return GetCurrentPos();
		}
		return BridgeController.WorldToPlaneCoord(farseerRigidbody.position);
	}

	public Vector2 GetOriginalPos() {
		return _planePos;
	}

	public void SetOriginalPosition(Vector2 position) {
		_planePos = position;
		transform.position = BridgeController.PlaneToWorldCoord(position);
	}

	public List<BridgeLink> GetLinks() {
		var result = new List<BridgeLink>();
		foreach(var l in _brLinks) {
			if(l.link != null) {
				result.Add(l.link);
			}
		}
		return result;
	}

	public Vector2 GetVelocity() {
		if(Grounded || !IsDynamic()) {
			return new Vector2(0f,0f);
		}
		return BridgeController.WorldToPlaneCoord(farseerRigidbody.velocity);
	}

	public void SetVelocity(Vector2 v) {
		if(Grounded || !IsDynamic()) {
			return;
		}
		farseerRigidbody.velocity = BridgeController.PlaneToWorldCoord(v);
	}

	/// <summary>
	/// For each intact link, the velocity relative to the link's other joint is split into a part
	/// along the link and a part across it. Only the along-link part is scaled by exp(-damping·dt),
	/// and the candidate velocity changes from all links are averaged. With damping 10 and dt 0.02,
	/// the multiplier is exp(-0.2) ≈ 0.819, so a relative speed of 1 along the link becomes 0.819.
	/// </summary>
	protected Vector2 _ComputeForce(out Vector2 newVelocity) {
		Vector2 f = new Vector2(0f, 0f);

		if(Grounded || pinAllJoints)
		{
			newVelocity = Vector2.zero;
			return f;
		}

		Vector2 v = GetVelocity();
		Vector2 VelocityDiffSum = Vector2.zero;
		float VelocityDiffCount = 0;
		float multiplier = Mathf.Exp(-bridgeController.ExponentialVelocityDamping * PhysicsSynchronizer.instance.deltaTime);
		
		for(int i=0; i<_brLinks.Count; i++) {
			_LinkData 		data = _brLinks[i];
			BridgeLink		link = data.link;
			if(link != null && !link.isBroken) {
				Vector2 linkForce = link.GetForce(this);
                // Terrain links with zero force are skipped entirely and add neither force nor a
                // velocity correction.
                if (link.LinkType != BridgeLinkType.TerrainLink || linkForce.sqrMagnitude > 0.0f)          // workaround to skip computation in case of grounded force which is not detectable by now
				{
					// jointID is this joint's end of the link, so the opposite index gives the
					// other joint.
					var otherJoint = link.GetJoint(data.jointID == 0 ? 1 : 0);
					var otherVelocity = otherJoint.GetVelocity();
					var velocityDiff = v - otherVelocity;

					Vector2 velocityDiffLinkDir = UnityExtensions.Vector2Project(velocityDiff, link.GetLengthVector()); // long bridge axis, the part we want to pin
					Vector2 velocityDiffOrthogonal = velocityDiff - velocityDiffLinkDir; // the other part we want to dampen

					Vector2 velocityDiffPinned = velocityDiffLinkDir * multiplier;
					Vector2 newVelocityComputed = otherVelocity + velocityDiffPinned + velocityDiffOrthogonal;
					VelocityDiffSum += (newVelocityComputed - v);
					VelocityDiffCount += 1;
					f += linkForce;
				}
			}
		}

		// Drag uses half the world velocity, clamped to magnitude maxV, times mass·strength·2.
		// With a speed of 10 and maxV 3, half is 5, which is clamped to 3, giving a drag of
		// 6·mass·strength against the motion.
		if (IsDynamic())
        {
            float maxV = bridgeController.ConstantDragMaxVelocity;
            Vector3 halfSpeedWorld = farseerRigidbody.velocity / 2f;
            float hsMag = halfSpeedWorld.magnitude;
            Vector3 limitedSpeedWorld = (hsMag > maxV) ? halfSpeedWorld * (maxV / hsMag) : halfSpeedWorld;

            Vector2 dragForce = BridgeController.WorldToPlaneCoord(-limitedSpeedWorld * _massSum * bridgeController.ConstantDragStrength * 2);
            f += dragForce;
        }

        // gravity
        f += bridgeController.GetGravityForBridgeForce() * _massSum;

        // When no link contributed, the division is skipped and newVelocity stays equal to v.
        if (VelocityDiffCount > 0) {
			VelocityDiffSum /= VelocityDiffCount;
		}
		newVelocity = v + VelocityDiffSum;

		return f;
	}

	/// <summary>
	/// Removes v's component along dir only when it points the same way as dir, and leaves an
	/// opposing component as it is.
	/// </summary>
	void _RemoveVectorDirection(ref Vector2 v, Vector2 dir) {
		Vector2 unit = dir.normalized;
		float dotprod = Vector2.Dot(unit, v);
		if (dotprod > 0) {
			v = v - dotprod * unit;
		}
	}

	void _ProjectToConstructionPlane() {
		// A round trip through plane coordinates snaps localPosition onto the construction plane.
		transform.localPosition = BridgeController.PlaneToWorldCoord(BridgeController.WorldToPlaneCoord(transform.localPosition));
	}

	public void AddForce_world(Vector3 forceWorld) {
		if(IsDynamic()) {
			farseerRigidbody.ApplyForce(forceWorld);
		}
	}

	public void AddImpulse_world(Vector3 impulseWorld) {
		if(IsDynamic()) {
			// The impulse is turned into a velocity change by dividing it by the total mass, and
			// it is queued until the next PhysicsUpdate.
			_requestVelocityChange += BridgeController.WorldToPlaneCoord(impulseWorld / _massSum);
		}
	}

	public void AddForce_plane(Vector2 forcePlane) {
		if(IsDynamic()) {
			farseerRigidbody.ApplyForce(BridgeController.PlaneToWorldCoord(forcePlane));
		}
	}

	public void PhysicsUpdate() {
		if(IsDynamic() && bridgeController != null) {
			Vector2 newVelocity;
			Vector2 f = _ComputeForce(out newVelocity);
			AddForce_plane(f);

			// The queued change is added and then cleared, so each impulse is applied exactly
			// once.
			SetVelocity(newVelocity + _requestVelocityChange);
			_requestVelocityChange = Vector2.zero;
		}
	}

	internal int GetCosts() {
		// Grounded joints and joints without a controller cost nothing.
		if (Grounded || bridgeController == null) {
			return 0;
		}
		return bridgeController.CostsPerJoint;
	}

	private void OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact, ref ReturnBool enabled)
	{
		if (bridgeController != null)
		{
			// A sound plays on every collision, and the enabled flag is left unchanged.
			bridgeController.PlayCollisionSound(this, "JointCollision");
		}
	}
}
