/*
 * Turns Farseer collision callbacks on this entity into an OnImpact event that carries an impact
 * strength and a contact point. After each vehicle step it records the parent's master velocity.
 * On a collision it estimates how much that stored velocity would change if the two bodies moved
 * on together, scaled by how head-on the hit was. Both subscriptions are made on enable and
 * removed on disable.
 */
using FarseerPhysics.Dynamics;
using UnityEngine;

public class DetectCollision : MonoBehaviour
{
	// 触发碰撞事件
	public event System.Action<Portal2DEntity, float, Vector2> OnImpact;

	Vector3 lastVelocity;
	
	private Portal2DEntityParent entityParent;
	private Portal2DEntity entity;

	private PhysicsSynchronizer physicsSynchronizer;

	private bool isInitialized;

	private void Initialize()
	{
		isInitialized = true;
		entity = gameObject.GetComponent<Portal2DEntity>();
		entityParent = gameObject.GetComponentInParent<Portal2DEntityParent>();
	}

	private void OnEnable()
	{
		physicsSynchronizer = PhysicsSynchronizer.instance;

		if (!isInitialized) {
			Initialize();
		}
		
		entity.OnAfterCollision += Entity_OnAfterCollision;
		physicsSynchronizer.AfterVehiclesStepped += OnAfterVehiclesStepped;
	}
	
	private void OnDisable()
	{
		if (physicsSynchronizer != null) {
			physicsSynchronizer.AfterVehiclesStepped -= OnAfterVehiclesStepped;
		}
		entity.OnAfterCollision -= Entity_OnAfterCollision;
		lastVelocity = Vector3.zero;
	}

	private void OnAfterVehiclesStepped()
	{
		lastVelocity = entityParent.masterLinearVelocity;
	}

	private void Entity_OnAfterCollision(Portal2DEntity entity, FarseerCollider thisCollider, FarseerCollider otherCollider, FarseerPhysics.Dynamics.Contacts.Contact contact, FarseerPhysics.Dynamics.Contacts.ContactVelocityConstraint impulse)
	{
		var thisRigid = thisCollider.farseerRigidbody;
		// m1 and m2 are inverse masses, so the weighted sum below equals (M1·v1 + M2·v2)/(M1+M2).
		// For example, masses 2 and 2 with v1 (4,0) and v2 zero give (2,0) and a delta of 2.
		float m1 = 1f / thisRigid.mass;
		var v1 = lastVelocity.XY();

		var otherRigid = otherCollider.farseerRigidbody;
		float m2;
		Vector2 v2;
		// An other body with zero mass gets inverse mass 0 and velocity zero, so the shared
		// velocity is zero and delta is the full speed of v1.
		if (otherRigid.mass == 0)
		{
			m2 = 0;
			v2 = new Vector2();
		}
		else
		{
			m2 = 1f / otherRigid.mass;
			v2 = otherRigid.velocity;
		}

		var finalVelocity = (v1 * m2 + v2 * m1) / (m1 + m2);
		var delta = (finalVelocity - v1).magnitude;

		Vector2Pair contactVectors;
		contactVectors = new Vector2Pair();
		Vector2 normal = Vector2.up;
		
		// Without manifold points, the factor is skipped and the reported contact point stays at
		// its default value.
		if (contact.Manifold.PointCount > 0) {
			contact.GetContactInfo(out normal, out contactVectors);

			var normal3 = new Vector2(normal.x, normal.y).normalized;
			var v1_3 = v1.normalized;
			// The factor is 1 for a hit straight against the normal and 0 for grazing or
			// separating motion.
			var weak = Mathf.Clamp01(-Vector3.Dot(normal3, v1_3));

			delta *= weak;
		}

		if (OnImpact != null) {
			OnImpact(entity, delta, contactVectors.v1);
		}
	}

}
