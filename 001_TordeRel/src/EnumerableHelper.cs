using System;
using System.Collections.Generic;

public static class EnumerableHelper
{
	// Index of the first element matching the predicate, or -1.
	public static int IndexOf<T>(IEnumerable<T> source, Func<T, bool> predicate)
	{
		int index = 0;
		foreach (var element in source)
		{
			if (predicate(element))
				return index;
			index++;
		}
		return -1;
	}

	public static T TakeRandom<T>(this IList<T> list)
	{
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

}
