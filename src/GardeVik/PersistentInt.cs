/*
 * Wraps one PlayerPrefs key as an int. The stored value is loaded on first read, and the
 * constructor's default applies when the key is absent.
 */
using UnityEngine;

namespace GardeVik
{
    public class PersistentInt
    {
        string key;
        int currentValue;
        bool valueLoaded = false;

        public PersistentInt(string key, int defaultValue = 0)
        {
            this.key = key;
            currentValue = defaultValue;
        }

        public int Value
        {
            get
            {
                if (!valueLoaded)
                {
                    currentValue = PlayerPrefs.GetInt(key, currentValue);
                    valueLoaded = true;
                }
                return currentValue;
            }
            set
            {
                // Reading Value loads the stored value first, and equal values are not written;
                // e.g. default 5 set to 5 on an absent key stores nothing.
                if (value != Value)
                {
                    currentValue = value;
                    PlayerPrefs.SetInt(key, value);
                }
            }
        }
    }
}
