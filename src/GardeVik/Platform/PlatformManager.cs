/*
 * Manages Google Play Games sign-in through Unity's Social API, tracks whether to sign in
 * automatically, and runs code that needs a signed-in user. Start activates the platform, signs in
 * if the preference allows, and binds the signed-in state to the WhenSignedIn and WhenSignedOut
 * events. Work passed to ExecuteCodeWhenLoggedIn is queued, and the queue is flushed on each
 * enqueue and after each successful sign-in.
 */
using System;
using System.Collections.Generic;
using GardeVik.Data;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GardeVik.Platform
{
  public class PlatformManager : Singleton<PlatformManager>
  {
    public AchievementAsset LastUnlockedAchievement { get; private set; }
    
    public bool AutomaticSignInDefault = true;
    
    public UnityEngine.Events.UnityEvent OnAchievementUnlocked;
    public UnityEngine.Events.UnityEvent OnSignedIn;
    public UnityEngine.Events.UnityEvent OnSignedOut;

    public UnityEngine.Events.UnityEvent WhenSignedIn;
    public UnityEngine.Events.UnityEvent WhenSignedOut;
    
    public static bool IsAuthenticated
    {
      get { return Social.localUser.authenticated; }
    }

    public PersistentBool AutomaticSignIn;
    
    // Start is called before the first frame update
    void Start()
    {
      // Stored under this key, with AutomaticSignInDefault as its default. AuthenticateUser sets
      // it true, and a failed sign-in or SignOut sets it false; the check just below reads it.
      AutomaticSignIn = new PersistentBool("PlatformAutomaticSignIn", AutomaticSignInDefault);
      
      GooglePlayGames.PlayGamesPlatform.Activate();

      if(AutomaticSignIn.Value) AuthenticateUser();

      DataBinding.Subscribe<bool>(UpdateIsSignedInStatus, () => IsAuthenticated);
      UpdateIsSignedInStatus();
    }

    void UpdateIsSignedInStatus()
    {
      if(IsAuthenticated)
      {
        if(WhenSignedIn != null) WhenSignedIn.Invoke();
      }
      else
      {
        if(WhenSignedOut != null) WhenSignedOut.Invoke();
      }
    }

    public void AuthenticateUser()
    {
      AuthenticateUser(null);
    }
    
    private void AuthenticateUser(SuccessCallback callback)
    {
      // It is set before the attempt and reset on failure, so only a successful sign-in leaves
      // automatic sign-in on.
      AutomaticSignIn.Value = true;
      
      Social.localUser.Authenticate(success =>
        {
          Debug.Log(success ? "Successfully Logged In" : "Problem Logging In");
          
          // The caller's callback runs before the sign-in events and before queued code is
          // flushed.
          if(callback != null) callback(success);
          if(success)
          {
            Debug.Log(string.Format("Successfully Logged In: {0}", Social.localUser));

            if(OnSignedIn != null) OnSignedIn.Invoke();
            FlushQueuedCode();
          }
          else
          {
            AutomaticSignIn.Value = false;
            
            if(OnSignedOut != null) OnSignedOut.Invoke();
          }
        }
      );
    }
    
    public void SignOut()
    {
      AutomaticSignIn.Value = false;
      // OnSignedOut is not invoked here; only the IsAuthenticated binding set up in Start can
      // react.
      if (IsAuthenticated) GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
    }
    
    public void ShowAchievementsUI()
    {
      Debug.Log("Show Achievements");
        // When signed out, this signs in first and opens the UI only if that succeeds.
        if (IsAuthenticated) Social.ShowAchievementsUI();
        else AuthenticateUser(success => { if(success) Social.ShowAchievementsUI(); });
    }
    
    public void ShowLeaderboardUI()
    {
      Debug.Log("Show Leaderboards");
        if (IsAuthenticated) Social.ShowLeaderboardUI();
        else AuthenticateUser(success => { if(success) Social.ShowLeaderboardUI(); });
    }
    
    public static void FireAchievementUnlocked(AchievementAsset achievement)
    {
      Singleton<PlatformManager>.Instance._FireAchievementUnlocked(achievement);
    }

    /// <summary>
    /// LastUnlockedAchievement is set just before invoking, so listeners read it as the achievement
    /// that fired. With no event assigned, it is left unchanged.
    /// </summary>
    private void _FireAchievementUnlocked(AchievementAsset achievement)
    {
      if (OnAchievementUnlocked != null)
      {
        LastUnlockedAchievement = achievement;
        OnAchievementUnlocked.Invoke();
      }
    }
    
    /// <summary>
    /// Executes Code whenever loggedin
    /// </summary>
    /// <param name="code"></param>
    public static void ExecuteCodeWhenLoggedIn(CallbackHandler code)
    {
      Singleton<PlatformManager>.Instance.queuedCode.Add(code);
      Singleton<PlatformManager>.Instance.FlushQueuedCode();
    }

    private List<CallbackHandler> queuedCode = new List<CallbackHandler>();
    private void FlushQueuedCode()
    {
      // Nothing runs while signed out; items stay queued in insertion order, and the list is
      // cleared only after all of them have run.
      if(!IsAuthenticated) return;
      foreach(var item in queuedCode)
        item();
      queuedCode.Clear();
    }

    public delegate void SuccessCallback(bool success);
  }
}
