/*
 * Opens an app's page in the App Store, Play Store or Amazon Appstore, logging an analytics event
 * when in play mode. Both public entry points end in _ShowDetails. It builds a store-specific URL
 * from the inherited Apple and Google identifiers for whichever store GetStore returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace GardeVik.Platform
{
  [CreateAssetMenu]
  public class AppAsset : StoreAsset
  {
    public DeveloperAsset Developer;
    
    public void ShowDetails()
    {
      ShowDetails(Stores.Automatic);
    }
    
    public void ShowDetails(Stores store)
    {
      if (Application.isPlaying)
        Analytics.CustomEvent("ShowAppDetails", new Dictionary<string, object>
          {
            { "name", name }
          }
        );
      _ShowDetails(store);
    }
    
    /// <summary>
    /// Native stores get app URL schemes and the Editor variants get web URLs. The App Store slug
    /// is AppleName lowercased without spaces, so "Garde Vik" becomes "gardevik". Both Amazon cases
    /// reuse GoogleID as the package, and any other store value opens nothing.
    /// </summary>
    private void _ShowDetails(Stores store)
    {
      switch (GetStore(store))
      {
        case Stores.AppStore:
          Application.OpenURL(string.Format("itms-apps://itunes.com/app/{0}/id{1}"
              , AppleName.Replace(" ", string.Empty).ToLower()
              , AppleID
            )
          );
          break;
        case Stores.AppStoreEditor:
          Application.OpenURL(string.Format("https://itunes.com/app/{0}/id{1}"
              , AppleName.Replace(" ", string.Empty).ToLower(), AppleID
            )
          );
          break;
        case Stores.PlayStore:
          Application.OpenURL(string.Format("market://details?id={0}", GoogleID));
          break;
        case Stores.PlayStoreEditor:
          Application.OpenURL(string.Format("https://play.google.com/store/apps/details?id={0}", GoogleID));
          break;
        case Stores.AmazonStore:
          Application.OpenURL(string.Format("amzn://apps/android?p={0}", GoogleID));
          break;
        case Stores.AmazonStoreEditor:
          Application.OpenURL(string.Format("http://www.amazon.com/gp/mas/dl/android?p={0}", GoogleID));
          break;
      }
    }

    public void ShowUserReviews()
    {
      ShowUserReviews(Stores.Automatic);
    }
    
    public void ShowUserReviews(Stores store)
    {
      if (Application.isPlaying)
        Analytics.CustomEvent("ShowAppUserReviews", new Dictionary<string, object>
          {
            { "name", name }
          }
        );

      // Opens the same page as ShowDetails; only the analytics event name differs.
      _ShowDetails(store);
    }
  }
}
