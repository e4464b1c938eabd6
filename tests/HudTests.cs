/*
 * Checks the map and game HUDs in a UIScene. It covers currency and score text, and the life
 * refill timer stepped in whole seconds. It also covers sound and music switches that must stay
 * off across scene loads and relaunches, and the gift counter, which leads to either the gift
 * popup or the Facebook login. Step advances one second per call, while Scene.Frames is used for
 * the coin count-up.
 */
using GarraVel;
using UnityEngine;
using Xunit;

public class HudTests
{
	/// <summary>
	/// Steps whole seconds one at a time, so per-second timers see every tick.
	/// </summary>
	static void Step(int seconds) { for (int i = 0; i < seconds; i++) EngineHost.Step(1f); }

	[Fact]
	public void TheHudCountsCurrencyAndRefillsLivesOnTime()
	{
		using UIScene s = UIScene.Start(s => { s.account.Scores[1] = 1234567; s.account.Stars[1] = 3; s.account.SetLives(2, 1e9); });
		GameObject hud = s.Hud<MapHUDSetup>().gameObject;
		Assert.Equal(new[] { "1,000", "20", "1,234,567", "Total score" },
			new[] { UIScene.TextOf(hud, "coinsText"), UIScene.TextOf(hud, "cashText"), UIScene.TextOf(hud, "scoreText"), UIScene.TextOf(hud, "totalText") });
		// 2 of 5 lives, one more every 1800 s
		Step(5);
		// After 5 s the 1800 s timer reads 29:55, that is 1795 s left.
		Assert.Equal(new[] { "2", "29:55" }, new[] { UIScene.TextOf(hud, "lifeText"), UIScene.TextOf(hud, "lifeCounterText") });
		Step(1790);
		Assert.Equal("00:05", UIScene.TextOf(hud, "lifeCounterText"));
		Step(5);
		// At 1800 s the counter shows 00:00, but the life is counted only one step later.
		Assert.Equal(new object[] { 2.0, "00:00" }, new object[] { s.game.lives, UIScene.TextOf(hud, "lifeCounterText") });
		Step(1);
		Assert.Equal(3.0, s.game.lives);
		Step(1);
		// A new timer has started; one second after the life was added it reads 29:58.
		Assert.Equal(new[] { "3", "29:58" }, new[] { UIScene.TextOf(hud, "lifeText"), UIScene.TextOf(hud, "lifeCounterText") });
		// a life bought or accepted: the HUD does not add it again
		s.game.lives = 4;
		s.main.GetComponent<EventManager>().DispatchEvent(new LifeEvent());
		Step(1798);
		Assert.Equal(new[] { "4", "00:03" }, new[] { UIScene.TextOf(hud, "lifeText"), UIScene.TextOf(hud, "lifeCounterText") });
		Step(4);
		// Five lives is full: no timer runs, and the counter shows a dash.
		Assert.Equal(new[] { "5", "-" }, new[] { UIScene.TextOf(hud, "lifeText"), UIScene.TextOf(hud, "lifeCounterText") });

		s.user.Coins += 50;
		s.main.GetComponent<EventManager>().DispatchEvent(new CoinsEvent(50));
		Scene.Frames(10);
		// The coin text counts up over frames from 1,000 toward 1,050 rather than jumping.
		Assert.Equal("1,010", UIScene.TextOf(hud, "coinsText"));
		Scene.Frames(60);
		Assert.Equal("1,050", UIScene.TextOf(hud, "coinsText"));

		s.game.freeLives = 3700;
		Step(1);
		Assert.False(hud.transform.Find("lifeBtn").gameObject.activeSelf);
		Assert.True(hud.transform.Find("unlimitedIcon").gameObject.activeSelf);
		// 3700 s of free lives reads 01:01:40, that is 1 h, 1 min and 40 s. The life count text is
		// blank and the buy button is hidden.
		Assert.Equal(new[] { "", "Unlimited lives", "01:01:40" },
			new[] { UIScene.TextOf(hud, "lifeText"), UIScene.TextOf(hud, "nextLife/nextText"), UIScene.TextOf(hud, "lifeCounterText") });
		// a resume with no pause before it (as at start-up) takes no time off
		EngineHost.ApplicationPause(false);
		Step(1);
		Assert.Equal("01:01:39", UIScene.TextOf(hud, "lifeCounterText"));
	}

	/// <summary>
	/// Returns four flags in order: the mute flag, the sound button's end state, whether the HUD
	/// parent's AudioSource is enabled, and the music button's idle state.
	/// </summary>
	static bool[] Audio(GameObject hud)
	{
		return new[] { SoundsArray.isMute, hud.transform.Find("soundBtn/end").gameObject.activeSelf,
			hud.transform.parent.GetComponent<AudioSource>().enabled, hud.transform.Find("musicBtn/idle").gameObject.activeSelf };
	}

	[Fact]
	public void SoundAndMusicSwitchedOffStayOffInTheNextSceneAndTheNextRun()
	{
		using UIScene s = UIScene.Start();
		GameObject hud = s.Hud<MapHUDSetup>().gameObject;
		Assert.Equal(new[] { false, false, true, true }, Audio(hud));
		UIScene.Tap(hud, "soundBtn");
		UIScene.Tap(hud, "musicBtn");
		Assert.Equal(new[] { true, true, false, false }, Audio(hud));

		Application.LoadLevel("Game");
		// Clearing the static flag before the next HUD wakes means the check cannot pass on a
		// leftover value; the off setting must be restored on its own.
		SoundsArray.isMute = false;
		hud = s.Hud<GameHUDSetup>().gameObject;
		Assert.Equal(new[] { true, true, false, false }, Audio(hud));

		s.Relaunch();
		SoundsArray.isMute = false;
		hud = s.Hud<MapHUDSetup>().gameObject;
		Assert.Equal(new[] { true, true, false, false }, Audio(hud));
		UIScene.Tap(hud, "soundBtn");
		// A second sound tap turns sound back on while music stays off.
		Assert.Equal(new[] { false, false, false, false }, Audio(hud));
	}

	[Fact]
	public void TheGiftCounterShowsReceivedGiftsAndOpensTheGiftsOrTheFacebookLogin()
	{
		using UIScene s = UIScene.Start();
		s.Popup("Gift_popup");
		s.Popup("Facebook_Connection_popup");
		GameObject gifts = UIScene.Build("giftsBtn", "value/shadow");
		gifts.SetActive(false);
		gifts.AddComponent<Button>();
		UIScene.Text(gifts, "value");
		UIScene.Text(gifts, "value/shadow");
		// Built inactive so the fields are set before the component wakes.
		gifts.AddComponent<GiftHUDSetup>().giftValue = UIScene.Add<TextSetter>(gifts, "value");
		gifts.SetActive(true);
		Scene.Frames(1);
		Assert.Equal("", UIScene.TextOf(gifts, "value"));
		s.main.GetComponent<EventManager>().DispatchEvent(new GiftEvent(2));
		Assert.Equal(new[] { "2", "2" }, new[] { UIScene.TextOf(gifts, "value"), UIScene.TextOf(gifts, "value/shadow") });

		UIScene.Tap(gifts);
		// Without a Facebook session the tap opens the login popup with data false; once a session
		// is open, the same tap opens the gifts.
		Assert.Equal(false, s.Shown("Facebook_Connection_popup").GetComponent<PopupData>().data);
		s.main.GetComponent<PopupManager>().HideLastPopup();
		FacebookStandIn.OpenSession("token", new Prime31.FacebookMeResult { id = "100000000000001" }, null);
		UIScene.Tap(gifts);
		Assert.NotNull(s.Shown("Gift_popup"));
	}
}
