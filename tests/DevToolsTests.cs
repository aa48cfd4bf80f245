/*
 * Checks the translation converter end to end. The test writes a keys file and two values files
 * into the streaming assets' Localization folder and runs DevJSONConvertUtil.ConvertToJSON. It
 * then loads each output through LocalizationManager and looks keys up in it. The App is built
 * with start: false, so no scene is built and only its reset of statics and its fresh data path
 * are used. A finally deletes all five files, so a failed assertion leaves none in the shared
 * folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class DevToolsTests
{
    // The converter's scene: one object with DevJSONConvertUtil, its fields set in the inspector to the
    // folder LocalizationManager reads; the developer writes the keys and values files there and clicks Convert.
    [Fact]
    public void ConvertToJSONWritesTranslationFilesThatLocalizationManagerLoads()
    {
        using (new App(start: false))
        {
            var util = new GameObject("DevJSONConvertUtil").AddComponent<DevJSONConvertUtil>();
            util.workingPath = Path.Combine(Application.streamingAssetsPath, "Localization") + "/";
            util.keysFileName = "devtest_keys.txt";
            util.valuesFileName = new[] { "devtest_english.txt", "devtest_french.txt" };
            util.outputFileName = new[] { "devtest_english.json", "devtest_french.json" };
            string[] files = { util.keysFileName, util.valuesFileName[0], util.valuesFileName[1], util.outputFileName[0], util.outputFileName[1] };
            try
            {
                // The third key and its English value differ ("Press \"Save\"" maps to "Saved in
                // C:\\Profiles"). This shows the lookup gives the value rather than the key, and
                // that quotes and a backslash come back intact from the JSON file.
                File.WriteAllLines(util.workingPath + util.keysFileName, new[] { "all settings have been saved on", "Close", "Press \"Save\"" });
                File.WriteAllLines(util.workingPath + util.valuesFileName[0], new[] { "All settings have been saved on", "Close", "Saved in C:\\Profiles" });
                File.WriteAllLines(util.workingPath + util.valuesFileName[1], new[] { "Tous les réglages ont été enregistrés sur", "Fermer", "Appuyez sur \"Enregistrer\"" });

                util.ConvertToJSON();

                Assert.Equal("All settings have been saved on", Load(util.outputFileName[0], "all settings have been saved on"));
                // No Load happens between this line and the previous assertion, so the English
                // file loaded there still answers this lookup.
                Assert.Equal("Saved in C:\\Profiles", LocalizationManager.GetLocalizedValue("Press \"Save\""));
                Assert.Equal("Fermer", Load(util.outputFileName[1], "Close"));
                // The French file was loaded last (line above), so the same key now gives its
                // French value.
                Assert.Equal("Tous les réglages ont été enregistrés sur", LocalizationManager.GetLocalizedValue("all settings have been saved on"));
            }
            finally
            {
                foreach (string file in files) File.Delete(util.workingPath + file);
            }
        }
    }

    static string Load(string fileName, string key)
    {
        // Loading only completes while frames run, so frames are run until IsLoadFinished before
        // the key is read; a timeout fails the test.
        LocalizationManager.Load(new LanguageItem("devtest", "Dev test", fileName));
        Assert.True(App.Until(() => LocalizationManager.IsLoadFinished));
        return LocalizationManager.GetLocalizedValue(key);
    }
}
