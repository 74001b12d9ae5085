/*
 * Singleton service that sits between the InAppStore and the configured packages. While enabled it
 * listens to store events. Product info copies store prices and amounts into matching packages,
 * and validated purchases raise IAPPackagePurchased and PurchaseSucceeded. Purchase sets
 * isPurchasing, and success or failure clears it; failure also sets error until
 * ConfirmErrorMessage clears it. Each of these state changes calls SetChanged, so dependents such
 * as the window setters and the error binding re-read the state. Product info that arrives before
 * configuration is resolved is processed later, from OnServiceChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TordeRel;
using TordeRel.InAppStore;
using UnityEngine;

public class Purchaser : SingletonInitializationBehaviour<Purchaser>
{
    public delegate void IAPPackagePurchaseHandler(IAPPackageConfiguration iapPackageConfiguration, int revenueInCents, string itemId, string receipt, string signature);

    private Configuration configuration;

    public event IAPPackagePurchaseHandler IAPPackagePurchased;

    public event System.Action<InAppStoreProduct, InAppStorePurchaseInfo> PurchaseSucceeded;

    private const string purchaseErrorMessage = "Purchase failed!";
    /// <summary>
    /// Set by an info failure and at the start of every info pass. It is cleared only when a pass
    /// processes as many products as there are configured packages. While it is set,
    /// OnPurchaseSucceeded returns at once and Purchase only logs.
    /// </summary>
    private bool failedToRetrieveValidProductInfos;
    /// <summary>
    /// Records that store info existed before configuration was resolved, so the info pass can run
    /// once configuration becomes available.
    /// </summary>
    private bool invokeOnProductInfosObtained;

    /// <summary>
    /// True from Purchase until the store reports success or failure, and it blocks a second
    /// Purchase in the meantime.
    /// </summary>
    public bool isPurchasing { get; private set; }

    /// <summary>
    /// Holds the fixed failure message after a failed or unvalidated purchase, and is null again
    /// after ConfirmErrorMessage.
    /// </summary>
    public string error { get; private set; }

    #region Initialization

    protected override IEnumerable AwakeEx()
    {
        // IAP information might have been retrieved before this service did initialize
        if (InAppStore.wasProductInfoObtained)
        {
            // The info pass reads configuration, which is not resolved yet at this point, so it is
            // deferred to OnServiceChanged.
            invokeOnProductInfosObtained = true;
        }

        yield return WaitAll(base.AwakeEx(), GetService(out configuration));
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        InAppStore.OnProductInfoObtain_Success += OnProductInfosObtained;
        InAppStore.OnProductInfoUpdate_Success += OnProductInfosObtained;
        InAppStore.OnProductInfoObtain_Failure += OnProductInfoObtainFailure;
        
        InAppStore.OnProductPurchaseValidationSucceeded += OnPurchaseSucceeded;
        InAppStore.OnProductPurchase_Failure += OnPurchaseFailed;
        InAppStore.OnProductPurchaseValidationFailed += OnPurchaseValidationFailed;

        // Info obtained before these subscriptions raises no event, so it is processed directly.
        if (InAppStore.wasProductInfoObtained)
        {
            OnProductInfosObtained();
        }

        // Apply stored purchases from when the store wasn't enabled
        foreach (var productAndInfo in InAppStore.GetAllSuccessfulProductPurchases())
        {
            // Stored purchases go through the same handler as live ones, so the product-info check
            // applies to them too.
            OnPurchaseSucceeded(productAndInfo.product, productAndInfo.info);
        }
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();

        InAppStore.OnProductInfoObtain_Success -= OnProductInfosObtained;
        InAppStore.OnProductInfoUpdate_Success -= OnProductInfosObtained;
        InAppStore.OnProductInfoObtain_Failure -= OnProductInfoObtainFailure;
        
        InAppStore.OnProductPurchaseValidationSucceeded -= OnPurchaseSucceeded;
        InAppStore.OnProductPurchase_Failure -= OnPurchaseFailed;
        InAppStore.OnProductPurchaseValidationFailed -= OnPurchaseValidationFailed;
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if (HasChanged(configuration))
        {
            // Runs the deferred info pass on the first configuration change only; clearing the
            // flag stops later changes from repeating it.
            if (invokeOnProductInfosObtained)
            {
                OnProductInfosObtained();
                invokeOnProductInfosObtained = false;
            }
        }
    }

    #endregion

    #region IProductInfo Callbacks

    private void OnProductInfoObtainFailure(string error)
    {
        Debug.LogWarning("Failed to retrieve IAP product infos: " + error);
        failedToRetrieveValidProductInfos = true;
    }

    private void OnProductInfosObtained()
    {
        // Counts as failed until the end of the pass shows that every configured package was
        // matched.
        failedToRetrieveValidProductInfos = true;

        var products = InAppStore.GetProducts();
        var features = InAppStore.GetSupportedFeatures();
        if (products == null)
        {
            Debug.LogWarning("No IAPs retrieved");
            return;
        }

        int processed = 0;
        for (int i = 0; i < products.Length; ++i)
        {
            var product = products[i];
            if (product.info == null)
            {
                Debug.LogWarning("No valid info for IAP " + product.productID + " retrieved");
                continue;
            }

            // Where the store can report prices, a product with a non-positive price or an empty
            // currency code ends the whole pass, and the flag stays set.
            if ((features.canRetrieveProductPrice && product.info.price <= 0) ||
                (features.canRetrieveProductPriceCurrencyCode && string.IsNullOrEmpty(product.info.currencyCode)))
            {
                Debug.LogWarning("Invalid IAP retrieved: " + product.productID);
                return;
            }

            // Store products with no configured package are skipped and not counted.
            var package = configuration.iAPPackageConfigurations.FirstOrDefault(p => p.id == product.productID);
            if (package != null)
            {
                ProcessCoinPackage(product, features, package);
                ++processed;
            }
        }
        Debug.Log("Coins assigned to coin packages:\n" + configuration.iAPPackageConfigurations.Aggregate("", (accumulate, c) => accumulate + "  " + c.id + " " + c.amount + "\n"));
        // Success needs the processed count to equal the number of configured packages; for
        // example, 3 packages with only 2 matching store products leave the flag set.
        if (processed == configuration.iAPPackageConfigurations.Count)
        {
            failedToRetrieveValidProductInfos = false;
        }
        else
        {
            Debug.LogWarning("Invalid IAP products retrieved");
        }
    }

    private void ProcessCoinPackage(InAppStoreProduct product, InAppStoreImplementationFeatures features, IAPPackageConfiguration package)
    {
        // Price, currency code and formatted string are taken from the store only when it can
        // report prices; otherwise the cost from the CSV stays.
        if (features.canRetrieveProductPrice)
        {
            package.cost.currencyCode = product.info.currencyCode;
            package.cost.formattedPrice = product.info.formattedPrice;
            package.cost.Value = product.info.price;
        }
        // A positive amount reported by the store wins. Otherwise a number parsed from the
        // description is used, and a failed parse returns 0, which keeps the CSV amount.
        if (features.canRetrieveVirtualCurrencyAmount && product.info.amount > 0)
        {
            package.amount = product.info.amount;
        }
        else
        {
            int amountFromTitle = TryToGetAmountFromProductInfo(product);
            if (amountFromTitle > 0)
            {
                package.amount = amountFromTitle;
            }
        }
    }

    /// <summary>
    /// Tries to find a number in the products info (title, description) to apply that as its amount.
    /// </summary>
    private int TryToGetAmountFromProductInfo(InAppStoreProduct product)
    {
        int amount;
        if (TryToGetAmountFromString(product.info.description, out amount))
        {
            return amount;
        }

        Debug.LogWarning("Could not parse number of coins from info of product " + product.productID + " (" + product.info.title + ").");
        return 0;
    }

    /// <summary>
    /// Drops every '.' or ',' that sits between two digits, then takes the first run of digits.
    /// "Get 1,000 coins" becomes "Get 1000 coins" and yields 1000; "1.5" likewise yields 15. A
    /// digit run too large for int makes TryParse fail, so the result is false with 0.
    /// </summary>
    internal static bool TryToGetAmountFromString(string txt, out int amount)
    {
        string fixedText = string.Empty;
        for (int i = 0; i < txt.Length; ++i)
        {
            char c = txt[i];
            // Positions past either end count as a space, so a separator at the very start or end
            // of the string is kept.
            char prev = i > 0 ? txt[i - 1] : ' ';
            char next = i < txt.Length - 1 ? txt[i + 1] : ' ';

            // two digits are separated by , or .? => remove it (that's probably a notation for thousands)
            if ((c == '.' || c == ',') && char.IsDigit(prev) && char.IsDigit(next))
            {
                continue;
            }
            fixedText += c;
        }

        Match match = new Regex(@"(\d+)", RegexOptions.IgnoreCase).Match(fixedText);
        if (match.Success && int.TryParse(match.Groups[1].Value, out amount))
        {
            return true;
        }

        // Also covers the case where no digits were found at all.
        amount = 0;
        return false;
    }

    #endregion

    #region Purchase

    public void Purchase(string productId)
    {
        // Only one purchase may run at a time; a second call is logged and dropped without
        // changing state.
        if (isPurchasing)
        {
            Debug.LogError("Can not purchase as other purchase is still in progress");
            return;
        }
        // Missing product info does not block the purchase, but OnPurchaseSucceeded returns early
        // while this flag is set.
        if (failedToRetrieveValidProductInfos)
        {
            Debug.Log("Purchase without valid IAP infos");
        }
        isPurchasing = true;

        InAppStore.Purchase(productId);

        // Lets dependents react to the new purchasing state, such as showing the in-progress
        // window.
        SetChanged();
    }

    private void OnPurchaseSucceeded(InAppStoreProduct product, InAppStorePurchaseInfo purchaseInfo)
    {
        // While product infos are invalid, the success is neither applied nor announced, and no
        // state changes.
        if (failedToRetrieveValidProductInfos)
        {
            return;
        }
        Debug.Log("Purchase of " + product.productID + " succeeded.");

        // Restored purchases raise neither event but still end the purchasing state below.
        if (!purchaseInfo.restoredPurchase)
        {
            int realRevenueInCents = 0;
            if (product.info != null)
            {
                // Net revenue is converted to cents and truncated toward zero, so 0.699 gives 69.
                realRevenueInCents = (int)(product.info.netRevenue * 100);
            }

            IAPPackageConfiguration package = configuration.iAPPackageConfigurations.FirstOrDefault(p => p.id == product.productID);
            // The package event fires only when a configured package matches and a handler is
            // subscribed; every other case logs a warning.
            if (package != null && IAPPackagePurchased != null)
            {
                IAPPackagePurchased(package, realRevenueInCents, product.productID, purchaseInfo.receipt, purchaseInfo.signature);
            }
            else
            {
                Debug.LogWarning("Could not find product with id " + product.productID.Quoted() + " to apply as coin package!");
            }
        }
        if (!purchaseInfo.restoredPurchase && PurchaseSucceeded != null)
        {
            PurchaseSucceeded(product, purchaseInfo);
        }

        isPurchasing = false;
        SetChanged();
    }

    private static string GetPurchaseId(InAppStoreProduct product, string token)
    {
        if (string.IsNullOrEmpty(token))
        {
            return product.productID;
        }
        return token;
    }

    private void OnPurchaseValidationFailed(InAppStoreProduct product, InAppStorePurchaseInfo info)
    {
        // A validation failure is handled as a failed purchase with a fixed reason.
        OnPurchaseFailed(product, "Validation failed");
    }

    private void OnPurchaseFailed(InAppStoreProduct product, string error)
    {
        Debug.Log("Purchase of " + (product != null ? product.productID : null) + " failed: " + error);
        // The store's reason is only logged, and the exposed error is always the fixed message.
        this.error = purchaseErrorMessage;
        isPurchasing = false;
        SetChanged();
    }

    public void ConfirmErrorMessage()
    {
        if (error != null)
        {
            error = null;
        }
        // Notifies dependents even when error was already null, so the error window setter
        // re-reads it.
        SetChanged();
    }

    #endregion
}
