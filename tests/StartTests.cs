using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void LoadStepsReadTheShippedLanguagesPreferencesAndTranslations()
    {
        using (new App(start: false))
        {
            new GameObject("MasterController").AddComponent<MainThreadDispatcher>();
            LanguageManager.Load();
            Assert.True(App.Until(() => LanguageManager.IsLoadFinished));
            PreferencesManager.Load();
            Assert.True(App.Until(() => PreferencesManager.IsLoadFinished));
            LocalizationManager.Load(LanguageManager.AvailableLanguages[1]);
            Assert.True(App.Until(() => LocalizationManager.IsLoadFinished));
            Assert.Equal("Profil 1", LocalizationManager.GetLocalizedValue("Profile 1"));
        }
    }

    [Fact]
    public void StartShowsHomeWithTheConnectedController()
    {
        using (var app = new App())
        {
            app.Started();
            HomePanelController home = App.Get<HomePanelController>();
            Assert.Equal(1u, home.Controller.ProductCode);
            Assert.NotEqual(0ul, home.Controller.SerialNumber);
            Assert.False(string.IsNullOrEmpty(home.Controller.FriendlyName));
            Assert.False(App.Get<CanvasUIManager>().loadingPanelController.gameObject.activeSelf);
            Assert.True(App.Get<PersistentPanelController>().gameObject.activeSelf);
        }
    }
}
