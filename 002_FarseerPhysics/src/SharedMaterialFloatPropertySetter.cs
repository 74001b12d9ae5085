/*
 * Writes one float to the renderer's shared material every frame, in edit mode too, so every
 * object using that material sees the value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SharedMaterialFloatPropertySetter : MonoBehaviour
{
    [UnityEngine.Serialization.FormerlySerializedAs("name")]
    public string propertyName;
    public float value;

    [UnityEngine.Serialization.FormerlySerializedAs("renderer")]
    public Renderer _renderer;

    void Update()
    {
        _renderer.sharedMaterial.SetFloat(propertyName, value);
    }
}
