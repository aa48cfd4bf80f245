/*
 * Loads one language's key-to-text table from a JSON file on a background worker and serves
 * lookups from it. Load builds the file path from the LanguageItem's filename under the
 * Localization folder in streaming assets. When the worker finishes, the completion handler marks
 * the table ready and raises onLanguageChangedEvent so listeners can redraw their text. Until
 * then, and for unknown keys, GetLocalizedValue returns the key itself.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.ComponentModel;


public class LocalizationManager
{
    const string path = "Localization/";

    static Dictionary<string, string> localizedText;
    static bool _finishedLoading = false;

    static BackgroundWorker worker;

    public delegate void LanguageChangeDelegate();
    public static LanguageChangeDelegate onLanguageChangedEvent;

    public static void Load(LanguageItem languageItem)
    {
        // From here until the new table is ready, lookups fall back to the raw keys.
        _finishedLoading = false;

        string jsonFilePath = GetFilePathForLanguage(languageItem);

        // A new worker replaces the field, which lets the completion handler drop results from an
        // earlier load that is still running.
        worker = new BackgroundWorker();
        worker.DoWork += PerformLoading;
        worker.RunWorkerCompleted += OnLoadCompleted;
        worker.RunWorkerAsync(jsonFilePath);
    }

    static void PerformLoading(object sender, DoWorkEventArgs e)
    {
        // Perform loading heavy task
        localizedText = new Dictionary<string, string>();

        string filePath = (string)e.Argument;

        if (File.Exists(filePath))
        {
            string dataAsJson = File.ReadAllText(filePath);
            JsonList loadedData = JsonUtility.FromJson<JsonList>(dataAsJson);

            for (int i = 0; i < loadedData.items.Length; i++)
            {
                // Dictionary.Add throws on a repeated key; the exception ends the loop and arrives
                // as e.Error in the completion handler, which logs it and still marks loading
                // finished with the entries read so far.
                localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
            }
        }
        else
        {
            Debug.LogError("Cannot find file!");
        }
    }

    static void OnLoadCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // Ignores completions from workers that a later Load call has superseded.
        if (sender != worker)
        {
            return;
        }
        if (e.Error != null)
        {
            Debug.LogError(e.Error.Message);
        }
        _finishedLoading = true;
        worker.Dispose();

        // Raised after the flag is set, so handlers that call GetLocalizedValue see the new table.
        if (LocalizationManager.onLanguageChangedEvent != null)
        {
            LocalizationManager.onLanguageChangedEvent();
        }
    }

    // ---

    public static bool IsLoadFinished
    {
        get { return _finishedLoading; }
    }

    /// <summary>
    /// For example, "menu_play" with no entry and uppercase true yields "MENU_PLAY"; ToUpper
    /// follows the current culture's casing rules.
    /// </summary>
    public static string GetLocalizedValue(string key, bool uppercase = false)
    {
        string result = key;

        if (_finishedLoading && localizedText.ContainsKey(key))
        {
            result = localizedText[key];
        }
        
        if(uppercase)
        {
            return result.ToUpper();
        }
        else
        {
            return result;
        }
    }

    public static bool HasResourcesForLanguage(LanguageItem languageItem)
    {
        string jsonPath = GetFilePathForLanguage(languageItem);
        // Only checks that the file exists; it does not parse it.
        return File.Exists(jsonPath);
    }

    static string GetFilePathForLanguage(LanguageItem languageItem)
    {
        return Path.Combine(Application.streamingAssetsPath, path, languageItem.filename);
    }
}
