/*
 * Records and restores the local position, rotation and scale of the FarseerRigidbody objects
 * found in the scene, so bodies can be put back into the poses they had before a run. Once its
 * services are ready, it registers StateReset with the level state manager. Leaving Build for
 * Drive or Simulate captures a fresh snapshot, and later resets restore it. The snapshot list is
 * the shared state: CreateSnapshot replaces it completely and RestoreSnapshot only reads it. A
 * bridge-change listener raises a flag that ConditionallyTakeSnapshot consumes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PhysicsSnapshot : TordeRel.SingletonInitializationBehaviour<PhysicsSnapshot>
{

	LevelStateManager levelStateManager;
	BridgeController bridgeController;
	List<PhysicsSnapshot.Snapshot> snapshots = new List<PhysicsSnapshot.Snapshot>();
	/// <summary>
	/// Starts true, so the first ConditionallyTakeSnapshot call captures a snapshot. That call
	/// clears it, and non-load bridge changes raise it again.
	/// </summary>
	bool sceneChanged = true;

	protected override IEnumerable AwakeEx () {
		// Waits for base initialization and both services, because the next two lines reference
		// them.
		yield return WaitAll( base.AwakeEx(), GetService( ref levelStateManager ), GetService( ref bridgeController ) );
		levelStateManager.AddResetAction( StateReset );
		bridgeController.BridgeChanged += OnBridgeChanged;
	}

	void StateReset ( LS lastState, LS state ) {
		if ( lastState != state ) {
			switch ( state ) {
			case LS.Drive:
			case LS.Simulate:
				// Only a transition out of Build captures a snapshot. For example, Build to Drive
				// records the built poses and then restores them unchanged, while Drive to
				// Simulate reuses the existing snapshot.
				if ( lastState == LS.Build )
					TakeSnapshot();
				RestoreSnapshot();
				break;
			case LS.Build:
				RestoreSnapshot();
				break;
			}
		} else {
			// A reset into the same state re-poses bodies only in Drive or Simulate; resetting
			// Build again leaves them where they are.
			switch ( state ) {
			case LS.Drive:
			case LS.Simulate:
				RestoreSnapshot();
				break;
			}
		}
	}

	protected override void OnDestroyEx () {
		if ( bridgeController != null )
			bridgeController.BridgeChanged -= OnBridgeChanged;
		base.OnDestroyEx();
	}

	void OnBridgeChanged ( bool wasLoaded ) {
		// The |= means a non-load change sets the flag, and a later loaded change cannot clear it.
		sceneChanged |= ! wasLoaded;
	}

	void ConditionallyTakeSnapshot () {
		if ( sceneChanged ) {
			sceneChanged = false;
			TakeSnapshot();
		}
	}

	public void TakeSnapshot() {
		CreateSnapshot();
	}

	void CreateSnapshot() {
		// Earlier entries are discarded, so only the latest capture can be restored.
		snapshots.Clear();
		// FindObjectsOfType returns only active objects, so inactive bodies are not recorded.
		FarseerRigidbody[] farseerRBs = FindObjectsOfType<FarseerRigidbody>();
		for ( int i = 0; i < farseerRBs.Length; i++ ) {
			var t = farseerRBs[i].transform;
			Snapshot snapshot = new Snapshot {
				transform = t,
				position = t.localPosition,
				rotation = t.localRotation,
				scale = t.localScale
			};
			snapshots.Add( snapshot );
		}
	}

	public void RestoreSnapshot() {
		for ( int i = 0; i < snapshots.Count; i++ ) {
			var snapshot = snapshots[i];
			var t = snapshot.transform;
			// Destroyed Unity objects compare equal to null, so entries whose object is gone are
			// skipped.
			if ( t == null )
				continue;
			t.localPosition = snapshot.position;
			t.localRotation = snapshot.rotation;
			t.localScale = snapshot.scale;
		}
	}

	/// <summary>
	/// Holds a transform together with the local values captured at snapshot time; restoring writes
	/// them back relative to the current parent.
	/// </summary>
	struct Snapshot
	{
		public Transform transform;
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;
	}
}
