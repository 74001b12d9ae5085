/*
 * Wraps the scene camera and keeps it over a 2D focus point, leaving its depth unchanged. It also
 * converts between screen pixels and world space. LateUpdate reapplies the focus point every frame
 * and sets the perspective editor's aspect scale from the current orthographic size. The
 * conversions build on the camera's projection and view matrices. The camera components are read
 * in AwakeEx, and CameraProjection must be resolved before LateUpdate runs.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class ViewCamera : InitializationBehaviour {
    [System.NonSerialized]
    public Camera _camera;
    private CameraProjection cameraProjection;
    private CameraPerspectiveEditor cameraPerspectiveEditor;
    private Vector2 focusPoint = Vector2.zero;

    public float fieldOfView {
        get {
            return _camera.fieldOfView;
        }
    }

    public float orthographicSize {
        get {
            return cameraProjection.orthographicSize;
        }
    }

    public Rect pixelRect {
        get {
            return _camera.pixelRect;
        }
    }

    public float farClipPlane {
        get {
            return _camera.farClipPlane;
        }
        set {
            // An unchanged value is not written back to the camera.
            if (value == farClipPlane) {
                return;
            }
            _camera.farClipPlane = value;
        }
    }

    public float nearClipPlane {
        get {
            return _camera.nearClipPlane;
        }
        set {
            if (value == nearClipPlane) {
                return;
            }
            _camera.nearClipPlane = value;
        }
    }

    protected override IEnumerable AwakeEx() {
        _camera = GetComponent<Camera>();
        cameraPerspectiveEditor = GetComponent<CameraPerspectiveEditor>();

        yield return WaitAll(
            base.AwakeEx(),
            GetService(out cameraProjection)
        );
    }

    public void LateUpdate() {
        SetTransformToFocusPoint();

        // A base size of 5 at an orthographic size of 10 gives a scale of 0.5 on both axes.
        var scale = cameraProjection.baseOrthoSize / orthographicSize;
        cameraPerspectiveEditor.aspectScale = new Vector2(scale, scale);
    }

    public void SetFocusPoint(Vector2 positionOnPlaneWs) {
        focusPoint = positionOnPlaneWs;
        SetTransformToFocusPoint();
    }

    public void SetTransformToFocusPoint() {
        transform.position = new Vector3(focusPoint.x, focusPoint.y, transform.position.z);
    }

    public Vector2 GetFocusPoint() {
        return focusPoint;
    }

    public Vector3 ScreenToWorld(Vector2 screenPosition) {
        // Projects a view-space point whose depth equals the camera's world z. For a camera at
        // negative z facing world +z without rotation, this is the depth of the plane z = 0.
        Vector4 cameraPointWithZOnePtr = _camera.projectionMatrix * new Vector4(0, 0, _camera.transform.position.z, 1);
        float cameraPointWithZOnePtrZpart = cameraPointWithZOnePtr.z / cameraPointWithZOnePtr.w;


        Vector4 screenPosWithScreenZ;
        // Maps pixels to the range -1 to 1: x = 0 gives -1, the center gives 0, and pixelWidth
        // gives 1.
        screenPosWithScreenZ.x = 2 * screenPosition.x / _camera.pixelWidth - 1.0f;
        screenPosWithScreenZ.y = 2 * screenPosition.y / _camera.pixelHeight - 1.0f;
        screenPosWithScreenZ.z = cameraPointWithZOnePtrZpart;
        screenPosWithScreenZ.w = 1.0f;

        Matrix4x4 finalMatrix = _camera.projectionMatrix * _camera.worldToCameraMatrix;

        // Undoes projection and view together, then divides by w to get a world point at that
        // depth.
        Vector4 result = finalMatrix.inverse * screenPosWithScreenZ;
        Vector3 res3D = new Vector3(result.x, result.y, result.z) / result.w;

        return res3D;
    }

    public Vector2 WorldToScreen(Vector3 worldPosition) {
        Matrix4x4 finalMatrix = _camera.projectionMatrix * _camera.worldToCameraMatrix;
        Vector4 pos4 = new Vector4(worldPosition.x, worldPosition.y, worldPosition.z, 1);

        Vector4 result = finalMatrix * pos4;
        Vector2 res3D = new Vector2(result.x, result.y) / result.w;

        // Reverses the pixel mapping above, turning -1 to 1 back into 0 to the pixel width or
        // height.
        return new Vector2 { x = (res3D.x + 1) * (_camera.pixelWidth) / 2, y = (res3D.y + 1) * (_camera.pixelHeight) / 2 };
    }

    public float ScreenToWorldFactor() {
        // Half the visible height at a distance equal to the camera's negative z. At z -10 with a
        // 60 degree field of view it is about 5.77.
        var heigh = -_camera.transform.position.z * Mathf.Tan(_camera.fieldOfView / 2 * Mathf.Deg2Rad);
        float scale = cameraPerspectiveEditor.aspectScale.y;
        // The result is world units per pixel. In the example, 11.55 / pixelHeight is further
        // divided by the aspect scale set in LateUpdate.
        return heigh * 2 / _camera.pixelHeight / scale;
    }
}
