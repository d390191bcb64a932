/*
 * Keeps one in-app product's ID and type as an asset and answers its metadata and status from the
 * store controller it is given. Until SetStoreController is called, Metadata is empty, Status is
 * Unavailable and Purchase does nothing. The Fire methods raise the outcome events, and a success
 * also marks this instance Owned.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace GardeVik.Platform
{
  [CreateAssetMenu]
  public class ProductAsset : ScriptableObject
  {
    public string ProductID = string.Empty;
    public ProductType ProductType = ProductType.NonConsumable;
    public IDs AdditionalIDs;

    public UnityEvent OnPurchaseSuccess;
    public UnityEvent OnPurchaseFail;
    public UnityEvent OnPurchaseDeferred;

    private IStoreController storeController;
    private bool purchased;
    /// <summary>
    /// Returned whenever there is no store product or no metadata, so Metadata never returns null.
    /// </summary>
    private readonly ProductMetadata emptyMetadata = new ProductMetadata();

    private Product StoreProduct
    {
      // Looks up the store product by ProductID, and yields null when no controller is set.
      get { return storeController != null ? storeController.products.WithID(ProductID) : null; }
    }

    public bool IsProduct(Product product)
    {
      return product != null && product.definition.id == ProductID;
    }

    public void SetStoreController(IStoreController controller)
    {
      storeController = controller;
    }

    public ProductMetadata Metadata
    {
      get
      {
        var product = StoreProduct;
        return product != null && product.metadata != null ? product.metadata : emptyMetadata;
      }
    }

    public ProductStatus Status
    {
      get
      {
        // The local purchased flag wins over the store's availability.
        if (purchased)
          return ProductStatus.Owned;
        var product = StoreProduct;
        return product != null && product.availableToPurchase ? ProductStatus.Available : ProductStatus.Unavailable;
      }
    }

    public void Purchase()
    {
      if (storeController != null)
        storeController.InitiatePurchase(ProductID);
    }

    /// <summary>
    /// The flag is set before invoking, so listeners already see Status as Owned.
    /// </summary>
    public void FirePurchaseSuccess()
    {
      purchased = true;
      OnPurchaseSuccess.Invoke();
    }

    public void FirePurchaseFail()
    {
      OnPurchaseFail.Invoke();
    }

    public void FirePurchaseDeferred()
    {
      OnPurchaseDeferred.Invoke();
    }
  }
}
