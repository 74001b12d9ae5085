/*
 * Plays a damage animation when another collider enters this object's trigger, choosing it by the
 * distance between the two transforms. Both radii are drawn in the editor as translucent spheres.
 */
using UnityEngine;

public class ExplosionAnimationTrigger : MonoBehaviour
{
	public float heavyDamageRadius = 5f;
	public float lightDamageRadius = 10f;
	
	private Animator _animator;

	private void Start()
	{
		_animator = GetComponent<Animator>();
	}

	private void OnTriggerEnter(Collider source)
	{
		if (_animator != null) {
			var distance = Vector3.Distance(transform.position, source.transform.position);
			// The heavy radius is tested first, so with the defaults 5 and 10 a distance of 4
			// plays HeavyDamage, 7 plays LightDamage and 12 plays nothing.
			if (distance <= heavyDamageRadius) {
				_animator.Play("HeavyDamage");
			} else if (distance <= lightDamageRadius) {
				_animator.Play("LightDamage");
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		var previousColor = Gizmos.color;
		Gizmos.color = new Color(1f, 0f, 0f, 0.1f);
		Gizmos.DrawSphere(transform.position, heavyDamageRadius);
		Gizmos.color = new Color(1f, 1f, 0f, 0.1f);
		Gizmos.DrawSphere(transform.position, lightDamageRadius);
		// Restores the gizmo colour so later gizmo drawing is unaffected.
		Gizmos.color = previousColor;
	}
}
