/*
 * Drives the map screen through the UIScene helper and checks what it shows and what it changes in
 * the user and the server account. Each test seeds the account or server state in the Start
 * callback and registers any popup prefabs it needs. It then changes local user state before
 * calling Map, because the map reads that state as it is built. Finally it taps nodes, feeds
 * touches or steps frames and asserts the result. Dots and DotsBetween measure the drawn path, and
 * Touches replaces the touch list for a single frame.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
	/// <summary>
	/// Counts only direct children of the map named as instantiated dots; dots nested deeper are
	/// not counted.
	/// </summary>
	static int Dots(GameObject map) { return map.transform.Cast<Transform>().Count(t => t.name == "dot(Clone)"); }

	/// <summary>
	/// The number of dots expected on the path between two level nodes: the distance between their
	/// local positions divided by the 0.06 spacing, rounded up, so 0.3 apart gives 5 and 0.31 apart
	/// gives 6.
	/// </summary>
	static int DotsBetween(GameObject map, int from, int to)
	{
		Vector3 a = map.transform.Find("Level " + from).localPosition, b = map.transform.Find("Level " + to).localPosition;
		return Mathf.CeilToInt((b - a).magnitude / 0.06f);
	}

	[Fact]
	public void MapShowsTheModelsAndAfterAWinDrawsThePathToTheNextLevel()
	{
		using UIScene s = UIScene.Start(s => { s.account.Scores[1] = 900; s.account.Stars[1] = 3; });
		// With only level 1 scored, the highest open level is 2 before the win is recorded.
		Assert.Equal(2, s.user.MaxLevel);
		// the level just won, as the game scene leaves it before GameToMap
		s.user.UpdateLevelScore(500, 2);
		// Level 2 gets one star, which is why its node shows a single star child below while level
		// 1 shows three.
		s.user.UpdateLevelStar(1, 2);
		GameObject map = s.Map();
		Transform level1 = map.transform.Find("Level 1"), level2 = map.transform.Find("Level 2");

		Assert.Equal("1", UIScene.TextOf(level1.gameObject, "levelId"));
		Assert.Equal(3, level1.Find("stars").childCount);
		Assert.Equal(1, level2.Find("stars").childCount);
		// The win opens level 3 only, so level 4 stays hidden.
		Assert.False(map.transform.Find("Level 4").gameObject.activeSelf);
		Assert.True(map.transform.Find("areaPart_2").gameObject.activeSelf);
		// chest 1 needs 3 stars, already had before this win: shown opened; chest 2 (area 2) hidden
		Assert.Equal("3/3", UIScene.TextOf(map, "treasure_1/chestText"));
		Assert.True(map.transform.Find("treasure_1/open").gameObject.activeSelf);
		Assert.False(map.transform.Find("treasure_2").gameObject.activeSelf);
		Assert.Equal(3, s.user.MaxLevel);
		Assert.Equal(3, s.user.CurrentLevel);
		Assert.True(map.transform.Find("Level 3").gameObject.activeSelf);
		Assert.True(map.transform.Find("Level 3/activeAnimation").gameObject.activeSelf);
		Assert.False(level2.Find("activeAnimation").gameObject.activeSelf);
		// the path to level 2 at once, the one to level 3 drawn dot by dot (at least 0.75 s)
		Assert.InRange(Dots(map), DotsBetween(map, 1, 2) + 1, DotsBetween(map, 1, 2) + 5);

		UIScene.Seconds(2f);
		// After two seconds both paths are fully drawn, each by its own rounded-up count.
		Assert.Equal(DotsBetween(map, 1, 2) + DotsBetween(map, 2, 3), Dots(map));
	}

	[Fact]
	public void APadlockStopsAtANewAreaAndATapOpensIt()
	{
		using UIScene s = UIScene.Start(s => {
			for (int l = 1; l <= 3; l++) { s.account.Scores[l] = 500; s.account.Stars[l] = 1; }
			// The padlock text comes from this btn_claim entry, and the assertion below checks how
			// the map converts its markup.
			s.server.State.Data.Locale["en"]["btn_claim"] = "Claim&#x0Dit";
		});
		GameObject map = s.Map();
		GameObject padLock = map.transform.Find("padLock_2").gameObject;
		Assert.True(padLock.activeSelf);
		// Three levels are scored, but the padlock of area 2 holds the highest open level at 3.
		Assert.Equal(3, s.user.MaxLevel);
		Assert.Equal("Claim\n it", UIScene.TextOf(padLock, "padText"));

		// without a Facebook session the area opens at once
		UIScene.Tap(padLock);
		Assert.False(padLock.activeSelf);
		Assert.False(map.transform.Find("areaPart_2").gameObject.activeSelf);
		Assert.True(s.config.GetArea(1).owned);
		// Opening the area adds 2 cash and 100 coins to the starting 20 and 1000.
		Assert.Equal(new[] { 20 + 2, 1000 + 100 }, new[] { s.user.Cash, s.user.Coins });
		Assert.Equal(4, s.user.MaxLevel);
		Assert.True(map.transform.Find("Level 4").gameObject.activeSelf);
		// The local state changes first; this waits until the server's account also lists area 2.
		UIScene.Until(() => s.account.OwnedAreas.Contains(2));
	}

	[Fact]
	public void ALevelNodeOpensThePreLevelPopupOrTheLivesShop()
	{
		using UIScene s = UIScene.Start();
		// The popups must be registered before the map is tapped so that the taps can show them.
		s.Popup("PreLevel_popup");
		s.Popup("BuyLives_popup");
		GameObject map = s.Map();

		UIScene.Tap(map, "Level 1");
		// The pre-level popup carries the tapped level's number as its data.
		Assert.Equal(1, s.Shown("PreLevel_popup").GetComponent<PopupData>().data);
		s.main.GetComponent<PopupManager>().HideLastPopup();
		// half a life shows as 0 on the HUD: no level without a whole one
		s.game.lives = 0.5;
		UIScene.Tap(map, "Level 1");
		Assert.Null(s.Shown("PreLevel_popup"));
		Assert.NotNull(s.Shown("BuyLives_popup"));
	}

	/// <summary>
	/// Takes pairs of phase and x: Touches(began, 140, began, 340) makes two touches at y 400. Each
	/// call sets the whole touch list and runs one frame.
	/// </summary>
	static void Touches(params float[] xs)
	{
		Touch[] touches = new Touch[xs.Length / 2];
		for (int i = 0; i < touches.Length; i++) touches[i] = new Touch(new Vector2(xs[2 * i + 1], 400), (TouchPhase)(int)xs[2 * i]);
		Input.SetTouches(touches);
		Scene.Frames(1);
	}

	[Fact]
	public void FingersPanAndZoomTheCameraInsideTheMap()
	{
		using UIScene s = UIScene.Start();
		s.Map();
		Transform camera = Camera.main.transform;
		// the map is 40 x 60 around the origin, the view 24 x 40: x stays within -8..8
		Assert.Equal(8f, camera.position.x, 3);
		int began = (int)TouchPhase.Began, moved = (int)TouchPhase.Moved, ended = (int)TouchPhase.Ended;
		Touches(began, 240);
		Touches(moved, 260);
		Touches(moved, 280);
		// Two moves of 20 px each make 40 px, and at 0.0175 world units a pixel a rightward drag
		// moves the camera 0.7 left.
		Assert.Equal(8f - 40 * 0.0175f, camera.position.x, 3);
		Touches(ended, 280);
		Scene.Frames(3);
		// After release the pan keeps moving by inertia, at least 0.5 further within three frames.
		Assert.True(camera.position.x < 8f - 40 * 0.0175f - 0.5f);
		Scene.Frames(60);
		Touches(began, 0);
		// A 2000 px drag would take the camera far past the edge, so it stops at the -8 limit.
		Touches(moved, 2000);
		Scene.Frames(60);
		Assert.Equal(-8f, camera.position.x, 3);
		// a fling the other way moves at most 0.75 a frame too
		Touches(began, 1000);
		Touches(moved, 980);
		Touches(ended, 980);
		// A 20 px leftward drag moves the camera 0.35 right, and the release adds one inertia
		// frame capped at 0.75: -8 + 0.35 + 0.75 = -6.9.
		Assert.Equal(-8f + 0.35f + 0.75f, camera.position.x, 3);
		Scene.Frames(60);

		Touches(began, 140, began, 340);
		Touches(moved, 90, moved, 390);
		// Spreading the fingers from 200 to 300 px apart lowers the orthographic size from 20 to
		// 19. The camera scale follows as 1 - 1/20 = 0.95.
		Assert.Equal(19f, Camera.main.orthographicSize, 3);
		Assert.Equal(1f - 1f / 20, camera.localScale.x, 3);
		// narrower than half the map, or wider than the map: no zoom
		Touches(moved, -600, moved, 900);
		Touches(moved, 240, moved, 240);
		Assert.Equal(19f, Camera.main.orthographicSize, 3);
		// one finger lifted: the other pans from where it is, not from before the pinch
		Touches(moved, 240);
		Touches(moved, 220);
		Assert.Equal(8f + 0.35f, camera.position.x, 3);
	}

	[Fact]
	public void AChestOpensWhenItsRewardPopupIsCollected()
	{
		using UIScene s = UIScene.Start(s => { for (int l = 1; l <= 2; l++) { s.account.Scores[l] = 500; s.account.Stars[l] = 1; } });
		GameObject popup = s.Popup("StarsReward_popup", "closeBtn/idle/collectText", "closeBtn/end/collectText", "cashText", "coinsText",
			"bubbleText", "bubble_icon", "background_bubble", "description");
		UIScene.Add<TPMeshTexture>(popup, "bubble_icon");
		popup.AddComponent<StarsRewardsPopup>();
		// The paint count is read first so that the chest's reward can be checked as one more.
		int paint = s.game.getItem("paint").quantity;
		// Three stars on level 1 fill chest 1 to 3/3, but it stays closed until its reward is
		// collected.
		s.user.UpdateLevelStar(1, 3);
		GameObject map = s.Map();
		Assert.Equal("3/3", UIScene.TextOf(map, "treasure_1/chestText"));
		Assert.True(map.transform.Find("treasure_1/closed").gameObject.activeSelf);

		// Running CheckTreasures finds the full chest and shows its reward popup.
		s.Run(s.main.AddComponent<CheckTreasures>());
		popup = s.Shown("StarsReward_popup");
		// One frame lets the popup fill in its reward texts.
		Scene.Frames(1);
		Assert.Equal(new[] { "2", "100", "1" }, new[] { UIScene.TextOf(popup, "cashText"), UIScene.TextOf(popup, "coinsText"), UIScene.TextOf(popup, "bubbleText") });
		UIScene.Tap(popup, "closeBtn");
		Assert.True(map.transform.Find("treasure_1/open").gameObject.activeSelf);
		// Collecting adds 2 cash, 100 coins and one paint, and counts one opened chest.
		Assert.Equal(new[] { 22, 1100, paint + 1, 1 }, new[] { s.user.Cash, s.user.Coins, s.game.getItem("paint").quantity, s.user.Treasuers });
		// The local numbers change first; this waits for the server account to match them.
		UIScene.Until(() => s.account.Cash == 22 && s.account.Coins == 1100 && s.account.Item("paint") == paint + 1);
	}

	[Fact]
	public void PermanentBoostersShowTheirStateOpenTheirPopupAndExplainThemselves()
	{
		using UIScene s = UIScene.Start(s => {
			for (int l = 1; l <= 3; l++) { s.account.Scores[l] = 500; s.account.Stars[l] = 1; }
			s.account.OwnedAreas.Add(2);
		});
		s.Popup("BuyBooster_popup");
		GameObject tip = s.Prefab("tip", "title", "titleBooster", "description", "priceContainer/priceText");
		foreach (string t in new[] { "title", "titleBooster", "description" }) UIScene.Text(tip, t).gameObject.AddComponent<MeshRenderer>();
		Shader normal = Shader.Find("normal"), gray = Shader.Find("gray");
		GameObject boosters = UIScene.Build("boosters", "booster_coins/button", "booster_chestnut/button", "booster_meteor/button");
		MapBoostersSetup setup = boosters.AddComponent<MapBoostersSetup>();
		// The order of the children sets the order of the boosters: coins, chestnut, meteor.
		setup.boosters = boosters.transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
		foreach (GameObject b in setup.boosters) {
			b.AddComponent<MeshRenderer>();
			b.transform.Find("button").gameObject.AddComponent<MeshRenderer>();
			b.AddComponent<Button>();
			HUDBooster hud = b.AddComponent<HUDBooster>();
			hud.normalShader = normal;
			hud.grayShader = gray;
			b.AddComponent<HUDTooltip>().toolTipPrefab = tip;
		}
		GameObject coins = setup.boosters[0], chestnut = setup.boosters[1], meteor = setup.boosters[2];
		s.user.UpdateLevelScore(500, 4);
		// A win on level 4 opens level 5 during this map visit.
		s.user.UpdateLevelStar(1, 4);
		s.Map();

		// Coins is usable, so its button shows with the normal shader. Meteor is still locked, so
		// it is gray with its button hidden.
		Assert.Equal(new[] { true, false }, new[] { coins.transform.Find("button").gameObject.activeSelf, meteor.transform.Find("button").gameObject.activeSelf });
		Assert.Equal(new[] { normal, gray }, new[] { coins.renderer.material.shader, meteor.renderer.material.shader });
		// level 5 unlocked by this visit brings the chestnut booster and offers it
		Assert.Equal(5, s.user.MaxLevel);
		Assert.False(chestnut.GetComponent<HUDBooster>().Lock);
		Assert.Equal("chestnut", ((Hashtable)s.Shown("BuyBooster_popup").GetComponent<PopupData>().data)["booster"]);
		s.main.GetComponent<PopupManager>().HideLastPopup();

		// A tap held for 0.3 s shows the tooltip, and half a second later it is removed.
		UIScene.Tap(meteor, 0.3f);
		Assert.Equal("Unlocks at level 6", UIScene.TextOf(meteor, "tip(Clone)/description"));
		UIScene.Seconds(0.5f);
		Assert.Null(meteor.transform.Find("tip(Clone)"));

		UIScene.Tap(coins);
		Hashtable data = (Hashtable)s.Shown("BuyBooster_popup").GetComponent<PopupData>().data;
		// Before the purchase event the popup offers coins as not bought.
		Assert.Equal(new object[] { "coins", false }, new[] { data["booster"], data["bought"] });
		s.main.GetComponent<PopupManager>().HideLastPopup();
		// The event marks coins bought, which hides its button. A later tap opens the popup with
		// bought set.
		s.main.GetComponent<EventManager>().DispatchEvent(new PernamentBoosterEvent("coins"));
		Assert.False(coins.transform.Find("button").gameObject.activeSelf);
		UIScene.Tap(coins);
		Assert.Equal(true, ((Hashtable)s.Shown("BuyBooster_popup").GetComponent<PopupData>().data)["bought"]);
	}

	[Fact]
	public void TheStoryButtonShowsTheStoryWrapped()
	{
		using UIScene s = UIScene.Start(s => s.server.State.Data.Locale["en"]["story_board_2"] = "The squirrel lost all her acorns in the bubble forest");
		GameObject popup = s.Popup("Story_popup", "closeBtn", "text1", "text2", "text3", "text1Shadow", "text2Shadow", "text3Shadow");
		foreach (string t in new[] { "text1", "text2", "text3" }) UIScene.Text(popup, t);
		popup.AddComponent<StoryPopup>();
		GameObject story = UIScene.Build("story");
		story.AddComponent<Button>();
		story.AddComponent<StoryHUD>();
		// One frame lets the story button's component start before it is tapped.
		Scene.Frames(1);

		UIScene.Tap(story);
		popup = s.Shown("Story_popup");
		// The story is broken into lines at spaces, and each line keeps its trailing space before
		// the line break.
		Assert.Equal("The squirrel lost all \nher acorns in the bubble \nforest", UIScene.TextOf(popup, "text2"));
		Assert.Equal(UIScene.TextOf(popup, "text2"), UIScene.TextOf(popup, "text2Shadow"));
		// With no locale entry for story_board_1, the key shows in brackets.
		Assert.Equal("[story_board_1]", UIScene.TextOf(popup, "text1"));
		UIScene.Tap(popup, "closeBtn");
		Assert.Null(s.Shown("Story_popup"));
	}
}
