/*
 * On every StepVehicles event, pushes the rigidbody horizontally by force: to the left when the
 * transform's ZFlipValue is negative, otherwise to the right.
 */
using UnityEngine;

public class MoveFarseerRigidbody : MonoBehaviour
{
	private PhysicsSynchronizer psync;
	private FarseerRigidbody rb;


	public float force = 1.0f;

	

	private void Awake()
	{
		psync = FindObjectOfType<PhysicsSynchronizer>();
		rb = GetComponent<FarseerRigidbody>();
		psync.StepVehicles += Psync_HandleFixedUpdate;
	}
	
	private void OnDestroy()
	{
		psync.StepVehicles -= Psync_HandleFixedUpdate;
	}
	


	private void Psync_HandleFixedUpdate()
	{
		rb.ApplyForce((transform.ZFlipValue() < 0.0f ? Vector2.left : Vector2.right) * force);
	}
}
