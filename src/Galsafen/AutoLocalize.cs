/*
 * Translates a key into the current language and passes the text to a string event, once at start
 * and again on every language change.
 */
using GardeVik.Localization;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Galsafen
{
    public class AutoLocalize : MonoBehaviour
    {
        [Serializable]
        public class StringEvent : UnityEvent<string> { }

        public StringEvent OnLocalize;
        public string Key = string.Empty;
        public bool TranslateEnglish = true;
        /// <summary>
        /// Set after the first translation; from then on English is applied too, so text changed to
        /// another language can return to English.
        /// </summary>
        private bool localized;

        void Start() {
            Localization.OnLanguageChanged += ApplyLanguage;
            ApplyLanguage();
        }

        /// <summary>
        /// Unsubscribing keeps the language event from calling into this destroyed component.
        /// </summary>
        void OnDestroy() {
            Localization.OnLanguageChanged -= ApplyLanguage;
        }

        void ApplyLanguage() {
            // When TranslateEnglish is false, English leaves the authored text unchanged until
            // another language has replaced it.
            if(Localization.CurrentLanguage.SystemLanguage == SystemLanguage.English && TranslateEnglish == false && !localized) {
                return;
            }

            string translated = Localization.Translate(Key, string.Empty);
            if(OnLocalize != null) {
                OnLocalize.Invoke(translated);
            }
            localized = true;
        }
    }
}
