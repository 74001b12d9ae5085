/*
 * Switches this entity's materials between normal and portal-clipped rendering as the parent's
 * clone appears and goes away. When a clone is created, it requests per-entity material instances
 * and writes a clip plane from the portal on this entity's side: the master uses the given portal,
 * any other entity uses its partner. Otherwise it requests shared materials and turns clipping off
 * on any instance that exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class Portal2DEntityRendererClipper : MonoBehaviour
{
	public List<string> materialMappings = new List<string>() { "main" };

	private Portal2DEntity entity;
	private Portal2DEntityParent entityParent;
	private Portal2DEntityMaterialPropertyManager materialManager;

	private bool isInitialized;

	private void Initialize()
	{
		isInitialized = true;

		entity = GetComponent<Portal2DEntity>();
		entityParent = GetComponentInParent<Portal2DEntityParent>();
		materialManager = GetComponentInParent<Portal2DEntityMaterialPropertyManager>();
	}

	private void OnEnable()
	{
		if (!isInitialized)
		{
			Initialize();
		}

		entityParent.OnCloneCreated += SetClipPlane;
		entityParent.OnCloneDeactivated += SetNormalShader;

		// Starts unclipped on enable and ends unclipped on disable.
		SetNormalShader(null);
	}

	private void OnDisable()
	{
		entityParent.OnCloneCreated -= SetClipPlane;
		entityParent.OnCloneDeactivated -= SetNormalShader;

		SetNormalShader(null);
	}

	public void SetClipPlane(Portal2D portal)
	{
		Vector3 pos, planeNormal;

		if (entity.isMaster)
		{
			portal.GetClipPlane(out pos, out planeNormal);
		}
		else
		{
			portal.FindPartnerPortal().GetClipPlane(out pos, out planeNormal);
		}

		SetClipPlane(pos, planeNormal);
	}

	public void SetNormalShader(Portal2D portal)
	{
		for (int i = 0; i < materialMappings.Count; ++i)
		{
			var materialName = materialMappings[i];
			materialManager.RequestSharedMaterialSet(materialName, this);

			if (materialManager.HasMaterialInstance(materialName))
			{
				var material = materialManager.GetMaterialInstance(materialName);
				material.SetFloat("_UseClipPlane", 0);
			}
		}
	}

	public void SetClipPlane(Vector3 pos, Vector3 planeNormal, float offset = 0.0f)
	{
		for (int i = 0; i < materialMappings.Count; ++i)
		{
			var materialName = materialMappings[i];
			materialManager.RequestMaterialInstanceSet(materialName, this);

			var material = materialManager.GetMaterialInstance(materialName);
			material.SetFloat("_UseClipPlane", 1);

			// Normalizing the normal makes w the signed distance term.
			var normal = planeNormal.normalized;
			var vector4 = GetPlaneVector(normal, pos, offset);

			material.SetVector("_ClipPlane", vector4);
		}
	}

	private Vector4 GetPlaneVector(Vector3 normal, Vector3 pos, float offset)
	{
		// Encodes the plane as (n, -n·p - offset), e.g. normal (1,0,0), pos (2,0,0) and offset 0
		// give (1,0,0,-2), which is zero for points with x = 2.
		return new Vector4(normal.x, normal.y, normal.z, -Vector3.Dot(normal, pos) - offset);
	}
}
