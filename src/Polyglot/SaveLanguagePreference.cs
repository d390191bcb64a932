using JetBrains.Annotations;
using UnityEngine;

namespace Polyglot
{

  public class SaveLanguagePreference : MonoBehaviour, ILocalize
  {
    [SerializeField]
    private string preferenceKey = "Polyglot.SelectedLanguage";

    [UsedImplicitly]
    public void Start()
    {
      // Pull this straight from store b/c it's set before our Singleton loads
      Localization.Instance.SelectedLanguage = (Language) PlayerPrefs.GetInt(preferenceKey);
      Localization.Instance.AddOnLocalizeEvent(this);
    }

    public void OnLocalize()
    {
      PlayerPrefs.SetInt(preferenceKey, (int) Localization.Instance.SelectedLanguage);
    }
  }
}
