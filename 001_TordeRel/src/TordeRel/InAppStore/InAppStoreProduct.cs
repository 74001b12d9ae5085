/*
 * Data types of the in-app store: configured products with the info read from the store, purchase
 * details, the features an implementation supports, and VAT settings that turn a store price into
 * net revenue. InAppStore fills netRevenue through TaxSettings and sets purchased for products
 * that are not consumable.
 */
using System;
using System.Collections.Generic;

namespace TordeRel.InAppStore
{
	[Serializable]
	public class InAppStoreProduct
	{
		public string productID;
		public bool consumable;
		// Store-specific product ids by implementation id.
		public Dictionary<string, string> implementationID = new Dictionary<string, string>();
		public bool purchased;
		public InAppStoreProductInfo info;
	}

	[Serializable]
	public class InAppStoreProductInfo
	{
		public string title;
		public string description;
		public string formattedPrice;
		public string currencyCode;
		public string currencySymbol;
		public double price;
		public int amount;
		// Price without taxes, in currency units.
		public double netRevenue;
	}

	public class InAppStorePurchaseInfo
	{
		public string orderID;
		public string token;
		public string receipt;
		public string signature;
		public bool restoredPurchase;
	}

	public class InAppStoreImplementationFeatures
	{
		public bool automaticallyRestoresTransactions;
		public bool canRetrieveProductNameAndDescription;
		public bool canRetrieveProductPrice;
		public bool canRetrieveProductPriceCurrencyCode;
		public bool canRetrieveVirtualCurrencyAmount;
		public bool canUpdateProductInfo;
		public bool canFirePurchseFailedEvent;
		public bool supportsSMSInterface;
		public bool supportsShowGeneralTermsAndConditions;
	}

	public class TaxSettings
	{
		/// <summary>
		/// A percent, not a fraction: 20 means 20%.
		/// </summary>
		private float vatPercent;

		// Store prices of an EU seller include the VAT.
		public static TaxSettings CreateTaxSettingsForEUSeller(float vatPercent)
		{
			return new TaxSettings() { vatPercent = vatPercent };
		}

		public double GetNetRevenue(double grossPrice)
		{
			// Takes out the VAT already included in the price. At 20%, a gross price of 12.0 gives
			// 12.0 / 1.2 = 10.0, and at 0% the price comes back unchanged.
			return grossPrice / (1.0 + vatPercent / 100.0);
		}
	}
}
