/*
 * Treats several tiers as one product. The group is Owned if any tier is owned, otherwise
 * Available if any tier is available, otherwise Unavailable. Purchase starts the purchase of one
 * tier.
 */
using System.Linq;
using UnityEngine;

namespace GardeVik.Platform
{
  [CreateAssetMenu]
  public class ProductGroupAsset : ScriptableObject
  {
    public ProductAsset[] Tiers;

    public ProductStatus Status
    {
      get
      {
        if (Tiers.Any(tier => tier.Status == ProductStatus.Owned))
          return ProductStatus.Owned;
        if (Tiers.Any(tier => tier.Status == ProductStatus.Available))
          return ProductStatus.Available;
        return ProductStatus.Unavailable;
      }
    }

    public void Purchase(int tier)
    {
      Tiers[tier].Purchase();
    }
  }
}
