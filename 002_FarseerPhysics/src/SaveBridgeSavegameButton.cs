/*
 * Button that stores the bridge controller's current bridge into the injected savegame slot when
 * clicked.
 */
using System.Collections;
using TordeRel;

public class SaveBridgeSavegameButton : CSButton
{
	private LevelBridgeSavegame bridgeSavegame;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(out bridgeSavegame));
	}

	protected override void OnClicked()
	{
		bridgeSavegame.SaveBridge();
	}
}
