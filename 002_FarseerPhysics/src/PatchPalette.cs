/*
 * Stores named lists of patch prefabs and named segment settings. Both are looked up by name with
 * a linear search that returns the first match, so a duplicate name hides any later entry with
 * that name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PatchPalette : MonoBehaviour
{
    public List<PatchCollection> collections = new List<PatchCollection>();
    public List<SegmentSettings> settings = new List<SegmentSettings>();

    public List<GameObject> getCollection(string name)
    {
        var collection = collections.FirstOrDefault(x => x.name.Equals(name));
        // An unknown name returns null rather than an empty list.
        return collection == null ? null : collection.patches;
    }

    public SegmentSettings getSettings(string name)
    {
        // Returns null when no entry has the name.
        return settings.FirstOrDefault(x => x.name.Equals(name));
    }

}

[System.Serializable]
public class PatchCollection
{
    public string name;
    public List<GameObject> patches = new List<GameObject>();
}

[System.Serializable]
public class SegmentSettings
{
    public string name;
    public bool firstAndLastSpecial;
    public bool autoScaleToFit;
    /// <summary>
    /// The Range attributes only bound the Inspector sliders; values set from code are not clamped
    /// here.
    /// </summary>
    [Range(.1f, 5.0f)]
    public float objectsPerUnitOnSpline;
    [Range(0, 1)]
    public float RandomPositionOffsetMaxPercent;
    [Range(-1, 1)]
    public float FixedPositionOffset;
    [Range(0, 1)]
    public float RandomScaleMultiplierMaxPercent;
    [Range(0, 2)]
    public float FixedScaleMultiplier;
    [Range(-2, 2)]
    public float pivotNormalOffset;
}
