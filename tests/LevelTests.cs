/*
 * Plays whole level scenes built by LevelScene. Each test loads a layout string where commas split
 * lines, spaces split cells, "-" is empty and numbers name bubbles, such as 33 for the cage. After
 * a couple of frames for the scene to wake, the test taps, drags or shoots. It then checks grid
 * cells, score, shots, stars and popups. Popup prefabs are registered with the main object's
 * PopupManager through LevelScene.Popup and the two builders at the end.
 */
using System.Linq;
using BubblesEngine;
using UnityEngine;
using Xunit;

// The level scene's jobs, from loading the grid to winning or leaving, driven as a player would.
public class LevelTests {

	// Four colour pairs twice along the ceiling, a small cage (the win condition) at the end.
	const string Pairs = "1 1 2 2 3 3 4 4 1 1 2 2 3 3 4 4 - - - - 33,";

	[Fact]
	public void TheGridIsBuiltFromTheLevelLayout()
	{
		LevelScene s = LevelScene.Load("2 2 2 1 1 3 - 33,\n2 1 - 46,");
		LevelScene.Frames(1);

		Bubble b = s.At(1, 1);
		Assert.Equal(1, b.type);
		Assert.Equal(new Vector3(1.0f, -0.7f, 0), b.transform.localPosition);
		Assert.Same(s.At(0, 1), b.GetNeighbour(Bubble.NEIGHBOUR_INDEX_TOP_LEFT));
		Assert.Same(s.At(0, 2), b.GetNeighbour(Bubble.NEIGHBOUR_INDEX_TOP_RIGHT));
		Assert.Same(b, s.At(0, 2).GetNeighbour(Bubble.NEIGHBOUR_INDEX_BOTTOM_LEFT));
		Assert.Null(s.At(0, 6));
		// Colours by count: 2 appears four times, 1 three times and 3 once.
		Assert.Equal(new[] { 2, 1, 3 }, s.loader.GetMostPopuparColors());
		// The cell made from 46 holds one of the three colours present.
		Assert.Contains(s.At(1, 3).type, new[] { 1, 2, 3 });
		Assert.Equal(1, s.loader.GetCagesCount());
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void TheLevelStartsWithItsShotsAndThePreLevelItems()
	{
		LevelScene s = LevelScene.Load(Pairs, 20, new[] { 10, 40, 70 }, scene => {
			scene.game.getItem("bubbles").quantity = 1;
			scene.game.getItem("choice").quantity = 1;
		});
		LevelScene.Frames(2);

		// The "bubbles" item is used up at the start and raises 20 shots to 27.
		Assert.Equal(27, s.data.playerBubbles);
		Assert.Equal(0, s.game.getItem("bubbles").quantity);
		Assert.Equal(new[] { 10, 40, 70 }, s.data.levelStars);
		Assert.Equal(5, GamePlayUserData.GOOD_POP);
		Assert.Equal(1, s.data.stoneOfChoice);
		Assert.Equal("27", s.components.GetComponent<GamePlayGUIControl>()._playerBubbles.text);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void TheLevelScrollsToItsLowestLinesAndTheHelpersLookUp()
	{
		// 20 lines: the view (8 units) shows the last ones, the layout moves up by
		// 0.25 + 19 * 0.45 + 8 - 7 * 0.45 - 8 = 5.65.
		string[] lines = new string[20];
		for (int i = 0; i < 20; i++) lines[i] = (1 + i % 3) + (i == 0 ? " - - - - - - - - - - - - - - - - - - - 33" : "");
		LevelScene s = LevelScene.Load(string.Join(",", lines));
		LevelScene.Frames(2);
		Assert.True(PlayerControler.freezeShootForLookup);
		LevelScene.Seconds(1.2f);
		Assert.Equal(5.65f, s.layout.transform.localPosition.y, 3);
		Assert.False(PlayerControler.freezeShootForLookup);
		Assert.False(s.At(10, 0).IsActive);
		Assert.True(s.At(12, 0).IsActive);

		// Look-up scrolls back to the ceiling and freezes shooting while it shows, then returns to
		// the lowest lines.
		LevelScene.Tap(s.lookUpButton.transform.position);
		LevelScene.Seconds(2f);
		Assert.Equal(0f, s.layout.transform.localPosition.y, 3);
		Assert.True(PlayerControler.freezeShootForLookup);
		LevelScene.Seconds(2.5f);
		Assert.Equal(5.65f, s.layout.transform.localPosition.y, 3);
		Assert.False(PlayerControler.freezeShootForLookup);
	}

	[Fact]
	public void ADragTurnsTheShooterAndTheAimLine()
	{
		LevelScene s = LevelScene.Load(Pairs);
		LevelScene.Frames(2);
		LevelScene.Turn(20);

		Aim aim = s.player.GetComponent<Aim>();
		Assert.Equal(20f, Quaternion.Angle(Quaternion.identity, s.shooter.transform.rotation), 2);
		Assert.Equal(Mathf.Sin(20 * Mathf.Deg2Rad), aim.GetStartDirection().x, 3);
		CollisionInfo hit = aim.GetPredictedCollisions()[0];
		Assert.Equal(CollisionType.Ceiling, hit.type);
		// The shot starts at the shooter, x 5.25, y -7, and meets the ceiling line at y -0.1, 6.9
		// units up; so x = 5.25 + 6.9 * tan 20° ≈ 7.76.
		Assert.Equal(5.25f + 6.9f * Mathf.Tan(20 * Mathf.Deg2Rad), hit.point.x, 2);
		Assert.Equal(-0.1f, hit.point.y, 3);
		Assert.True(s.player.GetComponent<LineRenderer>().enabled);
		// Aiming costs no shot.
		Assert.Equal(30, s.data.playerBubbles);
	}

	[Fact]
	public void TheAimGuideTellsTheFloorFromABubble()
	{
		Scene.Reset();
		// A collider named as the floor is placed at z 5 for the guide's ray to meet.
		new GameObject(BubbleConsts.FLOOR_NAME, typeof(BoxCollider)).transform.position = new Vector3(0, 0, 5);
		GameObject guide = new GameObject("guide", typeof(LineRenderer));
		guide.renderer.material.mainTexture = new Texture2D(2, 2);
		MultiRayCast ray = guide.AddComponent<MultiRayCast>();
		ray.goTransform = guide.transform;
		ray.RayCastCalulateMask = -1;
		LevelScene.Frames(1);
		Assert.Equal(MR.CollisionType.Floor, ray.GetCollisions()[0].type);
	}

	[Fact]
	public void ATapOnThePlayAreaFiresTheFrontBubble()
	{
		LevelScene s = LevelScene.Load(Pairs);
		LevelScene.Frames(2);
		// The front, next and third bubbles are kept to check that the queue moves up by one.
		GameObject front = s.controler.actualBall, next = s.controler.nextBall, third = s.controler.firstBall;

		LevelScene.Tap(new Vector3(3, -3, 0));
		Assert.NotNull(front.GetComponent<FlyingBubble>());
		Assert.Equal(29, s.data.playerBubbles);
		LevelScene.Seconds(0.3f);
		Assert.Same(next, s.controler.actualBall);
		Assert.Same(third, s.controler.nextBall);
		Assert.NotNull(s.controler.firstBall);
		Assert.Equal(s.controler.actualBallSlot.position, next.transform.position);
		Assert.True(Singleton<UndoManager>.Instance.CanUndo);
	}

	[Fact]
	public void AShotBouncesOffTheWallAndIsLostOnTheFloor()
	{
		// No bubble near the right of the ceiling, so the shot does not stick there either.
		LevelScene s = LevelScene.Load("33 1 2 3,");
		LevelScene.Frames(2);
		GameObject shot = s.controler.actualBall;
		LevelScene.Turn(40);
		LevelScene.Tap(new Vector3(3, -3, 0));

		float right = 0, top = -10;
		// Follows the flight for at most 200 frames, keeping the highest x and y reached, until
		// the FlyingBubble component is gone.
		for (int i = 0; i < 200 && shot.GetComponent<FlyingBubble>() != null; i++) {
			LevelScene.Frames(1);
			right = Mathf.Max(right, shot.transform.position.x);
			top = Mathf.Max(top, shot.transform.position.y);
		}
		// Frames sample the flight, so the turning points (x 10.4, y -0.1) are only approached.
		Assert.InRange(right, 10.2f, 10.4f);
		Assert.InRange(top, -0.3f, -0.1f);
		Assert.InRange(shot.transform.position.y, LevelScene.Floor, LevelScene.Floor + 0.2f);
		Assert.NotNull(shot.GetComponent<FallingBubble>());
		// Nothing was added: the three bubbles and the cage remain.
		Assert.Equal(4, s.Count());
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void AShotTouchingAnEdgeBubbleLowOnItsLeftSnapsBelowIt()
	{
		// Bubble (1, 0) hangs from (0, 1); a shot rising along the left wall touches it low on its
		// left side, where the left cell is off the grid.
		LevelScene s = LevelScene.Load("- 3 1 2 1 2 - - - - - - - - - - - - - - 33,\n4,");
		LevelScene.Frames(2);
		Bubble shot = s.controler.actualBall.GetComponent<Bubble>();

		// At x 0.2 the shot rises close to the left wall.
		s.ShootUpAt(0.2f);

		Assert.Same(shot, s.At(2, 0));
		Assert.Null(s.At(0, 0));
		Assert.True(shot.IsStatic);
		Assert.Equal(new Vector3(0.25f, -1.15f, 0), shot.transform.localPosition);
	}

	[Fact]
	public void ThreeBubblesOfOneColourPop()
	{
		LevelScene s = LevelScene.Load(Pairs);
		LevelScene.Frames(2);
		int colour = s.ActualType;
		// In Pairs, colour t's first pair sits at columns 2t - 2 and 2t - 1; for example colour 2
		// is at columns 2 and 3.
		Bubble left = s.At(0, 2 * colour - 2), right = s.At(0, 2 * colour - 1);

		s.ShootAtPair();

		Assert.Null(s.At(0, 2 * colour - 2));
		Assert.Null(s.At(0, 2 * colour - 1));
		// The cell under the pair, where the shot lands, is empty too.
		Assert.Null(s.At(1, 2 * colour - 2));
		Assert.Equal(15, s.data.playerScore);
		// 17 bubbles less the popped pair; the shot is gone as well.
		Assert.Equal(15, s.Count());
		LevelScene.Seconds(1.5f);
		// The popped bubbles' objects are destroyed within 1.5 s.
		Assert.True(left == null && right == null);
	}

	[Fact]
	public void BubblesLeftWithoutSupportFallAndAreCollected()
	{
		// Under each pair, left of where the shot lands, a bubble of another colour hangs from it.
		LevelScene s = LevelScene.Load("- - - - 1 1 - - 2 2 - - 3 3 - - 4 4 - - 33,\n- - - 2 - - - 3 - - - 4 - - - 1,");
		LevelScene.Frames(2);
		Bubble hanging = s.At(1, 4 * s.ActualType - 1);

		s.ShootAtPair();

		Assert.Null(s.At(1, 4 * s.ActualType - 1));
		Assert.NotNull(hanging.GetComponent<FallingBubble>());
		LevelScene.Seconds(3.5f);
		Assert.InRange(hanging.transform.position.y, LevelScene.Floor, LevelScene.Floor + 0.45f);
		Assert.Equal(15, s.data.playerScore);
		LevelScene.Seconds(1);
		// The drop adds the manual collect reward of 10 once the bubble reaches the floor: 15,
		// then 25.
		Assert.Equal(25, s.data.playerScore);
		LevelScene.Seconds(2.5f);
		Assert.True(hanging == null);
	}

	[Fact]
	public void TheShotEndGivesTheObstaclesTheirTurn()
	{
		// A snail right of each pair; the one whose pair pops is left alone on the ceiling. Each
		// snail takes its turn at the shot end (the lone one finds no neighbour to turn to).
		LevelScene s = LevelScene.Load("- - - - 1 1 20 - 2 2 20 - 3 3 20 - 4 4 20 - 33,");
		LevelScene.Frames(2);
		// Snails sit at columns 6, 10, 14 and 18; for colour t the snail at 4t + 2 follows the
		// popped pair and is left alone.
		int lone = 4 * s.ActualType + 2;

		s.ShootAtPair();

		Assert.Null(s.At(0, lone - 1));
		// Every snail, lone or not, must show counter 0 and the left neighbour as next.
		for (int c = 6; c <= 18; c += 4) {
			int counter, next;
			((BubbleSnail)s.At(0, c)).GetInternalState(out counter, out next);
			Assert.Equal(0, counter);
			Assert.Equal(Bubble.NEIGHBOUR_INDEX_LEFT, next);
		}
		Assert.Equal(1, s.level.getPopCount());
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ATapOnTheSwitchPlaneSwapsTheNextBubbles()
	{
		LevelScene s = LevelScene.Load(Pairs);
		LevelScene.Frames(2);
		GameObject front = s.controler.actualBall, next = s.controler.nextBall;

		LevelScene.Tap(s.controler.SwithPlane.transform.position);
		LevelScene.Seconds(0.3f);

		Assert.Same(next, s.controler.actualBall);
		Assert.Same(front, s.controler.nextBall);
		Assert.Equal(s.controler.actualBallSlot.position, next.transform.position);
		Assert.Equal(s.controler.nextBallSlot.position, front.transform.position);
		Assert.Equal(30, s.data.playerBubbles);
		string colour = next.GetComponent<Bubble>().colorName;
		// The aim line now uses the material named after the new front bubble's colour.
		Assert.Same(System.Array.Find(s.player.GetComponent<Aim>().materials, m => m.name == colour).material, s.player.GetComponent<LineRenderer>().material);
	}

	[Fact]
	public void TheHelpersUndoTakesBackTheLastShot()
	{
		LevelScene s = LevelScene.Load(Pairs);
		LevelScene.Frames(2);
		int colour = s.ActualType;
		s.ShootAtPair();
		Assert.Equal(15, s.data.playerScore);

		LevelScene.Tap(s.undoButton.transform.position);
		LevelScene.Frames(2);

		Assert.Equal(colour, s.At(0, 2 * colour - 2).type);
		Assert.Equal(colour, s.At(0, 2 * colour - 1).type);
		// All 17 bubbles are back, with score and shots as at the start.
		Assert.Equal(17, s.Count());
		Assert.Equal(0, s.data.playerScore);
		Assert.Equal(30, s.data.playerBubbles);
		Assert.Equal(colour, s.ActualType);
		Assert.False(Singleton<UndoManager>.Instance.CanUndo);

		// The shot again scores as it did the first time: the combo is taken back too.
		s.ShootAtPair();
		Assert.Equal(15, s.data.playerScore);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void AnUndoneDropKeepsTheLevelsCollectReward()
	{
		LevelScene s = LevelScene.Load("- - - - 1 1 - - 2 2 - - 3 3 - - 4 4 - - 33,\n- - - 2 - - - 3 - - - 4 - - - 1,", 30, null,
			scene => LevelScene.Set(scene.config.gameConfig, "_manualCollect", 12));
		LevelScene.Frames(2);
		s.ShootAtPair();
		LevelScene.Tap(s.undoButton.transform.position);
		LevelScene.Frames(2);

		s.ShootAtPair();
		LevelScene.Seconds(5);
		Assert.Equal(15 + 12, s.data.playerScore);
	}

	[Fact]
	public void APopThatJumpsABandLightsTheStarsBelowIt()
	{
		// Thresholds 5, 10 and 100: one 15-point pop passes the first two at once.
		LevelScene s = LevelScene.Load(Pairs, 30, new[] { 5, 10, 100 });
		LevelScene.Frames(2);
		s.ShootAtPair();
		Assert.Equal("ScoreBar_Star_Lit", s.stars.stars[0].currentTexture);
		Assert.Equal("ScoreBar_Star_Lit", s.stars.stars[1].currentTexture);
		Assert.NotEqual("ScoreBar_Star_Lit", s.stars.stars[2].currentTexture);
		// each lit star has its own effect
		Assert.Equal(2, Object.FindObjectsOfType(typeof(GameObject)).Count(o => o.name == "starEffect(Clone)"));
	}

	[Fact]
	public void ALeftLevelNoLongerAnswersTheEndOfTheNextOne()
	{
		LevelScene s = LevelScene.Load(Pairs);
		Object.DontDestroyOnLoad(ResultPrefab(s).gameObject);  // a prefab outlives the scene
		LevelScene.Frames(2);
		Application.LoadLevel("Map");
		LevelScene.Frames(1);
		// Unity's == reports the destroyed GamePlayUserData as null after the scene load.
		Assert.True(s.data == null);

		// A later level is lost: its lose popup on show ends it.
		s.main.GetComponent<PopupManager>().ShowPopup(new GameObject("Lose_popup"));
		s.main.GetComponent<EventManager>().DispatchEvent(new EndLevelEvent(0, false));
		LevelScene.Frames(1);
		// With the level gone, the end event leaves no result popup, even though its prefab
		// survived.
		Assert.Null(s.main.GetComponentInChildren<ResultPopup>());
	}

	[Fact]
	public void PopsInARowScoreMoreAndLightTheStars()
	{
		// Thresholds 10, 40 and 70; the bar's x scale is the score over 70, asserted as 1 once the
		// score passes it.
		LevelScene s = LevelScene.Load(Pairs, 30, new[] { 10, 40, 70 });
		LevelScene.Frames(2);

		s.ShootAtPair();
		Assert.Equal(15, s.data.playerScore);
		Assert.Equal("ScoreBar_Star_Lit", s.stars.stars[0].currentTexture);
		Assert.Equal(15f / 70, s.stars.progress.transform.localScale.x, 3);

		// The second popping shot in a row scores 5 + 15 a bubble.
		s.ShootAtPair();
		// 15 + 3 * 20 = 75, past all three thresholds.
		Assert.Equal(75, s.data.playerScore);
		Assert.Equal("ScoreBar_Star_Lit", s.stars.stars[1].currentTexture);
		Assert.Equal("ScoreBar_Star_Lit", s.stars.stars[2].currentTexture);
		Assert.Equal(1f, s.stars.progress.transform.localScale.x, 3);
	}

	[Fact]
	public void FreeingTheCageWinsTheLevel()
	{
		// The cage hangs from the pair of the most common colour, which is the first one queued.
		LevelScene s = LevelScene.Load("2 3 - - 1 1,\n- - - 33,", 3, new[] { 100, 500, 1000 });
		GameObject win = s.Popup("Win_popup", "standard", "final");
		win.AddComponent<WinPopup>().textStandard = win.transform.Find("standard").GetComponent<TextMesh>();
		win.GetComponent<WinPopup>().textFinal = win.transform.Find("final").GetComponent<TextMesh>();
		LevelScene.Frames(2);

		s.ShootAtPair();
		Assert.True(GamePlayUserData.isLevelCompeed);
		Assert.False(Singleton<UndoManager>.Instance.IsEnabled);
		LevelScene.Seconds(10);

		// 15 for the pop, 50 for the cage, 10 for each other bubble and 250 for each shot left.
		Assert.Equal(15 + 50 + 2 * 10 + 2 * 250, s.data.playerScore);
		WinPopup shown = s.main.GetComponentInChildren<WinPopup>();
		Assert.True(shown.gameObject.activeSelf);
		Assert.True(shown.finalLevel);
		// 585 lies between 500 and 1000, so the level earns two stars.
		Assert.Equal(585, s.user.GetLevelScore(1));
		Assert.Equal(2, s.user.Stars);
		Assert.Equal(0, s.Count());
	}

	[Fact]
	public void OutOfShotsMoreCanBeBought()
	{
		// One shot only, so the first shot uses up every shot.
		LevelScene s = LevelScene.Load(Pairs, 1);
		NoBubblesPopup offer = NoBubblesPrefab(s);
		s.user.Cash = 25;
		LevelScene.Frames(2);
		s.ShootUpAt(9);  // up and back down to the floor: nothing to stick to there

		offer = s.main.GetComponentInChildren<NoBubblesPopup>();
		Assert.Equal("[text_failCauseBubbles]", offer.description.text);
		LevelScene.Tap(offer.buyBubblesBtn.transform.position);
		LevelScene.Frames(2);

		Assert.True(offer == null);
		Assert.Equal(5, s.data.playerBubbles);
		// The end-of-level config gives 5 shots for 10 cash: 0 + 5 shots and 25 - 10 = 15 cash.
		Assert.Equal(15, s.user.Cash);
		Assert.NotNull(s.controler.actualBall);
		Assert.NotNull(s.controler.nextBall);
	}

	[Fact]
	public void FinishingWithoutShotsShowsTheFailedResultAndLeavesForTheMap()
	{
		LevelScene s = LevelScene.Load(Pairs, 1);
		NoBubblesPrefab(s);
		ResultPrefab(s);
		LevelScene.Frames(2);
		s.ShootUpAt(9);  // up and back down to the floor: nothing to stick to there

		LevelScene.Tap(s.main.GetComponentInChildren<NoBubblesPopup>().tryAgainBtn.transform.position);
		LevelScene.Frames(1);
		ResultPopup result = s.main.GetComponentInChildren<ResultPopup>();
		// The result is a failure: the fail image is shown, the first star hidden, and the
		// no-shots popup gone.
		Assert.False(result.resultData.result);
		Assert.True(result.failImage.activeSelf);
		Assert.False(result.transform.Find("star_1").gameObject.activeSelf);
		Assert.Null(s.main.GetComponentInChildren<NoBubblesPopup>());

		LevelScene.Tap(result.exitBtn.transform.position);
		LevelScene.Seconds(2);
		// Exit goes to the Loader scene, and the load destroys the level and the popup.
		Assert.Equal("Loader", Application.loadedLevelName);
		Assert.True(s.level == null && result == null);
	}

	/// <summary>
	/// Builds the no-shots popup prefab with its text nodes, a try-again button at local x 0 and a
	/// buy button at x 2; the buy button also gets a currency component.
	/// </summary>
	internal static NoBubblesPopup NoBubblesPrefab(LevelScene s)
	{
		GameObject p = s.Popup("NoBubbles_popup", "finish/idle/exitButtonText", "finish/end/exitButtonText", "buy/idle/price", "buy/end/price",
			"buy/idle/buyBubblesText", "buy/end/buyBubblesText", "description");
		p.AddComponent<AudioSource>();
		NoBubblesPopup popup = p.AddComponent<NoBubblesPopup>();
		popup.tryAgainBtn = LevelScene.Button(p, "finish", 0);
		popup.buyBubblesBtn = LevelScene.Button(p, "buy", 2);
		popup.buyBubblesBtn.AddComponent<UserCurrencyRemote>();
		popup.description = p.transform.Find("description").GetComponent<TextMesh>();
		return popup;
	}

	/// <summary>
	/// Builds the result popup prefab with every child it reads. These are one friend slot with its
	/// three buttons, invite-all, exit at x 4 and main at x 6. The prefab also holds the text
	/// fields and the fail, success and star nodes.
	/// </summary>
	static ResultPopup ResultPrefab(LevelScene s)
	{
		GameObject p = s.Popup("Result_popup", "inviteAll/idle/headSlotText", "inviteAll/end/headSlotText", "main/idle/buttonText", "main/end/buttonText",
			"slot/headSlotText", "slot/positionText", "slot/scoreText", "levelFailBar/barFailText", "levelFailBar/failDescriptionText",
			"head", "headShadow", "level", "levelShadow", "top");
		p.AddComponent<AudioSource>();
		ResultPopup popup = p.AddComponent<ResultPopup>();
		FriendSlot slot = LevelScene.Path(p, "slot").AddComponent<FriendSlot>();
		slot.inviteBtn = LevelScene.Path(p, "slot/invite");
		slot.sentLifeBtn = LevelScene.Path(p, "slot/sentLife");
		slot.facebookConnectBtn = LevelScene.Path(p, "slot/facebook");
		popup.friendSlotArray = new[] { slot };
		popup.inviteAll = LevelScene.Path(p, "inviteAll");
		popup.inviteAll.AddComponent<InviteAllButton>();
		popup.exitBtn = LevelScene.Button(p, "exit", 4);
		popup.mainBtn = LevelScene.Button(p, "main", 6);
		popup.headTxt = p.transform.Find("head").GetComponent<TextMesh>();
		popup.headTxtShadow = p.transform.Find("headShadow").GetComponent<TextMesh>();
		popup.levelNumberTxt = p.transform.Find("level").GetComponent<TextMesh>();
		popup.levelNumberTxtShadow = p.transform.Find("levelShadow").GetComponent<TextMesh>();
		popup.topScoreTxt = p.transform.Find("top").GetComponent<TextMesh>();
		popup.failImage = LevelScene.Path(p, "failImage");
		popup.succesImage = LevelScene.Path(p, "succesImage");
		popup.failBar = LevelScene.Path(p, "failBar");
		// These nodes are made only so lookups by name find them.
		foreach (string node in new[] { "levelSuccesBar", "star_1", "star_2", "star_3" }) LevelScene.Path(p, node);
		return popup;
	}
}
