/*
 * Keeps the view camera's focus point inside a region taken from the level bounds. The
 * predefinedCameraRegion setter widens the assigned rect by four per-side offsets, then
 * recalculates effectiveCameraRegion through the subclass's UpdateCameraRegion. BuildCameraMover
 * shrinks the region by the visible camera extent so the view's edges stay inside the level box.
 * Pan and zoom change the focus point or the orthographic zoom, clamp the result and refresh
 * cursor snapping. LateUpdate recomputes and clamps every frame and sets the clip planes.
 */
using UnityEngine;
using System.Collections;
using TordeRel;
using System.Linq;

public class BuildCameraMover : CameraMover
{
	protected override Vector2 GetAdditionalCameraOffset() {
		return Vector2.zero;
	}

	public override void UpdateCameraRegion()
	{
		effectiveCameraRegion = predefinedCameraRegion;
		float aspect = _viewCamera._camera.aspect;
		// Orthographic size 5 at 16:9 sees 17.78 x 10 units, so a 40 x 20 region leaves 22.22 x 10
		// for the focus point; a view larger than the region gives size 0, fixing the focus point
		// at the centre.
		var viewCameraSize = new Vector2(_viewCamera.orthographicSize * 2 * aspect, _viewCamera.orthographicSize * 2);
		effectiveCameraRegion.size = Vector2.Max(Vector2.zero, predefinedCameraRegion.size - viewCameraSize);
		// Setting size keeps xMin and yMin, so the centre is restored afterwards.
		effectiveCameraRegion.center = predefinedCameraRegion.center;
	}
}

public abstract class CameraMover : LevelStateListeningInitializationBehaviour
{
	public ViewCamera viewCamera {
		get { return _viewCamera; }
	}

	/// <summary>
	/// World-space z limits, converted into camera-local clip distances in LateUpdate.
	/// </summary>
	public float nearClipZWorldSpace = -50;
	public float farClipZWorldSpace = 100;

	protected ViewCamera _viewCamera;
	protected CameraProjection camProjection;

	private Rect _predefinedCameraRegion;
	public Rect predefinedCameraRegion
	{
		get { return _predefinedCameraRegion; }
		set
		{
			Rect preset = value;
			preset.xMin -= xMinOffset;
			preset.xMax += xMaxOffset;
			preset.yMin -= yMinOffset;
			preset.yMax += yMaxOffset;

			// The comparison uses the widened rect, so assigning the same input again skips the
			// recalculation.
			if (_predefinedCameraRegion == preset)
				return;
			
			_predefinedCameraRegion = preset;
			UpdateCameraRegion();
		}
	}

	public float xMinOffset = 0;
	public float yMinOffset = 0;
	public float xMaxOffset = 0;
	public float yMaxOffset = 0;

	protected Rect effectiveCameraRegion;

	public abstract void UpdateCameraRegion();

	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(
			base.AwakeEx(),
			GetService<ViewCamera>(ref _viewCamera),
			GetService<CameraProjection>(ref camProjection)
		);
	}

	private void Scroll(Vector2 delta)
	{
		_viewCamera.SetFocusPoint(_viewCamera.GetFocusPoint() + delta);
		CursorPositionSnapper.instance.UpdateElementNow(1, false);
	}

	abstract protected Vector2 GetAdditionalCameraOffset();

	public void PanCamera(Vector2 delta, out Vector2 actualMovedDelta)
	{
		actualMovedDelta = GetCameraScrollDelta(delta);
		Scroll(actualMovedDelta);
	}

	public bool limitCameraMovement = true;

	public void ZoomToSSPosition(float deltaZoomOut, Vector2 screenSpacePosition)
	{
		var camCenter = new Vector2(viewCamera._camera.pixelWidth/2f, viewCamera._camera.pixelHeight/2f);
		// Records the world point under the screen position, zooms, then picks the focus point
		// that puts that world point back at the same offset from the screen centre, clamped to
		// the region.
		var pos = _viewCamera.ScreenToWorld(screenSpacePosition);
		var offsetToMouse = screenSpacePosition - camCenter;

		camProjection.orthographicZoom += deltaZoomOut;

		var reversedMouseScreenPos = _viewCamera.WorldToScreen(pos);
		var reversedMouseWorldPos = _viewCamera.ScreenToWorld(reversedMouseScreenPos - offsetToMouse);
		_viewCamera.SetFocusPoint(ClampToCameraRegion(reversedMouseWorldPos));
		CursorPositionSnapper.instance.UpdateElementNow(1, false);
	}

	public void ZoomCenter(float deltaZoomOut)
	{
		camProjection.orthographicZoom += deltaZoomOut;
		CursorPositionSnapper.instance.UpdateElementNow(1, false);
	}

	protected void LateUpdate()
	{
		UpdateCameraRegion();
		if (limitCameraMovement)
			LimitCameraToRegion();
		// Converts the world-space z limits into camera-local depths; the near plane is kept at
		// 0.01 or more.
		_viewCamera.farClipPlane = _viewCamera.transform.InverseTransformPoint(new Vector3(0, 0, farClipZWorldSpace)).z;
		_viewCamera.nearClipPlane = Mathf.Max(_viewCamera.transform.InverseTransformPoint(new Vector3(0, 0, nearClipZWorldSpace)).z, 0.01f);
	}

	public Vector2 GetCameraScrollDelta(Vector2 delta)
	{
		if (limitCameraMovement)
		{
			var oldFocusPoint = _viewCamera.GetFocusPoint();
			var newFocusPoint = oldFocusPoint + delta;
			var validFocusPoint = ClampToCameraRegion(newFocusPoint);
			// The returned delta is what the clamp allows, which may be shorter than the requested
			// one or zero.
			var focusDelta = validFocusPoint - oldFocusPoint;

			return focusDelta;
		}
		return delta;
	}

	private void LimitCameraToRegion()
	{
		_viewCamera.SetFocusPoint(ClampToCameraRegion(_viewCamera.GetFocusPoint()));
	}

	public Vector2 ClampToCameraRegion(Vector2 worldPosition)
	{
		if (limitCameraMovement)
		{
			worldPosition.x = Mathf.Clamp(worldPosition.x, effectiveCameraRegion.xMin, effectiveCameraRegion.xMax);
			worldPosition.y = Mathf.Clamp(worldPosition.y, effectiveCameraRegion.yMin, effectiveCameraRegion.yMax);
		}

		return worldPosition;
	}
}
