/*
 * Wraps Unity IAP for three consumable products, whose store ids and USD price strings sit in
 * parallel arrays read by the same store index. Awake builds the store configuration on mobile
 * platforms only and starts asynchronous initialization. Until OnInitialized stores the
 * controller, GetProduct returns null and BuyProduct returns false. BuyProduct records the index
 * and the success and fail callbacks; ProcessPurchase or OnPurchaseFailed later invokes the stored
 * callback. ProcessPurchase also logs the purchase to the game-log server and to an analytics
 * purchase event, using the recorded index. The callbacks stay stored after use until the next
 * BuyProduct replaces them.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoSingleton<IAPManager>, IStoreListener
{
    /// <summary>
    /// Static, so the controller set by OnInitialized is shared by every instance of this class.
    /// </summary>
    private static IStoreController m_StoreController;
    private IAppleExtensions m_AppleExtensions;
    private static IExtensionProvider m_StoreExtensionProvider;
    public enum StoreProductType
    {
        Jewel1,
        Jewel2,
        Jewel3
    }

    private System.Action<PurchaseEventArgs> actionPurchaseSuccess;
    private System.Action<PurchaseFailureReason> actionPurchaseFail;

    /// <summary>
    /// Parallel to strPriceDollar: index 1 means "jewel_02" and "299". The price strings are parsed
    /// as whole dollars, so "199" becomes 199.
    /// </summary>
    private readonly string[] productIds = { "jewel_01", "jewel_02", "jewel_03" };
    private readonly string[] strPriceDollar = { "199", "299", "599" };
    /// <summary>
    /// Stays -1 until BuyProduct runs; ProcessPurchase uses it to look up the product id and price
    /// it logs.
    /// </summary>
    private int m_selectedStoreIndex = -1;

    public override void Awake()
    {
        base.Awake();

        // Off mobile, purchasing is never initialized, so m_StoreController stays null and
        // BuyProduct returns false.
        if (!Application.isMobilePlatform)
            return;

        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("GOOGLE_PLAY_PUBLIC_KEY");

        // Each id is registered as Consumable, so it can be bought again after a completed
        // purchase.
        for (int i = 0; i < productIds.Length; i++)
            builder.AddProduct(productIds[i], ProductType.Consumable);

        // This object receives the outcome as the IStoreListener, through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    // 구매 id에 해당하는 Product 반환
    public Product GetProduct(int storeIdIndex)
    {
        if (m_StoreController == null)
            return null;

        // storeIdIndex must be 0 to 2, or the array access throws before the store lookup.
        return m_StoreController.products.WithStoreSpecificID(productIds[storeIdIndex]);
    }

    public bool BuyProduct(int storeIdIndex, Action<PurchaseEventArgs> success, Action<PurchaseFailureReason> fail)
    {
        if (m_StoreController == null)
            return false;
        
        // Recorded before InitiatePurchase because ProcessPurchase arrives later and reads it. A
        // second BuyProduct before the first finishes overwrites the index and both callbacks.
        m_selectedStoreIndex = storeIdIndex;

        actionPurchaseSuccess = success;
        actionPurchaseFail = fail;
        // Returning true means only that the purchase was started; the outcome arrives through the
        // stored callbacks.
        m_StoreController.InitiatePurchase(m_StoreController.products.WithStoreSpecificID(productIds[storeIdIndex]));

        return true;
    }

    public void RestorePurchases()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            Debug.Log("RestorePurchases started ...");

            // m_AppleExtensions is assigned in OnInitialized.
            m_AppleExtensions.RestoreTransactions(
                result => {
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                    // The restore callback only logs each product's title, price and receipt flag;
                    // it grants nothing.
                    for (int i = 0; i < m_StoreController.products.all.Length; i++)
                    {
                        var product = m_StoreController.products.all[i];
                        var str = string.Format("{0} - {1} - {2}", product.metadata.localizedTitle, product.metadata.localizedPriceString, product.hasReceipt);
                        Debug.Log(str);
                    }
                });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    #region IStoreListener 구현

    /// <summary>
    /// Runs once initialization succeeds; from then on GetProduct and BuyProduct use the stored
    /// controller.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();

        Debug.Log("Available items: " + controller.products.all.Length);

        foreach (var item in controller.products.all)
        {
            Debug.Log("item : " + item);
            if (item.availableToPurchase)
            {
                Debug.Log(string.Join(" - ",
                        new[]
                        {
                        item.metadata.localizedTitle,
                        item.metadata.localizedDescription,
                        item.metadata.isoCurrencyCode,
                        item.metadata.localizedPrice.ToString(),
                        item.metadata.localizedPriceString
                        }));
            }
        }

        // Logs title and price for every product, including those skipped above as not available
        // to purchase.
        for (int i = 0; i < m_StoreController.products.all.Length; i++)
        {
            var product = m_StoreController.products.all[i];
            var str = string.Format("{0} - {1}", product.metadata.localizedTitle, product.metadata.localizedPriceString);
            Debug.Log(str);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");
        // Unknown is the default, so AppNotKnown and any unlisted reason reach the fail callback
        // as Unknown.
        var purchaseError = PurchaseFailureReason.Unknown;

        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                purchaseError = PurchaseFailureReason.PurchasingUnavailable;
                // Ask the user if billing is disabled in device settings.
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                purchaseError = PurchaseFailureReason.ProductUnavailable;
                // Developer configuration error; check product metadata.
                Debug.Log("No products available for purchase!");
                break;
        }

        // Runs only if a fail callback was already stored by BuyProduct.
        if (actionPurchaseFail != null)
            actionPurchaseFail(purchaseError);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        //ProcessPurchase should not return Pending as this sample does not implement receipt validation using a server.
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        // The success callback runs first, before the server and analytics logs below.
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);

        if (actionPurchaseSuccess != null)
            actionPurchaseSuccess(e);

        // The product id from productIds goes into the order_id field, with the price string and
        // the store receipt.
        GameServerLogManager.SendInAppLog(productIds[m_selectedStoreIndex], strPriceDollar[m_selectedStoreIndex], e.purchasedProduct.receipt);

        decimal priceDollar;
        // The TryParse result is ignored: "299" gives 299, and a string that fails to parse leaves
        // priceDollar at 0.
        decimal.TryParse(strPriceDollar[m_selectedStoreIndex], out priceDollar);
        Appboy.AppboyBinding.LogPurchase(e.purchasedProduct.definition.id, "USD", priceDollar);

        // Complete marks the transaction finished, so the store does not deliver it again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        //this reason with the user to guide their troubleshooting actions.
        Debug.Log("Purchase failed: " + product.definition.id);
        Debug.Log(failureReason);

        // The stored fail callback receives the store's reason unchanged.
        if (actionPurchaseFail != null)
            actionPurchaseFail(failureReason);
    }

    #region UnityPurchasingExtension events

    private void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }

    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }

    #endregion UnityPurchasing events

    /// <summary>
    /// "$10" gives "$ 10". "10$" stays as it is because the first character is a digit, and "US$10"
    /// stays because the second is not. Null, empty and one-character strings are returned as
    /// given.
    /// </summary>
    public string GetPrettyLocalizedPriceString(string localizedPriceString)
    {
        // $10 이렇게 나와서 앞에 오면 $ 10 처럼 중간에 공간을 추가해준다
        if (!string.IsNullOrEmpty(localizedPriceString) && localizedPriceString.Length > 1)
        {
            // 앞에 숫자가 아닐 경우만 중간에 스페이스. . 스페이스
            if (localizedPriceString[0] < '0' || localizedPriceString[0] > '9')
            {
                if (localizedPriceString[1] >= '0' && localizedPriceString[1] <= '9')
                    return localizedPriceString[0] + " " + localizedPriceString.Substring(1);
            }
        }

        return localizedPriceString;
    }
    #endregion IStoreListener 구현
}
