/*
 * Tiles the mesh material's texture by the parent's local scale times a factor, computed on enable
 * and reapplied each frame.
 */
using UnityEngine;

public class UpdateMaterialTiling_Test : MonoBehaviour
{
  public Vector2 factor;
  public Transform parent;
  Material material;
  Vector2 scale;

  void OnEnable()
  {
    material = GetComponent<MeshRenderer>().material;
    scale = parent.localScale;
    scale.x *= factor.x;
    scale.y *= factor.y;
  }

  void Update()
  {
    material.mainTextureScale = scale;
  }
}
