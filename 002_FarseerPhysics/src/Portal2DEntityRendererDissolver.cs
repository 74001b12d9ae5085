/*
 * Passes dissolve progress from a parent dissolver into a float on this object's material. Each
 * step switches to the per-entity material instance and writes the value. Enable and disable set
 * the value to zero on any existing instance and request the shared material again.
 */
using UnityEngine;

public class Portal2DEntityRendererDissolver : MonoBehaviour
{
    public string materialMapping = "main";
    public string shaderPropertyName = "_Dissolve";

    private Portal2DEntityMaterialPropertyManager materialManager;
    private Portal2DEntityDissolver entityDissolver;

    private void Awake()
    {
        // The material manager must be on this same object, while the dissolver may be on any
        // parent.
        materialManager = GetComponent<Portal2DEntityMaterialPropertyManager>();
        entityDissolver = GetComponentInParent<Portal2DEntityDissolver>();
    }

    private void OnEnable()
    {
        entityDissolver.dissolveStep += EntityDissolver_dissolveStep;

        ResetDissolve();
    }

    private void OnDisable()
    {
        entityDissolver.dissolveStep -= EntityDissolver_dissolveStep;

        ResetDissolve();
    }

    private void ResetDissolve()
    {
        if (materialManager.HasMaterialInstance(materialMapping))
        {
            materialManager.GetMaterialInstance(materialMapping)
                .SetFloat(shaderPropertyName, 0);
        }

        materialManager.RequestSharedMaterialSet(materialMapping, this);
    }

    private void EntityDissolver_dissolveStep(float dissolveValue)
    {
        materialManager.RequestMaterialInstanceSet(materialMapping, this);
        materialManager.GetMaterialInstance(materialMapping)
            .SetFloat(shaderPropertyName, dissolveValue);
    }
}
