/*
 * Stores the expected hash for each level name and compares a computed hash against it.
 * CheckLevelHash decides by the first entry with a matching name, so later duplicates are never
 * checked, and an unknown name gives NotDefined.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelHashes : ScriptableObject
{
	[Serializable]
	public struct LevelHashesContainer
	{
		public string levelName;
		public int hash;
	}

	public enum HashCheckResult
	{
		Ok,
		NoMatch,
		NotDefined
	}

	public List<LevelHashesContainer> levelHashes = new List<LevelHashesContainer>();

	public HashCheckResult CheckLevelHash(string levelName, int hash)
	{
		for (int i = 0; i < levelHashes.Count; i++)
		{
			LevelHashesContainer container = levelHashes[i];
			if (container.levelName == levelName)
			{
				if (container.hash == hash)
				{
					return HashCheckResult.Ok;
				}
				else
				{
					return HashCheckResult.NoMatch;
				}
			}
		}

		return HashCheckResult.NotDefined;
	}
}
