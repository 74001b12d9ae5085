/*
 * Tracks a vehicle's hit points, resetting them to health on every enable, and asks the entity
 * parent to destroy the vehicle when damage drops them to zero or below.
 */
using UnityEngine;

public class VehicleHealth : MonoBehaviour
{
	public int health;

	#pragma warning disable 0414
	[SerializeField]
	private int currentHealth;
	#pragma warning restore 0414
	private Portal2DEntityParent entityParent;

	private void OnEnable()
	{
		if (entityParent == null) {
			entityParent = GetComponent<Portal2DEntityParent>();
		}
		currentHealth = health;
	}

	public void Adjust(int value)
	{
		currentHealth += value;

		// Only negative adjustments destroy: with health 10, Adjust(-12) destroys, while a
		// positive Adjust that leaves the total below zero does not.
		if (value < 0 && currentHealth <= 0) {
			entityParent.DestroyEntity(new Portal2DEntityDestructionMeta(Portal2DEntityDestructionMeta.DestructionReason.KilledByTurret));
		}
	}
}
