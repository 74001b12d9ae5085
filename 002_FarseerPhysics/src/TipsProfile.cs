/*
 * Records which tip names are unlocked in the player profile's serialized tip data, taken once the
 * Profile service resolves in AwakeEx, and answers unlock queries against it. Unlocking skips
 * names already present, so repeated unlocks add nothing.
 */
using TordeRel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TipsProfile : SingletonInitializationBehaviour<TipsProfile>
{
	private SerializedTips serializedTips;
	
	private Profile profile;

	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(
			base.AwakeEx(),
			GetService(ref profile));
		
		serializedTips = profile.serializedProfile.serializedTips;
	}
	
	public bool IsTipUnlocked(string tipID)
	{
		return serializedTips.unlockedTips.Contains(tipID);
	}

	public void UnlockTip(string tipID)
	{
		if (!IsTipUnlocked(tipID)) {
			serializedTips.unlockedTips.Add(tipID);
		}
	}

	public void LockTip(string tipID)
	{
		serializedTips.unlockedTips.Remove(tipID);
	}

	public bool IsAnyTipUnlocked(List<string> tips)
	{
		return GetUnlockedTipsCount(tips) > 0;
	}

	public int GetUnlockedTipsCount(List<string> tips)
	{
		// Returns 0 when either list is missing or empty.
		if (serializedTips.unlockedTips == null || tips == null ||
		    serializedTips.unlockedTips.Count == 0 || tips.Count == 0) {
			return 0;
		}

		// Intersect yields the distinct shared names; for example, unlocked A, C, X against tips
		// A, B, C gives 2.
		return serializedTips.unlockedTips.Intersect(tips).ToList().Count;
	}
}
