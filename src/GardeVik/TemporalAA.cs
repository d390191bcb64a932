using UnityEngine;

namespace GardeVik
{
	// Frame averaging for antialiasing

	public class TemporalAA : MonoBehaviour
	{
		private const float Jitter = 0.2f;

		[Range(25, 60)]
		public int MinimumFPS = 45;
		public bool HorizontalJitterOnly = false;

		private bool fastEnough = true;
		private int frameCounter = 0;

		private Camera cam;

		// Set state
		void OnEnable()
		{
			cam = GetComponent<Camera>();
		}

		void OnDisable()
		{
			cam.ResetWorldToCameraMatrix();
		}

		// Update each frame
		void OnPreCull()
		{
			int frameModulo = Time.frameCount % 60;

			// Check speed at beginning of each 60 frame chunk
			if (frameModulo == 0)
			{
				fastEnough = frameCounter >= MinimumFPS;
				frameCounter = 0;
			}

			// Increment frame chunk counter
			if (Time.unscaledDeltaTime <= (1f / MinimumFPS)) frameCounter++;

			// Disable TAA if not maintaining minimum FPS
			if (!fastEnough) return;

			// Calculate jitter amounts
			float jitterValue = (Time.frameCount % 2) * 2 - 1;

			// Calculate camera projection offset
			// Generates jitter across different screen aspect ratios - horizontal contribution will always drastically exceed vertical on bilinear upscaling
			// The result should be your jitter amounts multiplied by a fractional screen space (0 to 1) amount in both axes
			// Translate this amount back to an offset in world space using ScreenToWorldPoint
			Vector3 jitterOffset = Vector3.zero;

			if (HorizontalJitterOnly)
			{
				jitterOffset = cam.ScreenToWorldPoint(new Vector3(0.5f * jitterValue, 0f, 0f)) - cam.ScreenToWorldPoint(Vector3.zero);
			}
			else
			{
				jitterOffset = cam.ScreenToWorldPoint(new Vector3(Jitter * jitterValue, Jitter * jitterValue, 0f)) - cam.ScreenToWorldPoint(Vector3.zero);
			}

			// Use worldToCameraMatrix to simulate camera movement
			cam.worldToCameraMatrix *= Matrix4x4.TRS(jitterOffset, Quaternion.identity, Vector3.one);
		}

		// Revert world space jitter so jitter is only applied to camera projection
		void OnPostRender()
		{
			cam.ResetWorldToCameraMatrix();
		}
	}
}
