/*
 * A store backend that does nothing: purchases and restores only log a warning, no store events
 * ever fire, and it reports only that transactions are not restored automatically and that names
 * cannot be retrieved.
 */
using UnityEngine;

namespace TordeRel.InAppStore
{
	
public class DisabledInAppStoreImplementation : IInAppStoreImplementation
{
	private const string DISABLED_IMPLEMENTATION_ID = "Disabled";

	public string GetImplementationID ()
	{
		return DISABLED_IMPLEMENTATION_ID;
	}

	public void Initialize (InAppStore store)
	{
	}

	public void DeInitialize ()
	{
	}

	public void Purchase (InAppStoreProduct product)
	{
		Debug.LogWarning("You are trying to buy a product, but your InAppStore is marked as disabled");
	}

	public void RestoreTransactions ()
	{
		Debug.LogWarning("You are trying to restore your transactions, but your InAppStore is marked as disabled");
	}

	public void UpdateProductInfos ()
	{
	}

	public void ShowGeneralTermsAndConditions ()
	{
	}

	public InAppStoreImplementationFeatures GetSupportedFeatures ()
	{
		// Only these two feature flags are set explicitly; every other feature keeps its default.
		return new InAppStoreImplementationFeatures()
		{
			automaticallyRestoresTransactions = false,
			
			canRetrieveProductNameAndDescription = false
		};
	}
    
    // SMSStore
    public void PollBroadcastMessages()
    {
        // nothing here
    }
}

}
