/*
 * Keeps a UI object over a moving world target. The target's position is converted through the
 * world camera to screen space, then back through the GUI camera.
 */
using UnityEngine;

public class UIWorldObjectFollower : MonoBehaviour
{
    public Transform target;
    public Camera guiCamera;
    public Camera worldCamera;

    private Vector3 targetScreenPosition;

    public void SetCameras(Camera guiCamera, Camera worldCamera)
    {
        this.guiCamera = guiCamera;
        this.worldCamera = worldCamera;
    }

    /// <summary>
    /// LateUpdate reads the target's position after Update has moved it this frame.
    /// </summary>
    private void LateUpdate()
    {
        if(guiCamera != null && worldCamera != null && target != null)
        {
            targetScreenPosition = RectTransformUtility.WorldToScreenPoint(worldCamera, target.position);
            transform.position = guiCamera.ScreenToWorldPoint(targetScreenPosition);
        }
    }
}
