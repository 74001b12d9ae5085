/*
 * When the parent entity starts dissolving, moves the turret's GameObject to the "DyingTurret"
 * layer, and restores its original layer on level reset or disable. After each layer change, every
 * initialized FarseerCollider on the object refreshes its collision masks so the new layer takes
 * effect.
 */
using UnityEngine;

public class TurretCollision : LevelStateListeningInitializationBehaviour
{
	Portal2DEntityDissolver entityDissolver;

	int initialLayer;
	int dontCollideWithVehicleLayer;

	FarseerCollider[] colliders;

	protected override void Awake ()
	{
		base.Awake ();

		// Captured once in Awake, so later resets always return to the layer the object started
		// with.
		initialLayer = gameObject.layer;
		dontCollideWithVehicleLayer = LayerMask.NameToLayer ("DyingTurret");

		entityDissolver = GetComponentInParent<Portal2DEntityDissolver> ();
		colliders = GetComponents<FarseerCollider> ();
	}

	protected override void OnEnableEx ()
	{
		base.OnEnableEx ();

		// Subscribing on enable and unsubscribing on disable keeps exactly one handler attached
		// while the object is active.
		entityDissolver.DissolveInitiated += OnEntityDissolved;
	}

	protected override void OnDisableEx ()
	{
		entityDissolver.DissolveInitiated -= OnEntityDissolved;
		SetLayer (initialLayer);

		base.OnDisableEx ();
	}

	protected override void OnLevelStateReset (LS lastState, LS state)
	{
		base.OnLevelStateReset (lastState, state);

		SetLayer (initialLayer);
	}

	void OnEntityDissolved (Portal2DEntityDestructionMeta portal2DEntityDestructionMeta, ref float delay)
	{
		SetLayer (dontCollideWithVehicleLayer);
	}

	void SetLayer (int layer)
	{
		gameObject.layer = layer;

		// Colliders that are not yet initialized are skipped; only the GameObject layer changes
		// for them.
		for(int i = 0; i < colliders.Length; i++)
		{
			var collider = colliders[i];
			if (collider.isInitialized)
				collider.UpdateCollisionMasks ();
		}
	}
}
