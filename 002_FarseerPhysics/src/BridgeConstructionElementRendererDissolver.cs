/*
 * Drives one shader float on this object's material from the progress of the nearest dissolver
 * found up the hierarchy. Each dissolveStep switches the mapping to a material instance and writes
 * the value. Enabling or disabling writes 0 and asks for the shared material again.
 */
using UnityEngine;

/// <summary>
///  Changes entity's material properties based on BridgeConstructionElementDissolver's dissolveValue
/// </summary>
public class BridgeConstructionElementRendererDissolver : MonoBehaviour
{
	public string materialMapping = "main";
	public string shaderPropertyName = "_Dissolve";

	Portal2DEntityMaterialPropertyManager materialManager;
	BridgeConstructionElementDissolver entityDissolver;

	void Awake()
	{
		// Both components are looked up once; GetComponentInParent also searches this object
		// itself.
		materialManager = GetComponent<Portal2DEntityMaterialPropertyManager>();
		entityDissolver = GetComponentInParent<BridgeConstructionElementDissolver>();
	}

	void OnEnable()
	{
		entityDissolver.dissolveStep += EntityDissolver_dissolveStep;
		ResetDissolve();
	}

	void OnDisable()
	{
		entityDissolver.dissolveStep -= EntityDissolver_dissolveStep;
		ResetDissolve();
	}
	
	void ResetDissolve()
	{
		materialManager.GetMaterialInstance(materialMapping).SetFloat(shaderPropertyName, 0);
		materialManager.RequestSharedMaterialSet(materialMapping, this);
	}

	void EntityDissolver_dissolveStep(float dissolveValue)
	{
		materialManager.RequestMaterialInstanceSet(materialMapping, this);
		materialManager.GetMaterialInstance(materialMapping).SetFloat(shaderPropertyName, dissolveValue);
	}
}
