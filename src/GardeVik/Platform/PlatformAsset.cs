/*
 * Holds a platform object's Apple and Android IDs; PlatformID returns the Android one.
 */
using UnityEngine;

namespace GardeVik.Platform
{
  public class PlatformAsset : ScriptableObject
  {
    public string AppleID = string.Empty;
    public string AndroidID = string.Empty;

    public string PlatformID
    {
      get
      {
        return AndroidID;
      }
    }
  }
}
