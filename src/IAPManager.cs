/*
 * Sets up Unity IAP once product profiles are loaded, starts purchases, and checks completed ones
 * with the server before telling listeners. Initialize defers to ProfileManager's load event when
 * needed; InitializeIAPs registers every IAP profile id as a consumable and hands this object to
 * UnityPurchasing, which calls back OnInitialized or OnInitializeFailed. BuyProduct starts a store
 * purchase, and the store later calls ProcessPurchase, which sends the receipt to
 * PlayFabIAPValidator and raises PurchaseSucceeded or PurchaseFailed from its callbacks. The
 * nested classes unpack the layered JSON of a Google Play receipt.
 */
using System;
using System.Collections.Generic;
using Utils;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : PersistentSelfInstantiatingMonoBehaviourSingleton<IAPManager>, IStoreListener 
{
    /// <summary>
    /// Static, and non-null only after OnInitialized, so IsInitialized reports whether the store is
    /// ready for purchases.
    /// </summary>
    private static IStoreController _storeController;
    private IAppleExtensions        _appleExtensions;

    public event System.Action PurchaseSucceeded;
    private void RaisePurchaseSucceeded()
    {
        if ( PurchaseSucceeded != null )
        {
            PurchaseSucceeded.Invoke();
        }
    }

    public event System.Action PurchaseFailed;
    private void RaisePurchaseFailed()
    {
        if ( PurchaseFailed != null )
        {
            PurchaseFailed.Invoke();
        }
    }

    private bool IsInitialized()
    {
        return _storeController != null;
    }

    /// <summary>
    /// Initialize. 
    /// </summary>
    public void Initialize()
    {
        // The product list comes from the IAP profiles, so store setup runs now only if they are
        // loaded and otherwise waits for LoadProfilesCompleted.
        if (ProfileManager.Instance.HasPopulated)
        {
            InitializeIAPs();
        }
        else
        {
            ProfileManager.Instance.LoadProfilesCompleted += InitializeIAPs;
        }
    }

    private void InitializeIAPs()
    {
        // Unsubscribes first so the handler fires at most once per subscription, even when it was
        // reached directly; removing an absent handler does nothing.
        ProfileManager.Instance.LoadProfilesCompleted -= InitializeIAPs;

        if ( IsInitialized() )
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add Products from IAP Profiles
        Dictionary<string, IAPProfile> IAPs = ProfileManager.Instance.IAPProfiles;
        // Each key is registered as Consumable, so every product can be bought repeatedly.
        foreach (string productId in IAPs.Keys)
        {
            Debug.Log("[IAPManager] Adding ProductID - " + productId);
            builder.AddProduct( productId, ProductType.Consumable );
        }

        UnityPurchasing.Initialize (this, builder);
    }

    /// <summary>
    /// Called when Unity IAP is ready to make purchases.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("[IAPManager] IAP Manager Initialized");
        _storeController = controller;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Fetched only on iOS, and ProcessPurchase reads it only on that platform too.
            _appleExtensions = extensions.GetExtension<IAppleExtensions>();
            // Sets up a listener for deferred purchases.
            _appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
        }
    }

    /// <summary>
    /// Called when Unity IAP encounters an unrecoverable initialization error.
    ///
    /// Note that this will not be called if Internet is unavailable; Unity IAP
    /// will attempt initialization until it becomes available.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("[IAPManager] IAP Initialize Failed - FailureReason:" + error);
    }

    public void BuyProduct(string productId)
    {
        if (IsInitialized())
        {
            // Look up the product reference by the general product 
            // identifier from the expanded product.

            Product product = _storeController.products.WithID(productId);

            // Check whether the product exists and is available for purchase.
            if (product != null &&
                product.availableToPurchase)
            {
                Debug.Log("[IAPManager] Purchasing product: " +
                    product.definition.id);

                // The outcome arrives later through ProcessPurchase or OnPurchaseFailed, not from
                // this call.
                _storeController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("[IAPManager] BuyProduct: FAIL. Not purchasing product, "
                    + "either is not found or is not available for purchase");

                // Failure is raised synchronously here, so listeners may hear it before this
                // method returns.
                RaisePurchaseFailed();
            }
        } else
        {
            Debug.Log("[IAPManager] BuyProduct FAIL. Not initialized.");

            RaisePurchaseFailed();
        }
    }

    /// <summary>
    /// Called when a purchase completes.
    /// May be called at any time after OnInitialized().
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args)
    {
         // A consumable product has been purchased by this user.
        if ( !IsInitialized() )
        {
            Debug.LogWarning("[IAPManager] Attempted to process purchase but is not initialized");
            RaisePurchaseFailed();
            // Every early exit returns Complete, so the store treats the transaction as finished
            // while listeners get PurchaseFailed.
            return PurchaseProcessingResult.Complete;
        }

        if (args.purchasedProduct == null)
        {
            Debug.LogWarning("[IAPManager] Attempted to process purchase with unknown product. Ignoring");
            RaisePurchaseFailed();
            return PurchaseProcessingResult.Complete;
        }

        if (string.IsNullOrEmpty(args.purchasedProduct.receipt)) 
        {
            Debug.LogWarning("[IAPManager] Attempted to process purchase with no receipt: ignoring");
            RaisePurchaseFailed();
            return PurchaseProcessingResult.Complete;
        }

        Debug.Log("[IAPManager] Processing transaction: " + args.purchasedProduct.transactionID);

        string currencyCode = args.purchasedProduct.metadata.isoCurrencyCode;
        // Price in minor units, truncated: a localized price of 0.99 becomes 99, and 1.999 becomes
        // 199.
        int amount = (int)(args.purchasedProduct.metadata.localizedPrice * 100);
        string transactionId = args.purchasedProduct.transactionID;

        // Declared before the lambda so the closure captures the variables; the platform branches
        // fill them in before validation can call successAction, so analytics gets the filled-in
        // values.
        string receipt = "";
        string signature = "";

        Action successAction = () => 
        {
            RaisePurchaseSucceeded();
            // Looks up the profile by the product's general id, the same id that InitializeIAPs
            // registered.
            IAPProfile profile = ProfileManager.Instance.GetIAPProfile(args.purchasedProduct.definition.id);
            Analytics.AnalyticsManager.RecordEvent(new Analytics.Schemas.IAPCompleted(profile, transactionId, receipt, signature));
            return;
        };

        if (Application.platform == RuntimePlatform.Android)
        {
            receipt = args.purchasedProduct.receipt;
            // The Android receipt is nested JSON; GooglePurchase.FromJson unpacks it so the signed
            // inner json string and its signature can be sent for validation.
            GooglePurchase gpReceipt = GooglePurchase.FromJson(receipt);
            signature = gpReceipt.PayloadData.signature;
            PlayFabIAPValidator.ValidateGPPurchase(currencyCode, amount, gpReceipt.PayloadData.json, signature, successAction, RaisePurchaseFailed);
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS the receipt comes from the Apple extension rather than the product's own
            // receipt field.
            receipt = _appleExtensions.GetTransactionReceiptForProduct(args.purchasedProduct);
            PlayFabIAPValidator.ValidateIOSPurchase(currencyCode, amount, receipt, successAction, RaisePurchaseFailed);
        }

        // Returned before validation finishes; the outcome reaches listeners only through the
        // validator's callbacks.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.LogErrorFormat("[IAPManager] Purchase Failed. Product: {0}, Reason: {1}", product.definition.storeSpecificId, failureReason);
        RaisePurchaseFailed();
    }

    void OnDeferred(Product item)
    {
        // Only logged; no event is raised for a deferred purchase.
        Debug.Log("[IAPManager] Purchase deferred: " + item.definition.id);
    }

    #region JSON Classes
    [Serializable]
    public class JsonData
    {
        public string orderId;
        public string packageName;
        public string productId;
        public long purchaseTime;
        public int purchaseState;
        public string purchaseToken;
    }

    [Serializable]
    public class PayloadData
    {
        public JsonData JsonData;

        // standard fields. Converted from json using FromJson<PayloadData>,
        // so the JsonData and Json vars must be of exactly this name

        public string signature;
        public string json;

        public static PayloadData FromJson( string json )
        {
            PayloadData payload = JsonUtility.FromJson<PayloadData>( json );
            // The payload's json field is itself a JSON string, so it is parsed a second time into
            // JsonData.
            payload.JsonData = JsonUtility.FromJson<JsonData>( payload.json );
            return payload;
        }
    }

    [Serializable]
    public class GooglePurchase
    {
        public PayloadData PayloadData;

        // Standard Google fields
        public string Store;
        public string TransactionID;
        public string Payload;

        public static GooglePurchase FromJson(string json)
        {
            GooglePurchase purchase = JsonUtility.FromJson<GooglePurchase>( json );
            // The outer receipt's Payload field is a JSON string holding signature and json, which
            // PayloadData.FromJson parses in turn.
            purchase.PayloadData = PayloadData.FromJson( purchase.Payload );
            return purchase;
        }
    }
    #endregion
}
