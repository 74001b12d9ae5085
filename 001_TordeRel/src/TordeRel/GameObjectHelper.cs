using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TordeRel
{
	public static class GameObjectHelper
	{
		// Position, rotation and scale are local to the parent. The activation type decides whether the
		// instance ends up active; OnlyIfPrefabIsActive keeps the prefab's own state.
		public static GameObject Instantiate(this GameObject original, Transform parent = null, Vector3? position = null, Quaternion? rotation = null, Vector3? scale = null, string name = null, ActivationType activationType = ActivationType.OnlyIfPrefabIsActive)
		{
			var instance = Object.Instantiate(original, parent, false);
			instance.name = name ?? GetInstanceName(original);
			if (position.HasValue)
				instance.transform.localPosition = position.Value;
			if (rotation.HasValue)
				instance.transform.localRotation = rotation.Value;
			if (scale.HasValue)
				instance.transform.localScale = scale.Value;
			if (activationType == ActivationType.AlwaysActivate)
				instance.SetActive(true);
			else if (activationType == ActivationType.AlwaysDeactivate)
				instance.SetActive(false);
			return instance;
		}

		// The bracketed name tells an instance from its prefab, so a lookup by name finds the instance.
		public static string GetInstanceName(string baseName)
		{
			return "[" + baseName + "]";
		}

		public static string GetInstanceName(GameObject prefab)
		{
			return GetInstanceName(prefab.name);
		}

		public static void Destroy(GameObject gameObject)
		{
			Object.Destroy(gameObject);
		}

		public static IEnumerable<T> FindComponentsRecursive<T>(GameObject root, bool includeInactive)
		{
			return root.GetComponentsInChildren<Component>(includeInactive).OfType<T>();
		}
	}
}
