/*
 * A turret that, while the level is in Simulate or Drive, runs a coroutine on the physics clock.
 * The coroutine finds the nearest visible vehicle, turns the guns and laser toward it, and removes
 * health at a rate set by dps. Sight and shooting use separate layer categories, so a target can
 * stay in sight while the shoot ray is blocked and no damage is dealt. Level reset aborts the
 * coroutine and points the laser forward again. Each fixed update destroys the turret if its
 * master body tilts past 45 degrees.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using FarseerPhysics.Dynamics;
using UnityEngine;

public class Turret : LevelStateListeningInitializationBehaviour
{
	/// <summary>
	/// viewRadius limits sight, laser length and ray range; viewAngle is the full width of a cone
	/// centred on the master's right axis.
	/// </summary>
	public float viewRadius;

	public float viewAngle;

	public float dps = 3f;

	public bool shootThroughWood = true;

	public bool shootThroughSteel;

	public Vector2 shootPositionOffset;

	public LayerMask sightObstacleMask;

	public LayerMask shootObstacleMask;

	private FarseerCoroutine turretAI;

	public Transform particles;

	public ParticleSystem bullets;

	public ParticleSystem muzzleFlash;

	private ParticleSystem.EmissionModule bulletEmissionModule;

	private ParticleSystem.EmissionModule muzzleFlashEmissionModule;

	private AudioObject turretLineFiring;

	private Portal2DEntityParent entityParent;

	public Transform bulletCollisionPlane;

	public Transform laser;

	private GameObject hittingLaser;

	private GameObject fadingLaser;

	public Transform guns;

	/// <summary>
	/// Shared by all turrets; maps each vehicle to its entity parent so the parent lookup runs once
	/// per vehicle. The shown code only adds entries.
	/// </summary>
	private static Dictionary<Vehicle, Portal2DEntityParent> vehicleParentCache = new Dictionary<Vehicle, Portal2DEntityParent>();

	private Vehicles vehicles;

	private Category sightCategories;

	private Category shootCategories;

	/// <summary>
	/// In edit mode the offset is applied to this object's transform; while playing it is applied
	/// to the entity master's transform, so the muzzle follows the physics body. TransformVector
	/// also scales the offset.
	/// </summary>
	public Vector2 shootPosition
	{
		get
		{
			if (!Application.isPlaying)
			{
				return base.transform.position.XY() + base.transform.TransformVector(shootPositionOffset).XY();
			}
			Transform transform = entityParent.master.transform;
			return transform.position.XY() + transform.TransformVector(shootPositionOffset).XY();
		}
	}

	protected override void OnLevelStateReset(LS lastState, LS state)
	{
		base.OnLevelStateReset(lastState, state);
		ResetTurret();
	}

	protected override void OnLevelStateStart(LS lastState, LS state)
	{
		base.OnLevelStateStart(lastState, state);
		switch (state)
		{
		case LS.Simulate:
		case LS.Drive:
			ActivateTurret();
			break;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		sightCategories = FarseerCollider.GetCategoryForLayers(sightObstacleMask);
		shootCategories = FarseerCollider.GetCategoryForLayers(shootObstacleMask);
		PhysicsSynchronizer.instance.HandleFixedUpdate += Instance_HandleFixedUpdate;
		fadingLaser = laser.Find("Parent/FadingLaser").gameObject;
		hittingLaser = laser.Find("Parent/HittingLaser").gameObject;
		fadingLaser.SetActive(false);
		vehicles = Injection.Get<Vehicles>(this, null, false);
	}

	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(base.AwakeEx());
		if (bullets != null && muzzleFlash != null)
		{
			bulletEmissionModule = bullets.emission;
			muzzleFlashEmissionModule = muzzleFlash.emission;
			EnableFiringEffectAndSound(false);
		}
		entityParent = GetComponent<Portal2DEntityParent>();
	}

	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();
		if (bullets != null && muzzleFlash != null)
		{
			EnableFiringEffectAndSound(false);
		}
		if (SingletonInitializationBehaviour<PhysicsSynchronizer>.DoesSingletonInstanceExist())
		{
			PhysicsSynchronizer.instance.HandleFixedUpdate -= Instance_HandleFixedUpdate;
		}
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();
		entityParent.OnDestroyed += OnDestroyed;
	}

	protected override void OnDisableEx()
	{
		base.OnDisableEx();
		entityParent.OnDestroyed -= OnDestroyed;
	}

	private void OnDestroyed(Portal2DEntityDestructionMeta portal2DEntityDestruction)
	{
		ShowLaser(false);
	}

	private void ShowLaser(bool isVisible)
	{
		laser.gameObject.SetActive(isVisible);
	}

	/// <summary>
	/// Starts the shot sound only if it is not already playing and stops it only if it is, so
	/// repeated calls with the same value leave the audio alone.
	/// </summary>
	private void EnableFiringEffectAndSound(bool isEnabled)
	{
		bulletEmissionModule.enabled = isEnabled;
		muzzleFlashEmissionModule.enabled = isEnabled;
		string text = "TurretShot";
		if (isEnabled && !AudioController.IsPlaying(text))
		{
			AudioController.Play(text, entityParent.master.transform);
		}
		else if (!isEnabled && AudioController.IsPlaying(text))
		{
			AudioController.Stop(text);
		}
	}

	private void ActivateTurret()
	{
		turretAI = this.StartFarseerCoroutine(TurretBehaviour());
	}

	/// <summary>
	/// Clearing turretLineFiring makes the next engagement play the firing line again.
	/// </summary>
	private void StopTurret()
	{
		if (turretAI != null)
		{
			turretAI.Abort();
		}
		turretAI = null;
		if (bullets != null && muzzleFlash != null)
		{
			EnableFiringEffectAndSound(false);
		}
		turretLineFiring = null;
	}

	private void ResetTurret()
	{
		StopTurret();
		ShowLaser(true);
		AimLaserForward();
	}

	private void AimLaserForward()
	{
		Vector3 forward = entityParent.master.transform.right;
		laser.forward = forward;
		guns.forward = forward;
	}

	/// <summary>
	/// Each pass of the outer loop polls every 0.1 s for a target, waits three frames, then fires
	/// while the target stays in sight. Afterwards it either lingers up to two seconds for another
	/// target, or plays the inactive line and pauses one second. Throws at once if bullets is
	/// unassigned.
	/// </summary>
	private IEnumerator TurretBehaviour()
	{
		if (bullets == null)
		{
			throw new Exception("Turret has no bullets!");
		}
		// Declared outside the loop, so a partly counted damage interval carries over to the next
		// target.
		int damageTickCounter = 0;
		while (true)
		{
			Portal2DEntity target = null;
			while (target == null)
			{
				target = FindNearestVehicleInSight();
				UpdateLaserLength();
				if (target == null)
				{
					yield return new FarseerWaitForSeconds(0.1f);
				}
			}
			// Three frames pass before firing, so the target and the line of sight are checked
			// again afterwards.
			for (int j = 0; j < 3; j++)
			{
				yield return null;
			}
			float firingVoiceStartTime = 0f;
			if (!entityParent.isDestroyed && !(target == null))
			{
				Vehicle vehicle = target.GetComponentInParent<Vehicle>();
				if (vehicle != null)
				{
					Transform vehicleCenterTransform = vehicle.GetComponentInChildren<VisualCenter>().transform;
					Vector2 actualVehiclePosition = vehicleCenterTransform.position.XY();
					float hitDist = 0f;
					// If this first sight check fails, firingVoiceStartTime stays 0 and the
					// lingering search below is skipped.
					if (RayToVehicleValid(vehicle, actualVehiclePosition, sightCategories, out hitDist))
					{
						EnableFiringEffectAndSound(true);
						if (turretLineFiring == null || turretLineFiring.timeUntilEnd <= 0f)
						{
							turretLineFiring = AudioController.Play("TurretLineFiring", entityParent.master.transform);
						}
						firingVoiceStartTime = PhysicsSynchronizer.instance.simulatedTime;
					}
					// Tracking continues while the sight ray is clear; damage also needs the
					// separate shoot ray to be clear.
					while (!entityParent.isDestroyed && target != null && RayToVehicleValid(vehicle, actualVehiclePosition, sightCategories, out hitDist))
					{
						if (RayToVehicleValid(vehicle, actualVehiclePosition, shootCategories, out hitDist))
						{
							// The number of ticks between hits is 1/deltaTime/dps. With deltaTime
							// 0.02 and dps 3 the threshold is about 16.7, so the counter must
							// reach 17. A hit therefore lands every 17 clear-shot ticks, about 2.9
							// per second, and each hit removes one health point.
							if (damageTickCounter >= 1f / PhysicsSynchronizer.instance.deltaTime / dps)
							{
								damageTickCounter = 0;
								VehicleHealth vehicleHealth = vehicle.GetComponent<VehicleHealth>();
								vehicleHealth.Adjust(-1);
								AudioController.Play("TurretShotImpact", (Vector3)actualVehiclePosition, null);
							}
							damageTickCounter++;
						}
						particles.LookAt((Vector3)actualVehiclePosition);
						// The bullet collision plane sits where the shoot ray stopped, hitDist
						// along the line to the target, and faces back toward the muzzle.
						bulletCollisionPlane.position = shootPosition + (actualVehiclePosition - shootPosition).normalized * hitDist;
						bulletCollisionPlane.rotation = Quaternion.LookRotation(Vector3.forward, (shootPosition - actualVehiclePosition).normalized);
						AimAt(actualVehiclePosition);
						yield return null;
						actualVehiclePosition = vehicleCenterTransform.position.XY();
					}
				}
			}
			if (bullets != null && muzzleFlash != null)
			{
				EnableFiringEffectAndSound(false);
				AimLaserForward();
				UpdateLaserLength();
			}
			// The two seconds count from when firing began, not from when the target was lost.
			// After a three-second engagement the window has already passed, so only one search
			// runs before giving up.
			if (!entityParent.isDestroyed && firingVoiceStartTime > 0f)
			{
				bool foundNewTarget = false;
				while (true)
				{
					if (FindNearestVehicleInSight() != null)
					{
						foundNewTarget = true;
						break;
					}
					if (PhysicsSynchronizer.instance.simulatedTime - firingVoiceStartTime >= 2f)
					{
						break;
					}
					yield return new FarseerWaitForSeconds(0.1f);
				}
				if (foundNewTarget)
				{
					// A new target skips the inactive line and the pause and goes straight back to
					// searching.
					continue;
				}
			}
			if (!entityParent.isDestroyed)
			{
				AudioController.Play("TurretLineInactive", entityParent.master.transform);
				yield return new FarseerWaitForSeconds(1f);
			}
		}
	}

	/// <summary>
	/// The laser length is the full 3D distance from the laser to the target; the z part of the
	/// direction is dropped only after normalising.
	/// </summary>
	private void AimAt(Vector2 actualVehiclePosition)
	{
		Vector3 forward = (Vector3)actualVehiclePosition - laser.position;
		float magnitude = forward.magnitude;
		forward /= magnitude;
		forward.z = 0f;
		laser.forward = forward;
		guns.forward = forward;
		SetLaserLength(magnitude);
	}

	private void UpdateLaserLength()
	{
		float length = viewRadius;
		FarseerRaycastHit hitInfo;
		if (SingletonMonoBehaviour<FarseerWorld>.Instance.Raycast(laser.position.XY(), laser.forward, out hitInfo, viewRadius, sightCategories, null))
		{
			length = hitInfo.distance;
		}
		SetLaserLength(length);
	}

	/// <summary>
	/// The length is stored as the laser's z scale. At or beyond viewRadius the fading visual
	/// shows, otherwise the hitting one; each swap happens only when the wanted child is inactive.
	/// </summary>
	private void SetLaserLength(float length)
	{
		laser.localScale = new Vector3(1f, 1f, length);
		if (length >= viewRadius)
		{
			if (!fadingLaser.activeSelf)
			{
				fadingLaser.SetActive(true);
				hittingLaser.SetActive(false);
			}
		}
		else if (!hittingLaser.activeSelf)
		{
			fadingLaser.SetActive(false);
			hittingLaser.SetActive(true);
		}
	}

	/// <summary>
	/// Returns the master entity of the closest spawned vehicle whose visual centre passes the
	/// sight test, ranked by distance from shootPosition, or null when none qualifies.
	/// </summary>
	private Portal2DEntity FindNearestVehicleInSight()
	{
		List<PoolableReference<Vehicle>> list = vehicles.spawnedVehicleReferences;
		Portal2DEntity nearest = null;
		for (int i = 0; i < list.Count; i++)
		{
			Vehicle vehicle = list[i].Get();
			if (vehicle == null)
			{
				continue;
			}
			Portal2DEntityParent parent;
			if (!vehicleParentCache.TryGetValue(vehicle, out parent))
			{
				parent = vehicle.GetComponentInParent<Portal2DEntityParent>();
				vehicleParentCache.Add(vehicle, parent);
			}
			// Only vehicle entities are targeted; other entity types are skipped.
			if (parent.entityType != Portal2DEntityParent.EntityType.Vehicle)
			{
				continue;
			}
			Portal2DEntity master = parent.master;
			Transform transform = master.GetComponentInChildren<VisualCenter>().transform;
			Vector2 position = transform.position.XY();
			float hitDistance = 0f;
			if (RayToVehicleValid(parent.GetComponent<Vehicle>(), position, sightCategories, out hitDistance))
			{
				float distance = Vector2.Distance(shootPosition, position);
				if (nearest == null || distance < Vector2.Distance(shootPosition, nearest.transform.position))
				{
					nearest = master;
				}
			}
		}
		return nearest;
	}

	/// <summary>
	/// Fails for a missing, inactive or destroyed vehicle, for one beyond viewRadius, or for one
	/// outside half of viewAngle on either side of the facing. For example, viewAngle 90 allows 45
	/// degrees each way.
	/// </summary>
	private bool RayToVehicleValid(Vehicle vehicle, Vector2 actualPosition, Category categories, out float hitDistance)
	{
		hitDistance = 0f;
		if (vehicle == null || vehicle.gameObject == null || !vehicle.gameObject.activeSelf)
		{
			return false;
		}
		Vector2 direction = actualPosition - shootPosition;
		if (direction.magnitude > viewRadius || vehicle.isDestroyed || Vector3.Angle(entityParent.master.transform.right, direction) > viewAngle * 0.5f)
		{
			return false;
		}
		FarseerRaycastHit hitInfo;
		// The ray ignores fixtures that RaycastValid rejects. If the first hit is a collider not
		// under this vehicle, the line counts as blocked, and hitDistance still records where the
		// ray stopped.
		if (SingletonMonoBehaviour<FarseerWorld>.Instance.Raycast(shootPosition, direction.normalized, out hitInfo, direction.magnitude, categories, RaycastValid))
		{
			FarseerCollider farseerCollider = hitInfo.fixture.UserData as FarseerCollider;
			hitDistance = hitInfo.distance;
			return farseerCollider.GetComponentInParent<Vehicle>() == vehicle;
		}
		hitDistance = direction.magnitude;
		return true;
	}

	/// <summary>
	/// Raycast filter: returning false makes the ray pass through a fixture. The turret's own body
	/// is skipped, and bridge links on the Intact_Link_Track layer are skipped according to their
	/// type.
	/// </summary>
	public bool RaycastValid(Fixture fixture, Vector2 point, Vector2 normal)
	{
		if ((fixture.UserData as FarseerCollider).farseerRigidbody == entityParent.farseerRigidbody)
		{
			return false;
		}
		if (shootThroughWood || shootThroughSteel)
		{
			FarseerCollider farseerCollider = fixture.UserData as FarseerCollider;
			if (farseerCollider.gameObject.layer == LayerMask.NameToLayer("Intact_Link_Track"))
			{
				BridgeLink bridgeLink = farseerCollider.GetComponent<BridgeLink>();
				// Cable links never block, even if both shoot-through flags are off; this runs
				// only when one flag is set.
				if (bridgeLink.LinkType == BridgeLinkType.Cable)
				{
					return false;
				}
				if (shootThroughWood && bridgeLink.LinkType == BridgeLinkType.Wood)
				{
					return false;
				}
				if (shootThroughSteel && bridgeLink.LinkType == BridgeLinkType.Steel)
				{
					return false;
				}
			}
		}
		return true;
	}

	private void Instance_HandleFixedUpdate()
	{
		// Only while the AI coroutine exists: if the master's up axis leans more than 45 degrees
		// from world up, the turret stops and destroys its entity with the heavy damage reason.
		if (turretAI != null && Vector3.Angle(entityParent.master.transform.up, Vector3.up) > 45f)
		{
			StopTurret();
			entityParent.DestroyEntity(new Portal2DEntityDestructionMeta(Portal2DEntityDestructionMeta.DestructionReason.HeavyDamage));
		}
	}
}
