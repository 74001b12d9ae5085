/*
 * Builds the physics collider for the Game.Path on the same object. On every sync it replaces the
 * child container "_C" and fills it with one looped Farseer chain collider whose vertices are the
 * path's node positions. CreatePolygonCollider is a second builder: it makes a Unity
 * PolygonCollider2D and, when there is more than one segment, adds trigger edge colliders whose
 * layers are named after each segment's SurfaceType.
 */
using UnityEngine;
using System.Collections.Generic;
using TordeRel;
using CustomCoroutines = TordeRel.Coroutines.CustomCoroutines;
using System.Collections;

[SerializeWithLevel]
[RequireComponent(typeof(Game.Path))]
[ExecuteInEditMode]
public class PathSegmentSetter : LoadingManagerSyncIniBehaviour, IColliderCreator
{
    [SerializeField]
    private List<PathSegment> _segments = new List<PathSegment>();
    [SerializeFieldWithLevel(0)]
    public List<PathSegment> segments
    {
        get { return _segments; }
        set {
            _segments = value;
        }
    }

    Game.Path path;

    public bool generateColliders = true;
    private int surfaceLayer;


    protected override IEnumerable AwakeEx()
    {
        path = GetComponent<Game.Path>();
        // Layer given to the polygon collider when there is more than one segment.
        surfaceLayer = LayerMask.NameToLayer("LevelObjectSurface");
        yield return base.AwakeEx();
    }

    protected override IEnumerable Sync(CustomCoroutines.SyncMode mode)
    {
        // Called for every sync mode, so each sync rebuilds the colliders from the current nodes.
        RecreateAll();
        yield return null;
    }

    private void RecreateAll()
    {
        // With generation turned off, any existing "_C" container is left as it is.
        if (!generateColliders)
        {
            return;
        }
        Transform listTransform;
        listTransform = transform.Find("_C");
        if (listTransform != null)
            DestroyImmediate(listTransform.gameObject);
        listTransform = new GameObject("_C").transform;
        // worldPositionStays false gives the container an identity local transform, so coordinates
        // inside it stay in the path's local space.
        listTransform.SetParent(transform, false);

        CreateFarseerChainCollider(listTransform);
    }

    private void CreateFarseerChainCollider(Transform tr)
    {
        GameObject colliderObject = new GameObject("Collider");
        colliderObject.transform.SetParent(tr, false);
        colliderObject.SetActive(false); //farseer tries to create slave farseer body before own body id done.. so desable gameobject until others are created
        FarseerChainCollider linePolygonCollider = colliderObject.AddComponent<FarseerChainCollider>();
        List<Vector2> localPositions = new List<Vector2>();
        for (int i = 0; i < path.nodes.Count; i++)
        {
            localPositions.Add(path.nodes[i].localPosition);
        }
        // Node local positions are used as they are, because both the collider object and its
        // container sit at identity under the path.
        linePolygonCollider.SetVertices(localPositions);
        linePolygonCollider.loop = true;
        colliderObject.SetActive(true);
    }

    /// <summary>
    /// Creates a polygon collider. and Edge Collider triggers for different surface types
    /// </summary>
    /// <param name="tr"></param>
    private void CreatePolygonCollider(Transform tr)
    {
        GameObject colliderObject = new GameObject("Collider");
        colliderObject.transform.SetParent(tr, false);
        PolygonCollider2D linePolygonCollider = colliderObject.AddComponent<PolygonCollider2D>();
        List<Vector2> localPositions = new List<Vector2>();
        for (int i = 0; i < path.nodes.Count; i++)
        {
            localPositions.Add(path.nodes[i].localPosition);
        }
        linePolygonCollider.points = localPositions.ToArray();

        // A single segment puts the whole polygon on that surface's layer; otherwise the polygon
        // uses the generic surface layer and each segment gets a trigger edge.
        if (segments.Count == 1)
            colliderObject.layer = LayerMask.NameToLayer(segments[0].type.ToString());
        else
        {
            colliderObject.layer = surfaceLayer;

            CreateEdgeColliderTriggers(tr);
        }
    }

    /// <summary>
    /// Creates all the trigger egde colliders.
    /// Trigger colliders may overlap and use the different trigger types of our game
    /// </summary>
    /// <param name="tr"></param>
    private void CreateEdgeColliderTriggers(Transform tr)
    {
        // On a closed path whose first and last segments share a type, the last segment is skipped
        // here and merged into the first trigger. Example: Lethal, Normal, Lethal gives two
        // triggers, one covering segments 2 and 0.
        for (int i = 0; i < segments.Count - (path.pathClosed && segments[0].type == segments[segments.Count - 1].type ? 1 : 0); i++)
        {
            GameObject colliderTriggerObject = new GameObject(segments[i].type.ToString() + "_Trigger");
            colliderTriggerObject.transform.SetParent(tr, false);
            EdgeCollider2D edgeCollider = colliderTriggerObject.AddComponent<EdgeCollider2D>();

            List<Vector2> choords = new List<Vector2>();

            if (i == 0 && path.pathClosed && segments[i].type == segments[segments.Count - 1].type)
            {
                choords.AddRange(path.GetPathSegment(segments[segments.Count - 1].start, segments[segments.Count - 1].end));
                // Drops the last segment's final point before the first segment's points are
                // appended, so the two runs join into one edge.
                choords.RemoveAt(choords.Count - 1);
            }

            choords.AddRange(path.GetPathSegment(segments[i].start, segments[i].end));

            for (int j = 0; j < choords.Count; j++)
            {
                choords[j] = path.GetPathPointLocalPosition(choords[j]); //The path is the parent of the collider, so we convert level coordinates to path-space
            }

            edgeCollider.points = choords.ToArray();
            edgeCollider.isTrigger = true; //The important bit is the edge collider is set as Trigger
            // Looks up the layer by enum name; for example, a Sticky segment goes on the layer
            // named "Sticky".
            colliderTriggerObject.layer = LayerMask.NameToLayer(segments[i].type.ToString());
        }
    }
}
