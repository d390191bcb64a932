/*
 * The store choices, where Automatic is resolved by StoreAsset.GetStore.
 */
namespace GardeVik.Platform
{
  public enum Stores
  {
    Automatic,
    AppStore,
    AppStoreEditor,
    PlayStore,
    PlayStoreEditor,
    AmazonStore,
    AmazonStoreEditor
  }
}
