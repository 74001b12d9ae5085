/*
 * Gives each named mesh in the inspector list its own copy, created the first time it is asked for
 * and looked up by name. The lookup dictionary is built once, either after the base awake sequence
 * or on the first GetMesh call, whichever happens first. On destroy, each copy that was created is
 * destroyed.
 */
using TordeRel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Portal2DEntityMeshPropertyManager : InitializationBehaviour
{
	public List<MeshInstance> meshes = new List<MeshInstance>();

	private Dictionary<string, MeshInstance> mapping;
	private bool initialized;

	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();
		Initialize();
	}

	private void Initialize()
	{
		if (initialized)
		{
			return;
		}

		initialized = true;

		mapping = new Dictionary<string, MeshInstance>(meshes.Count);
		for (int i = 0; i < meshes.Count; i++)
		{
			var meshInstance = meshes[i];
			// Dictionary.Add throws if two entries share a name, so names in the list must be
			// unique.
			mapping.Add(meshInstance.name, meshInstance);
		}
	}

	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();

		for (int i = 0; i < meshes.Count; i++)
		{
			var meshInstance = meshes[i];
			meshInstance.DestroyInstance();
		}
	}

	public Mesh GetMesh(string name)
	{
		Initialize();

		if (mapping.TryGetValue(name, out var instance))
		{
			return instance.meshInstance;
		}

		// An unknown name logs an error against this component and returns null.
		Debug.LogError("Mesh mapping not found: " + name, this);
		return null;
	}
}

[System.Serializable]
public class MeshInstance
{
	public string name;
	public Mesh meshToSet;
	private Mesh _meshInstance;

	public Mesh meshInstance
	{
		get
		{
			if (_meshInstance == null)
			{
				// The first access creates the copy of meshToSet; later accesses return that same
				// copy.
				_meshInstance = UnityEngine.Object.Instantiate(meshToSet);
			}

			return _meshInstance;
		}
	}

	public void DestroyInstance()
	{
		if (_meshInstance == null)
		{
			return;
		}

		UnityEngine.Object.Destroy(_meshInstance);
	}
}
