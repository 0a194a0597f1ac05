// Stand-in for I2 Localization (I2.Loc): terms come from one CSV table, Resources/I2Languages, with a column per language.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageData
    {
        public string Name;
    }

    public class LanguageSourceData
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        readonly Dictionary<string, string[]> terms = new Dictionary<string, string[]>();

        // Replaces the source's contents with a table whose header is Key,Type,Desc and then the language names.
        public void Import_CSV(string Category, string CSVstring)
        {
            List<string[]> rows = ReadRows(CSVstring);
            mLanguages = rows[0].Skip(3).Select(name => new LanguageData { Name = name }).ToList();
            terms.Clear();
            foreach (string[] row in rows.Skip(1))
            {
                terms[row[0]] = row.Skip(3).ToArray();
            }
        }

        public string GetTranslation(string term, string language)
        {
            int index = mLanguages.FindIndex(l => l.Name == language);
            return index >= 0 && terms.TryGetValue(term, out string[] texts) && index < texts.Length ? texts[index] : null;
        }

        static List<string[]> ReadRows(string csv)
        {
            var rows = new List<string[]>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        field.Append(c);
                    }
                    else if (i + 1 < csv.Length && csv[i + 1] == '"')
                    {
                        field.Append(c);
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',' || c == '\n')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    if (c == '\n')
                    {
                        rows.Add(row.ToArray());
                        row.Clear();
                    }
                }
                else if (c != '\r')
                {
                    field.Append(c);
                }
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row.ToArray());
            }
            return rows;
        }
    }

    public static class LocalizationManager
    {
        internal static readonly List<Localize> Localizers = new List<Localize>();
        static List<LanguageSourceData> sources;
        static string currentLanguage;

        static LocalizationManager()
        {
            Engine.Cleared += () =>
            {
                sources = null;
                currentLanguage = null;
                Localizers.Clear();
            };
        }

        public static List<LanguageSourceData> Sources
        {
            get
            {
                if (sources == null)
                {
                    var source = new LanguageSourceData();
                    // Read once, on first use. I2 itself loads I2Languages as a language source
                    // asset, not as CSV text.
                    source.Import_CSV("", Resources.Load<TextAsset>("I2Languages").text);
                    sources = new List<LanguageSourceData> { source };
                }
                return sources;
            }
        }

        // The first language of the table until a language that the table has is chosen.
        public static string CurrentLanguage
        {
            get => currentLanguage ?? Sources[0].mLanguages[0].Name;
            set
            {
                if (Sources.Any(s => s.mLanguages.Exists(l => l.Name == value)))
                {
                    currentLanguage = value;
                    LocalizeAll();
                }
            }
        }

        // A missing term gives an empty text, since callers format the result.
        public static string GetTranslation(string Term)
        {
            return Sources.Select(s => s.GetTranslation(Term, CurrentLanguage)).FirstOrDefault(t => t != null) ?? "";
        }

        public static string GetTermTranslation(string Term)
        {
            return GetTranslation(Term);
        }

        public static void LocalizeAll()
        {
            foreach (Localize localize in Localizers)
            {
                localize.OnLocalize();
            }
        }
    }

    public static class LocalizationReader
    {
        public static string ReadCSVfile(string Path, Encoding encoding)
        {
            return File.ReadAllText(Path, encoding);
        }
    }

    // Puts the translation of its term into the text on the same object.
    public class Localize : MonoBehaviour
    {
        public string Term;

        void OnEnable()
        {
            LocalizationManager.Localizers.Add(this);
            OnLocalize();
        }

        void OnDisable()
        {
            LocalizationManager.Localizers.Remove(this);
        }

        public void SetTerm(string primary)
        {
            Term = primary;
            OnLocalize();
        }

        internal void OnLocalize()
        {
            // Only a TMP_Text on the same object is filled here, while I2's Localize also drives
            // other targets such as plain texts, images and audio sources.
            TMP_Text label = GetComponent<TMP_Text>();
            string text = string.IsNullOrEmpty(Term) ? "" : LocalizationManager.GetTranslation(Term);
            if (label && text != "")
            {
                label.text = text;
            }
        }
    }

    public static class ScriptLocalization
    {
        public static class Global
        {
            public static string advanced => LocalizationManager.GetTranslation("Global/advanced");
            public static string casual => LocalizationManager.GetTranslation("Global/casual");
            public static string expert => LocalizationManager.GetTranslation("Global/expert");
            public static string levelstart => LocalizationManager.GetTranslation("Global/levelstart");
        }
    }
}
