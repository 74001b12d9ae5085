/*
 * Debug logging for one FarseerRigidbody. Once per physics step, through the synchronizer's
 * HandleFixedUpdate event, it logs the step count and the speed. When logEntireVehicle is ticked,
 * the next Update logs one multi-line snapshot of velocity, angular velocity, centre of mass and
 * sweep values, then clears the flag. The event is subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;


public class LogFarseerRigidbodyVelocity : MonoBehaviour
{
	private PhysicsSynchronizer psync;
	private FarseerRigidbody rb;
	
	public bool logEntireVehicle;
	private GarbageFreeStringBuilder sb = new GarbageFreeStringBuilder(4096);
	
	private void Awake()
	{
		psync = FindObjectOfType<PhysicsSynchronizer>();
		rb = GetComponent<FarseerRigidbody>();
		
		// Paired with the removal in OnDestroy, so the synchronizer stops calling this component
		// once it is destroyed.
		psync.HandleFixedUpdate += Psync_HandleFixedUpdate;
	}
	
	private void OnDestroy()
	{
		psync.HandleFixedUpdate -= Psync_HandleFixedUpdate;
	}
	
	
	
	private void Psync_HandleFixedUpdate()
	{
		// "r" is round-trip formatting, so logged floats keep every digit and runs can be compared
		// exactly.
		Debug.Log(psync.steps + " \t " + rb.velocity.magnitude.ToString("r"));
	}
	
	private void Update()
	{
		if (logEntireVehicle)
		{
			// Cleared at once, so each tick of the flag gives exactly one snapshot.
			logEntireVehicle = false;
			
			// Truncating reuses the preallocated 4096-character buffer instead of making a new
			// builder.
			sb.Length = 0;
			
			sb.Append("velocity:\t\t");
			sb.Append(rb.velocity.ToString("r"));
			sb.Append("\n");
			
			sb.Append("angular-Velocity:\t");
			sb.Append(rb.angularVelocity.ToString("r"));
			sb.Append("\n");
			
			sb.Append("localMassCenter:\t");
			sb.Append(rb.localCenterOfMass.ToString());
			sb.Append("\n");
			
			sb.Append("_sweep C0:\t");
			sb.Append(rb.body._sweep.C0.ToUnityVector().ToString("r"));
			sb.Append("\n");
			
			sb.Append("_sweep C:\t\t");
			sb.Append(rb.body._sweep.C.ToUnityVector().ToString("r"));
			sb.Append("\n");
			
			sb.Append("_sweep A0:\t");
			sb.Append(rb.body._sweep.A0.ToString("r"));
			sb.Append("\n");
			
			sb.Append("_sweep A:\t\t");
			sb.Append(rb.body._sweep.A.ToString("r"));
			sb.Append("\n");
			
			Debug.Log(sb.ToString());
		}
	}
}
