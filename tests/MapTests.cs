using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
	static int Dots(GameObject map) { return map.transform.Cast<Transform>().Count(t => t.name == "dot(Clone)"); }

	static int DotsBetween(GameObject map, int from, int to)
	{
		Vector3 a = map.transform.Find("Level " + from).localPosition, b = map.transform.Find("Level " + to).localPosition;
		return Mathf.CeilToInt((b - a).magnitude / 0.06f);
	}

	[Fact]
	public void MapShowsTheModelsAndAfterAWinDrawsThePathToTheNextLevel()
	{
		using UIScene s = UIScene.Start(s => { s.account.Scores[1] = 900; s.account.Stars[1] = 3; });
		Assert.Equal(2, s.user.MaxLevel);
		// the level just won, as the game scene leaves it before GameToMap
		s.user.UpdateLevelScore(500, 2);
		s.user.UpdateLevelStar(1, 2);
		GameObject map = s.Map();
		Transform level1 = map.transform.Find("Level 1"), level2 = map.transform.Find("Level 2");

		Assert.Equal("1", UIScene.TextOf(level1.gameObject, "levelId"));
		Assert.Equal(3, level1.Find("stars").childCount);
		Assert.Equal(1, level2.Find("stars").childCount);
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
		// the path to level 2 at once, the one to level 3 drawn over 0.75 s
		Assert.InRange(Dots(map), DotsBetween(map, 1, 2) + 1, DotsBetween(map, 1, 2) + 5);

		UIScene.Seconds(2f);
		Assert.Equal(DotsBetween(map, 1, 2) + DotsBetween(map, 2, 3), Dots(map));
	}

	[Fact]
	public void APadlockStopsAtANewAreaAndATapOpensIt()
	{
		using UIScene s = UIScene.Start(s => {
			for (int l = 1; l <= 3; l++) { s.account.Scores[l] = 500; s.account.Stars[l] = 1; }
			s.server.State.Data.Locale["en"]["btn_claim"] = "Claim&#x0Dit";
		});
		GameObject map = s.Map();
		GameObject padLock = map.transform.Find("padLock_2").gameObject;
		Assert.True(padLock.activeSelf);
		Assert.Equal(3, s.user.MaxLevel);
		Assert.Equal("Claim\n it", UIScene.TextOf(padLock, "padText"));

		// without a Facebook session the area opens at once
		UIScene.Tap(padLock);
		Assert.False(padLock.activeSelf);
		Assert.False(map.transform.Find("areaPart_2").gameObject.activeSelf);
		Assert.True(s.config.GetArea(1).owned);
		Assert.Equal(new[] { 20 + 2, 1000 + 100 }, new[] { s.user.Cash, s.user.Coins });
		Assert.Equal(4, s.user.MaxLevel);
		Assert.True(map.transform.Find("Level 4").gameObject.activeSelf);
		UIScene.Until(() => s.account.OwnedAreas.Contains(2));
	}

	[Fact]
	public void ALevelNodeOpensThePreLevelPopupOrTheLivesShop()
	{
		using UIScene s = UIScene.Start();
		s.Popup("PreLevel_popup");
		s.Popup("BuyLives_popup");
		GameObject map = s.Map();

		UIScene.Tap(map, "Level 1");
		Assert.Equal(1, s.Shown("PreLevel_popup").GetComponent<PopupData>().data);
		s.main.GetComponent<PopupManager>().HideLastPopup();
		// half a life shows as 0 on the HUD: no level without a whole one
		s.game.lives = 0.5;
		UIScene.Tap(map, "Level 1");
		Assert.Null(s.Shown("PreLevel_popup"));
		Assert.NotNull(s.Shown("BuyLives_popup"));
	}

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
		Assert.Equal(8f - 40 * 0.0175f, camera.position.x, 3);
		Touches(ended, 280);
		Scene.Frames(3);
		Assert.True(camera.position.x < 8f - 40 * 0.0175f - 0.5f);
		Scene.Frames(60);
		Touches(began, 0);
		Touches(moved, 2000);
		Scene.Frames(60);
		Assert.Equal(-8f, camera.position.x, 3);

		Touches(began, 140, began, 340);
		Touches(moved, 90, moved, 390);
		Assert.Equal(19f, Camera.main.orthographicSize, 3);
		Assert.Equal(1f - 1f / 20, camera.localScale.x, 3);
		// narrower than half the map, or wider than the map: no zoom
		Touches(moved, -600, moved, 900);
		Touches(moved, 240, moved, 240);
		Assert.Equal(19f, Camera.main.orthographicSize, 3);
	}
}
