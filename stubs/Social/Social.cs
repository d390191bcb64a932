// Stand-in for the sign-in service: Unity's Social API with Google Play Games as its platform. A
// local player signs in and out; the service keeps each achievement's progress and prints what it
// holds when its screens are shown.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		void ReportProgress(Action<bool> callback);
	}

	public class LocalPlayer : ILocalUser
	{
		const string userName = "Local Player";
		public bool authenticated { get; internal set; }
		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			Console.WriteLine("Social: " + userName + " signed in");
			if (callback != null) callback(true);
		}
		public override string ToString() { return userName; }
	}

	public class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public void ReportProgress(Action<bool> callback)
		{
			Social.Progress[id] = percentCompleted;
			Console.WriteLine("Social: achievement " + id + " at " + percentCompleted + "%");
			if (callback != null) callback(true);
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static readonly LocalPlayer s_localUser = new LocalPlayer();

		/// <summary>The progress the service holds, by achievement id.</summary>
		public static readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

		public static ILocalUser localUser { get { return s_localUser; } }
		public static IAchievement CreateAchievement() { return new Achievement(); }
		public static void ShowAchievementsUI()
		{
			Console.WriteLine("Social: achievements of " + s_localUser + ": " + (Progress.Count == 0 ? "none" : string.Join(", ", Progress)));
		}
		public static void ShowLeaderboardUI() { Console.WriteLine("Social: leaderboards of " + s_localUser + ": none"); }

		internal static void SignOut()
		{
			s_localUser.authenticated = false;
			Console.WriteLine("Social: " + s_localUser + " signed out");
		}

		/// <summary>The platform that serves the calls above, once one is activated.</summary>
		internal static GooglePlayGames.PlayGamesPlatform Active;
	}

	public static partial class Host
	{
		static partial void ResetSocial()
		{
			((LocalPlayer)Social.localUser).authenticated = false;
			Social.Progress.Clear();
			Social.Active = null;
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform s_instance;
		public static PlayGamesPlatform Instance { get { return s_instance ?? (s_instance = new PlayGamesPlatform()); } }
		public static PlayGamesPlatform Activate()
		{
			UnityEngine.Social.Active = Instance;
			Console.WriteLine("Social: Google Play Games is the active platform");
			return Instance;
		}
		public void SignOut() { UnityEngine.Social.SignOut(); }
	}
}
