/*
 * Wraps one PlayerPrefs key as a bool stored as 1 or 0; any nonzero value reads as true. The
 * stored value is loaded on first read, and the default applies when the key is absent.
 */
using UnityEngine;

namespace GardeVik
{
    public class PersistentBool
    {
        string key;
        bool currentValue;
        bool valueLoaded = false;

        public PersistentBool(string key, bool defaultValue = false)
        {
            this.key = key;
            currentValue = defaultValue;
        }

        public bool Value
        {
            get
            {
                if (!valueLoaded)
                {
                    currentValue = PlayerPrefs.GetInt(key, currentValue ? 1 : 0) != 0;
                    valueLoaded = true;
                }
                return currentValue;
            }
            set
            {
                // Reading Value loads the stored value first, and an unchanged value is not
                // written, so setting the default on an absent key stores nothing.
                if (value != Value)
                {
                    currentValue = value;
                    PlayerPrefs.SetInt(key, value ? 1 : 0);
                }
            }
        }
    }
}
