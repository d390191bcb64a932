namespace GardeVik.Splashscreens 
{
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// Splashscreens are designed to fit 30 units in vertical or horizontal space.
    /// </summary>
    [ExecuteInEditMode]
    public class SplashCameraScale : MonoBehaviour
    {
        public Camera mainCamera;

        public Camera MainCamera
        {
            get
            {
                if (mainCamera == null) mainCamera = Camera.main;
                return mainCamera;
            }
        }

        [Range(1, 1000)]
        public float FitSize = 30;

        /// <summary>
        /// Scales an orthographic camera so the shorter screen side spans FitSize units. Example:
        /// size 5 at aspect 0.5625 gives half-width 2.81. The ratio is 15 / 2.81 ≈ 5.33, and the
        /// width becomes 30.
        /// </summary>
        private void FixScale()
        {
            // Adjust the camera's size.
            if (MainCamera.orthographic)
            {
                float size = MainCamera.orthographicSize;
                float orthoSize = Mathf.Min(size, size * MainCamera.aspect);
                float ratio = FitSize / 2 / orthoSize; // Half of the screen resolution, max rect is 30 either horizontal or vertical.
                // The 0.25% tolerance stops the size being rewritten every frame over rounding
                // noise.
                if (Mathf.Abs(ratio - 1.0f) >= 0.0025f)
                {
                    // When viewport size is changed, resize the scale.
                    MainCamera.orthographicSize *= ratio;
                }
            }
        }

        private void Awake()
        {
            FixScale();
        }

        private void Update()
        {
            FixScale();
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(MainCamera.transform.position, new Vector3(FitSize, FitSize, 0));
        }
    }
}
