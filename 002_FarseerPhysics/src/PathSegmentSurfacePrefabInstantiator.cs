/*
 * Places prefab instances along the segments of a path, picking prefabs by each segment's surface
 * type. AwakeEx caches the Path and PathSegmentSetter on the same object and waits for the
 * PatchPalette service. Sync then calls RecreateButton under an initializer lock. RecreateButton
 * removes earlier "_P" holders, makes a new holder and, for each segment, looks up the matching
 * SegmentPrefabDefinition. The definition resolves its prefab list and settings by name from a
 * PatchPalette found in the scene. CreatePrefabs then places end pieces and evenly spaced middle
 * pieces by path distance, either at a fixed spacing or stretched to fit.
 */
using UnityEngine;
using Game;
using TordeRel;
using CustomCoroutines = TordeRel.Coroutines.CustomCoroutines;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

[ExecuteInEditMode]
//visualization funcitonality for a path
public class PathSegmentSurfacePrefabInstantiator : LoadingManagerSyncIniBehaviour
{
    /// <summary>
    /// Set in AwakeEx. RecreateButton logs an error and stops if either one is null.
    /// </summary>
    Path pt;
    PathSegmentSetter pss;

    /// <summary>
    /// Matched against a segment's surface type, and the first entry with an equal type wins.
    /// </summary>
    public List<SegmentPrefabDefinition> segmentPrefabDefinitions = new List<SegmentPrefabDefinition>();

    /// <summary>
    /// Caches both components before the base initialization, then waits until the PatchPalette
    /// service is alive before finishing.
    /// </summary>
    protected override IEnumerable AwakeEx()
    {
        pt = gameObject.GetComponent<Path>();
        pss = gameObject.GetComponent<PathSegmentSetter>();
        yield return base.AwakeEx();

        
        yield return WaitForServiceAlive<PatchPalette>();
    }

    /// <summary>
    /// Removes earlier "_P" holders, then builds one fresh "_P" holder per call and fills it.
    /// </summary>
    public void RecreateButton()
    {
        if (pss == null)
        {
            Debug.LogError("no path-segment-setter found!", this);
            return;
        }

        if (pt == null)
        {
            Debug.LogError("no path found!", this);
            return;
        }

        // Walks the children backwards because DestroyImmediate in edit mode removes a child at
        // once and shifts the indices of later children.
        for (var c = transform.childCount - 1; c >= 0; c--)
        {
            var child = transform.GetChild(c);
            if (child.name == "_P")
            {
                if (Application.isPlaying)
                    Destroy(child.gameObject);
                else
                    DestroyImmediate(child.gameObject);
            }
        }

        Transform holder = null;

        // With exactly one segment and no usable prefabs for its type, this returns before a
        // holder exists, so the old "_P" is removed and nothing replaces it. With several
        // segments, a holder is always created.
        if (pss.segments.Count == 1)
        {
            var spd = segmentPrefabDefinitions.FirstOrDefault(s => s.surfaceType == pss.segments[0].type);
            if( spd == null || spd.prefabs == null || spd.prefabs.Count == 0 )
            return;
        }

        holder = new GameObject("_P").transform;
        holder.SetParent(this.transform, false);

        // Inverse of the object's world scale, so instances parented here keep roughly their own
        // world size. A zero scale component gives an infinite value.
        holder.localScale = new Vector3(1f / transform.lossyScale.x, 1f / transform.lossyScale.y, 1f / transform.lossyScale.z);

        // On a closed path, when the last segment has the same type as the first, it is merged into
        // segment 0 and is not processed again.
        var connectedLoop = pt.pathClosed && pss.segments.Count > 1 && (pss.segments[pss.segments.Count - 1].type == pss.segments[0].type);
        // Example: a closed path with 4 segments whose last and first types match runs i = 0..2,
        // and segment 3 is placed together with segment 0.
        for (var i = 0; i < pss.segments.Count - (connectedLoop ? 1 : 0); i++)
        {
            var currentS = pss.segments[i];
            var surfaceType = pss.segments[i].type;
            var spd = segmentPrefabDefinitions.FirstOrDefault(s => s.surfaceType == surfaceType);
            if (spd != null)
            {
                var collection = spd.prefabs;
                if (collection != null && collection.Count > 0)
                {
                    // Density is the spacing in path units (1 / objectsPerUnitOnSpline, so 2 per
                    // unit gives 0.5), or the -1 sentinel for auto-scale. The merged pair lists
                    // the last segment first, so the run starts at its start and ends at segment
                    // 0's end. onlyOneSegment is true only for a closed path with a single
                    // segment.
                    if (i == 0 && connectedLoop)
                        CreatePrefabs(collection, holder.gameObject, spd.settings.autoScaleToFit ? -1 : (1 / spd.settings.objectsPerUnitOnSpline), new PathSegment[] { pss.segments[pss.segments.Count - 1], currentS }, spd.settings.firstAndLastSpecial, spd.settings.FixedScaleMultiplier, spd.settings.RandomScaleMultiplierMaxPercent, spd.settings.RandomPositionOffsetMaxPercent, spd.settings.FixedPositionOffset, spd.settings.pivotNormalOffset, false);
                    else
                        CreatePrefabs(collection, holder.gameObject, spd.settings.autoScaleToFit ? -1 : (1 / spd.settings.objectsPerUnitOnSpline), new PathSegment[] { currentS }, spd.settings.firstAndLastSpecial, spd.settings.FixedScaleMultiplier, spd.settings.RandomScaleMultiplierMaxPercent, spd.settings.RandomPositionOffsetMaxPercent, spd.settings.FixedPositionOffset, spd.settings.pivotNormalOffset, (pt.pathClosed && pss.segments.Count == 1));
                }
                else if (collection == null)
                {
                    // Only a missing collection is logged. An empty collection is skipped
                    // silently.
                    Debug.LogError("Prefab-Collection: " + spd.patchCollectionName + " not found!");
                }
            }
        }
    }

    /// <summary>
    /// Positions are distances along the path, passed to PathToWorldPosition and
    /// GetNormalOfPathPosition. Each instance is rotated so its up axis follows the path normal and
    /// is pushed outward by normalOffset along it.
    /// </summary>
    private void CreatePrefabs(List<GameObject> prefabs, GameObject parent, float density, PathSegment[] segments, bool firstAndLastSpecial, float scalemult, float randomScaleOffsetMax, float randomPositionOffsetMaxPercent, float fixedPosOffset, float normalOffset, bool onlyOneSegment)
    {
        if (prefabs.Count == 0)
        {
            return;
        }

        if(density == -1)
        {
            // Auto-scale needs exactly one prefab, or three (first, middle, last) when
            // firstAndLastSpecial. Otherwise it falls back to a spacing of 1.
            if ((!firstAndLastSpecial && prefabs.Count != 1) || (firstAndLastSpecial && prefabs.Count != 3))
            {
                Debug.LogWarning("\"autoscale to fit\" only works with 1 or 3 (first and last special) prefabs in list! -> ignored!");
                density = 1;
            }else if(randomPositionOffsetMaxPercent != 0 || randomScaleOffsetMax != 0)
            {
                Debug.LogWarning("Random offsets are not supported when using \"autoscale to fit\" function. Values are ignored!");
                randomPositionOffsetMaxPercent = 0;
                randomScaleOffsetMax = 0;
            }
        }

        // Total run length. The end pieces later subtract their share from it.
        var length = segments.Sum(x => x.Length());
        float currentPos = 0;
        // Special ends need at least a first, a middle and a last prefab.
        if (firstAndLastSpecial && prefabs.Count < 3)
        {
            firstAndLastSpecial = false;
        }

        GameObject current = null;

        // A closed single-segment loop has no ends, so end pieces are placed only in the other
        // case.
        if (!onlyOneSegment)
        {
            current = GameObjectHelper.Instantiate(prefabs[firstAndLastSpecial ? 0 : UnityEngine.Random.Range(0, prefabs.Count - 1)], null, null, null, null, null, ActivationType.AlwaysActivate);
            var ps = current.GetComponent<PrefabShadow>();
            Vector2 scale = (scalemult * current.transform.localScale) * (1 + UnityEngine.Random.Range(-randomScaleOffsetMax, randomScaleOffsetMax));
            var sref = ps.prefab.GetComponentInChildren<SpriteRenderer>(true);
            // Placement width comes from the source prefab's sprite bounds times scalemult, or 1
            // without a SpriteRenderer. It ignores the random scale.
            Vector2 realScale = sref == null ? Vector2.one : ((Vector2)sref.sprite.bounds.size * scalemult);
            // The first piece is centred half its width after the run's start.
            Vector2 normal = pt.GetNormalOfPathPosition(segments[0].start + (realScale.x / 2f), 0.001f);
            current.transform.rotation = Quaternion.LookRotation(Vector3.forward, normal);
            current.transform.localScale = scale;
            current.transform.position = pt.PathToWorldPosition(segments[0].start + (realScale.x / 2f)) + normalOffset * normal;
            // Example: start 10 and width 2 gives 12 in auto-scale mode (middle pieces begin after
            // the end piece), otherwise 11.
            currentPos += (segments[0].start + realScale.x / (density == -1 ? 1 : 2));
            length -= realScale.x / (density == -1 ? 1 : 2);
            current.transform.SetParent(parent.transform, true);

            current = GameObjectHelper.Instantiate(prefabs[firstAndLastSpecial ? prefabs.Count - 1 : UnityEngine.Random.Range(0, prefabs.Count - 1)], null, null, null, null, null, ActivationType.AlwaysActivate);
            ps = current.GetComponent<PrefabShadow>();
            scale = (scalemult * current.transform.localScale) * (1 + UnityEngine.Random.Range(-randomScaleOffsetMax, randomScaleOffsetMax));
            sref = ps.prefab.GetComponentInChildren<SpriteRenderer>(true);
            realScale = sref == null ? Vector2.one : ((Vector2)sref.sprite.bounds.size * scalemult);
            // The last piece is centred half its width before the end of the final segment.
            normal = pt.GetNormalOfPathPosition(segments[segments.Length - 1].end - (realScale.x / 2f), 0.001f);
            current.transform.rotation = Quaternion.LookRotation(Vector3.forward, normal);
            current.transform.localScale = scale;
            current.transform.position = pt.PathToWorldPosition(segments[segments.Length - 1].end - (realScale.x / 2f)) + normalOffset * normal;
            current.transform.SetParent(parent.transform, true);
            length -= realScale.x / (density == -1 ? 1 : 2);
        }


        int count = 0;
        Vector2 scalectrl = Vector2.one;
        float spacing = 0f;
        // Auto-scale: count = round(length / width), and x is stretched so count pieces exactly
        // fill the run. Example: length 10 and width 3 give count 3, scalectrl.x 10/9 and spacing
        // about 3.33.
        if (density == -1)
        {
            current = prefabs[firstAndLastSpecial ? 1 : 0];
            var sref = current.GetComponent<PrefabShadow>().prefab.GetComponentInChildren<SpriteRenderer>(true);
            Vector2 realScale = sref == null ? Vector2.one : ((Vector2)sref.sprite.bounds.size * scalemult);
            count = Mathf.RoundToInt(length / realScale.x);
            scalectrl = new Vector2(length / (count * realScale.x), 1f);
            spacing = realScale.x * scalectrl.x;
        }
        else
        {
            // Fixed spacing: for example, length 10 and density 3 give count 3 and spacing 2.5,
            // leaving equal gaps at both ends. On a single-segment loop currentPos stays 0 and
            // count becomes 4, giving 0, 2.5, 5 and 7.5, with no duplicate where the loop closes.
            count = (int)(length / density);
            spacing = length / (count + 1);
            if (!onlyOneSegment)
                currentPos += spacing;
            else
                count++;
        }

        for (int i = 0; i < count; i++)
        {
            // Auto-scale centres each piece in its slot with spacing/2. Otherwise fixedPosOffset
            // is added. Random jitter of up to ±spacing*percent/2 is skipped for the first and
            // last index unless the ends are special.
            var effectiveDist = currentPos + (density == -1 ? (spacing / 2f) : fixedPosOffset) + i * spacing + ((!firstAndLastSpecial && (i == 0 || i == count - 1)) ? 0f : UnityEngine.Random.Range(-spacing * randomPositionOffsetMaxPercent / 2f, spacing * randomPositionOffsetMaxPercent / 2f));
            // With special ends, middle pieces are drawn only from the inner indices.
            var p = prefabs[firstAndLastSpecial ? UnityEngine.Random.Range(1, prefabs.Count - 2) : UnityEngine.Random.Range(0, prefabs.Count - 1)];
            current = GameObjectHelper.Instantiate(p, null, null, null, null, null, ActivationType.AlwaysActivate);

            var normal = pt.GetNormalOfPathPosition(effectiveDist, 0.001f);
            current.transform.rotation = Quaternion.LookRotation(Vector3.forward, normal);
            // scalectrl stretches only x, and it stays (1,1) in fixed-spacing mode.
            current.transform.localScale = Vector2.Scale(scalectrl, ((scalemult * current.transform.localScale) * (1 + UnityEngine.Random.Range(-randomScaleOffsetMax, randomScaleOffsetMax))));
            current.transform.position = pt.PathToWorldPosition(effectiveDist) + normalOffset * normal;
            current.transform.SetParent(parent.transform, true);
        }
    }

    /// <summary>
    /// Rebuilds the placement while holding Initializer.Lock, then yields once.
    /// </summary>
    protected override IEnumerable Sync(CustomCoroutines.SyncMode mode)
    {
        using (Initializer.Lock())
        {
            RecreateButton();
        }

        yield return null;
    }
}

/// <summary>
/// Links a surface type to a named prefab collection and named settings. Every property read
/// searches the scene for a PatchPalette again.
/// </summary>
[System.Serializable]
public class SegmentPrefabDefinition
{
    public PathSegment.SurfaceType surfaceType;
    public string patchCollectionName;
    public string settingsName;

    public List<GameObject> prefabs { get => GameObject.FindObjectOfType<PatchPalette>().getCollection(patchCollectionName); }
    public SegmentSettings settings { get => GameObject.FindObjectOfType<PatchPalette>().getSettings(settingsName); }
}
