using UnityEngine;

namespace GardeVik
{
	public static class SystemBackButton
	{
		// Computes whether the back button was pressed this frame.
		public static bool WasPressed
		{
			get {
				return Input.GetKeyDown(KeyCode.Escape);
			}
		}
		
		/// <summary>
		/// Perform the same action as the back button would on the native OS
		/// </summary>
		public static void InvokeSystemBackAction()
		{
			#if (UNITY_ANDROID || IOS) && !UNITY_EDITOR
			var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call<bool>("moveTaskToBack", true);
			#endif
		}
	}
}
