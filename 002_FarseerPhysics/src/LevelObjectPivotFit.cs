/*
 * Holds two pivot transforms, their offsets and scale limits, and defines no behaviour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelObjectPivotFit : MonoBehaviour
{
    public Vector2Pair pivotOffsets;
    public Transform pivot1Pos;
    public Transform pivot2Pos;
    public float maxScale = 3f;
    public float scaleFactor = 1f;
}
