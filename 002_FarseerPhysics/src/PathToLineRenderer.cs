/*
 * Copies the Path nodes' local positions into this object's LineRenderer once, after AwakeEx has
 * obtained the Path service.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using TordeRel;

[ExecuteInEditMode]
public class PathToLineRenderer : InitializationBehaviour
{
    private Game.Path path;
    private LineRenderer lineRenderer;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(ref path));

        lineRenderer = GetComponent<LineRenderer>();

        UpdateLineRenderer();
    }

    private void UpdateLineRenderer()
    {
        Vector3[] points = path.nodes.Select(x => x.localPosition.XYZ()).ToArray();

        lineRenderer.positionCount = points.Length;
        lineRenderer.SetPositions(points);
    }
}
