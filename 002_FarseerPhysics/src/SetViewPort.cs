/*
 * Holds a viewport rectangle taken from player preferences and applies it to cameras each time a
 * scene loads. The scene-loaded handler rereads the four stored values. It then sets the rect of
 * every Camera that Resources finds, except those tagged ScreenAdjustCam. ScreenAdjustManager
 * calls reloadViewportFromPlayerPrefs to seed its own rectangle.
 */
using UnityEngine;
using CalraFen;

public class SetViewPort : SingletonMonoBehaviour<SetViewPort>{
	public Color bgrdColor;
	Camera clearScreenCamera;
	TordeRel.PlayerPreferences.Float VP_X = new TordeRel.PlayerPreferences.Float( "BC_VIEWPORT_SETTINGS_X", 0f );
	TordeRel.PlayerPreferences.Float VP_Y = new TordeRel.PlayerPreferences.Float( "BC_VIEWPORT_SETTINGS_Y", 0f );
	TordeRel.PlayerPreferences.Float VP_W = new TordeRel.PlayerPreferences.Float( "BC_VIEWPORT_SETTINGS_W", 1f );
	TordeRel.PlayerPreferences.Float VP_H = new TordeRel.PlayerPreferences.Float( "BC_VIEWPORT_SETTINGS_H", 1f );

	Rect viewportRect;

	protected override void Awake () {
		base.Awake();
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

	protected override void OnDestroy () {
		base.OnDestroy();
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
	}

	void SceneManager_sceneLoaded ( UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.LoadSceneMode arg1 ) {
		reloadViewportFromPlayerPrefs();
		AdjustViewPort();
	}

	void SetViewPortOfAllCameras ( Rect rect ) {
		// Resources.FindObjectsOfTypeAll also returns inactive cameras and camera assets outside
		// the scene, so those receive the rect too.
		var cams = Resources.FindObjectsOfTypeAll<Camera>();
		for ( int i = 0; i < cams.Length; i++ ) {
			if ( cams[i].CompareTag( "ScreenAdjustCam" ) ) continue;
			SetViewPortOfCamera( cams[i], rect );
		}
	}

	void SetViewPortOfAllCameras ( GameObject[] objs, Rect rect ) {
		foreach ( var o in objs ) {
			SetViewPortOfCamera( o, rect );
		}
	}

	/// <summary>
	/// Null objects and objects without a Camera component are skipped.
	/// </summary>
	void SetViewPortOfCamera ( GameObject o, Rect rect ) {
		if ( o == null )
			return;
		SetViewPortOfCamera( o.GetComponent<Camera>(), rect );
	}

	void SetViewPortOfCamera ( Camera cam, Rect rect ) {
		if ( cam != null )
			cam.rect = rect;
	}

	public Rect reloadViewportFromPlayerPrefs () {

		// Also caches the rect that AdjustViewPort applies, so it must run before AdjustViewPort
		// for the stored values to take effect.
		viewportRect = new Rect( VP_X.value, VP_Y.value, VP_W.value, VP_H.value );
		return viewportRect;
	}

	void AdjustViewPort () {
		SetViewPortOfAllCameras( viewportRect );
	}
}
