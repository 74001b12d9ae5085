/*
 * Shows one of the selected level's signs on a UI image. The sign is picked by id from the
 * level-signs service and tinted with onColor when it is on, or with the fainter offColor when it
 * is off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using TordeRel;

public class LevelSign : InitializationBehaviour {
	[Range(0,10)]
	public int id;
	/// <summary>
	/// Color takes components in 0 to 1, so the byte values below are divided by 255.
	/// </summary>
	public Color offColor = new Color(200f / 255f, 206f / 255f, 207f / 255f, 80f / 255f);
	public Color onColor = new Color(200f / 255f, 206f / 255f, 207f / 255f, 255f / 255f);

	PortalLevelSigns pls;
	Image img;

	protected override IEnumerable AwakeEx() {
		yield return WaitAll (base.AwakeEx (), GetService (ref pls));
		img = GetComponent<Image> ();
	}
	protected override void OnServiceChanged() {
		base.OnServiceChanged ();
		PortalSigns.LevelSign ls = pls.GetSign (id);

		// When the id has no entry or the entry has no sign asset, the image is left unchanged.
		if (ls == null || ls.sign == null) {
			return;
		}
		img.sprite = ls.sign.sprite;
		img.color = ls.on ? onColor : offColor;
	}
}
