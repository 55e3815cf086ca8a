/*
 * Loads a CSV of localised strings and serves lookups by ID in the chosen language. The ID column
 * names each string, and each language column is named by a LanguageSettings key. Load fills one
 * dictionary from the current language's column and falls back to the default language's column
 * row by row. The current language comes from a saved code, then from the system language, then
 * from "en". Lookups of unknown IDs return the ID itself.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class LocalisationManager : Singleton<LocalisationManager>
{
    /// <summary>
    /// code is what gets saved and looked up; key is both the CSV column name and the value matched
    /// against the system language name.
    /// </summary>
    [System.Serializable] public class LanguageSettings
    {
        public string code;
        public string key;
        public string localization;
        public bool supported;
    }

    [SerializeField] List<LanguageSettings> languages;
    [SerializeField] TextAsset textData;

    /// <summary>
    /// Both maps are built from languages on first lookup and never rebuilt, so later edits to
    /// languages are not seen.
    /// </summary>
    Dictionary<string, LocalisationManager.LanguageSettings> codeDictionary;
    Dictionary<string, LocalisationManager.LanguageSettings> keyDictionary;

    Dictionary<string, string> localizedStrings_ = new Dictionary<string, string>();

    private static readonly string DEFAULT_SUPPORTED_LANGUAGE_CODE = "en";
    private static readonly string LOCALIZATION_ITEM_FIELD_ID = "ID";

    public string LanguageUsed
    {
        get { return PlayerPrefs.GetString("lang_used", string.Empty); }
        set { PlayerPrefs.SetString("lang_used", value); }
    }

    protected override void Awake()
    {
        base.Awake();
        Load();
    }

    public void Load()
    {
        localizedStrings_.Clear();

        TextAsset locData = textData;
        if (locData == null) // fallback to resources if no text asset is assigned
        {
            locData = Resources.Load("localisation", typeof(TextAsset)) as TextAsset;
        }

        List<Dictionary<string, string>> data = CSVReader.Read(locData.text);

        LanguageSettings current = this.GetCurrent();
        // With no usable current language the dictionary stays empty, and every GetLocalisedString
        // call then runs Load again.
        if (current == null || !current.supported) return;

        LanguageSettings aDefault = GetDefault();
        foreach (Dictionary<string, string> row in data)
        {
            if (!row.ContainsKey(LOCALIZATION_ITEM_FIELD_ID)) continue;

            // A repeated ID makes the later Add throw.
            string key = row[LOCALIZATION_ITEM_FIELD_ID];
            if (string.IsNullOrEmpty(key)) continue;

            string colLookupKey = null;
            // The column is chosen for each row: a row without the current language's column uses
            // the default's, and a row without both is skipped.
            if (current.supported && row.ContainsKey(current.key)) colLookupKey = current.key;
            else if (aDefault.supported && row.ContainsKey(aDefault.key)) colLookupKey = aDefault.key;
            else continue;

            string value = row[colLookupKey];
            // An empty cell is skipped without falling back to the default column, so the lookup
            // returns the ID.
            if (string.IsNullOrEmpty(value)) continue;

            // replacement/unescape special characters from csv files
            localizedStrings_.Add(key, Regex.Unescape(value));
        }
    }

    public string GetLocalisedString(string id)
    {
        string text = null;

        if (localizedStrings_ == null || localizedStrings_.Count == 0)
        {
            Load();
        }

        if (localizedStrings_.TryGetValue(id, out text)) return text;

        return id;
    }

    public List<LanguageSettings> GetAll()
    {
        return this.languages;
    }

    public LanguageSettings GetDefault()
    {
        return this.GetByCode(DEFAULT_SUPPORTED_LANGUAGE_CODE);
    }

    public LanguageSettings GetCurrent()
    {
        LanguageSettings result = null;

        if (result == null)
        {
            string lang = this.LanguageUsed;
            if (!string.IsNullOrEmpty(lang)) result = GetByCode(lang);
        }

        // If the saved code is unset or unknown, the system language name, such as English, is
        // matched against keys, and the saved choice is cleared.
        if (result == null)
        {
            result = GetByKey(Application.systemLanguage.ToString());
            this.LanguageUsed = string.Empty;
        }

        if (result == null)
        {
            // As a last resort "en" is used; the result is null if languages has no such code.
            result = GetByCode(DEFAULT_SUPPORTED_LANGUAGE_CODE);
        }

        return result;
    }

    private LanguageSettings GetByCode(string code)
    {
        if (code == null) return null;

        if (this.codeDictionary == null)
        {
            this.codeDictionary = new Dictionary<string, LanguageSettings>();

            foreach (LanguageSettings lang in this.languages)
            {
                // Duplicate codes in languages make Add throw here.
                this.codeDictionary.Add(lang.code, lang);
            }
        }

        if (!this.codeDictionary.ContainsKey(code)) return null;

        return this.codeDictionary[code];
    }

    private LanguageSettings GetByKey(string key)
    {
        if (key == null) return null;

        if (this.keyDictionary == null)
        {
            this.keyDictionary = new Dictionary<string, LanguageSettings>();

            foreach (LanguageSettings lang in this.languages)
            {
                this.keyDictionary.Add(lang.key, lang);
            }
        }

        if (!this.keyDictionary.ContainsKey(key)) return null;

        return this.keyDictionary[key];
    }
}
