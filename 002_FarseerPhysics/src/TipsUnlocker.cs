/*
 * Whenever the statistics profile reports a change, walks every known tip and unlocks those whose
 * level threshold is met. Tips with no threshold entry are unlocked unconditionally, and no tip is
 * ever locked here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public class TipsUnlocker : TordeRel.InitializationBehaviour
{
	[Serializable]
	public struct TipUnlockLevel
	{
		public int level;
		public string tipname;
	}
	
	public List<TipUnlockLevel> tipUnlockThresholds = new List<TipUnlockLevel>();

	private TipsManager tipsManager;
	private StatisticsProfile statisticsProfile;

	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(
			base.AwakeEx(),
			GetService(ref statisticsProfile),
			GetService(ref tipsManager));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		if (HasChanged(statisticsProfile)) {
			var allTipsNames = tipsManager.GetAllTipsNames();
			for (int i = 0; i < allTipsNames.Count; ++i) {
				var tipName = allTipsNames[i];
				bool addedToThreshold = false;
				for (int j = 0; j < tipUnlockThresholds.Count; ++j) {
					var threshold = tipUnlockThresholds[j];
					// Only the first entry naming a tip counts. For example, an entry of level 3
					// for B keeps B locked at highest level 2 and unlocks it at 3.
					if (tipName == threshold.tipname) {
						addedToThreshold = true;
						if (threshold.level <= statisticsProfile.highestSucceededLevel) {
							tipsManager.UnlockTip(threshold.tipname);
						}
						break;
					}
				}

				if (!addedToThreshold) {
					tipsManager.UnlockTip(tipName);
				}
			}
		}
	}
}
