using System;
using TordeRel;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Manages the loading of scenes.
/// </summary>
public class SceneManagement : SingletonInitializationBehaviour<SceneManagement>
{
	/// <summary>
	/// Invoked immediately before the scene starts to load.
	/// </summary>
	public static event Action OnSceneChangeBegin;
	
	/// <summary>
	/// Loads a scene.
	/// </summary>
	/// <param name="sceneToLoad"> Scene to load. </param>
	/// <param name="async"> Indicates in which way the scene is to be loaded. Either asynchronously or synchronously. </param>
	public static void LoadScene(string sceneToLoad, bool async)
	{
		// Raised before the load starts, so listeners still see the outgoing scene.
		if (OnSceneChangeBegin != null)
		{
			OnSceneChangeBegin();
		}
		
		// Subscribers are cleared after each raise, so a listener fires for one scene change only
		// and must re-subscribe to hear the next one.
		OnSceneChangeBegin = null;
		
		if (async)
		{
			SceneManager.LoadSceneAsync(sceneToLoad);
		}
		else
		{
			SceneManager.LoadScene(sceneToLoad);
		}
	}
}
