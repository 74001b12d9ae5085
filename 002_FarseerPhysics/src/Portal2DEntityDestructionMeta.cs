/*
 * Describes why an entity is destroyed: a reason, plus an optional hit point, launch impulse and
 * dissolve duration, all of which the one-argument constructor sets to zero.
 */
using UnityEngine;

public struct Portal2DEntityDestructionMeta
{
	public enum DestructionReason
	{
		HeavyDamage = 0,
		HitByCar = 1,
		HitByPellet = 2,
		LaserGrid = 3,
		EmancipationGrill = 4,
		KilledByTurret = 5,
		HazardGoo = 6,
		Timeout = 7,
		FinishReached = 8,
		Consumed = 9
	}

	public DestructionReason reason;
	public Vector2 hitPoint;
	public Vector2 launchImpulse;
	public float dissolveDuration;

	public Portal2DEntityDestructionMeta(DestructionReason reason)
	{
		this.reason = reason;
		hitPoint = Vector2.zero;
		launchImpulse = Vector2.zero;
		dissolveDuration = 0f;
	}
}
