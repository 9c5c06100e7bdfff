// Stands for the I2 Localization plugin's manager (I2.Loc.LocalizationManager): a small working
// replacement reading the terms file Resources/I2Languages.csv (Key, then one column per language).
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static List<string> _languages;
        private static Dictionary<string, string[]> _terms;
        private static string _currentLanguage;

        static LocalizationManager()
        {
            Host.ResetHooks += () => _languages = null;
        }

        // Starts as the file's first language; a language the file lacks is ignored.
        public static string CurrentLanguage
        {
            get
            {
                Load();
                return _currentLanguage;
            }
            set
            {
                Load();
                if (_languages.Contains(value))
                {
                    _currentLanguage = value;
                }
            }
        }

        public static bool HasLanguage(string Language, bool AllowDiscartingRegion, bool Initialize)
        {
            Load();
            return _languages.Contains(Language);
        }

        // Null for a term the file lacks.
        public static string GetTermTranslation(string Term)
        {
            Load();
            string[] row;
            return _terms.TryGetValue(Term, out row) ? row[_languages.IndexOf(_currentLanguage) + 1] : null;
        }

        private static void Load()
        {
            if (_languages != null)
            {
                return;
            }
            var lines = Resources.Load<TextAsset>("I2Languages").text.Replace("\r", "").Split('\n');
            _languages = new List<string>(lines[0].Split(','));
            _languages.RemoveAt(0);
            _currentLanguage = _languages[0];
            _terms = new Dictionary<string, string[]>();
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Length > 0)
                {
                    var row = lines[i].Split(',');
                    _terms[row[0]] = row;
                }
            }
        }
    }
}
