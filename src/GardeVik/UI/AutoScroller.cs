namespace GardeVik.UI 
{
    using UnityEngine;
    using UnityEngine.Events;
    /// <summary>
    /// Scrolls a UI element vertically through its parent over a set duration.
    /// </summary>
    public class AutoScroller : MonoBehaviour
    {

        [Range(1, 60)]
        public float Duration = 60;

        public RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null) rectTransform = GetComponent<RectTransform>();
                return rectTransform;
            }
        }

        public RectTransform RectParent
        {
            get
            {
                return RectTransform.parent as RectTransform;
            }
        }

        public UnityEvent OnComplete;
        private RectTransform rectTransform = null;

        private float lastAmount = 0;

        /// <summary>
        /// Use the inspector to set this or attach this script to a UI item.  Sets the amount to move as a progress from 0 to 1
        /// in-between the start:0 and end:1.
        /// </summary>
        /// <param name="amount">Amount 0:1</param>
        public void SetScroll(float amount)
        {
            if (Application.isPlaying)
            {
                // OnComplete fires only when amount crosses from below 1 to 1 or more, so it runs
                // once per pass. The reset to 0 in OnDisable re-arms it.
                if (amount >= 1f && lastAmount < 1f)
                {
                    if (OnComplete != null) OnComplete.Invoke();
                }
                lastAmount = amount;
            }

            Vector2 position = RectTransform.anchoredPosition;
            float parentHeight = RectParent.rect.size.y;
            float targetHeight = RectTransform.rect.size.y + parentHeight;
            // Travel is parent height plus own height. Example: with a parent of 1000 and an
            // element of 2000, y runs from -1500 at 0 to 1500 at 1. With centred anchors and
            // pivot, the element starts just below the parent and ends just above it.
            position.y = (amount - 0.5f) * targetHeight;
            RectTransform.anchoredPosition = position;
        }

        float startTime = 0;

        void OnEnable()
        {
            startTime = Time.realtimeSinceStartup;
        }

        void OnDisable()
        {
            SetScroll(0);
        }

        void Update()
        {
            SetScroll((Time.realtimeSinceStartup - startTime) / Duration);
        }
    }
}
