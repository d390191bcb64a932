/*
 * Reports a full unlock of one platform achievement through Unity's Social API. The report waits
 * until PlatformManager has a signed-in user, and success is remembered in memory so later calls
 * return at once.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GardeVik.Platform
{
  [CreateAssetMenu]
  public class AchievementAsset : PlatformAsset
  {
    private bool wasUnlocked;

    public void Unlock()
    {
      Unlock(null);
    }
    
    /// <summary>
    /// The callback gets true at once if already unlocked, false at once if PlatformID is empty,
    /// and otherwise the result of the report.
    /// </summary>
    public void Unlock(Action<bool> callback)
    {
      Debug.Log("Unlock Achievement: " + name);
      if(wasUnlocked) { if(callback != null) callback(true); return; }
      var id = PlatformID;

      if(string.IsNullOrEmpty(id)) { if(callback != null) callback(false); return; }

      PlatformManager.ExecuteCodeWhenLoggedIn(() =>
        {
        var a = Social.CreateAchievement();

        a.id = id;
        a.percentCompleted = 100;
        a.ReportProgress(success =>                             
          {
            // Handle success or failure
            if(success)
            {
              Debug.Log("Successfully Unlocked: " + name);
              wasUnlocked = true;
            }
            else Debug.Log("Failed to Unlocked: " + name);
            if(callback != null) callback(success);
            // Unlock listeners are notified after the callback, and only on success.
            if(success) PlatformManager.FireAchievementUnlocked(this);
          }
        );
      }
      );
    }
  }
}
