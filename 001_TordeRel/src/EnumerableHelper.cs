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

	// Sorts in place and keeps the order of elements that compare equal.
	public static void StableBubbleSort<T>(this List<T> list, Func<T, T, int> comparer)
	{
		for (int end = list.Count - 1; end > 0; end--)
		{
			bool swapped = false;
			for (int i = 0; i < end; i++)
			{
				if (comparer(list[i], list[i + 1]) > 0)
				{
					var tmp = list[i];
					list[i] = list[i + 1];
					list[i + 1] = tmp;
					swapped = true;
				}
			}
			if (!swapped)
				return;
		}
	}
}
