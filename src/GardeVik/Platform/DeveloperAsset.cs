/*
 * Opens a developer's profile or app list in a store, logging an analytics event when in play
 * mode. GetStore resolves the requested store, which is then mapped to a URL built from the
 * inherited Apple or Google name or ID.
 */
using UnityEngine;
using UnityEngine.Analytics;

namespace GardeVik.Platform
{
  
  [CreateAssetMenu]
  public class DeveloperAsset : StoreAsset
  {
    public void ShowProfile()
    {
      ShowProfile(Stores.Automatic);
    }
    
    public void ShowProfile(Stores store)
    {
      if (Application.isPlaying)
      {
        Analytics.CustomEvent("ShowDeveloperProfile");
      }
      _ShowProfile(store);
    }
    
    /// <summary>
    /// App Store slugs lowercase AppleName and drop its spaces. The Play Store search swaps spaces
    /// for '+', so "Garde Vik" gives pub:Garde+Vik. Both Amazon cases open nothing.
    /// </summary>
    private void _ShowProfile(Stores store)
    {
      switch (GetStore(store))
      {
        case Stores.AppStore:
          Application.OpenURL(string.Format("itms-apps://itunes.com/apps/{0}", AppleName.Replace(" ", string.Empty).ToLower()));
          break;
        case Stores.AppStoreEditor:
          Application.OpenURL(string.Format("https://itunes.com/apps/{0}", AppleName.Replace(" ", string.Empty).ToLower()));
          break;
        case Stores.PlayStore:
          Application.OpenURL(string.Format("market://search?q=pub:{0}&c=apps", GoogleName.Replace(" ", "+")));
          break;
        case Stores.PlayStoreEditor:
          Application.OpenURL(string.Format("https://play.google.com/store/apps/dev?id={0}", GoogleID));
          break;
        case Stores.AmazonStore:
          break;
        case Stores.AmazonStoreEditor:
          break;
      }
    }

    public void ShowApps()
    {
      ShowApps(Stores.Automatic);
    }
    
    public void ShowApps(Stores store)
    {
      if (Application.isPlaying)
        Analytics.CustomEvent("ShowDeveloperApps");

      // Only the Play Store web case has a separate app-list URL; every other store falls through
      // to the profile page.
      var actStore = GetStore(store);
      if (actStore == Stores.PlayStoreEditor)
      {
        Application.OpenURL(string.Format("https://play.google.com/store/apps/developer?id={0}", GoogleName.Replace(" ", "+")));
      }
      else
      {
        _ShowProfile(store);
      }
    }
  }
}
