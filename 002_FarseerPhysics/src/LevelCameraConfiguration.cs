/*
 * Pushes level zoom limits into the CameraProjection service once it is available. The minimum is
 * used as is, while the maximum is scaled by screen aspect.
 */
using System.Collections;
using BridgeConstructorModel;
using TordeRel;
using UnityEngine;

[SerializeWithLevel]
public class LevelCameraConfiguration : TordeRel.InitializationBehaviour
{
    CameraProjection camProjection;
    public float minRatio = 1.33f;
    public float maxRatio = 1.77f;
    public float minRatioMultiplier = 1.0f;
    public float maxRatioMultiplier = 1.25f;

    [SerializeFieldWithLevel(0)]
    public float minOrthoZoom = 20;
    [SerializeFieldWithLevel(1)]
    public float maxOrthoZoom = 120;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out camProjection));

        camProjection.minOrthographicSize = minOrthoZoom;
        // With the defaults, a 4:3 screen (1.33) gives 120 × 1.25 = 150, while 16:9 (1.77) or
        // wider keeps 120.
        camProjection.maxOrthographicSize = maxOrthoZoom * Mathf.Lerp(minRatioMultiplier, maxRatioMultiplier, Mathf.InverseLerp(maxRatio, minRatio, (float)Screen.width / Screen.height));
    }
}
