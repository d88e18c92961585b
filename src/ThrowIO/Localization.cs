/*
 * Loads a tab-separated translation table from Resources into one key-to-text dictionary per
 * supported language, selects the active language and serves translated strings. Init maps device
 * languages to the supported set, loads the table, then picks the saved language or, when none is
 * saved, the device language, falling back to English at each step. The languages and locales
 * lists are parallel, so a language's position gives both its table column and its locale code. A
 * lookup that misses returns the key itself, and tagged lookups substitute %tag placeholders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ThrowIO
{
    public class Localization : MonoBehaviour
    {
        //the cue class and dictionary
        class LangData
        {
            /// <summary>
            /// Translations for one language, keyed by row key. index is the language's position in
            /// the languages list.
            /// </summary>
            public Dictionary<string, CueData> cues = new Dictionary<string, CueData>();
            public int index;
            public PseudoLanguage sysLang;

            public LangData(int index, PseudoLanguage lang)
            {
                this.index = index;
                this.sysLang = lang;
            }
        }

        class CueData
        {
            public string key, value;

            public CueData(string _key, string _value)
            {
                key = _key;
                value = _value;
            }
        }

        //lang dictionary
        private Dictionary<PseudoLanguage, LangData> langs = new Dictionary<PseudoLanguage, LangData>();

        //We need this list to check if the device language is in the list
        public readonly List<PseudoLanguage> languages = new List<PseudoLanguage>()
        {
            PseudoLanguage.English,
            PseudoLanguage.Russian,
            PseudoLanguage.SpanishUA,
            PseudoLanguage.PortugueseEU,
            PseudoLanguage.French,
            PseudoLanguage.German,
            PseudoLanguage.Japanese,
            PseudoLanguage.Korean,
            PseudoLanguage.ChineseCN,
            PseudoLanguage.ChineseTW,
            PseudoLanguage.Thai
        };

        /// <summary>
        /// Parallel to languages: ChineseCN sits at position 8 in both lists, so GetLocale returns
        /// "zh-s" for it.
        /// </summary>
        public readonly List<string> locales =
            new List<string>() {"en", "ru", "es-eu", "pt-eu", "fr", "de", "ja", "ko", "zh-s", "zh-t", "th"};


        /// <summary>
        /// Maps device languages to supported ones. A device language without an entry falls back
        /// to English in InitLang.
        /// </summary>
        private Dictionary<SystemLanguage, PseudoLanguage> conformity = new Dictionary<SystemLanguage, PseudoLanguage>();

        /// <summary>
        /// Stored in LocalSettings.Language as its int value, with Unknown (0) meaning no saved
        /// choice, so reordering the members changes what saved settings mean. SpanishLAT and
        /// PortugueseBR are absent from languages, so choosing either falls back to English.
        /// </summary>
        public enum PseudoLanguage
        {
            Unknown = 0,
            English,
            Russian,
            SpanishLAT,
            SpanishUA,
            PortugueseEU,
            PortugueseBR,
            French,
            German,
            Japanese,
            Korean,
            ChineseTW,
            ChineseCN,
            Thai,
        }

        public delegate void LocalizationHandler();

        /// <summary>
        /// Starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event LocalizationHandler OnLanguageChanged = delegate { };

        private PseudoLanguage currentLang;
        public PseudoLanguage CurrentLang => currentLang;


        public List<PseudoLanguage> Languages => languages;

        /// <summary>
        /// The first tag placeholder. Later ones append their 1-based position, giving %tag2, %tag3
        /// and so on.
        /// </summary>
        private const string TAG = "%tag";

        private LangData lang;

        /// <summary>
        /// Runs only once, because a second call would add the same conformity keys again and
        /// Dictionary.Add throws. Core.LocalSettings must already exist. The table must load before
        /// InitLang, because SetLanguage looks the chosen language up in langs.
        /// </summary>
        public void Init()
        {
            conformity.Add(SystemLanguage.English, PseudoLanguage.English);
            conformity.Add(SystemLanguage.Russian, PseudoLanguage.Russian);
            conformity.Add(SystemLanguage.Spanish, PseudoLanguage.SpanishUA);
            conformity.Add(SystemLanguage.Portuguese, PseudoLanguage.PortugueseEU);
            conformity.Add(SystemLanguage.French, PseudoLanguage.French);
            conformity.Add(SystemLanguage.German, PseudoLanguage.German);
            conformity.Add(SystemLanguage.Japanese, PseudoLanguage.Japanese);
            conformity.Add(SystemLanguage.Korean, PseudoLanguage.Korean);
            conformity.Add(SystemLanguage.Chinese, PseudoLanguage.ChineseCN);
            conformity.Add(SystemLanguage.ChineseSimplified, PseudoLanguage.ChineseCN);
            conformity.Add(SystemLanguage.ChineseTraditional, PseudoLanguage.ChineseTW);
            conformity.Add(SystemLanguage.Thai, PseudoLanguage.Thai);

            Load("Localizations/localization", delegate { });

            if (Core.LocalSettings.Language == 0)
            {
                InitLang(Application.systemLanguage);
            }
            else
            {
                InitLang((PseudoLanguage) Core.LocalSettings.Language);
            }
        }

        public void InitLang(SystemLanguage lang)
        {
            // A device language with no mapping, such as Italian, is treated as English.
            if (!conformity.ContainsKey(lang))
            {
                lang = SystemLanguage.English;
            }

            InitLang(conformity[lang]);
        }

        public void InitLang(PseudoLanguage lang)
        {
            // A saved value that is not in languages, such as SpanishLAT, becomes English.
            if (!languages.Contains(lang))
            {
                lang = PseudoLanguage.English;
            }

            SetLanguage(lang);
        }

        public PseudoLanguage GetLanguage()
        {
            return lang.sysLang;
        }

        public int GetIndex(PseudoLanguage lang)
        {
            return langs[lang].index;
        }

        public string GetLocale(PseudoLanguage lang)
        {
            // For a language missing from languages, IndexOf gives -1 and the list indexer then
            // throws.
            return locales[languages.IndexOf(lang)];
        }

        /// <summary>
        /// Saves the choice to LocalSettings before notifying listeners. If the table never loaded,
        /// langs is empty and the lookup throws KeyNotFoundException.
        /// </summary>
        public void SetLanguage(PseudoLanguage newLang)
        {
            currentLang = newLang;

            lang = langs[newLang];

            Core.LocalSettings.Language = (int) newLang;

            OnLanguageChanged();
        }


        //check if key exists
        public bool Has(string key)
        {
            return lang.cues.ContainsKey(key);
        }

        /// <summary>
        /// Keeps the input's order and length: each missing key is logged and returned as itself in
        /// its own slot.
        /// </summary>
        public List<string> GetArray(string[] key)
        {
            var result = new List<string>();

            for (int i = 0; i < key.Length; i++)
            {
                CueData c;

                if (lang.cues.TryGetValue(key[i], out c))
                {
                    result.Add(c.value);
                    continue;
                }

                Debug.LogError("Localization.Get: not found value for key=" + key[i]);

                result.Add(key[i]);
            }

            return result;
        }

        /// <summary>
        /// A missing key is logged and returned unchanged, so untranslated text shows its key on
        /// screen.
        /// </summary>
        public string Get(string key)
        {
            CueData c;

            if (lang.cues.TryGetValue(key, out c))
            {
                return c.value;
            }
            
            Debug.LogError("Get key 1"+key);
            Debug.LogError("Localization.Get: not found value for key=" + key);

            return key;
        }

        //translate but also supports swaping tags based on number of tags passed
        public string Get(string key, params string[] tags)
        {
            var output = Get(key);

            // Tags are replaced from last to first, so replacing %tag cannot break the longer
            // %tag2. For "Won %tag coins in %tag2 rounds" with tags "50" and "3", %tag2 becomes 3
            // first, then %tag becomes 50.
            for (int i = tags.Length - 1; i >= 0; i--)
            {
                string tag = (i == 0) ? TAG : TAG + (i + 1);
                output = output.Replace(tag, tags[i]);
            }

            return output;
        }

        //load all into cues struct and parse
        public void Load(string locPath, Action callback)
        {
            // When the file is missing, the callback still runs and langs keeps whatever it held
            // before.
            TextAsset locFile = Resources.Load<TextAsset>(locPath);

            if (locFile == null)
            {
                Debug.Log("Localization Load Failed :: can't load file " + locPath);
                callback();
                return;
            }

            string text = locFile.text;

            // The text has already been copied out, so the asset can be unloaded right away.
            Resources.UnloadAsset(locFile);

            // Every load rebuilds all language entries, one per element of languages, in list
            // order.
            langs.Clear();

            int index = 0;

            foreach (var language in languages)
            {
                langs.Add(language, new LangData(index, language));
                index++;
            }

            // Until SetLanguage runs, lookups use the first language, English.
            lang = langs[languages[0]];

            string[] lines = text.Split('\n');

            // Starts at 1 because the first line is a header row.
            for (int i = 1; i < lines.Length; i++)
            {
                // Literal <newline> markers are turned into line breaks only after the text was
                // split on '\n', so they never start a new row.
                lines[i] = lines[i].Replace("<newline>", "\n");

                // Trim drops the trailing '\r' left by Windows line endings, but it also drops
                // leading and trailing tabs, so empty trailing columns disappear.
                string[] values = lines[i].Trim().Split('\t');

                if (values.Length == 0) continue;


                string key = values[0];
                // Column v holds the text for languages[v - 1], and columns past the last language
                // are ignored. The row "start\tStart\tStartRU" gives English and Russian the key
                // start; the other nine languages lack it, so Get returns "start" for them. A
                // blank line yields only an empty key and adds nothing.
                int valsLen = Math.Min(values.Length, languages.Count + 1);

                for (int v = 1; v < valsLen; v++)
                {
                    // A key repeated on another row makes Dictionary.Add throw.
                    langs[languages[v - 1]].cues.Add(key, new CueData(key, values[v]));
                }
            }

            callback();
        }
    }
}
