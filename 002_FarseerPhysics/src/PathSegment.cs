/*
 * Serializable range of path length from start to end, with a surface type; IsValid requires start
 * to be below end, and Length is end minus start.
 */
using UnityEngine;

[System.Serializable]
public class PathSegment
{
    public enum SurfaceType { Lethal, Sticky, Normal, SlideWall }

    public float start;
    public float end;
    public SurfaceType type = SurfaceType.Normal;

    public PathSegment(float start, float end, SurfaceType type = SurfaceType.Normal)
    {
        this.start = start;
        this.end = end;
        this.type = type;
    }

    public bool IsValid()
    {
        return start < end;
    }

    public float Length()
    {
        return end - start;
    }
}
