/*
 * A simulated in-app store backend driven by inspector fields. Initialize fills each product's
 * info from productInfos or from defaults, and can mark non-consumables as already bought. It then
 * reports success and fires the product-info event after a delay. Purchase waits delayPurchase and
 * then fires either failure or success plus validation through InAppStore. A failed product, or a
 * product named in askForConfirmationCodeForProductAtStart, can then be bought through the SMS
 * interface by applying CORRECT_CODE.
 */
using UnityEngine;
using System;
using System.Collections;

namespace TordeRel.InAppStore
{

public class DebugInAppStoreImplementation : MonoBehaviour, IInAppStoreImplementation, IInAppStoreImplementationWithSMS
{
    protected InAppStore _store;
	public InAppStoreImplementationFeatures features = new InAppStoreImplementationFeatures();
	
	/// <summary>
	/// Entries are matched to store products by position: entry 0 goes to the first product, and so
	/// on.
	/// </summary>
	public InAppStoreProductInfo[] productInfos;
	public float delayPurchase = 1.0f;
	public float delayProductListReceived = 1.0f;
	public bool failOnInitialize;
	public bool alwaysFailOnPurchase;
    public string askForConfirmationCodeForProductAtStart;
	public bool askForConfirmationCodeAfterFailedPurchase;
	public bool allNoneConsumablesAlreadyPurchased;
    /// <summary>
    /// Set by a failed purchase and cleared when Purchase is called, so only the most recent
    /// failure can be confirmed by code.
    /// </summary>
    private InAppStoreProduct _productLastFailed;

    private const string DEBUG_IMPLEMENTATION_ID = "Debug";
    private const string CORRECT_CODE = "123"; // SMSStore

	public string GetImplementationID ()
	{
		return DEBUG_IMPLEMENTATION_ID;
	}
	
	public void Initialize (InAppStore store)
	{
        _store = store;
        _productLastFailed = null;
        if (alwaysFailOnPurchase)
        {
            Debug.LogWarning("The debug in-app-store implementation will always fail on purchase.");
        }
        
        // The early return skips product setup and the success event, so products keep whatever
        // info they already had.
        if (failOnInitialize)
        {
            if (InAppStore.OnInitialize_Failure != null)
            {
                InAppStore.OnInitialize_Failure("Debug Initialize set to FAILURE");
            }
            return;
        }
		
		int index = 0;
		bool hasInfo = false;
		
		InAppStoreProduct[] products = _store.products;

		foreach (InAppStoreProduct iter in products)
		{
			iter.purchased = false;
			
			// product info
			if (index < productInfos.Length)
			{
				iter.info = productInfos[index];
				hasInfo = true;
			}
			else
			{
				iter.info = new InAppStoreProductInfo();
				hasInfo = false;
			}
			
			// price
			if (this.features.canRetrieveProductPrice) 
			{
				if (!hasInfo)
				{
					iter.info.price = 1.0;
					iter.info.currencySymbol = "€";
					iter.info.currencyCode = "EUR";
					iter.info.formattedPrice = "€1";
				}
			}
			else
			{
				iter.info.price = 0.0;
				iter.info.currencySymbol = "???";
				iter.info.currencyCode = "???";
				iter.info.formattedPrice = "???";
			}
			
			// name
			if (this.features.canRetrieveProductNameAndDescription)
			{
				if (!hasInfo)
				{
                    iter.info.title = "DebugTitle: " + iter.productID;
                    iter.info.description = "DebugDescription: " + iter.productID;
				}
			}
			else
			{
                iter.info.title = "???: " + iter.productID;
                iter.info.description = "???: " + iter.productID;
			}
			
			// virtual currency amount
			if (this.features.canRetrieveVirtualCurrencyAmount)
			{
				if (!hasInfo)
				{
					iter.info.amount = 99;
				}
			}
			
			// none consumables -> set them to purchased if wanted
			if ((allNoneConsumablesAlreadyPurchased) && (!iter.consumable))
			{
				iter.purchased = true;
				
				// token
				string token = "debugToken:" + iter.productID;
                InAppStorePurchaseInfo purchaseInfo = new InAppStorePurchaseInfo();
                purchaseInfo.token = token;
                purchaseInfo.orderID = "12345";
                purchaseInfo.restoredPurchase = true;

                InAppStore.FireProductPurchaseSucceeded(iter, purchaseInfo);
                InAppStore.FireProductPurchaseValidationSucceeded(iter, purchaseInfo);
			}
			
			index++;
		}	
		
		// product info changed event
		StartCoroutine(this.CallOnProductInfoObtain_SuccessDelayed());
		
		// success
		if (InAppStore.OnInitialize_Success != null)
		{
			InAppStore.OnInitialize_Success();
		}	
	}
	
    /// <summary>
    /// If delayProductListReceived is 0 or less, nothing is awaited. StartCoroutine then runs this
    /// body immediately, so the product-info event fires before OnInitialize_Success instead of
    /// after it.
    /// </summary>
    private IEnumerator CallOnProductInfoObtain_SuccessDelayed()
    {
      	if (this.delayProductListReceived > 0.0f)
		{
			yield return new WaitForSeconds(this.delayProductListReceived);
		}

		InAppStore.OnProductInfoObtain_Success();

        yield return null;
    }
	
	public void DeInitialize()
	{
	}
	
	/// <summary>
	/// A non-consumable that is already purchased returns without firing any event.
	/// </summary>
	public void Purchase (InAppStoreProduct product)
	{

		Debug.Log("Purchase: " + product.productID);

		_productLastFailed = null;

        if ((product.purchased) && (!product.consumable))
        {
			// already purchased
            return;
        }
		
		StartCoroutine(this.AsyncPurchase(product));
	}
	
	private IEnumerator AsyncPurchase (InAppStoreProduct product)
	{
		// Unity resumes the coroutine after delayPurchase seconds of scaled game time.
		yield return new WaitForSeconds(this.delayPurchase);
		
		// receipt
		string token = "debugreceiptstring";

        // Remembering the product is what lets ShouldAskForConfirmationCode offer it when
        // askForConfirmationCodeAfterFailedPurchase is set.
        if (alwaysFailOnPurchase)
        {
            _productLastFailed = product;
            InAppStore.FireProductPurchaseFailed(product, token);
        }
        else
        {
			// success
			
            // token
            InAppStorePurchaseInfo purchaseInfo = new InAppStorePurchaseInfo();
            purchaseInfo.token = token;
			purchaseInfo.orderID = "12345";
            purchaseInfo.restoredPurchase = false;

            InAppStore.FireProductPurchaseSucceeded(product, purchaseInfo);
            InAppStore.FireProductPurchaseValidationSucceeded(product, purchaseInfo);
        }
	}
	
	public void ShowGeneralTermsAndConditions()
	{
		if (this.features.supportsShowGeneralTermsAndConditions)
		{
			Application.OpenURL("http://en.wikipedia.org/wiki/GTC");
		}		
	}
	
	public void RestoreTransactions()
	{
		// debug-sample: nothing
	}
	
	public void UpdateProductInfos()
	{
		if (this.features.canUpdateProductInfo)
		{
			if (InAppStore.OnProductInfoUpdate_Success != null)
			{
				InAppStore.OnProductInfoUpdate_Success();
			}
		}
	}

	public InAppStoreImplementationFeatures GetSupportedFeatures ()
	{
		return features;
	}

	#region IInAppStoreImplementationWithSMS implementation

	/// <summary>
	/// The last failed product takes priority, but only if
	/// askForConfirmationCodeAfterFailedPurchase is set. Otherwise the product named at start is
	/// looked up, and null means no code is requested.
	/// </summary>
	InAppStoreProduct IInAppStoreImplementationWithSMS.ShouldAskForConfirmationCode ()
	{
		if ((_productLastFailed != null) && (askForConfirmationCodeAfterFailedPurchase))
		{
			return _productLastFailed;
		}

		if (!String.IsNullOrEmpty(askForConfirmationCodeForProductAtStart))
		{			
			return InAppStore.GetProduct(askForConfirmationCodeForProductAtStart);
		}
		
		return null;
	}
    
    /// <summary>
    /// A wrong code yields null. A correct code yields the product currently awaiting confirmation,
    /// which is also null when none is.
    /// </summary>
    private InAppStoreProduct _ApplyConfirmationCode(string code)
    {
        if (code != DebugInAppStoreImplementation.CORRECT_CODE)
        {
            return null;
        }
    
        InAppStoreProduct product = ((IInAppStoreImplementationWithSMS)this).ShouldAskForConfirmationCode();
        
        return product;
    }
	
	/// <summary>
	/// On a match, the product is reported purchased and validated with a purchase info that holds
	/// no token or order ID.
	/// </summary>
	InAppStoreProduct IInAppStoreImplementationWithSMS.ApplyConfirmationCode(string code)
	{
        InAppStoreProduct product = _ApplyConfirmationCode(code);

        if (product != null)
        {
            InAppStorePurchaseInfo purchaseInfo = new InAppStorePurchaseInfo();
            purchaseInfo.restoredPurchase = false;

            InAppStore.FireProductPurchaseSucceeded(product, purchaseInfo);
            InAppStore.FireProductPurchaseValidationSucceeded(product, purchaseInfo);
		    return product;
        }
        
        return product;
	}

    #endregion
}

}
