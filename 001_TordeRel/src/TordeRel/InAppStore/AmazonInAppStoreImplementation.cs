/*
 * A placeholder in-app store backend: every interface member is implemented explicitly and does
 * nothing, and its features are all default values.
 */
using UnityEngine;
using TordeRel;

namespace TordeRel.InAppStore
{
public class AmazonInAppStoreImplementation : MonoBehaviour, IInAppStoreImplementation
{
	void IInAppStoreImplementation.Initialize(InAppStore store)
	{
		
	}
	
	void IInAppStoreImplementation.DeInitialize()
	{
	}
	
	string IInAppStoreImplementation.GetImplementationID ()
	{
		// Unlike the other backends, this one returns no implementation ID.
		return null;
	}
	
	InAppStoreImplementationFeatures IInAppStoreImplementation.GetSupportedFeatures ()
	{
		return new InAppStoreImplementationFeatures();
	}
	
	void IInAppStoreImplementation.Purchase (InAppStoreProduct product)
	{
		
	}

   	void IInAppStoreImplementation.RestoreTransactions()
	{
		
	}

   	void IInAppStoreImplementation.ShowGeneralTermsAndConditions()
	{
		
	}
	
	void IInAppStoreImplementation.UpdateProductInfos()
	{
	}
}

}
