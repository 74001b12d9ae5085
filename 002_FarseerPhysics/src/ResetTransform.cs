/*
 * Resizes the object so its world scale matches scale. This runs on enable when inEnable is set,
 * and after its level data is deserialized.
 */
using UnityEngine;


[SerializeWithLevelAttribute, ExecuteInEditMode]
public class ResetTransform : MonoBehaviour, ILevelDeserializationListener
{
    public bool inEnable = false;

    [SerializeFieldWithLevel(0, false)]
    public Vector3 scale = Vector3.one;

    private void OnEnable()
    {
        if (inEnable)
        {
            UpdateScale();
        }
    }

    public void OnLevelDeserialized()
    {
    }

    void ILevelDeserializationListener.OnObjectDeserialized()
    {
        this.UpdateScale();
    }

    private void UpdateScale()
    {
        if (this.scale != Vector3.zero)
        {
            // Divides each target axis by the current world scale and multiplies local scale by
            // the result. For example, lossy (2,2,2), local (1,1,1) and target (1,1,1) give local
            // (0.5,0.5,0.5).
            this.transform.localScale = Vector3.Scale(
                new Vector3(this.scale.x / this.transform.lossyScale.x, 
                            this.scale.y / this.transform.lossyScale.y, 
                            this.scale.z / this.transform.lossyScale.z), 
                this.transform.localScale
            );
        }
    }
}
