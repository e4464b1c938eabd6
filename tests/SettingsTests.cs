/*
 * Checks the settings popups on the map and in a level, and the language flags, by tapping their
 * buttons and reading back icons, texts, stored preferences and loaded levels. SettingsPopup
 * builds either settings prefab from the shared button and text paths plus extras for each type.
 * It wires the popup's text fields and adds the sound components to the main camera that the sound
 * buttons act on. Sign reads the on or off state from the texture name shown on a button's sign.
 * The language test builds its own flag panel and waits for the game to be set up again in the new
 * language, then relaunches to check that the choice is kept.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	// The settings popup of ui.txt Appendix A; T is MapSettingsPopup or GameSettingsPopup.
	static GameObject SettingsPopup<T>(UIScene s, string name, params string[] more) where T : SettingsPopup
	{
		GameObject popup = s.Popup(name, new[] { "closeBtn", "soundsBtn/idle/sign", "musicBtn/idle/sign", "feedbackBtn", "descriptionText",
			"memoryText", "idText", "soundsText", "musicText", "feedbackText" }.Concat(more).ToArray());
		// A TPHelper on each sign exposes currentTexture, which Sign reads as the button's on or
		// off state.
		UIScene.Add<TPHelper>(popup, "soundsBtn/idle/sign");
		UIScene.Add<TPHelper>(popup, "musicBtn/idle/sign");
		T settings = popup.AddComponent<T>();
		settings.soundsText = UIScene.Text(popup, "soundsText");
		settings.musicText = UIScene.Text(popup, "musicText");
		settings.feedbackText = UIScene.Text(popup, "feedbackText");
		// The sound and music switches act on these camera components, so they must exist before
		// any tap.
		Camera.main.gameObject.AddComponent<SoundsArray>();
		Camera.main.gameObject.AddComponent<AudioSource>();
		return popup;
	}

	static string Sign(GameObject popup, string button) { return popup.transform.Find(button + "/idle/sign").GetComponent<TPHelper>().currentTexture; }

	[Fact]
	public void TheMapSettingsSwitchSoundAndMusicMailFeedbackAndLeadToThePromo()
	{
		using UIScene s = UIScene.Start();
		SettingsPopup<MapSettingsPopup>(s, "MapSettings_popup", "facebookBtn", "facebookInviteBtn", "MoreGamesBtn");
		GameObject hud = s.Hud<MapHUDSetup>().gameObject;
		UIScene.Tap(hud, "settingsBtn");
		GameObject popup = s.Shown("MapSettings_popup");
		// Both switches start on, shown by the plain note icon.
		Assert.Equal(new[] { "icon_MusicNote", "icon_MusicNote" }, new[] { Sign(popup, "soundsBtn"), Sign(popup, "musicBtn") });
		// Only the connect button is expected to show here, not the invite button.
		Assert.True(popup.transform.Find("facebookBtn").gameObject.activeSelf);
		Assert.False(popup.transform.Find("facebookInviteBtn").gameObject.activeSelf);

		UIScene.Tap(popup, "soundsBtn");
		UIScene.Tap(popup, "musicBtn");
		Assert.Equal(new[] { "icon_MusicNoteOff", "icon_MusicNoteOff" }, new[] { Sign(popup, "soundsBtn"), Sign(popup, "musicBtn") });
		SoundKeeper keeper = s.main.GetComponent<SoundKeeper>();
		// Turning sound off sets the global SoundsArray mute, and turning music off disables the
		// camera's AudioSource. The SoundKeeper flags are expected to stay false.
		Assert.Equal(new[] { true, false, false, false }, new[] { SoundsArray.isMute, Camera.main.GetComponent<AudioSource>().enabled, keeper.Mute, keeper.MuteMusic });

		UIScene.Tap(popup, "feedbackBtn");
		Assert.Equal("feedback@support.example", EtceteraAndroid.LastEmailTo);
		// The subject joins the game name, platform, device and the account id, so support mail
		// can be traced to one account.
		Assert.Equal("Feedback - " + GameTextConsts.GAME_NAME + " - Android - Mobile - Stand-in device - " + s.account.Id, EtceteraAndroid.LastEmailSubject);

		UIScene.Tap(popup, "MoreGamesBtn");
		// The promo load follows the tap only after a delay, so two seconds are run before the
		// level name is checked.
		UIScene.Seconds(2f);
		Assert.Equal("Promo", Application.loadedLevelName);
	}

	[Fact]
	public void TheGameSettingsCycleTheSensitivityKeptInPlayerPrefsAndAskBeforeLeaving()
	{
		using UIScene s = UIScene.Start(s => {
			// "sensitivity_" is 12 characters long, so each text is the word after it:
			// sensitivity_med shows as "med".
			foreach (string k in new[] { "sensitivity_low", "sensitivity_med", "sensitivity_high" }) s.server.State.Data.Locale["en"][k] = k.Substring(12);
		});
		GameObject prefab = SettingsPopup<GameSettingsPopup>(s, "GameSettings_popup", "exitBtn", "sensitivityBtn", "sensitivityText");
		prefab.GetComponent<GameSettingsPopup>().sensitivityText = UIScene.Text(prefab, "sensitivityText");
		s.Popup("ExitLevel_popup");
		int sent = -1;
		s.main.GetComponent<EventManager>().AddHandler("SensitivityChange", e => sent = ((SensitivityEvent)e).Sensitivity);
		GameObject hud = s.Hud<GameHUDSetup>().gameObject;
		UIScene.Tap(hud, "settingsBtn");
		GameObject popup = s.Shown("GameSettings_popup");
		// The popup opens on the middle setting.
		Assert.Equal("med", UIScene.TextOf(popup, "sensitivityText"));
		UIScene.Tap(popup, "sensitivityBtn");
		// One tap moves med to high, which is sent as 2 and stored as 2.
		Assert.Equal(new object[] { "high", 2, 2 }, new object[] { UIScene.TextOf(popup, "sensitivityText"), sent, PlayerPrefs.GetInt("sensitivity") });
		UIScene.Tap(popup, "sensitivityBtn");
		// From high the cycle wraps round to low, which is 0.
		Assert.Equal(new object[] { "low", 0 }, new object[] { UIScene.TextOf(popup, "sensitivityText"), sent });
		UIScene.Tap(popup, "closeBtn");

		// Dropping the cache makes the next read come from stored prefs, so "low" on reopening
		// proves the choice was saved.
		PlayerPrefs.ResetCache();
		UIScene.Tap(hud, "settingsBtn");
		popup = s.Shown("GameSettings_popup");
		Assert.Equal("low", UIScene.TextOf(popup, "sensitivityText"));
		UIScene.Tap(popup, "exitBtn");
		// Exit does not leave at once: it closes settings and asks first through the ExitLevel
		// popup.
		Assert.Null(s.Shown("GameSettings_popup"));
		Assert.NotNull(s.Shown("ExitLevel_popup"));
	}

	[Fact]
	public void AFlagChangesTheLanguageReinitialisesTheGameAndIsKeptForTheNextRun()
	{
		using UIScene s = UIScene.Start(s => s.server.State.Data.Locale["de"] = new Dictionary<string, string> { { "text_totalScore", "Gesamtpunkte" } });
		// Changing language runs the boot chain again, and that chain creates these popups.
		BootScene.AddBootPopups(s.main);
		string[] codes = { "en", "de", "es", "fr", "it", "tr", "sv", "el", "nl", "pt", "nb" };
		GameObject language = UIScene.Build("language", "icon");
		GameObject panel = UIScene.Build("flags", codes);
		panel.SetActive(false);
		// Taps hit objects through colliders, so the language button and each flag get one.
		language.AddComponent<BoxCollider>();
		LanguageSettings settings = language.AddComponent<LanguageSettings>();
		settings._icon = language.transform.Find("icon").gameObject;
		settings._icon.AddComponent<TPHelper>();
		settings._reInit = language.AddComponent<ReInitGame>();
		settings.PopUp = panel;
		settings.Flags = codes.Select(c => panel.transform.Find(c).gameObject).ToArray();
		foreach (GameObject flag in settings.Flags) {
			flag.AddComponent<BoxCollider>();
			// Each flag's texture name is what LanguageSettings copies to its icon when that
			// language is chosen.
			flag.AddComponent<TPMeshTextureEx>().texture = "flag_" + flag.name;
			flag.AddComponent<LanguageFlag>()._languageSettings = settings;
		}
		Scene.Frames(1);
		// One frame lets LanguageSettings show the current language's flag, English at the start.
		Assert.Equal("flag_en", settings._icon.GetComponent<TPHelper>().currentTexture);

		UIScene.Tap(language);
		Assert.True(panel.activeSelf);
		UIScene.Tap(panel, "de");
		Assert.Equal("flag_de", settings._icon.GetComponent<TPHelper>().currentTexture);
		// ReInitGame reloads the game; the wait ends once the Map is loaded and the chain's
		// StartPopups is done.
		UIScene.Until(() => Application.loadedLevelName == "Map" && s.main.GetComponent<StartPopups>() == null);
		// The German text comes from the server's "de" locale, so the texts were fetched again in
		// the new language.
		Assert.Equal("Gesamtpunkte", s.game.GetText("text_totalScore"));
		// The language button belonged to the scene left behind, so it is destroyed; compared with
		// == because of the engine's null operator.
		Assert.True(language == null);

		// A fresh start on the same saved data must come up in German without another choice.
		s.Relaunch();
		Assert.Equal("de", LanguageSettings.CURRENT_LANGUAGE);
		Assert.Equal("Gesamtpunkte", UIScene.TextOf(s.Hud<MapHUDSetup>().gameObject, "totalText"));
	}
}
