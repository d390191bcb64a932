/*
 * Translates string keys first through a custom XML language table loaded from Resources and then
 * through Polyglot's localization, returning a default when neither has the key.
 * Language.FromSystemLanguage deserializes Localization/<language> into a Language of Key/Value
 * entries, falling back to English and then to null. CurrentLanguage is loaded from the system
 * language on first use of the class. SetLanguage reloads it, sets Polyglot's language through
 * LanguageToPolyglot and raises OnLanguageChanged. Each Language builds its lookup dictionary
 * lazily on the first Translate or HasKey call.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace GardeVik.Localization
{
    public static class Localization
    {
        [System.Serializable]
        public class Entry
        {
            /// <summary>
            /// Key is serialized as an XML attribute and Value as the element's text.
            /// </summary>
            [XmlAttribute]
            public string Key = string.Empty;
            [XmlText]
            public string Value = string.Empty;
            public Entry() { }
            public Entry(string id, string value)
            {
                Key = id;
                Value = value;
            }
        }
        [System.Serializable]
        public class Language
        {
            public SystemLanguage SystemLanguage = SystemLanguage.English;
            static string LanguagePath(string Language)
            {
                // The path has no extension, as Resources.Load expects, so "french" maps to
                // Localization/french.
                return string.Format("Localization/{0}", Language);
            }
            public static string OutputLanguagePath(string Language)
            {
                return string.Format("Assets/[{0}]/Resources/Localization/{1}.xml", Application.productName, Language.ToLower());
            }
            public Entry[] Entries = new Entry[0];
            public Language() { }
            public Language(Entry[] entries)
            {
                Entries = entries;
            }

            public static Language FromSystemLanguage(SystemLanguage systemLanguage)
            {
                // The enum name is lowercased, so SystemLanguage.German loads Localization/german.
                string language = systemLanguage.ToString().ToLower();
                string path = LanguagePath(language);

                TextAsset asset = Resources.Load<TextAsset>(path);
                if (asset == null)
                {
                    Debug.LogWarning("Couldn't Load Language: " + path);
                    // The English check ends the recursion, so a missing English file returns null
                    // instead of retrying.
                    if (systemLanguage != SystemLanguage.English)
                    {
                        Debug.Log("Loading English as fallback...");
                        return FromSystemLanguage(SystemLanguage.English);
                    }
                    return null;
                }

                XmlSerializer serializer = new XmlSerializer(typeof(Language));
                MemoryStream stream = new MemoryStream(asset.bytes);
                object output = serializer.Deserialize(stream);
                // The as cast yields null if the result is not a Language, while malformed XML
                // makes Deserialize throw.
                return output as Language;
            }

            /// <summary>
            /// BuildMap builds this once and never rebuilds it, so changes to Entries after the
            /// first lookup are ignored.
            /// </summary>
            Dictionary<string, string> mapping;
            void BuildMap()
            {
                if (mapping == null)
                {
                    mapping = new Dictionary<string, string>();
                    foreach (Entry entry in Entries)
                    {
                        // When keys are duplicated, the first entry wins.
                        if (!mapping.ContainsKey(entry.Key))
                            mapping.Add(entry.Key, entry.Value);
                    }

                    // Merge multiline keys
                    foreach (Entry entry in Entries)
                    {
                        // Appends Key_Line2, Key_Line3 and so on to the base key, removing each
                        // merged entry and stopping at the first missing number. For example,
                        // Intro='A', Intro_Line2='B' and Intro_Line3='C' become Intro='A\nB\nC'.
                        var key = entry.Key;
                        int i = 2;
                        while (mapping.ContainsKey(key + string.Format("_Line{0}", i)))
                        {
                            var newKey = key + string.Format("_Line{0}", i);
                            mapping[entry.Key] += "\n" + mapping[newKey];
                            mapping.Remove(newKey);
                            ++i;
                        }
                    }
                }
            }

            public string Translate(string key)
            {
                BuildMap();
                if (mapping.ContainsKey(key))
                {
                    return mapping[key];
                }
                // A missing key returns an empty string, which the static Translate treats as not
                // found.
                return string.Empty;
            }

            public bool HasKey(string key)
            {
                BuildMap();
                return mapping.ContainsKey(key);
            }
        }
        public static CallbackHandler OnLanguageChanged;
        /// <summary>
        /// The first access to the class reads a language file here, and the value is null if
        /// neither the system language nor English loads.
        /// </summary>
        public static Language CurrentLanguage = Language.FromSystemLanguage(DefaultLanguage);
        /// <summary>
        /// Both Chinese and ChineseSimplified map to Simplified_Chinese, and SetLanguage falls back
        /// to English for any language not listed.
        /// </summary>
        public static readonly Dictionary<SystemLanguage, Polyglot.Language> LanguageToPolyglot = new Dictionary<SystemLanguage, Polyglot.Language>
        {
            { SystemLanguage.Arabic, Polyglot.Language.Arabic },
            { SystemLanguage.Bulgarian, Polyglot.Language.Bulgarian },
            { SystemLanguage.Czech, Polyglot.Language.Czech },
            { SystemLanguage.Danish, Polyglot.Language.Danish },
            { SystemLanguage.Dutch, Polyglot.Language.Dutch },
            { SystemLanguage.English, Polyglot.Language.English },
            { SystemLanguage.Finnish, Polyglot.Language.Finnish },
            { SystemLanguage.French, Polyglot.Language.French },
            { SystemLanguage.German, Polyglot.Language.German },
            { SystemLanguage.Greek, Polyglot.Language.Greek },
            { SystemLanguage.Hebrew, Polyglot.Language.Hebrew },
            { SystemLanguage.Hungarian, Polyglot.Language.Hungarian },
            { SystemLanguage.Indonesian, Polyglot.Language.Indonesian },
            { SystemLanguage.Italian, Polyglot.Language.Italian },
            { SystemLanguage.Japanese, Polyglot.Language.Japanese },
            { SystemLanguage.Korean, Polyglot.Language.Korean },
            { SystemLanguage.Norwegian, Polyglot.Language.Norwegian },
            { SystemLanguage.Polish, Polyglot.Language.Polish },
            { SystemLanguage.Portuguese, Polyglot.Language.Portuguese },
            { SystemLanguage.Romanian, Polyglot.Language.Romanian },
            { SystemLanguage.Russian, Polyglot.Language.Russian },
            { SystemLanguage.Chinese, Polyglot.Language.Simplified_Chinese },
            { SystemLanguage.ChineseSimplified, Polyglot.Language.Simplified_Chinese },
            { SystemLanguage.Spanish, Polyglot.Language.Spanish },
            { SystemLanguage.Swedish, Polyglot.Language.Swedish },
            { SystemLanguage.Thai, Polyglot.Language.Thai },
            { SystemLanguage.ChineseTraditional, Polyglot.Language.Traditional_Chinese },
            { SystemLanguage.Turkish, Polyglot.Language.Turkish },
        };

        public static SystemLanguage DefaultLanguage { get { return Application.systemLanguage; } }
        static string LanguagePath(string Language)
        {
            return string.Format("Localization/{0}.xml", Language);
        }

        public static void SetLanguage(SystemLanguage language)
        {
            // CurrentLanguage may end up as English or null through the fallback, while Polyglot
            // is still set from the requested language.
            CurrentLanguage = Language.FromSystemLanguage(language);
            if (LanguageToPolyglot.ContainsKey(language))
            {
                Polyglot.Localization.Instance.SelectedLanguage = LanguageToPolyglot[language];
            }
            else
            {
                Polyglot.Localization.Instance.SelectedLanguage = Polyglot.Language.English;
            }
            if (OnLanguageChanged != null) OnLanguageChanged.Invoke();   // Needed for non-ui translations
        }

        public static string Translate(string key, string defaultValue="")
        {
            string result = null;

            // Load custom languages
            if (CurrentLanguage != null)
            {
                // An empty result, whether from a missing key or an empty value, falls through to
                // Polyglot.
                result = CurrentLanguage.Translate(key);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }

            // Try Polyglot
            if (Polyglot.Localization.KeyExist(key))
            {
                return Polyglot.Localization.Get(key);
            }

            return defaultValue;
        }

        public static void CreateTemplateLanguage()
        {
            Language template = new Language(new Entry[] { new Entry("LanguageName", "English"), new Entry("Key1", "Some words"), new Entry("Key2", "More words") });
            XmlSerializer serializer = new XmlSerializer(typeof(Language));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, template);
            writer.Flush();
            // StringWriter reports UTF-16, so the serializer declares encoding="utf-16" in the
            // header. The replace below makes the header match the UTF-8 that File.WriteAllText
            // writes by default.
            string output = writer.ToString();
            // Replace UTF-16 header with UTF-8
            output = output.Replace("utf-16", "utf-8");
            // Save to file
            string outputpath = string.Format("Assets/[{0}]/Resources/Localization/", Application.productName) ;
            if (!Directory.Exists(outputpath))
            {
                Directory.CreateDirectory(outputpath);
            }
            File.WriteAllText(outputpath + "[Template].xml", output);
        }
    }

}
