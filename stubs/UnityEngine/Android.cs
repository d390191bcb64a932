// Stand-in for the Android device's Java classes (AndroidJavaClass, AndroidJavaObject), plainly:
// UnityPlayer's current activity, which moves its task to the back, printing it and keeping it.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal const string ActivityClass = "com.unity3d.player.UnityPlayerActivity";

		/// <summary>Kept once the activity moves its task to the back; the host clears it when the user brings the app back.</summary>
		public static bool TaskMovedToBack { get; set; }

		internal readonly string m_className;
		internal AndroidJavaObject(string className) { m_className = className; }

		public T Call<T>(string methodName, params object[] args)
		{
			if (m_className == ActivityClass && methodName == "moveTaskToBack")
			{
				TaskMovedToBack = true;
				Console.WriteLine("Android: the task moves to the back");
				return (T)(object)true;
			}
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T GetStatic<T>(string fieldName) where T : class
		{
			bool activity = m_className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity";
			return activity ? (T)(object)new AndroidJavaObject(ActivityClass) : null;
		}
	}
}
