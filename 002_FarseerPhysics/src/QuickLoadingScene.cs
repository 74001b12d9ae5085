/*
 * Loads the next scene after a short pause. Once SceneState is available it starts
 * synchronization, and Sync waits delay seconds. It then swaps MainMenu for Level, or Level for
 * MainMenu; any other state loads nothing.
 */
using System.Collections;
using TordeRel;
using TordeRel.Coroutines;
using UnityEngine;

public class QuickLoadingScene : SyncInitializationBehaviour
{
	public float delay;
    private SceneState sceneState;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll (base.AwakeEx (), GetService<SceneState>(out sceneState));
		StartSyncronization ();
	}

    private void LoadNextLevel()
    {
        if(sceneState.state == SceneState.State.MainMenu)
        {
			SceneManagement.LoadScene("Level", true);
        }
		else if(sceneState.state == SceneState.State.Level)
		{
			SceneManagement.LoadScene("MainMenu", true);
        }
    }

    protected override IEnumerable Sync(TordeRel.Coroutines.CustomCoroutines.SyncMode mode)
    {
        if(delay != 0f) {
            // This is scaled time, so a Time.timeScale of zero holds the load back.
            yield return new WaitForSeconds(delay);
        }
        LoadNextLevel();
    }
}
