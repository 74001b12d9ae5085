/*
 * Each time the object is enabled, starts a Farseer coroutine that optionally waits delay in
 * Farseer time, then pushes every collider within explosionRadius.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class FarseerExplosionForce : MonoBehaviour
{
	public float delay;

	public float explosionRadius = 5f;
	public float explosionPower = 10f;

	private void OnEnable()
	{
		this.StartFarseerCoroutine(Explode());
	}

	private IEnumerator Explode()
	{
		if (delay != 0f) {
			yield return new FarseerWaitForSeconds(delay);
		}

		var colliders = FarseerWorld.Instance.OverlapCircle(transform.position, explosionRadius);
		for (int i = 0; i < colliders.Count; ++i) {
			// The force is explosionPower in a random direction, not away from the centre. It is
			// applied once per collider, so a body with two colliders in range is pushed twice.
			colliders[i].farseerRigidbody.ApplyForce(RandomExtensions.OnUnitCircle(PhysicsSynchronizer.instance.random) * explosionPower);
		}
	}

	private void OnDrawGizmosSelected()
	{
		var color = Color.yellow;
		color.a = 0.2f;
		Gizmos.color = color;
		Gizmos.DrawWireSphere(transform.position, explosionRadius);
	}
}
