/*
 * Chooses which gamers network implementation component on the same game object to register. The
 * debug implementation is used when useDebugImplementation is set, or when running in the editor
 * unless disableDebugImplementation is set; otherwise the Steam component is used. If the chosen
 * component is missing, it logs an error and returns NotAvailable instead of Success.
 */
using UnityEngine;
using TordeRel.GamersNetwork;

public class GameGamersNetwork : GamersNetwork
{
	public enum AndroidGamersNetworkImplementation
	{
		GooglePlayGameServices,
		AmazonGameCircle,
	}

	public AndroidGamersNetworkImplementation androidImplementation;

	protected override GamersNetworkError _AddImplementations()
	{
		IGamersNetworkImplementation implementation = null;

		// useDebugImplementation forces the debug path even in a build, while
		// disableDebugImplementation only has an effect inside the editor.
		if (useDebugImplementation || (Application.isEditor && !disableDebugImplementation))
		{
			implementation = GetComponent<GamersNetworkImplementation_Debug>();
		}
		else
		{
            implementation = GetComponent<GamersNetworkImplementation_Steam>();
		}

		if (implementation != null)
		{
			AddImplementation(implementation);
			return GamersNetworkError.Success;
		}
		else
		{
			Debug.LogError("Implementation not found on game object!");

			return GamersNetworkError.NotAvailable;
		}
	}
}
