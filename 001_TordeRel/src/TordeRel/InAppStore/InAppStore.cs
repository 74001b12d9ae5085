/*
 * A single InAppStore stores itself as the static instance in Awake, and the static calls work
 * through it and its implementation. Without an instance they answer null or do nothing, except
 * Purchase, which reports a failure. Initialize shuts down any previous implementation and hooks
 * the product-info callbacks that mark info as obtained and apply tax settings. It then
 * initializes an implementation found on the same GameObject, or a disabled one. The
 * implementation reports through the static Action fields and the Fire methods; validated
 * purchases nobody listens for wait until GetAllSuccessfulProductPurchases collects them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TordeRel.InAppStore
{
	// Product catalogue and purchase flow; the store itself is reached through an IInAppStoreImplementation,
	// which reports back through the static callbacks and the Fire methods.
	public class InAppStore : MonoBehaviour
	{
		public class ProductPurchase
		{
			public InAppStoreProduct product;
			public InAppStorePurchaseInfo info;
		}

		/// <summary>
		/// These are plain delegate fields, not events, so code outside this class can invoke them
		/// directly; Initialize adds its own handlers to two of them.
		/// </summary>
		public static Action OnInitialize_Success;
		public static Action<string> OnInitialize_Failure;
		public static Action OnProductInfoObtain_Success;
		public static Action<string> OnProductInfoObtain_Failure;
		public static Action OnProductInfoUpdate_Success;
		public static Action OnRestoreTransactions_Success;

		public static event Action<InAppStoreProduct, InAppStorePurchaseInfo> OnProductPurchase_Success;
		public static event Action<InAppStoreProduct, string> OnProductPurchase_Failure;
		public static event Action<InAppStoreProduct, InAppStorePurchaseInfo> OnProductPurchaseValidationSucceeded;
		public static event Action<InAppStoreProduct, InAppStorePurchaseInfo> OnProductPurchaseValidationFailed;

		public InAppStoreProduct[] products = new InAppStoreProduct[0];
		public bool disabled;

		protected IInAppStoreImplementation _implementation;

		private static InAppStore _instance;
		private static TaxSettings _taxSettings;
		// Validated purchases nobody was listening for, handed out once by GetAllSuccessfulProductPurchases.
		private static readonly List<ProductPurchase> _unhandledPurchases = new List<ProductPurchase>();

		public static bool wasProductInfoObtained { get; private set; }

		private void Awake()
		{
			// The last InAppStore to wake becomes the instance.
			_instance = this;
		}

		private void OnDestroy()
		{
			// The instance is cleared only if it is still this store, so destroying an older store
			// does not unset a newer one.
			if (_instance == this)
			{
				_instance = null;
			}
		}

		public static void Initialize()
		{
			if (_instance == null)
			{
				Debug.LogError("No InAppStore to initialize");
				return;
			}

			// Runs before the new implementation is created, so a second Initialize shuts the old
			// one down first.
			DeInitialize();
			wasProductInfoObtained = false;
			// Removing before adding keeps exactly one subscription each, however often Initialize
			// runs.
			OnProductInfoObtain_Success -= ProductInfoObtained;
			OnProductInfoObtain_Success += ProductInfoObtained;
			OnProductInfoUpdate_Success -= ApplyTaxSettings;
			OnProductInfoUpdate_Success += ApplyTaxSettings;
			_instance._CreateImplementation();
		}

		// Uses an implementation on this object unless the store is disabled.
		protected virtual void _CreateImplementation()
		{
			// GetComponent with an interface type finds a component on this GameObject that
			// implements it; the disabled fallback means _implementation is set once this method
			// finishes.
			_implementation = disabled ? null : GetComponent<IInAppStoreImplementation>();
			if (_implementation == null)
			{
				_implementation = new DisabledInAppStoreImplementation();
			}
			_implementation.Initialize(this);
		}

		public static void DeInitialize()
		{
			if (_instance != null && _instance._implementation != null)
			{
				_instance._implementation.DeInitialize();
				_instance._implementation = null;
			}
		}

		private static void ProductInfoObtained()
		{
			wasProductInfoObtained = true;
			ApplyTaxSettings();
		}

		private static void ApplyTaxSettings()
		{
			// Without tax settings netRevenue is left as it is, and products without info are
			// skipped.
			InAppStoreProduct[] all = GetProducts();
			if (_taxSettings == null || all == null)
			{
				return;
			}
			foreach (InAppStoreProduct product in all)
			{
				if (product.info != null)
				{
					product.info.netRevenue = _taxSettings.GetNetRevenue(product.info.price);
				}
			}
		}

		/// <summary>
		/// The settings are only stored here; they take effect on the next product-info callback.
		/// </summary>
		public static void SetTaxSettings(TaxSettings taxSettings)
		{
			_taxSettings = taxSettings;
		}

		public static void Purchase(string productId)
		{
			InAppStoreProduct product = GetProduct(productId);
			IInAppStoreImplementation implementation = GetImplementation();
			if (product == null || implementation == null)
			{
				// product is null when the id is unknown, so failure handlers must accept a null
				// product.
				FireProductPurchaseFailed(product, product == null ? "Unknown product " + productId : "Store not initialized");
				return;
			}

			implementation.Purchase(product);
		}

		public static void RestoreTransactions()
		{
			IInAppStoreImplementation implementation = GetImplementation();
			if (implementation != null)
			{
				implementation.RestoreTransactions();
			}
		}

		public static void UpdateProductInfos()
		{
			IInAppStoreImplementation implementation = GetImplementation();
			if (implementation != null)
			{
				implementation.UpdateProductInfos();
			}
		}

		public static InAppStoreProduct[] GetProducts()
		{
			return _instance != null ? _instance.products : null;
		}

		public static InAppStoreProduct GetProduct(string productId)
		{
			InAppStoreProduct[] all = GetProducts();
			// Returns the first product with a matching productID, or null when none matches or
			// there is no instance.
			return all != null ? Array.Find(all, p => p.productID == productId) : null;
		}

		public static IInAppStoreImplementation GetImplementation()
		{
			return _instance != null ? _instance._implementation : null;
		}

		public static InAppStoreImplementationFeatures GetSupportedFeatures()
		{
			IInAppStoreImplementation implementation = GetImplementation();
			// Without an implementation every feature flag is false.
			return implementation != null ? implementation.GetSupportedFeatures() : new InAppStoreImplementationFeatures();
		}

		public static IEnumerable<ProductPurchase> GetAllSuccessfulProductPurchases()
		{
			// The list is copied and then cleared, so each purchase is handed out once.
			ProductPurchase[] purchases = _unhandledPurchases.ToArray();
			_unhandledPurchases.Clear();
			return purchases;
		}

		public static void FireProductPurchaseSucceeded(InAppStoreProduct product, InAppStorePurchaseInfo info)
		{
			// Consumables are never marked purchased, so they can be bought again.
			if (!product.consumable)
			{
				product.purchased = true;
			}
			Action<InAppStoreProduct, InAppStorePurchaseInfo> handler = OnProductPurchase_Success;
			if (handler != null)
			{
				// Handlers never receive a null info.
				handler(product, info ?? new InAppStorePurchaseInfo());
			}
		}

		public static void FireProductPurchaseValidationSucceeded(InAppStoreProduct product, InAppStorePurchaseInfo info)
		{
			info = info ?? new InAppStorePurchaseInfo();
			Action<InAppStoreProduct, InAppStorePurchaseInfo> handler = OnProductPurchaseValidationSucceeded;
			if (handler != null)
			{
				handler(product, info);
			}
			else
			{
				// Stored only when there is no listener, so code that subscribes later can still
				// collect it.
				_unhandledPurchases.Add(new ProductPurchase() { product = product, info = info });
			}
		}

		public static void FireProductPurchaseFailed(InAppStoreProduct product, string reason)
		{
			Action<InAppStoreProduct, string> handler = OnProductPurchase_Failure;
			if (handler != null)
			{
				handler(product, reason);
			}
		}
	}
}
