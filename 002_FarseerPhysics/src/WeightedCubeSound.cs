/*
 * Drives weighted cube audio. On destruction of the parent entity it plays a sound picked by
 * destruction reason, and on strong impacts from a child DetectCollision it plays a collision
 * sound at the impact point. Component references are fetched on the first enable only, and the
 * handlers live between enable and disable.
 */
using UnityEngine;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;

public class WeightedCubeSound : TordeRel.InitializationBehaviour
{
	[System.Serializable]
	public struct DestructionReasonSound
	{
		public Portal2DEntityDestructionMeta.DestructionReason reason;
		public string audioID;
	}
	/// <summary>
	/// Searched in list order; only the first entry with a given reason is ever used.
	/// </summary>
	public List<DestructionReasonSound> destructionReasonSounds = new List<DestructionReasonSound>();
	public string fallbackDestructionReasonAudioID;

	Portal2DEntityParent entityParent;
	DetectCollision detectCollision;

	bool isInitialized = false;


	void Initialize()
	{
		isInitialized = true;

		entityParent = GetComponent<Portal2DEntityParent> ();
		detectCollision = GetComponentInChildren<DetectCollision> ();
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();
		if (!isInitialized)
			Initialize ();

		entityParent.OnDestroyed += PlayDestroyedSounds;
		detectCollision.OnImpact += OnCollisionSound;
	}

	protected override void OnDisableEx ()
	{
		base.OnDisableEx();

		entityParent.OnDestroyed -= PlayDestroyedSounds;
		// DetectCollision is null-checked here because GetComponentInChildren may find none,
		// unlike the parent lookup.
		if (detectCollision != null)
			detectCollision.OnImpact -= OnCollisionSound;
	}

	/// <summary>
	/// The first matching reason decides: its audioID plays if non-empty, and the method returns
	/// either way. The fallback ID is tried only when no reason matches.
	/// </summary>
	void PlayDestroyedSounds (Portal2DEntityDestructionMeta meta)
	{
		for (int i = 0; i < destructionReasonSounds.Count; i++)
		{
			var destructionSound = destructionReasonSounds [i];
			if (destructionSound.reason == meta.reason)
			{
				if (!string.IsNullOrEmpty (destructionSound.audioID))
					AudioController.Play (destructionSound.audioID, transform);
				return;
			}
		}

		if (!string.IsNullOrEmpty (fallbackDestructionReasonAudioID))
			AudioController.Play (fallbackDestructionReasonAudioID, transform);
	}

	void OnCollisionSound (Portal2DEntity entity, float collisionDelta, Vector2 collisionWorldPosition)
	{
		// Only a collision delta above 5 plays the sound, and it plays at the world position of
		// the collision rather than at the cube.
		if (collisionDelta > 5)
			AudioController.Play ("CubeObjectCollision", collisionWorldPosition);
	}
}
