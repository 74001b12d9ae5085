/*
 * Sets this orthographic camera's size so its visible width in world units equals the configured
 * value, in edit mode and play mode alike.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CameraSize : MonoBehaviour {
    private Camera cam;

    //define target camera width in World Units
    public float fixCameraHorizontalOrthographicSize = 3.0f;

    void Awake() {
        cam = GetComponent<Camera>();
        // Orthographic size is half the visible height, so width 3 on aspect 1.5 gives 3 / 2 / 1.5
        // = 1.
        cam.orthographicSize = fixCameraHorizontalOrthographicSize / 2 / cam.aspect;
    }

    void OnEnable() {
        cam.orthographicSize = fixCameraHorizontalOrthographicSize / 2 / cam.aspect;
    }
}
