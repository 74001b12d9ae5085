/*
 * Holds a numbered camera position whose orthographic size scales with screen aspect. With the
 * defaults, a ratio of 1.77 or wider gives orthoSize × 1.0, and 1.33 or narrower gives × 1.25,
 * linearly in between.
 */
using UnityEngine;
using TordeRel;

[SerializeWithLevel]
public class CameraPosition : MonoBehaviour
{
    [SerializeFieldWithLevel(0)]
    public int idx;

    public float minRatio = 1.33f;
    public float maxRatio = 1.77f;
    public float minRatioMultiplier = 1.0f;
    public float maxRatioMultiplier = 1.25f;
    [SerializeFieldWithLevel(1)]
    public float orthoSize = 20;

    public float adjustedOrthoSize { get { return orthoSize * Mathf.Lerp(minRatioMultiplier, maxRatioMultiplier, Mathf.InverseLerp(maxRatio, minRatio, (float)Screen.width / Screen.height)); } }
}
