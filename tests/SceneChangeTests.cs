/*
 * Checks that leaving a screen through a popup loads the expected levels in order and leaves
 * lives, current level and popups as the player would see them. Each test records loads with
 * Levels.Watch and then waits on two signals: the expected count or name of loaded levels, and the
 * SceneChange component (or the last task of the chain) being gone from the main object. The first
 * test goes from the map into a level and retries it after a loss. The other two leave a level
 * through ExitLevelPopup, which builds its popup and the Map through ShowExitPopup.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneChangeTests
{
	[Fact]
	public void PlayStartsTheLevelAndRetryAfterALossStartsItAgainOrAsksForALife()
	{
		using Game g = new Game();
		g.Player(1).Name = "Test Player";
		g.Boot(typeof(InitGameRemote));
		Levels.Watch();
		// Tapping map node 2 opens its PreLevelPopup, and the play button there starts the change
		// of scene.
		g.Tap(g.Node(2).gameObject);
		g.Tap(g.Shown<PreLevelPopup>(), "playBtn");
		// Two loads are expected, and the wait ends only after SceneChange has also removed
		// itself, so the lives and level asserts read the finished state.
		Assert.True(Scene.Until(() => Levels.Loaded.Count == 2 && g.main.GetComponent<SceneChange>() == null));
		Assert.Equal(new[] { "Loader", "Game" }, Levels.Loaded);
		Assert.Equal("Loader", Application.loadedLevelName);
		// One life is spent on entry, 5 to 4. The server side is evaluated at time 1e9 with an
		// 1800 refill time, so no refill enters the count.
		Assert.Equal(new[] { 4.0, 4.0 }, new[] { g.game.lives, g.Account.Lives(1e9, 1800) });
		Assert.Equal(2, g.user.CurrentLevel);
		Assert.Null(g.Shown<PreLevelPopup>());

		// the level is lost, its result popup offers a retry
		new GameObject("-MainComponents");
		// The first pass retries with lives left and reloads the level. The second pass runs with
		// only half a life and is expected to offer lives instead.
		for (int retry = 0; retry < 2; retry++) {
			ResultPopup result = g.popups.CreatePopup("Result_popup").GetComponent<ResultPopup>();
			result.resultData = new ResultData { result = false };
			g.popups.ShowPopup(result.gameObject);
			Scene.Frames(2);
			// The first friend slot is expected to read "Test", given the name "Test Player" set
			// at the start.
			Assert.Equal("Test", Game.Text(result, "friend_1/headSlotText"));
			g.Tap(result, "mainBtn");
			if (retry == 0) {
				Assert.True(Scene.Until(() => Levels.Loaded.Count == 4 && g.main.GetComponent<SceneChange>() == null));
				Assert.Equal(new[] { "Loader", "Game" }, Levels.Loaded.Skip(2));
				// The retry spends another life, so the account is at 3.
				Assert.Equal(3.0, g.Account.Lives(1e9, 1800));
				// Half a life is below one whole life, so the next retry cannot start the level.
				g.game.lives = 0.5;
				// Made again after the reload in this pass, before the next result popup is used.
				new GameObject("-MainComponents");
			} else {
				Assert.NotNull(g.Shown<BuyLivesPopup>());
				Assert.False(result.gameObject.activeSelf);
			}
		}
	}

	[Fact]
	public void LeavingALevelPastLevel11ShowsThePromoOnceADayAndThePromoLeadsBackToTheMap()
	{
		using UIScene s = UIScene.Serve(s => { s.account.Scores[1] = 500; s.account.Stars[1] = 1; s.account.SetLives(3, 1e9); });
		// Level 1 is renumbered 12 so that it counts as past level 11, which the promo is tied to.
		LevelScene level = LevelScene.Load("1 1 2 2 - - 33,", scene: l => l.config.GetLevel(1).number = 12);
		ShowExitPopup(s, level);

		UIScene.Tap(s.Shown("ExitLevel_popup"), "exitBtn");
		UIScene.Until(() => Application.loadedLevelName == "Promo" && s.main.GetComponent<SceneChange>() == null);
		// Compared with == rather than Assert.Null, because a destroyed engine object equals null
		// only through the engine's overloaded operator.
		Assert.True(level.data == null);
		Assert.Null(s.Shown("ExitLevel_popup"));
		// The flag is cleared once the promo has been shown, which keeps it to once a day.
		Assert.False(PromotionLocalSettings.Instance.ShouldDisplayPromotionAutomaticly);

		// The server's lives change before the way back, so the asserted 2 shows the models were
		// filled again on that path.
		s.account.SetLives(2, 1e9);
		s.main.AddComponent<PromoToMap>().Launch();
		UIScene.Until(() => MapSetup.Instance != null && s.main.GetComponent<CheckInvites>() == null);
		Assert.Equal(new[] { "Promo", "Loader", "Map" }, Levels.Loaded);
		Assert.Equal(2.0, s.game.lives);
		// Level 1 has a score, so level 2 is the one marked as active on the map.
		Assert.True(MapSetup.Instance.transform.Find("Level 2/activeAnimation").gameObject.activeSelf);
	}

	[Fact]
	public void LeavingALevelForTheMapShowsThePopupsWaitingThere()
	{
		using UIScene s = UIScene.Serve(s => s.account.SetLives(3, 1e9));
		LevelScene level = LevelScene.Load("1 1 2 2 - - 33,");
		PopupManager popups = ShowExitPopup(s, level);
		// a popup queued while the map loads waits for the chain's StartPopups
		s.Popup("Notice_popup");
		// Appended to the Map builder set in ShowExitPopup, so the popup is queued while the map
		// is still being built.
		Levels.Content["Map"] += () => popups.AddPopup(popups.CreatePopup("Notice_popup"));

		UIScene.Tap(s.Shown("ExitLevel_popup"), "exitBtn");
		UIScene.Until(() => MapSetup.Instance != null && s.main.GetComponent<CheckInvites>() == null);
		Assert.NotNull(s.Shown("Notice_popup"));
		// The notice shows only after StartPopups has finished and removed itself.
		Assert.Null(s.main.GetComponent<StartPopups>());
	}

	// The level's exit popup on show, the Map level built when it loads.
	static PopupManager ShowExitPopup(UIScene s, LevelScene level)
	{
		// The level's main object becomes the one the popups and HUD work from.
		s.Use(level.main);
		s.Popup("ExitLevel_popup", "exitBtn/idle/exitButtonText", "exitBtn/end/exitButtonText", "resumeBtn/idle/resumeButtonText",
			"resumeBtn/end/resumeButtonText", "closeBtn", "popupNameText", "popupNameTextShadow", "descriptionText").AddComponent<ExitLevelPopup>();
		Levels.Watch();
		// step: false builds the Map without stepping frames, so it does not run ahead of the
		// scene change that loads it.
		Levels.Content["Map"] = () => s.Map(step: false);
		PopupManager popups = s.main.GetComponent<PopupManager>();
		popups.ShowPopup(popups.CreatePopup("ExitLevel_popup"));
		// Two frames let the popup finish showing before a test taps it.
		Scene.Frames(2);
		return popups;
	}
}
