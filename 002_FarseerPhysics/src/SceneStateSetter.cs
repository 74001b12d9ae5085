using System.Collections;
using TordeRel;
using UnityEngine;

/// <summary>
/// Sets the scene state of the scene, see <see cref="SceneState"/>.
/// </summary>
public class SceneStateSetter : InitializationBehaviour 
{
	public SceneState.State state;
	SceneState sceneState;

	protected override IEnumerable AwakeEx()
	{
		// The SceneState lookup may come back empty; OnEnableEx then skips writing.
		yield return WaitAll(base.AwakeEx(), GetService(ref sceneState, null, false, true));
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();

		if (sceneState != null)
		{
			// Written on every enable, so re-enabling the object pushes its state again.
			sceneState.state = state;
		}
	}
}
