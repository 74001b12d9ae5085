/*
 * Moves a falling figure by simple integration: gravity is added to its velocity each frame, the x
 * and z parts are damped, and it turns around Z at a fixed rate. The Animator drives fire particle
 * emission.
 */
using UnityEngine;

public class IngameBendyFallingAnimator : MonoBehaviour
{
	public Transform bendyRoot;

	private Vector3 velocity;

	private float angularVelocity;

	public Vector3 gravity;

	public ParticleSystem fireParticles;

	private ParticleSystem.EmissionModule emission;

	private Vector3 deltaPosition;

	private Vector3 deltaRotation;

	private Animator animator;

	private void OnEnable()
	{
		animator = bendyRoot.GetComponent<Animator>();
		emission = fireParticles.emission;
		// Instantiate runs OnEnable before it returns, so a SetSafeExit call made right after
		// spawning overrides this reset.
		animator.SetBool("safeExit", value: false);
	}

	private void Update()
	{
		emission.rateOverDistance = animator.GetFloat("fireParticleEmission");
		velocity += gravity * Time.deltaTime;
		// The 0.99 damping is applied per frame, not scaled by time; y is left undamped so gravity
		// alone shapes the fall.
		velocity.z *= 0.99f;
		velocity.x *= 0.99f;
		deltaPosition = velocity * Time.deltaTime;
		deltaRotation = new Vector3(0f, 0f, angularVelocity * Time.deltaTime);
		base.transform.Translate(deltaPosition, Space.World);
		base.transform.Rotate(deltaRotation, Space.World);
	}

	public void SetVelocity(Vector3 velocity, float angularVelocity)
	{
		this.velocity = velocity;
		this.angularVelocity = angularVelocity;
	}

	public void SetSafeExit()
	{
		animator.SetBool("safeExit", value: true);
	}
}
