using UnityEngine;

public static class TransformExtensions2
{
    /// <summary>
    /// Transforms position from local space to world space, ignore the objects local scale.
    /// </summary>
    /// <param name="transform">Source transform</param>
    /// <param name="position">A position in local space.</param>
    public static Vector3 TransformPointUnscaled(this Transform transform, Vector3 position)
    {
        // Scale is forced to one, so only world position and rotation apply.
        var localToWorldMatrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        return localToWorldMatrix.MultiplyPoint3x4(position);
    }

    /// <summary>
    /// Transforms position from world space to local space, ignore the objects local scale.
    /// </summary>
    /// <param name="transform">Source transform</param>
    /// <param name="position">A position in world space.</param>
    public static Vector3 InverseTransformPointUnscaled(this Transform transform, Vector3 position)
    {
        // Inverse of the same unscaled matrix, so the two methods round-trip a point.
        var worldToLocalMatrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
        return worldToLocalMatrix.MultiplyPoint3x4(position);
    }

    public static void DestroyChildren(this Transform root)
    {
        // Count is read once, and child 0 is destroyed each pass, because DestroyImmediate shifts
        // the remaining indices down.
        int iC = root.childCount;
        for (int i = 0; i < iC; ++i)
            GameObject.DestroyImmediate(root.GetChild(0).gameObject);
    }

    public static float Clamp(this float x)
    {
        // Truncates toward negative infinity to two decimals rather than clamping a range, e.g.
        // 1.239 gives 1.23 and -1.231 gives -1.24.
        return Mathf.FloorToInt(x * 100) * 0.01f;
    }
}
