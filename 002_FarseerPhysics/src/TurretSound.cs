/*
 * Plays turret audio: a sound chosen by destruction reason when the parent entity is destroyed,
 * and a fixed collision sound on hard impacts reported by a child DetectCollision. The component
 * lookups run lazily on the first enable. Handlers are subscribed on enable and removed on
 * disable.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurretSound : TordeRel.InitializationBehaviour
{
	[System.Serializable]
	public struct DestructionReasonSound
	{
		public Portal2DEntityDestructionMeta.DestructionReason reason;
		public string audioID;
	}
	public List<DestructionReasonSound> destructionReasonSounds = new List<DestructionReasonSound>();
	public string fallbackDestructionReasonAudioID;

	Portal2DEntityParent entityParent;
	DetectCollision detectCollision;

	/// <summary>
	/// Guards Initialize so the GetComponent lookups run only on the first enable and not on every
	/// re-enable.
	/// </summary>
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
		if (detectCollision != null)
			detectCollision.OnImpact -= OnCollisionSound;
	}

	/// <summary>
	/// Uses the first entry whose reason matches. A match with an empty audioID plays nothing and
	/// still suppresses the fallback, which plays only when no entry matches.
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
		// Impacts with a collision delta of 5 or less make no sound.
		if (collisionDelta > 5)
			AudioController.Play ("TurretCollision", collisionWorldPosition);
	}
}
