/*
 * Bounces entities of the listed types off the gel when they enter its trigger. The rebound grows
 * with the entity's speed along the surface normal. That normal comes from a raycast from the
 * entity toward the contact point which accepts only the gel's own fixture. Each bounced entity's
 * simulated time is stored so repeat triggers within 0.2 seconds are ignored, and a level reset
 * clears that record.
 */
using UnityEngine;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using System.Collections.Generic;
using Dreamteck.Splines;

public class RepulsionGelSurface : LevelStateListeningInitializationBehaviour
{
	FarseerRigidbody farseerRigidbody;
	/// <summary>
	/// Holds the gel fixture of the current trigger for RayCastPredicate; it is set just before
	/// each raycast.
	/// </summary>
	Fixture tmpCollFixture;

	public float minBounciness = 0.1f;
	public float maxBounciness = 50f;
	public float maxBounceImpact = 50f;
    public List<Portal2DEntityParent.EntityType> bouncyEntityTypes = new List<Portal2DEntityParent.EntityType>();

    Dictionary<Portal2DEntityParent, float> bouncedEntities = new Dictionary<Portal2DEntityParent, float>(10);

    protected override void OnLevelStateReset(LS lastState, LS state)
    {
		base.OnLevelStateReset(lastState, state);
        bouncedEntities.Clear ();
    }

    protected override void Awake()
	{
        base.Awake();
		farseerRigidbody = GetComponent<FarseerRigidbody> ();
		farseerRigidbody.TriggerEntered += FarseerRigidbody_TriggerEntered;
    }

	protected override void OnDestroyEx()
	{
        base.OnDestroyEx();

		if (farseerRigidbody != null)
		{
			farseerRigidbody.TriggerEntered -= FarseerRigidbody_TriggerEntered;
		}
	}

	void FarseerRigidbody_TriggerEntered(Fixture connectedFixture, Fixture otherFixture, Contact contact)
	{
		FarseerCollider otherCollider = otherFixture.UserData as FarseerCollider;
        Portal2DEntityParent entityParent = otherCollider.GetComponentInParent<Portal2DEntityParent>();
		if (entityParent != null && bouncyEntityTypes.Contains(entityParent.entityType))
		{
            // Cooldown: an entity bounced at simulated time 3.0 is ignored until 3.2.
            if (bouncedEntities.ContainsKey(entityParent) && PhysicsSynchronizer.instance.simulatedTime - bouncedEntities[entityParent] < 0.2f)
            {
                return;    
            }
			Vector2 entityPosition = entityParent.farseerRigidbody.position;
			Vector2 collisionPoint = contact.GetContactPoint (0);
			tmpCollFixture = connectedFixture;
			FarseerRaycastHit hitInfo;
			// The ray is the distance to the contact point plus 0.1 so it reaches past the
			// surface.
			if (FarseerWorld.Instance.Raycast (entityPosition, (collisionPoint - entityPosition).normalized, out hitInfo, (collisionPoint - entityPosition).magnitude + 0.1f, Category.All, RayCastPredicate)) {
				Vector2 normal = hitInfo.normal;
				float normalSpeed = Vector3.Project (entityParent.farseerRigidbody.velocity, hitInfo.normal).magnitude;
				if (normalSpeed < minBounciness) {
					Debug.Log ("returned due to too low bounciness");
					return;
				}

				// Maps normal speed from minBounciness..maxBounceImpact onto
				// minBounciness..maxBounciness, clamped; with the defaults both ranges are
				// 0.1..50, so a normal speed of 25.05 gives t 0.5 and a bounce of 25.05, and
				// speeds above 50 give 50.
				float bounceAmount = Mathf.Lerp (minBounciness, maxBounciness, Mathf.InverseLerp(minBounciness, maxBounceImpact, normalSpeed));
				foreach (FarseerRigidbody rigidbody in entityParent.master.rigidBodies) {
					Vector2 velocity = rigidbody.velocity;
					Vector3 normalSpeedVec = Vector3.Project (rigidbody.velocity, hitInfo.normal);
					// Velocity heading into the surface is removed first, so every rigidbody of
					// the entity leaves with the same outward push added on top of its
					// along-surface motion.
					if (Vector3.Dot (hitInfo.normal, normalSpeedVec) < 0f) {
						velocity -= normalSpeedVec.XY ();
					}
					velocity += normal * bounceAmount;
					rigidbody.velocity = velocity;
				}

                if (!bouncedEntities.ContainsKey(entityParent))
                {
                    bouncedEntities.Add(entityParent, PhysicsSynchronizer.instance.simulatedTime);
                }
                else
                {
                    bouncedEntities[entityParent] = PhysicsSynchronizer.instance.simulatedTime;
                }

                //track analytics
                if (entityParent.entityType == Portal2DEntityParent.EntityType.Vehicle)
                {
                    LevelAnalytic.VehicleBounced(entityParent.GetComponent<Vehicle>());
                }

                AudioController.Play("RepulsionBounce", position: collisionPoint);
			}
		}
	}

	bool RayCastPredicate(Fixture fixture, Vector2 point, Vector2 normal)
	{
		return fixture == tmpCollFixture;
	}
}
