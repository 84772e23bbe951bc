/*
 * Connects the game to Unity IAP for four consumable gem packs, turns store callbacks into game
 * events, and looks up prices and configured reward amounts. InitializePurchasing registers the
 * products and builds a receipt validator, then hands this listener to UnityPurchasing.Initialize;
 * the store answers through OnInitialized, which fills the static controller fields that every
 * later call checks. BuyProductID only starts a purchase, and the store reports the outcome
 * through ProcessPurchase or OnPurchaseFailed. ProcessPurchase skips transaction IDs it has
 * already handled, validates receipts on Android, iOS and OSX, and broadcasts EVENT_STORE_BUY_GEM
 * with the pack index 0 to 3. The getter methods at the end map a store slot index to a price
 * string or to numbers from N5Config.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

// Thu vien mua hang
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

using UnityEngine.Purchasing.Security;

public class LsIApManager : MonoBehaviour, IStoreListener
{
    // ID San pham
    public const string productId1 = "gem_01";
    public const string productId2 = "gem_02";
    public const string productId3 = "gem_03";
    public const string productId4 = "gem_04";

    /// <summary>
    /// Static, so it is shared by every instance; it stays null until OnInitialized runs, and
    /// together with extensionProvider it decides IsInitialized.
    /// </summary>
    private static IStoreController storeController = null;
    private static IExtensionProvider extensionProvider;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it points at the most recently awakened instance
    /// and is null after that instance is destroyed.
    /// </summary>
    public static LsIApManager Static;
    
    /// <summary>
    /// Created just before UnityPurchasing.Initialize, so it exists before the store can call
    /// ProcessPurchase on this listener.
    /// </summary>
    private CrossPlatformValidator validator;

    /// <summary>
    /// Holds the transaction IDs whose gems were already broadcast, so a repeated delivery returns
    /// Complete without granting again; it lives in memory only, for as long as this component
    /// does.
    /// </summary>
    private List<string> listRecentTransactionId = new List<string>();



    private void Awake()
    {
        Static = this;
    }

    private void OnDestroy()
    {
        Static = null;
    }


    // Use this for initialization
    private void Start()
    {
    }


    public void RequestProductInfo()
    {
    }

    private static Action<bool> purchaseCallback;
    private static Dictionary<string, int> productIndexById;
    private bool IsInitialized()
    {
        // Both fields are assigned together in OnInitialized, so either check alone would give the
        // same answer here.
        return (storeController != null && extensionProvider != null);
    }
    public void InitializePurchasing()
    {
        if (IsInitialized() == true)
        {
            return;
        }

        var module = StandardPurchasingModule.Instance();
        // Each pack is registered as Consumable under the same ID on both Apple and Google Play,
        // so one ID string serves both stores.
        var builder = ConfigurationBuilder.Instance(module);

        // Gem Package 0
        builder.AddProduct(productId1, ProductType.Consumable, new IDs
        {
            { productId1, AppleAppStore.Name },
            { productId1, GooglePlay.Name }
        });
        // Gem Package 1
        builder.AddProduct(productId2, ProductType.Consumable, new IDs
        {
            { productId2, AppleAppStore.Name },
            { productId2, GooglePlay.Name }
        });
        // Gem Package 2
        builder.AddProduct(productId3, ProductType.Consumable, new IDs
        {
            { productId3, AppleAppStore.Name },
            { productId3, GooglePlay.Name }
        });
        // Gem package 3
        builder.AddProduct(productId4, ProductType.Consumable, new IDs
        {
            { productId4, AppleAppStore.Name },
            { productId4, GooglePlay.Name }
        });

        // Receipts are checked against the tangle data and the app's bundle identifier; a receipt
        // from another app fails validation.
        validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                       AppleTangle.Data(), Application.bundleIdentifier);

        // Initialization is asynchronous; the result arrives later through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    // Mua sản phẩm bằng ID
    public void BuyProductID(string productId)
    {
        // Nếu đã khởi tạo quá trình mua hàng
        try
        {
            // A purchase is started only after OnInitialized has filled the store fields;
            // otherwise nothing happens beyond a warning, and the caller gets no return value
            // either way.
            if (IsInitialized() == true)
            {
                // WithID gives null for an ID the store does not know, and that case falls to the
                // warning branch below.
                Product product = storeController.products.WithID(productId);

                // Nếu sản phẩm có đủ loại thì mua
                if (product != null && product.availableToPurchase)
                {
                   Debug.LogWarning("LsIApManager - " +
                        string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                    storeController.InitiatePurchase(product);
                }
                else
                {
                    Debug.LogWarning("LsIApManager - BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.LogWarning("LsIApManager - BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("LsIApManager - BuyProductID: FAIL. Exception during purchase. " + e);
        }

    }

    // Khôi phục giao dịch
    public void RestorePurchase()
    {
        if (IsInitialized() == false)
        {
            Debug.LogWarning("LsIApManager - RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Đang trên iOS, OSX? - Phục hồi
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.LogWarning("LsIApManager - RestorePurchases started ...");

            // Restored Apple transactions come back through ProcessPurchase; this callback only
            // logs whether the restore request succeeded.
            var apple = extensionProvider.GetExtension<IAppleExtensions>();

            apple.RestoreTransactions((result) =>
            {
                Debug.LogWarning("LsIApManager - RestorePurchases continuing: " + result +
                    ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // no restore on Android
        }
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController sc, IExtensionProvider ep)
    {
        Debug.LogWarning("LsIApManager - OnInitialized : PASS");

        // The fields are set before the broadcast so listeners can already call BuyProductID or
        // GetPriceFromGemStore and get real data, and before RestorePurchase, which returns early
        // unless IsInitialized is true.
        storeController = sc;
        extensionProvider = ep;
        LsEventListener.Broadcast("EVENT_STORE_INITIALIZED");
        RestorePurchase();
    }

    public void OnInitializeFailed(InitializationFailureReason reason)
    {
        // Nothing retries here; the store fields stay null, so later buys only log "Not
        // initialized".
        Debug.LogWarning("LsIApManager - OnInitializeFailed InitializationFailureReason:" + reason);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Returning Complete tells the store the transaction is finished, so a duplicate ID is
        // closed without a second reward.
        if (listRecentTransactionId.Contains(args.purchasedProduct.transactionID) == true)
        {
            return PurchaseProcessingResult.Complete;
        }

        Debug.LogWarning(string.Format("LsIApManager - ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        
        // Receipts are validated only on these platforms; anywhere else, such as the editor,
        // purchases go straight to the reward step.
        if (Application.platform == RuntimePlatform.Android || 
            Application.platform == RuntimePlatform.IPhonePlayer || 
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            try
            {
                // Validate throws IAPSecurityException for a bad receipt; the loop below only logs
                // the receipt fields and grants nothing.
                var result = validator.Validate(args.purchasedProduct.receipt);
                // For informational purposes, we list the receipt(s)
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);

                    GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                    if (null != google)
                    {
                        Debug.Log(google.purchaseState);
                    }

                    AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
                    if (null != apple)
                    {
                        Debug.Log(apple.originalTransactionIdentifier);
                        Debug.Log(apple.subscriptionExpirationDate);
                        Debug.Log(apple.cancellationDate);
                        Debug.Log(apple.quantity);
                    }
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                // Completing an invalid purchase closes the transaction without any reward, so the
                // store will not deliver it again.
                return PurchaseProcessingResult.Complete;
            }
        }

        // Each known ID maps to pack index 0 to 3 in the event, and its transaction ID is recorded
        // only after the broadcast; an unknown ID grants nothing and is not recorded.
        switch (args.purchasedProduct.definition.id)
        {
            case productId1:
                LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", 0);
                listRecentTransactionId.Add(args.purchasedProduct.transactionID);
                break;
            case productId2:
                LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", 1);
                listRecentTransactionId.Add(args.purchasedProduct.transactionID);
                break;
            case productId3:
                LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", 2);
                listRecentTransactionId.Add(args.purchasedProduct.transactionID);
                break;
            case productId4:
                LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", 3);
                listRecentTransactionId.Add(args.purchasedProduct.transactionID);
                break;
        }

        // This lookup is used only for the log lines below and does not affect the reward.
        var product = storeController.products.WithID(args.purchasedProduct.definition.id);

        if (product != null)
        {
            var parameters = new Dictionary<string, object>
            {
                { "mygame_packagename", "Android - com.pelvovel.p007 : " + product.definition.storeSpecificId }
            };
            Debug.Log("Param - " + parameters["mygame_packagename"]);
            Debug.Log("Price - " + decimal.ToSingle(product.metadata.localizedPrice));
            Debug.Log("Currency - " + product.metadata.isoCurrencyCode);
        }

        // Sent for every purchase that reaches this point, including IDs that matched no case,
        // always with platform set to 1.
        Analytics.CustomEvent("iap_verified", new Dictionary<string, object> { { "platform", 1 } });


        // Every path returns Complete, so no purchase is ever left pending with the store.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
    {
        Debug.LogWarning(string.Format("LsIApManager - OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        // Listeners get only the failure event, with no product or reason attached.
        LsEventListener.Broadcast("EVENT_STORE_BUY_GEM_FAIL");
    }

    public string GetPriceFromGemStore(int index)
    {
        Product product = null;
        // Returned when the store is not initialized yet or the product is missing.
        string priceString = "??$";

        // Index 2 gives gem_03 and index 3 gives gem_04; any other value, including negatives and
        // 0, falls through to gem_01.
        string productId = index == 3 ? productId4 : index == 2 ? productId3 : index == 1 ? productId2 : productId1;
        if (IsInitialized() == true)
        {
            product = storeController.products.WithID(productId);
        }

        if (null != product)
        {
            priceString = product.metadata.localizedPriceString;
        }

        return priceString;
    }

    public int GetGiveGemFromGemStore(int index)
    {
        // Indices 1 to 4 select Product1 to Product4, and any other value gives Product0, so this
        // covers five slots while the gem IAP list has four.
        int giveGem = index == 4 ? N5Config.Static.storeGemNumberProduct4 : index == 3 ? N5Config.Static.storeGemNumberProduct3 : index == 2 ? N5Config.Static.storeGemNumberProduct2 : index == 1 ? N5Config.Static.storeGemNumberProduct1 : N5Config.Static.storeGemNumberProduct0;
        return giveGem;
    }

    public int GetGiveGoldFromGoldStore(int index)
    {
        // Gold slots 1 to 3 select their own field and any other index gives slot 0;
        // GetUseGemFromGoldStore uses the same mapping, so one index gives both the gold reward
        // and its gem cost.
        int giveGold = index == 3 ? N5Config.Static.storeGoldGiveGoldForGold3 : index == 2 ? N5Config.Static.storeGoldGiveGoldForGold2 : index == 1 ? N5Config.Static.storeGoldGiveGoldForGold1 : N5Config.Static.storeGoldGiveGoldForGold0;
        return giveGold;
    }

    public int GetUseGemFromGoldStore(int index)
    {
        int useGem = index == 3 ? N5Config.Static.storeGoldUseGemForGold3 : index == 2 ? N5Config.Static.storeGoldUseGemForGold2 : index == 1 ? N5Config.Static.storeGoldUseGemForGold1 : N5Config.Static.storeGoldUseGemForGold0;
        return useGem;
    }

}         
