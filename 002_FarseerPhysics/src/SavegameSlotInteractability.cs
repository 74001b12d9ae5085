/*
 * Makes the Selectable on the same object interactable only while the injected savegame slot holds
 * a save.
 */
using System.Collections;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

public class SavegameSlotInteractability : InitializationBehaviour
{
	private LevelBridgeSavegame bridgeSavegame;
	private Selectable selectable;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(out bridgeSavegame));
		this.selectable = this.GetComponent<Selectable>();
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		// Without a Selectable component on this object, service changes leave nothing to update.
		if (this.selectable != null)
		{
			this.selectable.interactable = bridgeSavegame.HasSavegame();
		}
	}
}
