/*
 * Base for components that put a localized string into a text component of type T. Start registers
 * it with Localization, which calls OnLocalize. OnLocalize looks up Key, formatting it with any
 * parameters, and subclasses supply SetText and UpdateAlignment for the concrete component.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Polyglot
{
  public abstract class LocalizedTextComponent<T> : MonoBehaviour, ILocalize where T : Component
  {
    [SerializeField, Tooltip("The text component to localize")]
    private T text;
    [Tooltip("The key to localize with"), SerializeField]
    private string key;

    public string Key
    {
      get
      {
        return key;
      }
      set
      {
        key = value;
        OnLocalize();
      }
    }

    private List<object> parameters = new List<object>();

    public List<object> Parameters
    {
      get
      {
        return parameters;
      }
    }
    
    /// <summary>
    /// Used to read the field in from the Unity component
    /// </summary>
    [UsedImplicitly]
    public void Reset()
    {
      // Unity calls Reset when the component is added or reset in the Editor, filling text from
      // the same GameObject.
      text = GetComponent<T>();
    }

    /// <summary>
    /// Callback to subscribe this component to localization updates
    /// </summary>
    [UsedImplicitly]
    public void Start()
    {
      Localization.Instance.AddOnLocalizeEvent(this);
    }

    public void OnLocalize()
    {
      // Any parameters switch the lookup to GetFormat, passed as an array; an empty list uses the
      // plain Get.
      if (parameters != null && parameters.Count > 0)
      {
        SetText(text, Localization.GetFormat(key, parameters.ToArray()));
      }
      else
      {
        SetText(text, Localization.Get(key));
      }

      var direction = Localization.Instance.SelectedLanguageDirection;

      // SetText still runs when text is null, but alignment is applied only to an assigned
      // component.
      if (text != null)
      {
        UpdateAlignment(text, direction);
      }
    }

    protected abstract void SetText(T component, string value);

    protected abstract void UpdateAlignment(T component, LanguageDirection direction);

    public void ClearParameters()
    {
      // Clearing does not re-localize; the next AddParameter or key change refreshes the text.
      parameters.Clear();
    }

    public void AddParameter(object parameter)
    {
      parameters.Add(parameter);

      OnLocalize();
    }

    public void AddParameter(int parameter)
    {
      AddParameter((object)parameter);
    }

    public void AddParameter(float parameter)
    {
      AddParameter((object)parameter);
    }

    public void AddParameter(string parameter)
    {
      AddParameter((object)parameter);
    }
  }
}
