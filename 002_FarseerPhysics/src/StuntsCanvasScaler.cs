using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scales like CanvasScaler's screen-size mode, but measures the main camera's pixel rectangle
/// instead of the whole screen.
/// </summary>
public class StuntsCanvasScaler : CanvasScaler {

    protected override void HandleScaleWithScreenSize() {
        // Without a main camera, the scale factor is left unchanged.
        if (Camera.main == null || this == null) return;
        var cam = Camera.main;
        var camRect = cam.pixelRect;
        var screenSize = new Vector2(camRect.width, camRect.height);
        float scaleFactor = 0;
        switch (m_ScreenMatchMode) {
            case ScreenMatchMode.MatchWidthOrHeight: {
                // We take the log of the relative width and height before taking the average.
                // Then we transform it back in the original space.
                // the reason to transform in and out of logarithmic space is to have better behavior.
                // If one axis has twice resolution and the other has half, it should even out if widthOrHeight value is at 0.5.
                // In normal space the average would be (0.5 + 2) / 2 = 1.25
                // In logarithmic space the average is (-1 + 1) / 2 = 0
                float logWidth = Mathf.Log(screenSize.x / m_ReferenceResolution.x, 2);
                float logHeight = Mathf.Log(screenSize.y / m_ReferenceResolution.y, 2);
                float logWeightedAverage = Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight);
                scaleFactor = Mathf.Pow(2, logWeightedAverage);
                break;
            }
            case ScreenMatchMode.Shrink: {
                // With a 1024x768 reference and a 2048x768 camera rect, Shrink gives min(2, 1) = 1
                // and Grow gives 2.
                scaleFactor = Mathf.Min(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                break;
            }
            case ScreenMatchMode.Grow: {
                scaleFactor = Mathf.Max(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                break;
            }
        }
        base.SetScaleFactor(scaleFactor);
        base.SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
    }
}
