// Stands in for I2 Localization's LocalizationManager (GetTermTranslation, CurrentLanguage,
// GetAllLanguages, OnLocalizeEvent). Languages and terms come from Resources/I2Languages.json:
//   {"languages": ["English", ...], "terms": {"Category/TERM": ["text in English", ...], ...}}
// one text per language, in the order of "languages". As in I2, an unknown term translates to null,
// a term with no text in the current language falls back to the first language that has one, the
// chosen language is kept in PlayerPrefs ("I2 Language"; else the first language is used) and
// changing it raises OnLocalizeEvent.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        public static event OnLocalizeCallback OnLocalizeEvent;

        private const string SourceName = "I2Languages";
        private const string LanguagePrefKey = "I2 Language";

        private class Source
        {
            public List<string> languages = new List<string>();
            public Dictionary<string, string[]> terms = new Dictionary<string, string[]>();
        }

        private static Source _source;
        private static string _currentLanguage;

        public static string CurrentLanguage
        {
            get
            {
                InitializeIfNeeded();
                return _currentLanguage;
            }
            set
            {
                InitializeIfNeeded();
                if (!_source.languages.Contains(value) || value == _currentLanguage) return;
                _currentLanguage = value;
                PlayerPrefs.SetString(LanguagePrefKey, value);
                if (OnLocalizeEvent != null) OnLocalizeEvent();
            }
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            InitializeIfNeeded();
            return new List<string>(_source.languages);
        }

        public static string GetTermTranslation(string Term)
        {
            InitializeIfNeeded();
            string[] texts;
            if (Term == null || !_source.terms.TryGetValue(Term, out texts) || texts == null) return null;
            int index = _source.languages.IndexOf(_currentLanguage);
            if (index >= 0 && index < texts.Length && !string.IsNullOrEmpty(texts[index])) return texts[index];
            foreach (string text in texts)
            {
                if (!string.IsNullOrEmpty(text)) return text;
            }
            return null;
        }

        private static void InitializeIfNeeded()
        {
            if (_source != null) return;
            TextAsset asset = Resources.Load<TextAsset>(SourceName);
            if (asset == null)
            {
                Debug.LogError("I2 Localization: no Resources/" + SourceName + ".json");
                _source = new Source();
            }
            else
            {
                _source = JsonConvert.DeserializeObject<Source>(asset.text) ?? new Source();
            }
            string saved = PlayerPrefs.GetString(LanguagePrefKey, string.Empty);
            _currentLanguage = _source.languages.Contains(saved) ? saved
                : (_source.languages.Count > 0 ? _source.languages[0] : string.Empty);
        }
    }
}
