/*
 * Wraps one PlayerPrefs key as a string. The stored value is loaded on first read, and the
 * constructor's default applies when the key is absent.
 */
using UnityEngine;

namespace GardeVik
{
    public class PersistentString
    {
        string key;
        string currentValue;
        bool valueLoaded = false;

        public PersistentString(string key, string defaultValue = "")
        {
            this.key = key;
            currentValue = defaultValue;
        }

        public string Value
        {
            get
            {
                if (!valueLoaded)
                {
                    currentValue = PlayerPrefs.GetString(key, currentValue);
                    valueLoaded = true;
                }
                return currentValue;
            }
            set
            {
                // Reading Value loads the stored value first, and string != compares contents, so
                // an unchanged value is not written and an absent key set to its default stays
                // absent.
                if (value != Value)
                {
                    currentValue = value;
                    PlayerPrefs.SetString(key, value);
                }
            }
        }
    }
}
