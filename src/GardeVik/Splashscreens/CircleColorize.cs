/*
 * Image effect that reveals the screen through a shader material, driving its RevealAmount from 0
 * to 1 along RevealCurve. Timing starts at level load, or when WaitForStinger is set, at the
 * moment that clip began playing. InitialDelay then passes before the RevealDuration span begins.
 */
using UnityEngine;

namespace GardeVik.Splashscreens
{
	/// <summary>This component creates a Circle color effect.</summary>
	public class CircleColorize : MonoBehaviour
	{
		public Shader                       Shader;

		Material                            material;
		
		public AudioSource                  WaitForStinger;

		bool                                stingerWaitComplete;

		float                               stingerStartedTime;
		
		[Range(0.0f, 10.0f)]
		public float                        InitialDelay            = 1.0f;
		
		[Range(0.1f, 5.0f)]
		public float                        RevealDuration          = 0.5f;

		public Color                        ForegroundColor         = Color.black;
		
		public Color                        BackgroundColor         = Color.red;

		public AnimationCurve               RevealCurve             = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

		void OnEnable()
		{
			if (Shader == null)
			{
				enabled = false;

				return;
			}

			material = new Material(Shader);
			material.SetColor("_ForegroundColor", ForegroundColor);
			material.SetColor("_BackgroundColor", BackgroundColor);
			material.SetFloat("RevealAmount", 0.0f);
		}

		void OnDisable()
		{
			if (material != null)
			{
				Object.Destroy(material);
			}
		}

		void LateUpdate()
		{
			if (stingerWaitComplete == true)
			{
				return;
			}
			
			if (WaitForStinger != null)
			{
				var clipTime = WaitForStinger.time;
				
				// Level time minus playback time gives the clip's start time. This is refreshed
				// each frame until the clip has advanced or two seconds have passed since level
				// load.
				stingerStartedTime = Time.timeSinceLevelLoad - clipTime;
				
				if (clipTime > 0.0f || Time.timeSinceLevelLoad > 2.0f)
				{
					stingerWaitComplete = true;
				}
			}
		}

		void OnRenderImage(RenderTexture src, RenderTexture dest)
		{
			if (material == null)
			{
				Graphics.Blit(src, dest);
				return;
			}

			// With start 0.3, delay 1 and duration 0.5, the input is 0.5 at 1.55 seconds; it
			// clamps to 0 before 1.3 and to 1 after 1.8.
			var revealAmount = RevealCurve.Evaluate(Mathf.Clamp01((Time.timeSinceLevelLoad - stingerStartedTime - InitialDelay) / RevealDuration));

			material.SetFloat("RevealAmount", revealAmount);
			Graphics.Blit(src, dest, material, 0);
		}
	}
}
