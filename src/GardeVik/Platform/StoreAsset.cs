/*
 * Holds a pair of store names and IDs. GetStore passes an explicit store through and resolves
 * Automatic from the running platform, with other platforms getting PlayStoreEditor.
 */
using UnityEngine;

namespace GardeVik.Platform
{
  public class StoreAsset : ScriptableObject
  {
    public string AppleName = string.Empty;
    public string AppleID = string.Empty;
    public string GoogleName = string.Empty;
    public string GoogleID = string.Empty;

    public Stores GetStore(Stores store)
    {
      if (store != Stores.Automatic)
        return store;

      switch (Application.platform)
      {
        case RuntimePlatform.Android:
          return Stores.PlayStore;
        case RuntimePlatform.IPhonePlayer:
          return Stores.AppStore;
        default:
          return Stores.PlayStoreEditor;
      }
    }
  }
}
