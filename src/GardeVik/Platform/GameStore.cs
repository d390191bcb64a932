/*
 * Sets up Unity IAP for a fixed list of ProductAssets and routes the store's callbacks back to the
 * matching asset. Awake registers each asset's IDs and starts initialization. OnInitialized hands
 * the controller to every asset and keeps the Apple extensions that restoring needs, so
 * RestoreTransactions does nothing until then. Purchase results, failures and deferrals are logged
 * and forwarded to the asset whose IsProduct accepts the product.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace GardeVik.Platform
{
  public class GameStore : Singleton<GameStore>, IStoreListener
  {
    public ProductAsset[] ProductAssets;

    private IAppleExtensions m_AppleExtensions;
    
    private bool storeInitialized;

    public bool StoreInitialized
    {
      get
      {
        return storeInitialized;
      }
    }
    
    /// <summary>
    /// Scans in order and returns the first asset whose IsProduct matches, or null when none does;
    /// callers then skip notification.
    /// </summary>
    private ProductAsset GetProductAsset(Product product)
    {
      foreach (var item in ProductAssets)
      {
        if (item.IsProduct(product))
          return item;
      }
      
      return null;
    }

    public virtual void Awake()
    {
      var module = StandardPurchasingModule.Instance();
      
      module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

      var builder = ConfigurationBuilder.Instance(module);

//////////////// BEGIN ADD PRODUCTS ON INIT 

      builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = true;
      foreach (var item in ProductAssets)
      {
          // Product IDs, types and any per-store alternate IDs come from each asset, so the
          // inspector's asset list defines every product the store knows.
          builder.AddProduct(item.ProductID, item.ProductType, item.AdditionalIDs);
      }

      // This is required for unit testing
      builder.Configure<IAmazonConfiguration>().WriteSandboxJSON(builder.products);

      // Initialization finishes asynchronously by calling OnInitialized or OnInitializeFailed on
      // this listener.
      UnityPurchasing.Initialize(this, builder);
      
//////////////// END ADD PRODUCTS ON INIT
    }
    
    public void RestoreTransactions()
    {
      // Passes a no-op so the overload can invoke the callback unconditionally.
      RestoreTransactions(result => { });
    }
    
    public void RestoreTransactions(Action<bool> callback)
    {
      // Before initialization m_AppleExtensions is not yet assigned, so the call returns without
      // invoking the callback at all.
      if(!StoreInitialized) return;
      m_AppleExtensions.RestoreTransactions(result =>
        {
          OnTransactionsRestored(result);
          callback(result);
        }
      );
    }

    //  
    // --- IStoreListener
    //

    // Called Auto Magically when UnityPurchasing.Initialize called
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
      storeInitialized = true;
      foreach(var asset in ProductAssets)
        asset.SetStoreController(controller);
      // The deferred listener routes purchases left pending, for example awaiting approval, to
      // OnPurchaseDeferred.
      m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
      m_AppleExtensions.RegisterPurchaseDeferredListener(OnPurchaseDeferred);
      
      Debug.Log("Available items:");
      // Only products the store marks purchasable are logged, each as title - description -
      // currency - price - formatted price.
      foreach (var item in controller.products.all)
      {
        if (item.availableToPurchase)
        {
          Debug.Log(string.Join(" - ",
            new[]
            {
              item.metadata.localizedTitle, item.metadata.localizedDescription,
              item.metadata.isoCurrencyCode, item.metadata.localizedPrice.ToString(),
              item.metadata.localizedPriceString
            }));
        }
      }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
      // The flag stays false, so RestoreTransactions stays a no-op. Failure reasons not listed in
      // the switch get only the generic log line.
      storeInitialized = false;
      Debug.Log("Billing failed to initialize!");
      switch (error)
      {
        case InitializationFailureReason.AppNotKnown:
          Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
          break;
        case InitializationFailureReason.PurchasingUnavailable:
          // Ask the user if billing is disabled in device settings.
          Debug.Log("Billing disabled!");
          break;
        case InitializationFailureReason.NoProductsAvailable:
          // Developer configuration error; check product metadata.
          Debug.Log("No products available for purchase!");
          break;
      }
    }

    // Called Auto Magically when a Purchase Processed Successfully
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
      Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
      Debug.Log("Receipt: " + e.purchasedProduct.receipt);

      // A product with no matching asset is still reported Complete, just without a success event.
      ProductAsset asset = GetProductAsset(e.purchasedProduct);
      if(asset != null) asset.FirePurchaseSuccess();

      // Indicate we have handled this purchase, we will not be informed of it again.
      return PurchaseProcessingResult.Complete;
    }
    
    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
      Debug.Log("Purchase failed: " + item.definition.id);
      Debug.Log(r);

      ProductAsset asset = GetProductAsset(item);
      if(asset != null) asset.FirePurchaseFail();
    }

    public void OnTransactionsRestored(bool success)
    {
      Debug.Log("Transactions restored.");
    }
    
    public void OnPurchaseDeferred(Product item)
    {
      Debug.Log("Purchase deferred: " + item.definition.id);
      ProductAsset asset = GetProductAsset(item);
      if(asset != null) asset.FirePurchaseDeferred();
    }
  }
}
