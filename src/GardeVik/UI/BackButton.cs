/*
 * Polls SystemBackButton each frame and, on a press, fires any attached Button's onClick and then
 * OnBack.
 */
namespace GardeVik.UI 
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class BackButton : MonoBehaviour
    {
        public UnityEvent OnBack;

        private void Update()
        {
            if (SystemBackButton.WasPressed) TriggerBack();
        }

        void TriggerBack()
        {
            // GetComponent runs on every press, and a missing Button is skipped.
            Button button = GetComponent<Button>();
            if (button != null && button.onClick != null) button.onClick.Invoke();

            if (OnBack != null) OnBack.Invoke();
        }
    } 
}
