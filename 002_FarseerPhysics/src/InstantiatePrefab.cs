using TordeRel;
using UnityEngine;

/// <summary>
/// Creates one child instance of the prefab when enabled and destroys it with this object.
/// </summary>
public class InstantiatePrefab : InitializationBehaviour
{
  [SerializeField]
  private GameObject prefab;
  private GameObject instance;

  protected override void OnEnableEx()
  {
    base.OnEnableEx();

    if (this.prefab != null && this.instance == null)
    {
      // The instance is created on the first enable and kept across later enables.
      this.instance = GameObjectHelper.Instantiate(this.prefab, this.transform, activationType: ActivationType.AlwaysActivate);
    }
  }

  protected override void OnDestroyEx()
  {
    base.OnDestroyEx();

    if (this.instance != null)
    {
      Object.DestroyImmediate(this.instance);
      this.instance = null;
    }
  }
}
