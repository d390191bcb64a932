/*
 * Fills a UI Dropdown with Polyglot's English language names and keeps its selection in sync with
 * the selected language. Start builds the options and registers for localize callbacks. OnLocalize
 * then sets the dropdown's value with the SelectLanguage listener detached, so updating the
 * display does not select a language again, and reattaches the listener afterward.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;


namespace Polyglot
{
    [AddComponentMenu("UI/Language Dropdown", 36)]
    public class LanguageDropdown : MonoBehaviour, ILocalize
    {
        [Tooltip("The dropdown to populate with all the available languages")]
        [SerializeField] private Dropdown dropdown;


        [UsedImplicitly]
        public void Reset()
        {
            dropdown = GetComponent<Dropdown>();
        }


        [UsedImplicitly]
        public void Start()
        {
            CreateDropdown();
            Localization.Instance.AddOnLocalizeEvent(this);
        }

        private void CreateDropdown()
        {
            // hideFlags is switched to DontSaveInEditor while the options are rebuilt and is
            // restored afterward.
            HideFlags originalFlags = dropdown.hideFlags;
            dropdown.hideFlags = HideFlags.DontSaveInEditor;
            dropdown.options.Clear();

            var languageList = Localization.Instance.EnglishLanguageNames;
            for (int i = 0; i < languageList.Count; ++i)
            {
                string language = languageList[i];
                dropdown.options.Add(new Dropdown.OptionData(language));
            }

            dropdown.value = -1; // make it refresh every time
            dropdown.value = Localization.Instance.SelectedLanguageIndex;
            dropdown.hideFlags = originalFlags;
        }


        public void OnLocalize()
        {
            // Only change the active language when the user changed it manually
            dropdown.onValueChanged.RemoveListener(Localization.Instance.SelectLanguage);
            dropdown.value = Localization.Instance.SelectedLanguageIndex;
            dropdown.onValueChanged.AddListener(Localization.Instance.SelectLanguage);
        }
    }
}
