/*
 * Tracks the non-consumable remove-ads purchase with Unity IAP and stores the result as the
 * "ADsRemoved" preference. When that preference is 1, it tells the scene's ADDisplay to stop ads.
 * Start first applies the stored value, then initializes purchasing. OnInitialized restores Apple
 * transactions and checks the product's receipt, and ProcessPurchase applies a new purchase the
 * same way.
 */
using System;
using Firebase;

using UnityEngine;
using UnityEngine.Purchasing;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.Chartboost;

public class ADRemover : MonoBehaviour, IStoreListener
{
    public string removeAdsID;
    // Start is called before the first frame update
    public void Start()
    {

        // Applies the saved flag right away, so ads stop before the store answers.
        EnableDisableAds(PlayerPrefs.GetInt("ADsRemoved", 0));
        RestorePurchase();
    }

    public void RestorePurchase()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(removeAdsID, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void RemoveADs(Product passedProduct)
    {
        // A null product or one with no receipt writes 0. Since case 0 does nothing, that never
        // turns ads back on in an ADDisplay that has already stopped them.
        if (passedProduct != null && passedProduct.hasReceipt)
        {
            PlayerPrefs.SetInt("ADsRemoved", 1);
        }
        else
        {
            PlayerPrefs.SetInt("ADsRemoved", 0);
        }
        EnableDisableAds(PlayerPrefs.GetInt("ADsRemoved", 0));
    }

    void EnableDisableAds(int adsRemoved)
    {
        // With no ADDisplay in the scene, only the preference changes.
        ADDisplay ad = FindObjectOfType<ADDisplay>();
        if (ad == null)
        {
            return;
        }
        switch (adsRemoved)
        {
            case 0:
                break;
            case 1:
                ad.StopAds();
                break;
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        RemoveADs(e.purchasedProduct);
        // Complete tells Unity IAP the purchase is fully handled, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
        {
            if (result)
            {
                // This does not mean anything was restored,
                // merely that the restoration process succeeded.
            }
            else
            {
                // Restoration failed.
            }
        });
        var catalog = controller.products;
        // The product's receipt decides the flag; if the ID is not in the catalog, WithID gives
        // null and RemoveADs stores 0.
        var product = catalog.WithID(removeAdsID);
        RemoveADs(product);
    }
}
