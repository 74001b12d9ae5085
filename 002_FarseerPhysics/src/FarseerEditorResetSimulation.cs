/*
 * Lets R or Escape restart physics from the state captured in Awake. It stops the world, restores
 * the PhysicsSnapshot (adding one if absent), then starts a fresh world from the restored state.
 */
using UnityEngine;

public class FarseerEditorResetSimulation : MonoBehaviour
{
	private PhysicsSnapshot snapShot;

	private void Awake()
	{
		this.snapShot = base.GetComponent<PhysicsSnapshot>();
		if (this.snapShot == null)
		{
			this.snapShot = base.gameObject.AddComponent<PhysicsSnapshot>();
		}
		this.snapShot.TakeSnapshot();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.R) || Input.GetKeyDown(KeyCode.Escape))
		{
			this.ResetSimulation();
		}
	}

	public void ResetSimulation()
	{
		SingletonMonoBehaviour<FarseerWorld>.Instance.StopSimulation();
		this.snapShot.RestoreSnapshot();
		SingletonMonoBehaviour<FarseerWorld>.Instance.StartSimulation();
	}
}
