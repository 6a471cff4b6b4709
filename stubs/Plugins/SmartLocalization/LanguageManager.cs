// Stand-in for SmartLocalization: the language manager reads the game's language files
// (Application.dataPath/Resources/Localization/Language.CODE.json, one JSON object of key -> text) and looks texts up.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

        private const string DefaultLanguage = "en";
        private static LanguageManager _instance;
        private Dictionary<string, string> _texts = new Dictionary<string, string>();
        private SmartCultureInfo _culture;

        public event ChangeLanguageEventHandler OnChangeLanguage;

        /// <summary>The manager, created (on an object kept across scenes) with English loaded on first use.</summary>
        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("LanguageManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<LanguageManager>();
                }
                return _instance;
            }
        }

        private void Awake()
        {
            if (_instance == null) _instance = this;
            Load(DefaultLanguage);
        }

        /// <summary>The language whose texts are loaded.</summary>
        public SmartCultureInfo CurrentlyLoadedCulture
        {
            get { return _culture; }
        }

        public void ChangeLanguage(string languageCode)
        {
            Load(languageCode);
            if (OnChangeLanguage != null) OnChangeLanguage(this);
        }

        /// <summary>The text of the key in the loaded language, or null when it has none.</summary>
        public string GetTextValue(string key)
        {
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : null;
        }

        private static string FilePath(string code)
        {
            return Path.Combine(Application.dataPath, "Resources", "Localization", "Language." + code + ".json");
        }

        private void Load(string code)
        {
            var path = FilePath(code);
            if (!File.Exists(path) && code != DefaultLanguage)
            {
                Debug.LogWarning("LanguageManager: no language file for " + code + ", using " + DefaultLanguage);
                code = DefaultLanguage;
                path = FilePath(code);
            }
            _culture = new SmartCultureInfo(code);
            if (!File.Exists(path))
            {
                Debug.LogError("LanguageManager: language file not found: " + path);
                _texts = new Dictionary<string, string>();
            }
            else
            {
                _texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
            }
        }
    }

    public class SmartCultureInfo
    {
        public string languageCode;

        public SmartCultureInfo(string languageCode)
        {
            this.languageCode = languageCode;
        }
    }
}
