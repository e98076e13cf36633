/*
 * Sells the game's consumable IAP packs through Unity IAP and gets each purchase checked by a
 * server before the reward is granted. newInstance builds the single GamePayment, which registers
 * every IAP item from the shop group and starts store initialization; OnInitialized then fills in
 * localized prices. purchase remembers the caller's listener and opens the store purchase.
 * ProcessPurchase hands the receipt to IAPVerify and leaves the transaction pending. The
 * verification callback either grants the matching pack and confirms the purchase, or reports a
 * failure message. mGamePaymentListener is shared by every path and is replaced on each purchase
 * call.
 */
using UnityEngine;
//IAP SETUP
using UnityEngine.Purchasing;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Purchasing.Security;
using System;
using UnityEngine.Events;
using UnityEngine.Networking;
using ralderix;

namespace IdleDefense
{
    public class GamePayment : IStoreListener
    {
        private IStoreController mStoreController;
        private IExtensionProvider mStoreExtensionProvider;
        private GamePaymentListener mGamePaymentListener;
        private IAPVerify mIAPVerify;

        /// <summary>
        /// The constructor is private, so newInstance is the only way to build the object, and
        /// building it starts store initialization at once.
        /// </summary>
        private GamePayment()
        {
            init();
        }

        /// <summary>
        /// Needs mStoreController, so it works only after OnInitialized. Its only caller,
        /// loadPriceHelper, runs from there.
        /// </summary>
        Product getProductInfo(string pPackageName)
        {
            return mStoreController.products.WithID(pPackageName);
        }

        static GamePayment mInstance;
        /// <summary>
        /// Returns null before newInstance and after onDestroy.
        /// </summary>
        public static GamePayment getInstance()
        {
            return mInstance;
        }
        public static void newInstance()
        {
            mInstance = new GamePayment();
        }

        /// <summary>
        /// The controller and extensions arrive here asynchronously after
        /// UnityPurchasing.Initialize. Prices can only be read once they are stored.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            mStoreController = controller;
            mStoreExtensionProvider = extensions;
            loadPrice();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            onBuyFailed(failureReason.ToString());
        }

        /// <summary>
        /// Returning Pending keeps the transaction open with the store. It is confirmed only in
        /// onReceiptVerificationComplete and only after an OK result, so a purchase that fails
        /// verification is never confirmed.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            mIAPVerify.verify(e.purchasedProduct);
            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// The verifier callback is subscribed before the store is initialized, so any purchase
        /// delivered during initialization already has a handler.
        /// </summary>
        void init()
        {
            if (isInitialized())
            {
                return;
            }
            mIAPVerify = new IAPVerify();
            mIAPVerify.onResultReceived += onReceiptVerificationComplete;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            //adding products;
            addAllPacks(builder);

            UnityPurchasing.Initialize(this, builder);

        }

        void addAllPacks(ConfigurationBuilder builder)
        {
            addAllPacksHelper(builder);
        }

        void addPack(ConfigurationBuilder builder, string pPackageName)
        {
            builder.AddProduct(pPackageName, ProductType.Consumable);
        }

        bool isInitialized()
        {
            return mStoreController != null && mStoreExtensionProvider != null;
        }

        /// <summary>
        /// While a server verification is running the purchase is refused. That refusal goes to
        /// pListener directly, because the stored listener still belongs to the earlier purchase.
        /// </summary>
        public void purchase(string pPackageName, GamePaymentListener pListener)
        {
            if (mIAPVerify.isNowVerify())
            {
                string pMessage = "Server is busy";
                if (pListener != null && pListener.onBuyFailed != null)
                {
                    pListener.onBuyFailed(pMessage);
                }
                RNative.showToast(pMessage);
                return;
            }
            // Stored before any failure path below, so onBuyFailed and the later verification
            // result both reach this caller.
            mGamePaymentListener = pListener;
            if (isInitialized())
            {
                Product product = mStoreController.products.WithID(pPackageName);
                // A missing id and a product the store marks unavailable are both reported the
                // same way.
                if (product != null && product.availableToPurchase)
                {
                    mStoreController.InitiatePurchase(product);
                }
                else
                {
                    onBuyFailed("Not purchasing product");
                }
            }
            else
            {
                onBuyFailed("Not initialized");
                //no IAP loaded;
            }
        }

        /// <summary>
        /// The toast is shown even when no listener is set or its failure callback is null.
        /// </summary>
        void onBuyFailed(string pMessage)
        {
            if (mGamePaymentListener != null && mGamePaymentListener.onBuyFailed != null)
            {
                mGamePaymentListener.onBuyFailed(pMessage);
            }
            RNative.showToast(pMessage);
        }

        void loadPrice()
        {
            loadPriceHelper();
        }

        public static void onDestroy()
        {
            mInstance = null;
        }

        #region Helper Functions 
        void addAllPacksHelper(ConfigurationBuilder builder)
        {
            // Every IAP item is registered as consumable, so the same pack can be bought again.
            List<IAPItem> items = GameData.getInstance().getShopItemsGroup().getIAPItems();
            for (int i = 0, size = items.Count; i < size; i++)
            {
                addPack(builder, items[i].iapPackage);
            }
        }

        /// <summary>
        /// Sets each pack's store price string. It also computes an undiscounted price by scaling
        /// the pack's default price with the reference pack's ratio of store price to default
        /// price. Example: reference default 5 and store price 100 give a factor of 20. A pack with
        /// default 20 then gets 20*100/5 = 400.
        /// </summary>
        void loadPriceHelper()
        {
            ShopItemsGroup pPackGroup = GameData.getInstance().getShopItemsGroup();
            IAPItem pReferencePack = pPackGroup.getReferencePack();

            Product references = getProductInfo(pReferencePack.iapPackage);
            ProductMetadata referencesMeta = null;
            // If the reference product is missing from the store, packs still get their price
            // strings but no undiscounted price or sale flag.
            if (references != null)
            {
                referencesMeta = references.metadata;
                pReferencePack.setLocalPrice(referencesMeta.localizedPriceString);
            }

            List<IAPItem> packs = pPackGroup.getIAPItems();
            for (int i = 0, size = packs.Count; i < size; i++)
            {
                IAPItem pack = packs[i];
                Product product = getProductInfo(pack.iapPackage);
                if (product != null)
                {
                    ProductMetadata metadata = product.metadata;
                    decimal localizedPrice = metadata.localizedPrice;
                    string localizedPriceString = metadata.localizedPriceString;
                    pack.setLocalPrice(localizedPriceString);
                    if (referencesMeta != null)
                    {
                        float nonDiscountPrice = ((float)pack.defaultPrice * (float)referencesMeta.localizedPrice) / pReferencePack.defaultPrice;

                        // Values above 1 are cut to a whole number and formatted with
                        // formatDollarNumber; 400.7 becomes 400. Smaller values use the plain
                        // float text.
                        string pStoreNonDiscountPrice = nonDiscountPrice > 1f ? ralderix.Utils.formatDollarNumber((long)nonDiscountPrice) : nonDiscountPrice.ToString();
                        pack.setStoreNonDiscountPrice(pStoreNonDiscountPrice);
                        // A pack counts as on sale when its store price plus 20% is still below
                        // the undiscounted price. With 400: a price of 300 gives 360, so it is on
                        // sale; 350 gives 420, so it is not.
                        pack.setIsOnSale((float)localizedPrice * 1.2f < nonDiscountPrice);
                    }
                }
            }
        }

        /// <summary>
        /// Grants only the first pack whose id matches exactly (ordinal comparison), then notifies
        /// success. If no pack matches, it reports "no product match" instead.
        /// </summary>
        void processPurchaseResultHelper(string pPackage)
        {
            List<IAPItem> packs = GameData.getInstance().getShopItemsGroup().getIAPItems();
            for (int i = 0; i < packs.Count; i++)
            {
                IAPItem pack = packs[i];
                if (string.Equals(pack.iapPackage, pPackage, StringComparison.Ordinal))
                {
                    pack.onPurchased();
                    if (mGamePaymentListener != null && mGamePaymentListener.onBuySuccessed != null)
                    {
                        mGamePaymentListener.onBuySuccessed(pPackage);
                    }
                    return;
                }
            }
            onBuyFailed("no product match");
        }

        /// <summary>
        /// Granting happens before ConfirmPendingPurchase, so the reward is applied before the
        /// store is told the purchase is finished. Confirmation is also sent when no pack matched.
        /// </summary>
        void onReceiptVerificationComplete(IAPVerify.VerificationResult result, Product product)
        {
            if (result == IAPVerify.VerificationResult.OK)
            {
                processPurchaseResultHelper(product.definition.id);
                mStoreController.ConfirmPendingPurchase(product);
            }
            else
            {
                string pMessage = "Purchase failed";
                // Turns each verification result into the text shown by the toast and passed to
                // the listener.
                switch (result)
                {
                    case IAPVerify.VerificationResult.WrongRequest:
                        pMessage = "Wrong verification request.";
                        break;
                    case IAPVerify.VerificationResult.ResultError:
                        pMessage = "Verification result error.";
                        break;
                    case IAPVerify.VerificationResult.ServerError:
                        pMessage = "Verification server error.";
                        break;
                    case IAPVerify.VerificationResult.PackageNotFound:
                        pMessage = "Package or product not found.";
                        break;
                    case IAPVerify.VerificationResult.InvalidValue:
                        pMessage = "Invalid value, IAB might be hacked.";
                        break;
                    default:
                        pMessage = "Verification failed.";
                        break;
                }
                onBuyFailed(pMessage);
            }
        }

        #endregion

    }

    #region Helper Class
    /// <summary>
    /// Checks a purchase in two stages. First the receipt is validated locally with
    /// CrossPlatformValidator; then, for a Google Play receipt, the product id and purchase token
    /// are posted to SERVER_URL. Every outcome is reported through onResultReceived together with
    /// the product being verified.
    /// </summary>
    class IAPVerify
    {
        public enum VerificationResult
        {
            OK,
            WrongRequest,
            ServerError,
            ResultError,
            InvalidValue,
            PackageNotFound,
        }

        /// <summary>
        /// Shape of the server's JSON reply as read by JsonUtility. A non-null sku means success;
        /// otherwise error holds a code.
        /// </summary>
        class IAPVerifyResult
        {
            public int error = -1;
            public string sku;
            public string errorMessage;
        }

        public delegate void OnResultReceived(VerificationResult result, Product product);
        /// <summary>
        /// GamePayment subscribes to this in its init; it is invoked for every outcome, including
        /// local failures.
        /// </summary>
        public OnResultReceived onResultReceived;

        private string SERVER_URL = "https://iap-verify.example/api/iab/gps/verify.php";
        /// <summary>
        /// Holds the product currently being checked. A new verify call replaces it, and the server
        /// reply is compared against it.
        /// </summary>
        private Product mVerifyProduct;
        /// <summary>
        /// True only while the server request is in flight. GamePayment.purchase reads it through
        /// isNowVerify to block overlapping purchases.
        /// </summary>
        bool mLoading;

        public IAPVerify()
        {
            mLoading = false;
        }

        /// <summary>
        /// Only the first Google Play receipt in the validated set starts a server check. If no
        /// Google receipt is found or validation throws IAPSecurityException, ServerError is
        /// reported at once.
        /// </summary>
        public void verify(Product pProduct)
        {
            mVerifyProduct = pProduct;

            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

            try
            {
                // On Google Play, result will have a single product Id.
                // On Apple stores, receipts contain multiple products.
                IPurchaseReceipt[] result = validator.Validate(mVerifyProduct.receipt);

                foreach (IPurchaseReceipt productReceipt in result)
                {
                    // For Google Play's Product Receipt, 
                    // they have Google's special fields about purchase token and 
                    // the unique order ID, which represents 1 time purchase of 
                    // the product.
                    GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                    if (google != null)
                    {
                        // The request runs as a coroutine on RGame's instance, so its result
                        // arrives on a later frame through onResultReturn.
                        RGame.getInstance().startCoroutine(verify(Application.identifier, google.productID, google.purchaseToken));
                        return;
                    }
                }
            }
            catch (IAPSecurityException)
            {
            }
            onResultReceived(VerificationResult.ServerError, mVerifyProduct);
        }

        /// <summary>
        /// Posts package, sku and token as UTF-8 form fields. mLoading covers the whole request,
        /// and a network error is passed on as a null reply.
        /// </summary>
        IEnumerator verify(string pPackage, string pProductID, string pPurchaseToken)
        {
            mLoading = true;
            WWWForm form = new WWWForm();
            form.AddField("package", Application.identifier, System.Text.Encoding.UTF8);
            form.AddField("sku", pProductID, System.Text.Encoding.UTF8);
            form.AddField("token", pPurchaseToken, System.Text.Encoding.UTF8);
            UnityWebRequest www = UnityWebRequest.Post(SERVER_URL, form);
            yield return www.Send();
            mLoading = false;
            if (www.isError)
            {
                onResultReturn(null);
            }
            else
            {
                onResultReturn(www.downloadHandler.text);
            }
        }

        public bool isNowVerify()
        {
            return mLoading;
        }

        /// <summary>
        /// A null or empty reply, a JSON parse exception, or an unknown error code all give
        /// ServerError.
        /// </summary>
        void onResultReturn(string pReturnValue)
        {            
            if (pReturnValue != null && pReturnValue.Length > 0)
            {
                try
                {
                    IAPVerifyResult result = UnityEngine.JsonUtility.FromJson<IAPVerifyResult>(pReturnValue);
                    string sku = result.sku;
                    // A present sku decides the outcome alone: it must equal the product's
                    // store-specific id exactly, or the result is InvalidValue.
                    if (sku != null)
                    {
                        if (mVerifyProduct != null && string.Equals(sku, mVerifyProduct.definition.storeSpecificId, StringComparison.Ordinal))
                        {
                            onResultReceived(VerificationResult.OK, mVerifyProduct);
                        }
                        else
                        {
                            onResultReceived(VerificationResult.InvalidValue, mVerifyProduct);
                        }
                        return;
                    }
                    // Maps the server's codes: 1 and 2 give ResultError, 3 gives InvalidValue, 4
                    // gives PackageNotFound, 99 gives WrongRequest, and any other value gives
                    // ServerError.
                    switch (result.error)
                    {
                        case 1:
                        case 2:
                            onResultReceived(VerificationResult.ResultError, mVerifyProduct);
                            break;
                        case 3:
                            onResultReceived(VerificationResult.InvalidValue, mVerifyProduct);
                            break;
                        case 4:
                            onResultReceived(VerificationResult.PackageNotFound, mVerifyProduct);
                            break;
                        case 99:
                            onResultReceived(VerificationResult.WrongRequest, mVerifyProduct);
                            break;
                        default:
                            onResultReceived(VerificationResult.ServerError, mVerifyProduct);
                            break;
                    }
                }
                catch (System.Exception)
                {
                    onResultReceived(VerificationResult.ServerError, mVerifyProduct);
                }
            }
            else
            {
                onResultReceived(VerificationResult.ServerError, mVerifyProduct);
            }
        }
    }
    public class PackInfo
    {
        public string mPackage;
        public string mLocalPrice;
        public string mLocalUnit;
    }
    /// <summary>
    /// Either callback may be left null; every call site checks before invoking. onBuySuccessed
    /// receives the purchased product id.
    /// </summary>
    public class GamePaymentListener
    {
        public UnityAction<string> onBuySuccessed;
        public UnityAction<string> onBuyFailed;
    }
    #endregion
}
