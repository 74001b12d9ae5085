using UnityEngine;
using System;
using FortumoPay;

namespace TordeRel.InAppStore
{
/// <summary>
/// Fortumo backend. Each product's implementationID entry under "Fortumo" holds the service id and
/// app secret, separated by the first space.
/// </summary>
public class FortumoInAppStoreImplementation : MonoBehaviour, IInAppStoreImplementation
{
	protected InAppStore _store;
	
	private const string FORTUMO_IMPLEMENTATION_ID = "Fortumo";

	/// <summary>
	/// Passed to EnablePaymentBroadcast in Initialize.
	/// </summary>
	public string FortumoPermissionName = "com.examplestudio.samplegame.PAYMENT_INFO_BROADCAST_PERMISSION";
	
	public void Initialize(InAppStore store)
	{
		this._store = store;
		
		// IMPORTANT:
		// if this is not called, we will not be able to receive results for payments broadcasted; however,
		// direct callbacks will still be called
		Fortumo.EnablePaymentBroadcast(FortumoPermissionName);
		
		// Update polls broadcasts only while this is true, and DeInitialize stops the polling.
		_isInitialized = true;
		
		// success
		if (InAppStore.OnInitialize_Success != null)
		{
			InAppStore.OnInitialize_Success();
		}	
	}

	protected bool _isInitialized;
	
	public void DeInitialize()
	{
		_isInitialized = false;
	}
	
	public void Purchase (InAppStoreProduct product)
	{
		// An owned non-consumable returns without any event or payment request.
		if ((product.purchased) && (!product.consumable))
        {
			// already purchased
            return;
        }
		
		PaymentRequest request = new PaymentRequest();
		// For an entry "svc sec", serviceId becomes "svc" and appSecret becomes "sec".
		request.serviceId = GetSubStringOfID(product.implementationID[FORTUMO_IMPLEMENTATION_ID], 1);
		request.appSecret = GetSubStringOfID(product.implementationID[FORTUMO_IMPLEMENTATION_ID], 2);
		request.productName = product.productID;
    	request.displayString = product.productID;
		request.consumable = product.consumable;
		
		Debug.Log("Fortumo: Purchase " 	+ request.displayString
										+ "    consumable: "	+ request.consumable);
		
		// No event is fired here. Success or failure comes later from _PollBroadcastMessages.
		Fortumo.MakePayment (request);
		
		// result will be sent through broadcast 
	}
	
	public void RestoreTransactions()
	{
		// only call this call-back when necessary - not in a routine fashion
		
		foreach (InAppStoreProduct iter in _store.products)
		{
			// Only non-consumables are queried, because consumables cannot be checked through
			// GetNonConsumablePaymentStatus.
			if (!iter.consumable)
			{
				// non-consumable
				MessageStatus status = Fortumo.GetNonConsumablePaymentStatus(
					GetSubStringOfID(iter.implementationID[FORTUMO_IMPLEMENTATION_ID], 1), GetSubStringOfID(iter.implementationID[FORTUMO_IMPLEMENTATION_ID], 2), iter.productID);
				
				// Restored items fire success only, without validation, and are not written to
				// PlayerPrefs here.
				if (status == MessageStatus.Billed)
				{
					InAppStorePurchaseInfo purchaseInfo = new InAppStorePurchaseInfo();
					purchaseInfo.restoredPurchase = true;
					InAppStore.FireProductPurchaseSucceeded(iter, purchaseInfo);
				}
			}
		}

		// Raised even when nothing was restored.
		if (InAppStore.OnRestoreTransactions_Success != null)
		{
			InAppStore.OnRestoreTransactions_Success();
		}
	}
	
	public void UpdateProductInfos()
	{
		// fortumo does not support prices; we can directly send the success event
		if (InAppStore.OnProductInfoUpdate_Success != null)
		{
			InAppStore.OnProductInfoUpdate_Success();
		}
	}
	
	public void ShowGeneralTermsAndConditions()
	{
	}
	
	public string GetImplementationID()
	{
		return FORTUMO_IMPLEMENTATION_ID;
	}
	
	public InAppStoreImplementationFeatures GetSupportedFeatures()
	{
		return new InAppStoreImplementationFeatures()
		{
			automaticallyRestoresTransactions = false,
			
			canRetrieveProductNameAndDescription = false,
			
			canRetrieveProductPrice = false
		};
	}

	public void Update()
	{
		if (_isInitialized)
		{
			_PollBroadcastMessages();
		}
	}
	
    private void _PollBroadcastMessages()
    {
        // NOTE: Catching result from broadcast is very important as it will return success of payment if users ends up in browser
        // after calling MakePayment
        long messageId = Fortumo.PullBroadcastMessageId();
        // -1 means no broadcast is waiting. At most one message is handled per frame.
        if (messageId > 0)
        {
			// we will get the response loaded, what we want since we checked a message queue entry
            Fortumo.QueryPaymentResponse(messageId,
                                         delegate (PaymentResponse response) {

											 if (response != null)
											 {
		                                         if (response.billingStatus == MessageStatus.Billed)
		                                         {
													// The implementation key is passed in so
													// _FortumoPurchase reads the same implementationID
													// entry that Purchase used.
													_FortumoPurchase(response,FORTUMO_IMPLEMENTATION_ID); // Abstract away native string
		                                         }
											 }
                                         });
        }
    }
    
    /// <summary>
    /// Matching is by serviceId alone, so if two products share a service, one payment fires the
    /// event for both.
    /// </summary>
    public void _FortumoPurchase(PaymentResponse response, string implID)
    {

		if (response != null)
		{
		    InAppStoreProduct[] products = InAppStore.GetProducts();
		    
		    foreach (InAppStoreProduct iter in products)
		    {
                // get-up with substring to get the first section of the implID
                int indexOfServiceId = iter.implementationID[implID].IndexOf(' ');

		    	if ((response.billingStatus == MessageStatus.Billed) &&(response.serviceId == iter.implementationID[implID].Substring(0,indexOfServiceId)))
		    	{

					// SAVE PURCHASE
					if (!iter.consumable)
					{
						// A non-consumable is stored under its productID as 1 and saved before the
						// events fire.
						PlayerPrefs.SetInt(iter.productID, 1);
						PlayerPrefs.Save();
					}

					// Purchase info is null on this path, unlike restore and the debug store.
					InAppStore.FireProductPurchaseSucceeded(iter, null);
					InAppStore.FireProductPurchaseValidationSucceeded(iter, null);
		    	}
		    	else if (response.billingStatus == MessageStatus.Failed && response.serviceId == iter.implementationID[implID].Substring(0,indexOfServiceId))
		    	{
		    		InAppStore.FireProductPurchaseFailed(iter, "Fortumo: purchase FAILURE");
		    	}
		    }
		}
    }
    
	/// <summary>
	/// Part 1 is the text before the first space, and part 2 is everything after it. "svc sec ret"
	/// gives "svc" and "sec ret". Any other part number returns null.
	/// </summary>
	private string GetSubStringOfID(string input, int part)
	{

		string returnString = null;

		int indexOfServiceId = input.IndexOf(' ');

		if (part == 1)
		{
			returnString = input.Substring(0,indexOfServiceId);
		}

		else if (part == 2)
		{
			returnString = input.Substring(indexOfServiceId + 1);
		}

		return returnString;

	}

}

}
