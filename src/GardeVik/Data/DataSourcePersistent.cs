/*
 * Persists single values under the string Key through Unity's PlayerPrefs, with one subclass each
 * for bool, int and string. Each LoadData returns the stored value, or the given default when Key
 * has no entry, and SaveData writes the value back.
 */
using UnityEngine;

namespace GardeVik.Data
{
    public abstract class DataSourcePersistent<T> : MonoBehaviour
    {
        public string Key;
        public abstract T LoadData(T defaultValue);
        public abstract void SaveData(T value);
    }

    public class BoolPersistentPlayerPrefs : DataSourcePersistent<bool>
    {
        public override bool LoadData(bool defaultValue)
        {
            // Bools are stored as ints, true as 1 and false as 0, and any nonzero stored int reads
            // back as true, so a stored 5 loads as true.
            return PlayerPrefs.GetInt(Key, defaultValue ? 1 : 0) != 0;
        }

        public override void SaveData(bool value)
        {
            PlayerPrefs.SetInt(Key, value ? 1 : 0);
        }
    }

    public class IntPersistentPlayerPrefs : DataSourcePersistent<int>
    {
        public override int LoadData(int defaultValue)
        {
            return PlayerPrefs.GetInt(Key, defaultValue);
        }

        public override void SaveData(int value)
        {
            PlayerPrefs.SetInt(Key, value);
        }
    }

    public class StringPersistentPlayerPrefs : DataSourcePersistent<string>
    {
        public override string LoadData(string defaultValue)
        {
            return PlayerPrefs.GetString(Key, defaultValue);
        }

        public override void SaveData(string value)
        {
            PlayerPrefs.SetString(Key, value);
        }
    }
}
