using UnityEngine;

namespace TordeRel
{
	public static class StaticBatchingUtilityExtensions
	{
		// Combines every object with the tag into static batches.
		public static void CombineEntireScene(string tag)
		{
			var objects = GameObject.FindGameObjectsWithTag(tag);
			if (objects.Length > 0)
				StaticBatchingUtility.Combine(objects, null);
		}
	}
}
