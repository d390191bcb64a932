/*
 * The three states a product or product group reports.
 */
namespace GardeVik.Platform
{
  public enum ProductStatus
  {
    Unavailable,
    Available,
    Owned
  }
}
