/*
 * Fills a UI image in proportion to the selected level's id out of levelCount.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using TordeRel;

public class LevelProgressLine: InitializationBehaviour {
	public int levelCount = 60;

	IBinding<TargetInfo> selectedLevelTarget;
	Image img;

	protected override IEnumerable AwakeEx() {
		yield return WaitAll (base.AwakeEx (), GetService (ref selectedLevelTarget));
		img = GetComponent<Image> ();
	}
	protected override void OnServiceChanged() {
		if (selectedLevelTarget.Data != null) {
			// The float cast avoids integer division: id 15 with 60 levels gives a fill of 0.25.
			img.fillAmount = (float)selectedLevelTarget.Data.id / levelCount;
		}
	}
}
