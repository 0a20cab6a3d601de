// Stand-in for I2 Localization (Inter Illusion, I2.Loc): terms and languages are read once from Resources/I2Languages.csv next to
// the running assembly, in I2's CSV export form: header "Key,Type,Desc,English [en],French [fr],...", then one row per term.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string LanguagePrefsKey = "I2 Language";

        private static List<string> _languageNames;
        private static List<string> _languageCodes;
        private static Dictionary<string, string[]> _terms;
        private static int _current;

        /// <summary>The enabled parameter managers, searched when a translation has {[NAME]} tags.</summary>
        internal static readonly List<LocalizationParamsManager> ParamManagers = new List<LocalizationParamsManager>();

        /// <summary>Language names; an unknown name leaves the language unchanged. The choice is kept in PlayerPrefs.</summary>
        public static string CurrentLanguage
        {
            get
            {
                Load();
                return _languageNames.Count > 0 ? _languageNames[_current] : string.Empty;
            }
            set => SetLanguage(_languageNames.IndexOf(value));
        }

        public static string CurrentLanguageCode
        {
            get
            {
                Load();
                return _languageCodes.Count > 0 ? _languageCodes[_current] : string.Empty;
            }
            set
            {
                Load();
                SetLanguage(_languageCodes.FindIndex(code => string.Equals(code, value, StringComparison.OrdinalIgnoreCase)));
            }
        }

        /// <summary>
        /// The term in the current language, falling back to the first language with text; null for
        /// an unknown term. {[NAME]} tags are filled from the parameter managers even without
        /// applyParameters: the game sets a parameter and reads the term at once, and the Localize
        /// components that would re-apply parameters on screen in I2 do not exist here. The game passes
        /// no local parameters root and no override language.
        /// </summary>
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            Load();
            if (Term == null || !_terms.TryGetValue(Term, out var translations))
                return null;
            var translation = _current < translations.Length && translations[_current] != string.Empty
                ? translations[_current]
                : translations.FirstOrDefault(text => text != string.Empty) ?? string.Empty;
            return ApplyLocalizationParams(translation);
        }

        private static string ApplyLocalizationParams(string translation)
        {
            return Regex.Replace(translation, @"\{\[(.+?)\]\}", match =>
            {
                foreach (var manager in ParamManagers)
                {
                    var value = manager.GetParameterValue(match.Groups[1].Value);
                    if (value != null)
                        return value;
                }
                return match.Value;
            });
        }

        private static void SetLanguage(int index)
        {
            if (index < 0)
                return;
            _current = index;
            PlayerPrefs.SetString(LanguagePrefsKey, _languageNames[index]);
        }

        private static void Load()
        {
            if (_terms != null)
                return;
            _languageNames = new List<string>();
            _languageCodes = new List<string>();
            _terms = new Dictionary<string, string[]>();
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv");
            if (!File.Exists(path))
                return;

            var rows = ParseCsv(File.ReadAllText(path));
            // Columns 0-2 are Key, Type and Desc; each further column is "Name [code]".
            foreach (var column in rows[0].Skip(3))
            {
                var match = Regex.Match(column, @"^(.*?)\s*\[(.*)\]$");
                _languageNames.Add(match.Success ? match.Groups[1].Value : column);
                _languageCodes.Add(match.Success ? match.Groups[2].Value : string.Empty);
            }
            foreach (var row in rows.Skip(1).Where(row => row[0] != string.Empty))
                _terms[row[0]] = _languageNames.Select((name, i) => i + 3 < row.Count ? row[i + 3] : string.Empty).ToArray();

            _current = Math.Max(0, _languageNames.IndexOf(PlayerPrefs.GetString(LanguagePrefsKey, string.Empty)));
        }

        // RFC 4180 rows: quoted fields may hold commas, line breaks and doubled quotes.
        private static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        field.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else if (c != '\r')
                    field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
