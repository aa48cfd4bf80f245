/*
 * Reads the list of selectable languages from a JSON file under the streaming assets folder on a
 * background worker, and maps the system language to one of the language keys. Load starts the
 * read. Callers should check IsLoadFinished or IsInInvalidState before using AvailableLanguages or
 * GetItemForKey, because the array stays unset until the worker has run. LanguageItem and
 * LanguagesList are the shapes that JsonUtility fills from the file.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.IO;
using System.ComponentModel;


[Serializable]
public struct LanguageItem
{
    public string key;
    public string value;
    public string filename;

    /// <summary>
    /// The item is unusable when any of its three fields is null or empty; the default item that
    /// GetItemForKey returns on a miss always fails this check.
    /// </summary>
    public bool IsInvalid()
    {
        return string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value) || string.IsNullOrEmpty(filename);
    }

    public LanguageItem(string key, string value, string filename)
    {
        this.key = key;
        this.value = value;
        this.filename = filename;
    }
}

[Serializable]
public class LanguagesList
{
    public LanguageItem[] languages;
}

public class LanguageManager
{
    const string languagesFileName = "Localization/languages.json";

    public static LanguageConfig.LanguageSelectionTypeEnum languageSelectionType = LanguageConfig.LanguageSelectionTypeEnum.automatic;

    static bool _finishedLoading = false;
    static LanguageItem[] _availableLanguages;

    static BackgroundWorker worker;

    public static void Load()
    {
        // Cleared first so IsLoadFinished reads false for the whole time the worker runs,
        // including on a reload.
        _finishedLoading = false;

        string path = Path.Combine(Application.streamingAssetsPath, languagesFileName);

        worker = new BackgroundWorker();
        worker.DoWork += PerformLoading;
        worker.RunWorkerCompleted += OnLoadCompleted;
        // The path is resolved here on the calling thread, before the worker starts, and handed to
        // the worker as its argument; the file read itself happens off this thread.
        worker.RunWorkerAsync(path);
    }

    static void PerformLoading(object sender, DoWorkEventArgs e)
    {
        // load languages supported
        string path = (string)e.Argument;
        LoadAvailableLanguagesList(path);
    }

    static void OnLoadCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        if (e.Error != null)
        {
            Debug.LogError(e.Error.Message);
        }
        // Set even when the read threw or the file was missing, so a finished load can still leave
        // AvailableLanguages null or empty; IsInInvalidState covers that case.
        _finishedLoading = true;
        worker.Dispose();
    }

    static void LoadAvailableLanguagesList(string filePath)
    {
        if (File.Exists(filePath))
        {
            string dataAsJson = File.ReadAllText(filePath);
            LanguagesList loadedData = JsonUtility.FromJson<LanguagesList>(dataAsJson);

            // Replaces any previous list with the file's array in one assignment.
            _availableLanguages = loadedData.languages;
        }
        else
        {
            Debug.LogError("Cannot find file!");
        }
    }

    public static bool IsLoadFinished
    {
        get { return _finishedLoading; }
    }

    public static bool IsInInvalidState()
    {
        // True while a load is running, or after a load that yielded no languages.
        return !_finishedLoading || AvailableLanguages == null || AvailableLanguages.Length == 0;
    }

    public static LanguageItem[] AvailableLanguages
    {
        get
        {
            return _availableLanguages;
        }
    }

    /// <summary>
    /// Linear search by exact, case-sensitive key; a null key or no match returns a default
    /// LanguageItem whose fields are all null.
    /// </summary>
    public static LanguageItem GetItemForKey(string key)
    {
        if (key != null)
        {
            for (int i = 0; i < _availableLanguages.Length; i++)
            {
                if (key.Equals(_availableLanguages[i].key))
                {
                    return _availableLanguages[i];
                }
            }
        }

        return new LanguageItem();
    }

    /// <summary>
    /// Any language not listed below, English included, falls through to "english".
    /// </summary>
    public static string GetLanguageKey(SystemLanguage language)
    {
        switch (language)
        {
            case SystemLanguage.French:
                return "french";
            case SystemLanguage.German:
                return "german";
            case SystemLanguage.Korean:
                return "korean";
            case SystemLanguage.Spanish:
                return "spanish";
            case SystemLanguage.Russian:
                return "russian";
            case SystemLanguage.Japanese:
                return "japanese";
            case SystemLanguage.ChineseSimplified:
                return "chinese_simplified";
            case SystemLanguage.ChineseTraditional:
                return "chinese_traditional";
            case SystemLanguage.Chinese:
                // Plain Chinese is split by the current culture: zh-CN or zh-SG pick simplified,
                // and every other culture name, such as zh-TW, picks traditional.
                CultureInfo currentCulture = CultureInfo.CurrentCulture;
                if (currentCulture.Name == "zh-CN" || currentCulture.Name == "zh-SG")
                {
                    return "chinese_simplified";
                }
                return "chinese_traditional";
            default:
                return "english";
        }
    }
}
