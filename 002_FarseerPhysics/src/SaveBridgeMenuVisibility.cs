/*
 * Shows the save-bridge menu only when the bridge controller's current save data has at least one
 * link, rechecked on every service change.
 */
using System.Collections;
using TordeRel;

public class SaveBridgeMenuVisibility : Visibility
{
	private BridgeController bridgeController;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(out bridgeController));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		SetVisible(bridgeController.GetBridgeSaveData().links.Count > 0);
	}
}
