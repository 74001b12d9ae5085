using System.Collections;
using TordeRel;
using TordeRel.GamersNetwork;

/// <summary>
/// Button that logs in to GamersNetwork.
/// </summary>
public class GamersNetworkLogInButton : CSButton
{
	private GamersNetworkInitializer gamersNetworkInitializer;

	protected override IEnumerable AwakeEx()
	{
		// Waits for the initializer service so OnClicked has a reference.
		return WaitAll(base.AwakeEx(), GetService(out gamersNetworkInitializer));
	}

	protected override void OnClicked()
	{
		gamersNetworkInitializer.OnGamersNetworkButtonClicked();
		GamersNetwork.Initialize();
	}
}
