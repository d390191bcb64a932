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

        void Start() {
            // Applied once right away and again on every language change.
            Localization.OnLanguageChanged += ApplyLanguage;
            ApplyLanguage();
        }

        void ApplyLanguage() {
            // When TranslateEnglish is false, English leaves the authored text unchanged.
            if(Localization.CurrentLanguage.SystemLanguage == SystemLanguage.English && TranslateEnglish == false) {
                return;
            }

            string translated = Localization.Translate(Key, string.Empty);
            if(OnLocalize != null) {
                OnLocalize.Invoke(translated);
            }
        }
    }
}
