/*
 * Store back-end contracts: the main implementation interface, an optional SMS confirmation-code
 * interface, a price-string analyser that returns price and currency symbol through out
 * parameters, and purchase error strings.
 */
namespace TordeRel.InAppStore
{
	public interface IInAppStoreImplementation
	{
		void Initialize(InAppStore store);
		void DeInitialize();
		void Purchase(InAppStoreProduct product);
		void RestoreTransactions();
		void UpdateProductInfos();
		void ShowGeneralTermsAndConditions();
		InAppStoreImplementationFeatures GetSupportedFeatures();
		string GetImplementationID();
	}

	public interface IInAppStoreImplementationWithSMS
	{
		InAppStoreProduct ShouldAskForConfirmationCode();
		InAppStoreProduct ApplyConfirmationCode(string code);
	}

	public interface IProductInfoPriceAnalyser
	{
		void Analyse(string formattedPrice, out double price, out string currencySymbol);
	}

	public static class InAppStore_StoreKit_PurchaseErrors
	{
		/// <summary>
		/// Declared const, so these can be used as switch case labels.
		/// </summary>
		public const string PURCHASE_FAILED = "PurchaseFailed";
		public const string CANCELED_BY_USER = "CanceledByUser";
	}
}
