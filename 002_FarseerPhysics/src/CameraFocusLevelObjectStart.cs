/*
 * Points the view camera at this object's XY position once level loading is finished, either right
 * after both services are resolved or later through the loading manager's completion event, which
 * is unsubscribed on destroy.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

public class CameraFocusLevelObjectStart : InitializationBehaviour
{
	private ViewCamera viewCamera;
	private LoadingManager loadingManager;

	protected override IEnumerable AwakeEx ()
	{	
		yield return WaitAll(
			base.AwakeEx(),
			GetService<ViewCamera>(ref viewCamera),
			GetService<LoadingManager>(ref loadingManager));
		if(loadingManager.State == LoadingManager.LoadingState.Loaded)
			SetFocus();
		else
			loadingManager.OnLoadComplete += SetFocus;
	}

	protected override void OnDestroyEx ()
	{
		base.OnDestroyEx ();
		if(loadingManager != null)
			loadingManager.OnLoadComplete -= SetFocus;
	}

	public void SetFocus()
	{
		viewCamera.SetFocusPoint(transform.position.XY());
	}
}
