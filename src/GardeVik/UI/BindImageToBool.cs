/*
 * Shows one of two sprites on the attached Image to reflect a bound boolean. OnChange reads
 * DataSource.Value and picks TrueSprite when it is true and FalseSprite when it is false.
 */
namespace GardeVik.UI
{
    using GardeVik.Data;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Image))]
    public class BindImageToBool : BoolObserver
    {
        public Sprite FalseSprite;
        public Sprite TrueSprite;

        private Image image = null;

        private Image Image
        {
            get
            {
                // Looked up once on first use; RequireComponent keeps an Image on this object.
                if (image == null) image = GetComponent<Image>();
                return image;
            }
        }

        public override void OnChange()
        {
            if (Image != null)
            {
                Image.sprite = DataSource.Value ? TrueSprite : FalseSprite;
            }
        }
    }
}
