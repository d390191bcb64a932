namespace GardeVik.Splashscreens 
{
    using UnityEngine;
    using UnityEngine.SceneManagement;
    public class SplashscreenLoader : MonoBehaviour
    {
        AsyncOperation loadOperation;

        int defaultTargetFramerate = 0;

        void Start()
        {
            // Build index 1 is preloaded, so this needs at least two scenes in build settings.
            // With only one, NextScene does nothing.
            if (SceneManager.sceneCountInBuildSettings >= 2)
            {
                // NOTE: The next scene loads in the background but is not activated until NextScene() is called,
                // which enables allowSceneActivation.
                loadOperation = SceneManager.LoadSceneAsync(1, LoadSceneMode.Single);
            }
            // Unity holds the load near completion until this flag is set true again.
            if (loadOperation != null) loadOperation.allowSceneActivation = false;

            // Hitting the framerate on some slower devices is not important for the splashscreen, so set a higher target.
            defaultTargetFramerate = Application.targetFrameRate;
            Application.targetFrameRate = 60;
        }

        void Update()
        {
            if (SystemBackButton.WasPressed) SystemBackButton.InvokeSystemBackAction();
        }

        /// <summary>
        /// Go to next scene when this is called.  Use with the UnityEvent in LogoQuadRevealSequential for 
        /// the logo that comes up at the end, so that any logos that don't transition to the next scene do not
        /// get triggered in the final build.
        /// </summary>
        public void NextScene()
        {
            // With no preload, the frame rate target set in Start also stays at 60.
            if (loadOperation != null)
            {
                // Restore the default target framerate.
                Application.targetFrameRate = defaultTargetFramerate;

                loadOperation.allowSceneActivation = true;
            }
        }
    }
}
