using UnityEngine;

// Builds the projection of the camera it sits on from a few view settings and answers the screen
// and world conversions through it:
// lensShift moves the image off the optical axis by that fraction of the screen (0.5 is half a
// screen); positionShift moves the eye sideways and up in world units; aspectScale zooms the
// image per axis; dollyZoom narrows the field of view while pulling the eye back, so that the plane
// through dollyZoomFocalTarget keeps its framing: 0 is the camera's own perspective, 1 a parallel
// projection.
[RequireComponent(typeof(Camera))]
public class CameraPerspectiveEditor : MonoBehaviour
{
    // Below this field of view the view is taken as parallel.
    private const float minimumFieldOfView = 1f;

    public Vector2 lensShift;
    public Vector2 positionShift;
    public Vector2 aspectScale = Vector2.one;
    [Range(0f, 1f)]
    public float dollyZoom;
    public Transform dollyZoomFocalTarget;

    private Camera _camera;

    private Camera viewCamera
    {
        get
        {
            if (_camera == null)
                _camera = GetComponent<Camera>();
            return _camera;
        }
    }

    // Sets the projection matrix of the camera from the current settings. The eye offsets are part
    // of the projection, so the camera's own transform still places the view.
    public void OnPreCull()
    {
        Camera cam = viewCamera;
        Transform camTransform = cam.transform;
        float fieldOfView = cam.fieldOfView;
        float pullBack = 0f;
        float halfHeight = 0f;
        bool parallel = false;

        if (dollyZoomFocalTarget != null && dollyZoom > 0f)
        {
            float focalDistance = Vector3.Dot(dollyZoomFocalTarget.position - camTransform.position, camTransform.forward);
            halfHeight = focalDistance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            fieldOfView *= 1f - Mathf.Clamp01(dollyZoom);
            parallel = fieldOfView < minimumFieldOfView;
            if (!parallel)
                pullBack = halfHeight / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) - focalDistance;
        }

        Matrix4x4 projection;
        if (parallel)
        {
            float halfWidth = halfHeight * cam.aspect;
            projection = Matrix4x4.Ortho(-halfWidth, halfWidth, -halfHeight, halfHeight, cam.nearClipPlane, cam.farClipPlane);
            projection.m03 -= 2f * lensShift.x;
            projection.m13 -= 2f * lensShift.y;
        }
        else
        {
            projection = Matrix4x4.Perspective(fieldOfView, cam.aspect, cam.nearClipPlane + pullBack, cam.farClipPlane + pullBack);
            projection.m02 += 2f * lensShift.x;
            projection.m12 += 2f * lensShift.y;
        }
        projection.m00 *= aspectScale.x;
        projection.m11 *= aspectScale.y;

        // In view space the camera looks along -z, so pulling the eye back moves it to +z.
        Vector3 eyeInView = new Vector3(positionShift.x, positionShift.y, pullBack);
        cam.projectionMatrix = projection * Matrix4x4.TRS(-eyeInView, Quaternion.identity, Vector3.one);
    }

    public Ray ScreenPointToRay(Vector2 screenPosition)
    {
        OnPreCull();
        return viewCamera.ScreenPointToRay(screenPosition);
    }

    public Vector2 WorldToScreenPoint(Vector3 worldPosition)
    {
        OnPreCull();
        return viewCamera.WorldToScreenPoint(worldPosition);
    }
}
