/*
 * Button that loads the injected savegame slot's stored bridge into the bridge controller when
 * clicked.
 */
using System.Collections;
using TordeRel;

public class LoadBridgeSavegameButton : CSButton
{
	private LevelBridgeSavegame bridgeSavegame;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(out bridgeSavegame));
	}

	protected override void OnClicked()
	{
		bridgeSavegame.LoadBridge();
	}
}
