/*
 * Pushes a product's price text to a string UnityEvent at Start and again whenever DataBinding
 * reports a change in the product's metadata.
 */
using GardeVik.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace GardeVik.Platform
{
  public class BindTextToProductPrice : MonoBehaviour
  {
    public ProductAsset Product;
    public StringEvent OnChange;

    private void Start()
    {
      DataBinding.Subscribe<ProductMetadata>(OnMetadataChanged, () => Product.Metadata);
      OnMetadataChanged();
    }

    private void OnMetadataChanged()
    {
      var metadata = Product.Metadata;
      // In the USD branch, 0.99 gives "99¢" and 1.00 keeps the localized string. The multiply and
      // int cast truncate any fraction of a cent.
      var priceText = metadata.localizedPriceString;

      // Show US prices below a dollar in cents
      if (metadata.isoCurrencyCode == "USD" && metadata.localizedPrice >= 0.01m && metadata.localizedPrice <= 0.99m)
        priceText = string.Format("{0}¢", (int)(metadata.localizedPrice * 100));

      if (metadata != null && OnChange != null)
        OnChange.Invoke(priceText);
    }

    [System.Serializable]
    public class StringEvent : UnityEvent<string>
    {
    }
  }
}
