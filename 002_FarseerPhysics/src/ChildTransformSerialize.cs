/*
 * Exposes the transform's local position, rotation and scale as properties, so level serialization
 * can save and restore them in its numbered slots.
 */
using UnityEngine;

[SerializeWithLevel]
public class ChildTransformSerialize : MonoBehaviour
{
    [SerializeFieldWithLevel(101, false)]
    #region position
    public Vector3 localPosition { get { return transform.localPosition; } set { transform.localPosition = value; } }
    #endregion
    [SerializeFieldWithLevel(102, false)]
    #region rotation
    public Quaternion localRotation { get { return transform.localRotation; } set { transform.localRotation = value; } }
    #endregion
    public bool resetScale;
    /// <summary>
    /// With resetScale set, reading scale first resets the local scale to one, so one is the value
    /// that gets read.
    /// </summary>
    [SerializeFieldWithLevel(3, false)]
    #region scale
    public Vector3 scale { get { if(resetScale) transform.localScale = Vector3.one; return transform.localScale; } set { transform.localScale = value; } }
    #endregion
}
