using UnityEngine;

/// <summary>
/// Path lookups use binary search, so distanceFromStart is expected to rise along the node list.
/// </summary>
[System.Serializable]
public class PathPoint2D
{
    /// <summary>
    /// Positions are local to the Path transform; GetPathPointWorldPosition converts them.
    /// </summary>
    public Vector2 localPosition; //The position in local space to the given point
    public float distanceFromStart; //length from the first point to this point in the chain

    public PathPoint2D(Vector2 localPosition, float distanceFromStart = 0f)
    {
        this.localPosition = localPosition;
        this.distanceFromStart = distanceFromStart;
    }
}
