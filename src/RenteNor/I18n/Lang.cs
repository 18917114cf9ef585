/*
 * Loads localized strings and a name list from JSON in Resources for a fixed language, then
 * applies them to UI Text. Lang.Instance builds the table on first access. LangText components
 * translate their own text in Awake, using the string already in the Text as the lookup key, and
 * switch to a shared font for English. LocalizationData, LocalizationItem and LangNames are the
 * JsonUtility shapes of the two files.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RenteNor.I18n
{
    public class Lang
    {
        private static Lang _instance;
        private Dictionary<string, string> localizedText;
        private LangNames _langNames;

        private string _language;
        public Lang() { }
        public static Lang Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Lang();
                    _instance.init();
                }

                return _instance;
            }
        }

        public LangNames LangNames => _langNames;
        public string Language => _language;

        public void init()
        {
            // The language is fixed, so the files read are Lang/en and Lang/name/en.
            _language = "en";
            localizedText = new Dictionary<string, string>();
            TextAsset json = Resources.Load("Lang/" + _language, typeof(TextAsset)) as TextAsset;
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(json.text);
            for (int i = 0; i < loadedData.items.Length; i++)
            {
                // Dictionary.Add throws on a repeated key, so a duplicate in the file stops init
                // partway.
                localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
            }


            {
                TextAsset jsonName = Resources.Load<TextAsset>("Lang/name/" + _language);
                _langNames = JsonUtility.FromJson<LangNames>(jsonName.text);
            }
        }

        /// <summary>
        /// A missing key returns the key itself, so untranslated text shows unchanged.
        /// </summary>
        public string translate(string key)
        {
            if (localizedText.ContainsKey(key))
            {
                return localizedText[key];
            }
            return key;
        }
    }

    public class LangNames
    {
        public string[] names;
        public LangNames() { }
    }

    [RequireComponent(typeof(Text))]
    public class LangText : MonoBehaviour
    {
        private Text text;

        private static Font defaultFont;

        public LangText() { }

        private void Awake()
        {
            // The font is loaded once into a static field shared by every LangText, and only when
            // the language is English; otherwise the Text keeps its own font.
            if (defaultFont == null && "en".Equals(Lang.Instance.Language))
            {
                defaultFont = Resources.Load<Font>("ever-story");
            }

            text = GetComponent<Text>();
            text.text = Lang.Instance.translate(text.text);

            if (defaultFont != null)
            {
                text.font = defaultFont;
            }
        }
    }

    [System.Serializable]
    public class LocalizationData
    {
        public LocalizationItem[] items;
    }

    [System.Serializable]
    public class LocalizationItem
    {
        public string key;
        public string value;
    }
}
