/*
 * Places a UI object over a fixed world point each frame. The point is projected to the screen
 * through the world camera, then back through the GUI camera. Nothing moves until both cameras
 * have been set.
 */
using UnityEngine;

public class UIInWorldPositioner : MonoBehaviour
{
    private Camera guiCamera;
    private Camera worldCamera;

    private Vector3 targetWorldPosition;
    private Vector3 targetScreenPosition;

    public void SetCameras(Camera guiCamera, Camera worldCamera)
    {
        this.guiCamera = guiCamera;
        this.worldCamera = worldCamera;
    }

    public void SetTargetWorldPosition(Vector3 pos)
    {
        targetWorldPosition = pos;
    }

    private void Update()
    {
        if(guiCamera != null && worldCamera != null)
        {
            targetScreenPosition = RectTransformUtility.WorldToScreenPoint(worldCamera, targetWorldPosition);
            transform.position = guiCamera.ScreenToWorldPoint(targetScreenPosition);
        }
    }
}
