/*
 * Builds a strip mesh along the Path on a parent object and assigns it to the local MeshFilter.
 * AwakeEx caches the path and filter, and Sync calls Regenerate. Regenerate turns the nodes into
 * distance-sorted points, with extension and cap points on open paths. It emits two vertices per
 * point along a smoothed perpendicular and joins neighbours with quads. UV channel 0 tiles along
 * distance, channel 1 maps the caps, and tangents are then derived from channel 0.
 */
using TordeRel;
using CustomCoroutines = TordeRel.Coroutines.CustomCoroutines;
using TordeRel.Math;
using Game;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class PathMeshCreator : SyncInitializationBehaviour, ILevelDeserializationListener
{
    /// <summary>
    /// UP keeps the strip's width in the path's plane; FORWARD turns it toward z and swaps which
    /// axis receives yOffset and zOffset.
    /// </summary>
    public enum Y { UP, FORWARD }

    [SerializeFieldWithLevel(0, false)]
    public float lineWidth = 0.5f;

    [SerializeFieldWithLevel(1, false)]
    public float startOffset;

    [SerializeFieldWithLevel(2, false)]
    public float midXTiling = 1.0f;


    [SerializeFieldWithLevel(3, false)]
    public float endOffset;

    /// <summary>
    /// Start cap length as a fraction of lineWidth; with width 0.5 and factor 0.5 the cap is 0.25
    /// long.
    /// </summary>
    [SerializeFieldWithLevel(4, false)]
    public float startRectFactor = 0.5f;

    [SerializeFieldWithLevel(5, false)]
    public float endRectFactor = 0.5f;

    [SerializeFieldWithLevel(6, false)]
    public bool useUv2;

    [SerializeFieldWithLevel(7, false)]
    public Y yDirection;

    [SerializeFieldWithLevel(8, false)]
    public float yOffset;

    [SerializeFieldWithLevel(9, false)]
    public float zOffset;

    /// <summary>
    /// Not serialized, so only AwakeEx sets it; Regenerate reads it unchecked and must run after
    /// that.
    /// </summary>
    Path path;
    [SerializeField]
    MeshFilter mFilter;

    public PathMeshCreator()
    {
        
    }

    protected override IEnumerable AwakeEx()
    {
        if (path == null)
        {
            path = GetComponentInParent<Path>();
        }

        if (mFilter == null)
        {
            mFilter = GetComponent<MeshFilter>();
        }

        yield return base.AwakeEx();
    }

    void Regenerate()
    {
        if (mFilter == null) { mFilter = GetComponent<MeshFilter>(); }
        if (mFilter == null) { return; }
        if (mFilter.sharedMesh != null)
        {
            // Every call builds a new mesh, so the previous one is destroyed at once, which also
            // works in edit mode.
            DestroyImmediate(mFilter.sharedMesh);
        }

        Mesh mesh = new Mesh();
        var width = lineWidth / 2.0f;

        var vertices = new List<Vector3>();
        var triangles = new List<int>();
        var uvs = new List<Vector2>();
        var uvs2 = new List<Vector2>();

        var sortedPoints = new List<PathPoint2D>();

        var pathLength = path.lengthOfPath;

        midXTiling = Mathf.Max(0, midXTiling);
        var sRect = lineWidth*startRectFactor;
        var eRect = lineWidth*endRectFactor;

        // A closed path gets one point per node plus a repeat of the first node, so the strip
        // returns to its start; it gets no caps or offsets.
        if(path.pathClosed)
        {
            sortedPoints.AddRange(path.nodes.Select(x => new PathPoint2D(path.GetPathPointWorldPosition(x.localPosition), x.distanceFromStart)));

            sortedPoints[0].distanceFromStart = 0;
            sortedPoints.Add(new PathPoint2D(path.GetPathPointWorldPosition(path.nodes[0].localPosition), path.nodes[0].distanceFromStart));
        }
        else
        {
            // Distances are shifted so the extended or trimmed start is zero; a path 3 long with
            // offsets 0.1 and 0.2 gives pathLength 3.3.
            pathLength += (startOffset + endOffset);

            for (int i = 0; i < path.nodes.Count; i++)
            {
                if (i == 0)
                {
                    // A negative offset trims the start by sampling the path at -startOffset; a
                    // positive one extends straight back along the first segment, which needs two
                    // nodes.
                    if(startOffset < 0)
                    {
                        sortedPoints.Add(new PathPoint2D(path.PathToWorldPosition(-startOffset), 0));
                    }
                    else if (startOffset > 0)
                    {
                        sortedPoints.Add(new PathPoint2D(path.GetPathPointWorldPosition(path.nodes[0].localPosition) + (path.GetPathPointWorldPosition(path.nodes[1].localPosition) - path.GetPathPointWorldPosition(path.nodes[0].localPosition)).normalized * -startOffset, 0));
                    }
                    else
                    {
                        sortedPoints.Add(new PathPoint2D(path.GetPathPointWorldPosition(path.nodes[0].localPosition), 0));
                    }
                    if (sRect > 0)
                    {
                        // The cap point sits at strip distance sRect; with sRect 0.25 and
                        // startOffset 0.1 it is sampled 0.15 along the path, but with startOffset
                        // 0.3 it lands on the straight extension.
                        if (sRect - startOffset < 0)
                            sortedPoints.Add(new PathPoint2D(sortedPoints[0].localPosition + (path.GetPathPointWorldPosition(path.nodes[0].localPosition) - sortedPoints[0].localPosition).normalized * sRect, sRect));
                        else
                            sortedPoints.Add(new PathPoint2D(path.PathToWorldPosition(sRect-startOffset), sRect));
                    }
                }
                else if (i == path.nodes.Count - 1)
                {
                    if (eRect > 0)
                    {
                        // Mirrors the start cap: the point lands on the straight extension past
                        // the last node when endOffset exceeds eRect, otherwise on the path.
                        if (eRect - endOffset < 0)
                            sortedPoints.Add(new PathPoint2D(path.GetPathPointWorldPosition(path.nodes.Last().localPosition) + (path.GetPathPointWorldPosition(path.nodes.Last().localPosition) - sortedPoints.Last().localPosition).normalized * (endOffset - eRect), pathLength - eRect));
                        else
                            sortedPoints.Add(new PathPoint2D(path.PathToWorldPosition(path.nodes.Last().distanceFromStart - eRect + endOffset), pathLength - eRect));
                    }
                    // The end point sits at pathLength; a negative endOffset trims the path, a
                    // positive one extends it straight beyond the last node.
                    if (endOffset < 0)
                    {
                        sortedPoints.Add(new PathPoint2D(path.PathToWorldPosition(path.lengthOfPath + endOffset), pathLength));
                    }
                    else if (endOffset > 0)
                    {
                        sortedPoints.Add(new PathPoint2D(path.GetPathPointWorldPosition(path.nodes.Last().localPosition) + (path.GetPathPointWorldPosition(path.nodes[path.nodes.Count - 2].localPosition) - path.GetPathPointWorldPosition(path.nodes.Last().localPosition)).normalized * -endOffset, pathLength));
                    }
                    else
                    {
                        sortedPoints.Add(new PathPoint2D(path.GetPathPointWorldPosition(path.nodes.Last().localPosition), pathLength));
                    }
                }
                else if(path.nodes[i].distanceFromStart + startOffset > 0 && path.nodes[i].distanceFromStart + startOffset != sRect && path.nodes[i].distanceFromStart + startOffset < pathLength && path.nodes[i].distanceFromStart + startOffset != pathLength - eRect)
                {
                    // Interior nodes are kept only strictly inside the strip and not exactly on a
                    // cap point, which drops trimmed nodes and duplicate positions.
                    sortedPoints.Add(new PathPoint2D(path.GetPathPointWorldPosition(path.nodes[i].localPosition), path.nodes[i].distanceFromStart + startOffset));
                }

            }
            // Sorting interleaves the cap points with the nodes, which the vertex, UV and quad
            // order all rely on.
            sortedPoints = sortedPoints.OrderBy(x => x.distanceFromStart).ToList();
        }

        Vector3? lastPerp = null;
        
        for (int i = 0; i < sortedPoints.Count; i++)
        {
            var p1 = sortedPoints[i].localPosition;
            Vector2 p2 = p1;
            int next = i;
            // The search skips points at the same position, turning backward from i at the end; at
            // index 0 it stops, so p2 may still equal p1.
            bool backward = i == sortedPoints.Count - 1;
            do
            {
                if (!backward && next == sortedPoints.Count - 1) { backward = true; next = i; }
                if (backward && next == 0) break;
                next = backward ? next - 1 : next + 1;
                p2 = sortedPoints[next].localPosition;
            } while (Mathf.Approximately(Vector2.Distance(p1, p2), 0));
            // When no later point differs in position, the direction comes from an earlier point,
            // with the order swapped to keep the same side.
            var perp = backward ? getNormal(p2, p1) : getNormal(p1, p2);

            var avgPerp = perp;

            // Averaging with the previous raw perpendicular bends each vertex pair across a joint;
            // at a right angle, (0,1) and (1,0) give about (0.71,0.71).
            if(lastPerp != null)
                avgPerp = (perp + lastPerp.Value).normalized;
            lastPerp = perp;

            
            // Even vertices are on the plus side and odd ones on the minus side, in path-local
            // space; the quads and the v values depend on this order.
            vertices.Add(path.GetPathPointLocalPosition(p1.XYZ() + avgPerp * width));
            vertices.Add(path.GetPathPointLocalPosition(p1.XYZ() - avgPerp * width));

            // Cap UVs go to channel 1 only for open paths with a positive cap; otherwise channel 1
            // stays empty.
            if (!this.path.pathClosed && (sRect > 0 || eRect > 0) )
            {
                if (sRect > 0 && sortedPoints[i].distanceFromStart <= sRect + 1e-05f)
                {
                    if(Mathf.Approximately(sortedPoints[i].distanceFromStart,sRect))
                    {
                        AddUVs(0.5f, 1.0f, uvs, uvs2, true, 90);
                        AddUVs(0.5f, 0.0f, uvs, uvs2, true, 90);
                    }
                    else
                    {
                        // u runs from 0 at the start to 0.5 at the cap edge; a point at 0.1 with
                        // sRect 0.25 gives 0.2.
                        AddUVs(sortedPoints[i].distanceFromStart/sRect / 2, 1.0f, uvs, uvs2, true, 90);
                        AddUVs(sortedPoints[i].distanceFromStart/sRect / 2, 0.0f, uvs, uvs2, true, 90);
                    }
                    
                    
                }
                else if (eRect > 0 && sortedPoints[i].distanceFromStart >= pathLength - eRect - 1e-05f)
                {
                    if (Mathf.Approximately(sortedPoints[i].distanceFromStart, pathLength - eRect))
                    {
                        AddUVs(0.5f, 1.0f, uvs, uvs2, true, 90);
                        AddUVs(0.5f, 0.0f, uvs, uvs2, true, 90);
                    }
                    else
                    {
                        // u runs from 0.5 at the cap edge to 1 at the end; with eRect 0.25, a
                        // point 0.1 before the end gives 1 - 0.2 = 0.8.
                        AddUVs(1-(pathLength - sortedPoints[i].distanceFromStart) / eRect / 2, 1.0f, uvs, uvs2, true, 90);
                        AddUVs(1-(pathLength - sortedPoints[i].distanceFromStart) / eRect / 2, 0.0f, uvs, uvs2, true, 90);
                    }
                }
                else
                {
                    AddUVs(0.5f, 0.5f, uvs, uvs2, true);
                    AddUVs(0.5f, 0.5f, uvs, uvs2, true);
                }
                // Channel 0 u is distance times midXTiling, so with tiling 1 a point 2.5 along
                // gets u 2.5; v is 1 on the plus side and 0 on the minus side.
                AddUVs(sortedPoints[i].distanceFromStart*midXTiling, 1.0f, uvs, uvs2);
                AddUVs(sortedPoints[i].distanceFromStart*midXTiling, 0.0f, uvs, uvs2);
            }
            else
            {
                AddUVs(sortedPoints[i].distanceFromStart*midXTiling, 1.0f, uvs, uvs2);
                AddUVs(sortedPoints[i].distanceFromStart*midXTiling, 0.0f, uvs, uvs2);
            }
        }

        for (int i = 0; i < sortedPoints.Count - 1; i++)
        {
            // Consecutive points form one quad: plus side here, plus and minus side next, then
            // minus side here.
            triangles.Add(2 * i);
            triangles.Add(2 * i + 2);
            triangles.Add(2 * i + 3);

            triangles.Add(2 * i + 1);
        }

        // Offsets are applied only when at least one of them is non-zero.
        if (yOffset != 0 || zOffset != 0)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                if (yDirection == Y.FORWARD)
                    vertices[i] = new Vector3(vertices[i].x, vertices[i].y + zOffset, vertices[i].z + yOffset);
                else
                    vertices[i] = new Vector3(vertices[i].x, vertices[i].y + yOffset, vertices[i].z + zOffset);
            }
        }

        mesh.SetVertices(vertices);
        mesh.SetIndices(triangles.ToArray(), MeshTopology.Quads, 0);
        
        mesh.SetUVs(0, uvs);
        mesh.SetUVs(1, uvs2);

        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
        // This must follow RecalculateNormals, since the tangent pass reads the normals and the
        // channel 0 UVs.
        calculateMeshTangents(mesh);

        mFilter.sharedMesh = mesh;
    }

    /// <summary>
    /// Edge values go only to channel 1, rotated about the UV centre; others go only to channel 0.
    /// The cap branch adds one of each per vertex, so both channels match the vertex count.
    /// </summary>
    void AddUVs(float x, float y, List<Vector2> uvs, List<Vector2> uvs2, bool edge = false, float degrees = 0)
    {
        if (edge)
        {
            uvs2.Add(new Vector2(x, y).RotateAroundPivot(new Vector2(0.5f, 0.5f), degrees));
        }
        else
            uvs.Add(new Vector2(x, y));
    }

    /// <summary>
    /// Turns the direction from p1 to p2 by 90 degrees; for FORWARD the result is turned again
    /// about that direction, which points it along z.
    /// </summary>
    Vector3 getNormal(Vector2 p1, Vector2 p2)
    {
        var dir = (p2 - p1);
        var perp = dir.Rotate(90).normalized;

        if (yDirection == Y.FORWARD)
            return Quaternion.AngleAxis(90,dir)*perp;
        else
            return perp;
    }

    protected override IEnumerable Sync(CustomCoroutines.SyncMode mode)
    {
        yield return null;
        Regenerate();

        yield break;
    }

    public static void calculateMeshTangents(Mesh mesh)
    {
        // For each triangle, the position deltas are solved against the UV deltas to find where u
        // (sDir) and v (tDir) grow. These are summed per vertex and then made orthogonal to the
        // normal.
        int[] triangles = mesh.triangles;
        Vector3[] vertices = mesh.vertices;
        Vector2[] uv = mesh.uv;
        Vector3[] normals = mesh.normals;

        long triangleCount = triangles.Length;
        long vertexCount = vertices.Length;

        var tan1 = new Vector3[vertexCount];
        var tan2 = new Vector3[vertexCount];

        Vector4[] tangents = new Vector4[vertexCount];

        for (long a = 0; a < triangleCount; a += 3)
        {
            long i1 = triangles[a + 0];
            long i2 = triangles[a + 1];
            long i3 = triangles[a + 2];

            Vector3 v1 = vertices[i1];
            Vector3 v2 = vertices[i2];
            Vector3 v3 = vertices[i3];

            Vector2 w1 = uv[i1];
            Vector2 w2 = uv[i2];
            Vector2 w3 = uv[i3];

            float x1 = v2.x - v1.x;
            float x2 = v3.x - v1.x;
            float y1 = v2.y - v1.y;
            float y2 = v3.y - v1.y;
            float z1 = v2.z - v1.z;
            float z2 = v3.z - v1.z;

            float s1 = w2.x - w1.x;
            float s2 = w3.x - w1.x;
            float t1 = w2.y - w1.y;
            float t2 = w3.y - w1.y;

            float r = 1.0f / (s1*t2 - s2*t1);

            Vector3 sDir = new Vector3((t2*x1 - t1*x2) * r, (t2*y1 - t1*y2) * r, (t2*z1 - t1*z2) * r);
            Vector3 tDir = new Vector3((s1*x2 - s2*x1) * r, (s1*y2 - s2*y1) * r, (s1*z2 - s2*z1) * r);


            tan1[i1] += sDir;
            tan1[i2] += sDir;
            tan1[i3] += sDir;

            tan2[i1] += tDir;
            tan2[i2] += tDir;
            tan2[i3] += tDir;
        }


        for (long a = 0; a < vertexCount; a++)
        {
            Vector3 n = normals[a];
            Vector3 t = tan1[a];

            Vector3.OrthoNormalize(ref n, ref t);
            tangents[a].x = t.x;
            tangents[a].y = t.y;
            tangents[a].z = t.z;

            // w holds handedness: -1 when the normal, the tangent and the summed v direction form
            // a mirrored frame, otherwise 1.
            tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;
        }


        mesh.tangents = tangents;
    }


    public void OnLevelDeserialized()
    {
        
    }

    public void OnObjectDeserialized()
    {
        // In edit mode nothing runs here; during play the component is passed to the scene's
        // LoadingManager to sync behind a loading screen.
        if (Application.isPlaying)
        {
            var loadingManager = FindObjectOfType<LoadingManager>();
            loadingManager.StartSyncBehaviourWithLoadingScreen(this);
        }
    }
}
