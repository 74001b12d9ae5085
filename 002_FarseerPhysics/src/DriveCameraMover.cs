/*
 * Narrows the camera's allowed region by the part of the construction plane that the perspective
 * camera shows. UpdateCameraRegion casts rays from three screen points onto the shared
 * construction plane. It measures the visible rectangle and shrinks the predefined region by that
 * size. It needs the perspective editor resolved in AwakeEx and ConstructionPlane.instance to
 * exist before it runs. The measured rectangle is kept for a cyan gizmo drawn when the object is
 * selected.
 */
using System.Collections;
using UnityEngine;

public class DriveCameraMover : CameraMover {
    private CameraPerspectiveEditor cameraPerspectiveEditor;
    private Rect cameraFrustumOnPlane = new Rect();

    protected override IEnumerable AwakeEx() {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(out cameraPerspectiveEditor)
        );
    }

    protected override Vector2 GetAdditionalCameraOffset() {
        return Vector2.zero;
    }

    public override void UpdateCameraRegion() {
        effectiveCameraRegion = predefinedCameraRegion;

        float bottomLeftHit = 0;
        // Rays from the bottom-left and top-left screen corners meet the plane at the left edge of
        // the visible area.
        var bottomLeftRay = cameraPerspectiveEditor.ScreenPointToRay(new Vector2(0, 0));
        ConstructionPlane.instance.plane.Raycast(bottomLeftRay, out bottomLeftHit);
        var bottomLeftCameraFrustum = bottomLeftRay.origin + bottomLeftHit * bottomLeftRay.direction;

        float topLeftHit = 0;
        var topLeftRay = cameraPerspectiveEditor.ScreenPointToRay(new Vector2(0, _viewCamera._camera.pixelHeight));
        ConstructionPlane.instance.plane.Raycast(topLeftRay, out topLeftHit);
        var topLeftCameraFrustum = topLeftRay.origin + topLeftHit * topLeftRay.direction;

        float planeHit = 0;
        var centerRay = cameraPerspectiveEditor.ScreenPointToRay(new Vector2(_viewCamera._camera.pixelWidth / 2, _viewCamera._camera.pixelHeight / 2));
        ConstructionPlane.instance.plane.Raycast(centerRay, out planeHit);
        var center = centerRay.origin + planeHit * centerRay.direction;

        // The x comes from the camera's own position, and the y is the midpoint between the two
        // left-edge hits.
        var center2d = new Vector2(_viewCamera.transform.position.x, bottomLeftCameraFrustum.y + (topLeftCameraFrustum - bottomLeftCameraFrustum).y / 2);
        cameraFrustumOnPlane.center = center2d;
        // The width is twice the distance from the camera's x to the further-right of the two
        // left-edge hits. The height is the vertical span between them.
        cameraFrustumOnPlane.size = new Vector2((_viewCamera.transform.position.x - Mathf.Max(bottomLeftCameraFrustum.x, topLeftCameraFrustum.x)) * 2, Mathf.Abs(topLeftCameraFrustum.y - bottomLeftCameraFrustum.y));

        // With a predefined 20 by 10 region and an 12 by 8 visible area, overflow is 8 by 2. A
        // visible area as large as the region or larger gives zero, and the region collapses to a
        // single point.
        var overflowAmount = Vector2.Max(Vector2.zero, predefinedCameraRegion.size - cameraFrustumOnPlane.size);
        float xMin = predefinedCameraRegion.center.x - overflowAmount.x / 2;
        float xMax = predefinedCameraRegion.center.x + overflowAmount.x / 2;
        // Vertically, the region is shifted by the difference between the screen-center hit and
        // the midpoint of the left-edge hits.
        float yMin = predefinedCameraRegion.center.y + center.y - center2d.y - overflowAmount.y / 2;
        float yMax = predefinedCameraRegion.center.y + center.y - center2d.y + overflowAmount.y / 2;
        effectiveCameraRegion = Rect.MinMaxRect(xMin, yMin, xMax, yMax);
    }

    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.cyan;
        Gizmos.DrawCube(cameraFrustumOnPlane.center, cameraFrustumOnPlane.size);
    }
}
