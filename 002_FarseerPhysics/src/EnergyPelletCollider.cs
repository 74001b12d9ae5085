using UnityEngine;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using TordeRel;
using TordeRel.Math;

/// <summary>
/// Decides per contact whether the pellet breaks a link, destroys an entity or bounces, and
/// disables the contact in the first two cases.
/// </summary>
public class EnergyPelletCollider : MonoBehaviour {

	FarseerRigidbody farseerRigidbody;
	EnergyPellet energyPellet;

	public List<Portal2DEntityParent.EntityType> destroys;

	void Awake() {
		farseerRigidbody = GetComponent<FarseerRigidbody>();
		energyPellet = GetComponentInParent<EnergyPellet> ();
	}

	void OnEnable() {
		farseerRigidbody.OnCollision += FarseerRigidbody_OnCollision;
	}

	void OnDisable() {
		if(farseerRigidbody != null) {
			farseerRigidbody.OnCollision -= FarseerRigidbody_OnCollision;
		}
	}

	List<Vector2> normals = new List<Vector2> (3);

	void FarseerRigidbody_OnCollision(FarseerPhysics.Dynamics.Fixture fixtureA, FarseerPhysics.Dynamics.Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact, ref FarseerPhysics.Dynamics.ReturnBool enabled) {
		GameObject collGameObject = (fixtureB.UserData as FarseerCollider).gameObject;
		// Only steel links break; other link types on this layer fall through to the bounce
		// code.
		if (collGameObject.layer == LayerMask.NameToLayer ("Intact_Link_Track")) {
			BridgeLink bridgeLink = collGameObject.gameObject.GetComponent<BridgeLink> ();
			if (bridgeLink.LinkType == BridgeLinkType.Steel) {
				bridgeLink.Break ();
				enabled.value = false;
				return;
			}
		} else {
			Portal2DEntityParent portal2DEntityParent = collGameObject.GetComponentInParent<Portal2DEntityParent> ();

			if (portal2DEntityParent != null) {
				// An empty or null list means the pellet destroys nothing and always bounces off
				// entities.
				if (destroys != null && destroys.Count > 0) {
					if (destroys.Contains (portal2DEntityParent.entityType)) {
						// An entity already destroyed is not destroyed twice, but the contact is
						// still disabled so the pellet passes through.
						if (!portal2DEntityParent.isDestroyed) {
							Portal2DEntityDestructionMeta destructionMeta = new Portal2DEntityDestructionMeta ();
							destructionMeta.reason = Portal2DEntityDestructionMeta.DestructionReason.HitByPellet;
							destructionMeta.hitPoint = contact.GetContactPoint (0);
							destructionMeta.launchImpulse = farseerRigidbody.velocity;
							portal2DEntityParent.DestroyEntity (destructionMeta);
						}
						enabled.value = false;
						return;
					}
				}
			}
		}

		Vector2 pos = farseerRigidbody.position;
		// if we hit something we must check what is was ;)
		Vector2 point = contact.GetContactPoint(0);
		// Restricts the following raycasts to the fixture just hit, through RayCastPredicate.
		tmpCollFixture = fixtureB;
		normals.Clear ();
		FarseerRaycastHit raycastHit;

		/* simulates the curvature of spheres -> normal is in the center position with a radius of 0.5
		* so with moving the source position of the ray cast before and after the original position 
		* we get additional vectors for calculating the normal at the hitpoint
		* this decreases the risk of a zero vector that should be reflected at a concave 90 degree corner.
		*/

		Vector2 posFront = pos + farseerRigidbody.velocity.normalized * 0.005f;
		// Offsets of 0.005 ahead and behind the centre give up to three normals; at a concave 90
		// degree corner two different normals sum to a diagonal instead of one normal giving a
		// near-zero result.
		Vector2 posBehind = pos - farseerRigidbody.velocity.normalized * 0.005f;

		// Each ray is lengthened by 0.1 past the contact point so it still reaches the surface
		// when the point lies exactly on it.
		if (SingletonMonoBehaviour<FarseerWorld>.Instance.Raycast (posFront, (point - posFront).normalized, out raycastHit, (point - posFront).magnitude + 0.1f, FarseerPhysics.Dynamics.Category.All, RayCastPredicate)) {
			normals.Add (raycastHit.normal);
		}

		if (SingletonMonoBehaviour<FarseerWorld>.Instance.Raycast (pos, (point - pos).normalized, out raycastHit, (point - pos).magnitude + 0.1f, FarseerPhysics.Dynamics.Category.All, RayCastPredicate))
		{
			// Approximate duplicates are skipped so a flat surface does not weight one normal
			// three times.
			if (!ListContainsVector2(normals, raycastHit.normal)) {
				normals.Add (raycastHit.normal);
			}
		}

		if (SingletonMonoBehaviour<FarseerWorld>.Instance.Raycast (posBehind, (point - posBehind).normalized, out raycastHit, (point - posBehind).magnitude + 0.1f, FarseerPhysics.Dynamics.Category.All, RayCastPredicate)) {
			if (!ListContainsVector2(normals, raycastHit.normal)) {
				normals.Add (raycastHit.normal);
			}
		}
			
		// With no ray hit the direction is left unchanged and no sound plays.
		if (normals.Count > 0) {
			Vector2 reflectNormal = Vector2.zero;
			for (int i = 0; i < normals.Count; i++) {
				reflectNormal += normals [i];
			}
			// Example: normals (1,0) and (0,1) sum to (1,1) and normalise to about (0.707,0.707).
			reflectNormal.Normalize ();

			// The bounce is queued rather than applied, since EnergyPellet sets it on its next
			// fixed step.
			energyPellet.directionChange = Vector3.Reflect (energyPellet.worldMoveDirection, reflectNormal).XY ();
			AudioController.Play ("PelletObjectCollision", point);
		}
	}
	FarseerPhysics.Dynamics.Fixture tmpCollFixture;
	bool RayCastPredicate(FarseerPhysics.Dynamics.Fixture fixture, Vector2 point, Vector2 normal) {
		return fixture == tmpCollFixture;
	}

	bool ListContainsVector2(List<Vector2> vecs, Vector2 vec){
		for (int i = 0; i < vecs.Count; i++) {
			if (vecs [i].Approximates (vec))
				return true;
		}
		return false;
	}
}
