using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CsvHelper;
using UnityEngine;

namespace TordeRel.InAppStore {

    /// <summary>
    /// Test store that loads products from CSV assets, with switches to simulate failures, owned
    /// products and SMS confirmation.
    /// </summary>
    public class CsvDebugInAppStoreImplementation : MonoBehaviour,IInAppStoreImplementation,IInAppStoreImplementationWithSMS {
#pragma warning disable 0649
        [SerializeField]
        [Tooltip("Csv files with the products containing Title, Price, Amount")]
        private TextAsset[] csvProductFiles;
#pragma warning restore 0649
        public bool failOnInitialize;
        public bool alwaysFailOnPurchase;
        public string askForConfirmationCodeForProductAtStart;
        public bool askForConfirmationCodeAfterFailedPurchase;
        public bool allNoneConsumablesAlreadyPurchased;
        private InAppStoreProduct _productLastFailed;

        [SerializeField]
        private string csvTitleName="Title";
        [SerializeField]
        private string csvPriceName="Price";
        [SerializeField]
        private string csvAmountName="Amount";

        private List<InAppStoreProductInfo> productInfos=new List<InAppStoreProductInfo> ();
        private const string DEBUG_IMPLEMENTATION_ID = "Debug";
        private const string CORRECT_CODE = "123";

        protected InAppStore _store;

        /// <summary>
        /// supportsShowGeneralTermsAndConditions and canUpdateProductInfo are left false, so the
        /// matching methods do nothing.
        /// </summary>
        private InAppStoreImplementationFeatures features=new InAppStoreImplementationFeatures () {
            automaticallyRestoresTransactions=true,
            canRetrieveProductPrice=true,
            canRetrieveProductNameAndDescription=true,
            canRetrieveVirtualCurrencyAmount=true,

            supportsSMSInterface=true,
            canFirePurchseFailedEvent=true,
        };

        public float delayPurchase=1f;
        public float delayProductListReceived=1f;

        public string GetImplementationID()
        {
            return DEBUG_IMPLEMENTATION_ID;
        }

        /// <summary>
        /// The store must not be null unless failOnInitialize is set, because the success path
        /// reads its products.
        /// </summary>
        public void Initialize(InAppStore store)
        {
            _store=store;
            this._productLastFailed=null;

            // Rows are appended to productInfos without clearing it. A second Initialize adds
            // duplicates, and the lookup keeps the first match.
            ReadProducts ();

            if(alwaysFailOnPurchase)
            {
                Debug.LogWarning ("The debug in-app-store implementation will always fail on purchase.");
            }

            if(failOnInitialize)
            {
                if(InAppStore.OnInitialize_Failure!=null)
                {
                    InAppStore.OnInitialize_Failure("Debug Initialize set to FAILURE");
                }
            }
            else
            {
                foreach(InAppStoreProduct product in _store.products)
                {
                    #region set debug info
                    product.purchased=false;

                    //look for debug info about the product
                    product.info=productInfos.FirstOrDefault(p=>p.title==product.productID);

                    if(product.info==null)
                    {
                        Debug.LogWarning("No product info for product "+product.productID+" loaded");
                    }

                    #endregion
                    else if(allNoneConsumablesAlreadyPurchased&&!product.consumable)
                    {
                        product.purchased=true;
                        string receipt="debugToken:"+product.productID;
                        InAppStorePurchaseInfo info=new InAppStorePurchaseInfo ();
                        info.token=receipt;
                        info.orderID="12345";
                        info.restoredPurchase=true;
                        InAppStore.FireProductPurchaseSucceeded(product,info);
                        InAppStore.FireProductPurchaseValidationSucceeded(product,info);
                    }
                }

                // Initialize success fires at once. Product info success follows after
                // delayProductListReceived real seconds, unaffected by timeScale.
                StartCoroutine(CallOnProductInfoObtain_SuccessDelayed());

                if(InAppStore.OnInitialize_Success!=null)
                {
                    InAppStore.OnInitialize_Success();
                }
            }
        }

        private void ReadProducts () {
            try {
                foreach (var csvProductFile in this.csvProductFiles) {
                    using(MemoryStream csvProductsStream = new MemoryStream(csvProductFile.bytes))
                    using (StreamReader csvProductsStreamReader = new StreamReader(csvProductsStream, Encoding.UTF8))
                    using (CsvHelper.CsvReader csvReader = new CsvHelper.CsvReader(csvProductsStreamReader)) {
                        // The first Read plus ReadHeader consume the header row, so each later row
                        // becomes one info.
                        csvReader.Read();
                        csvReader.ReadHeader();
                        while (csvReader.Read()) {
                            productInfos.Add (CreateProductInfo(csvReader));
                        }
                    }
                }
            } catch (System.Exception e) {
                Debug.LogError ("Could not load products! Reason: " + e);
            }
        }

        private InAppStoreProductInfo CreateProductInfo (CsvHelper.CsvReader csvReader) {
            var item = new InAppStoreProductInfo ();
            csvReader.SafeTryGetField (csvTitleName, out item.title);
            csvReader.SafeTryGetField (csvPriceName, out item.price);
            // Amount is only read if it parses; otherwise it keeps its default.
            csvReader.TryGetField (csvAmountName, out item.amount);
            item.description=item.title;
            item.currencySymbol="D";
            item.currencyCode="DEB";
            // For a price of 2 this gives "D2".
            item.formattedPrice=item.currencySymbol+item.price;
            item.netRevenue=0;
            return item;
        }

        private IEnumerator CallOnProductInfoObtain_SuccessDelayed()
        {
            yield return new WaitForSecondsRealtime(delayProductListReceived);
            InAppStore.OnProductInfoObtain_Success();
            yield return null;
        }

        public void DeInitialize()
        {
        }

        public void Purchase(InAppStoreProduct product)
        {
            Debug.Log("Purchase: "+product.productID);

            // A confirmation code after a failure applies only to the latest failed attempt.
            _productLastFailed=null;

            // An owned non-consumable returns without firing any event.
            if(product.purchased&&!product.consumable)
            {
                //do not allow the purchase of a non consumable product that is already purchased!
                return;
            }

            StartCoroutine(AsyncPurchase(product));
        }
        IEnumerator AsyncPurchase(InAppStoreProduct product)
        {
            yield return new WaitForSecondsRealtime (delayPurchase);
            string token="debugreceiptstring";

            if(alwaysFailOnPurchase)
            {
                // Saved so ShouldAskForConfirmationCode can offer this product.
                _productLastFailed=product;
                InAppStore.FireProductPurchaseFailed(product,token);
            }
            else
            {
                product.purchased=true;
                InAppStorePurchaseInfo info=new InAppStorePurchaseInfo ();
                info.token=token;
                info.orderID="12345";
                info.restoredPurchase=false;
                // Events fire as succeeded, then validation succeeded, in the same order as the
                // restore path.
                InAppStore.FireProductPurchaseSucceeded(product,info);
                InAppStore.FireProductPurchaseValidationSucceeded(product,info);
            }
        }

        public void ShowGeneralTermsAndConditions()
        {
            if(features.supportsShowGeneralTermsAndConditions)
            {
                Application.OpenURL("http://en.wikipedia.org/wiki/GTC");
            }
        }

        public void RestoreTransactions()
        {
        }

        public void UpdateProductInfos()
        {
            if(features.canUpdateProductInfo)
            {
                if(InAppStore.OnProductInfoUpdate_Success!=null)
                {
                    InAppStore.OnProductInfoUpdate_Success();
                }
            }
        }

        public InAppStoreImplementationFeatures GetSupportedFeatures()
        {
            return features;
        }

        /// <summary>
        /// A last failed product, when that option is on, wins over the start product. Otherwise
        /// the start product is looked up by ID, and null means nothing is pending.
        /// </summary>
        InAppStoreProduct IInAppStoreImplementationWithSMS.ShouldAskForConfirmationCode()
        {
            if(_productLastFailed!=null&&askForConfirmationCodeAfterFailedPurchase)
            {
                return _productLastFailed;
            }

            if(!string.IsNullOrEmpty(askForConfirmationCodeForProductAtStart))
            {
                return InAppStore.GetProduct(askForConfirmationCodeForProductAtStart);
            }

            return null;
        }

        InAppStoreProduct _ApplyConfirmationCode(string code)
        {
            // Only the exact code is accepted.
            if(code!=CORRECT_CODE)
            {
                return null;
            }

            return ((IInAppStoreImplementationWithSMS)this).ShouldAskForConfirmationCode();
        }

        InAppStoreProduct IInAppStoreImplementationWithSMS.ApplyConfirmationCode(string code)
        {
            var product=_ApplyConfirmationCode(code);
            if(product!=null)
            {
                // The info has no token or order ID. _productLastFailed is not cleared and
                // purchased is not set, so the same code succeeds again.
                InAppStorePurchaseInfo info=new InAppStorePurchaseInfo();
                info.restoredPurchase=false;
                InAppStore.FireProductPurchaseSucceeded(product,info);
                InAppStore.FireProductPurchaseValidationSucceeded(product,info);
                return product;
            }
            else
            {
                return product;
            }
        }
    }
}
