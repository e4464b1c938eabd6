/*
 * Plays each level obstacle through LevelScene. Each fact loads a small layout, mostly with
 * ObstacleScene.Obstacles setting up the obstacle prefabs. It then fires shots and steps frames or
 * seconds, and reads the obstacle's reaction to each shot end from the grid with At, Count and
 * CountType. Where an obstacle ends through an animation, the fact calls that clip's event methods
 * itself, in the order the clip would. Shot columns are often worked out from ActualType, the
 * colour about to be fired, so one layout serves whichever colour comes up. Most facts end by
 * checking that EngineHost.LastException is still null.
 */
using BubblesEngine;
using UnityEngine;
using Xunit;

// The obstacles the layout places (gameplay.txt G11-G23), played with shots through the touch
// screen; animation events are called as the clip would.
public class ObstacleTests {

	[Fact]
	public void ABombLeftOpenForNineShotsCallsTheHawkAndTheLevelIsLost()
	{
		// The cast below holds only if the layout puts a bomb at row 0, column 0; its counter
		// starts at 9.
		LevelScene s = LevelScene.Load("27 - - - - - - - - - - - - - - - - - - - 33,", 30, null, ObstacleScene.Obstacles);
		LevelScene.Frames(2);
		BubbleBomb bomb = (BubbleBomb)s.At(0, 0);
		Assert.Equal("9", bomb.counterLabel.text);

		// Straight up in the middle: off the ceiling, lost on the floor; each is a shot end.
		for (int i = 0; i < 8; i++) s.ShootUpAt(5.25f);
		// Eight shot ends take the counter from 9 to 1; the wait comes before the label is read.
		LevelScene.Seconds(1);
		Assert.Equal("1", bomb.counterLabel.text);
		// The ninth shot end takes the counter to zero: the bomb leaves its cell, shooting is
		// frozen and the Hawk_2 object is shown.
		s.ShootUpAt(5.25f);
		LevelScene.Seconds(1);
		Assert.Null(s.At(0, 0));
		Assert.True(PlayerControler.freezeShootForBubblesLogic);
		GameObject hawk = GameObject.Find("Hawk_2");
		Assert.True(hawk.activeSelf);

		// The hawk clip's events, called by hand in clip order; one frame after the popup is asked
		// for, shooting is no longer frozen.
		hawk.GetComponent<HawkController>().LockShoot();
		hawk.GetComponent<HawkController>().showLosePopup();
		LevelScene.Frames(1);
		Assert.False(PlayerControler.freezeShootForBubblesLogic);
		// The description shows the bracketed key, which names the bomb as the cause.
		Assert.Equal("[text_failCauseBomb]", ObstacleScene.Shown<LosePopup>(s).description.text);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void TheBeehiveTakesTheOwnedHitsThenItsBeesEndTheLevel()
	{
		// The hive sits at row 0, column 5; item 28 is set inside the load callback, so the player
		// owns one hit before play.
		LevelScene s = LevelScene.Load("- - - - - 32 - - - - - - - - - - - - - - 33,", 30, null, scene => {
			ObstacleScene.Obstacles(scene);
			scene.game.getItem(28).quantity = 1;  // the disaster limit, not the dino-sizer (22)
		});
		LevelScene.Frames(2);
		// One bee of the hive, whose start position is kept to see it fly off and come back.
		GameObject bee = ((BubbleBeehive)s.At(0, 5)).beezContainer[0], swarm = GamePlayUserData.beezAnimationContainer;
		Vector3 home = bee.transform.position;

		// The first hit uses up the owned hit limit: the shot stays under the hive.
		s.ShootUpAt(2.6f);
		// The shot stops at row 1, column 4, under the hive; the owned limit drops from 1 to 0 and
		// the shooter is not frozen.
		Assert.NotNull(s.At(1, 4));
		Assert.Equal(0, GamePlayUserData.DisasterHitLimit);
		Assert.False(PlayerControler.freezeShootForBubblesLogic);

		// With the limit spent, the next hit freezes shooting and moves the bee off its home in
		// the same step as the shot.
		s.ShootUpAt(2.95f);
		Assert.True(PlayerControler.freezeShootForBubblesLogic);
		Assert.NotEqual(home, bee.transform.position);
		// Half a second on, the swarm is shown and the bee is home again; one second more ends the
		// swarm, lifts the freeze, sets LOSE_POPUP_BEEZE and shows the doom cause.
		LevelScene.Seconds(0.5f);
		Assert.True(swarm.activeSelf);
		Assert.Equal(home, bee.transform.position);
		LevelScene.Seconds(1);
		Assert.False(swarm.activeSelf);
		Assert.False(PlayerControler.freezeShootForBubblesLogic);
		Assert.True(BubbleConsts.LOSE_POPUP_BEEZE);
		Assert.Equal("[text_failCauseDoom]", ObstacleScene.Shown<LosePopup>(s).description.text);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void IceSpreadsEverySecondShotAndThawsWhenANeighbourPops()
	{
		// Ice on each colour's pair; under the first, a bubble and one more below it.
		LevelScene s = LevelScene.Load("1* 1 1 - 2* 2 2 - 3* 3 3 - - - - - - - - - 33,\n2,\n3,", 30, null, ObstacleScene.Obstacles);
		LevelScene.Frames(2);
		// Column 0 is the ice followed here; rows 1 and 2 below it hold single bubbles.
		Assert.IsType<BubbleCrystal>(s.At(0, 0));

		// Shot ends one and three spread the ice a row down and shot end two does not: row 1
		// freezes after the first, row 2 stays plain after the second and freezes after the third.
		s.ShootUpAt(7.25f);
		LevelScene.Seconds(0.5f);
		Assert.IsType<BubbleCrystal>(s.At(1, 0));
		s.ShootUpAt(7.25f);
		LevelScene.Seconds(0.5f);
		Assert.IsNotType<BubbleCrystal>(s.At(2, 0));
		s.ShootUpAt(7.25f);
		LevelScene.Seconds(0.5f);
		Assert.IsType<BubbleCrystal>(s.At(2, 0));

		// Groups are four columns wide, so colour t's ice sits at 4 * (t - 1): for t = 2 that is
		// column 4, with its pair at 5 and 6. The shot goes under column c + 1 and pops the pair,
		// and the ice beside it thaws into a plain bubble of colour t.
		int t = s.ActualType, c = 4 * (t - 1);
		s.ShootInto(1, c + 1);
		Assert.Null(s.At(0, c + 1));
		Assert.Equal(t, s.At(0, c).type);
		Assert.IsNotType<BubbleCrystal>(s.At(0, c));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void IceThatSpreadsAgainPlaysTheFreezingClipFromItsStart()
	{
		// Ice over each colour's three; the first shot end freezes the left one of each three.
		LevelScene s = LevelScene.Load("1* - - - - 2* - - - - 3* - - - - - - - - - 33,\n1 1 1 - - 2 2 2 - - 3 3 3,", 30, null, scene => {
			ObstacleScene.Obstacles(scene);
			// The ice decoration prefab gets an IceAnimationController with freezing and breaking
			// clips and a frozen child, all set in the load callback.
			GameObject ice = SharedPrefabs.Instance.CrystallBubbleDecorationPrefab = LevelScene.Child(scene.prefabs, "ice");
			IceAnimationController clips = ice.AddComponent<IceAnimationController>();
			clips.freezingAnimation = LevelScene.Child(ice, "freezing", typeof(Animation), typeof(UnityHelpers.UVMeshSpriteAnimation)).animation;
			clips.breakingAnimation = LevelScene.Child(ice, "breaking", typeof(Animation), typeof(UnityHelpers.UVMeshSpriteAnimation)).animation;
			clips.freezed = LevelScene.Child(ice, "frozen");
		});
		LevelScene.Frames(2);
		// Column 18 of row 0 is empty, so this shot lands by itself, away from every group.
		s.ShootInto(0, 18);
		LevelScene.Seconds(0.5f);
		// Groups here are five columns wide: for t = 3, c = 10 is the ice and row 1, columns 10 to
		// 12, are its three; the first shot end froze row 1, column c.
		int t = s.ActualType, c = 5 * (t - 1);
		Assert.IsType<BubbleCrystal>(s.At(1, c));
		AnimationState freezing = s.At(1, c).GetComponentInChildren<IceAnimationController>().freezingAnimation["freeze"];
		freezing.time = 1;  // the clip has played to its end

		// The other two pop and thaw it; two shot ends later the ice above freezes it again.
		s.ShootInto(2, c + 2);
		Assert.IsNotType<BubbleCrystal>(s.At(1, c));
		// The freeze state's time was set to 1 by hand, so reading 0 after the second freeze shows
		// the clip was restarted and not left at its end.
		s.ShootInto(0, 18);
		LevelScene.Seconds(0.5f);
		Assert.IsType<BubbleCrystal>(s.At(1, c));
		Assert.Equal(0, freezing.time);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ALockHoldsItsNeighboursUntilItsColourMatches()
	{
		// One lock a colour; the shot goes under the lock of its colour.
		LevelScene s = LevelScene.Load("1 1o 1 - - 2 2o 2 - - 3 3o 3 - - - - - - - 33,\n- 1 - - - - 2 - - - - 3,", 30, null, ObstacleScene.Obstacles);
		LevelScene.Frames(2);
		// Groups are five columns wide: for t = 1 the lock is at column 1, and the bubbles it
		// holds, at 0 and 2, are BubbleLockChild.
		int t = s.ActualType, c = 5 * (t - 1);
		Assert.IsType<BubbleLockChild>(s.At(0, c));
		Assert.IsType<BubbleLockChild>(s.At(0, c + 2));

		// The shot goes to row 1, column c, beside the colour t bubble under the lock; the lock
		// and that bubble leave their cells, and the held neighbour at c + 2 is freed and keeps
		// colour t.
		s.ShootInto(1, c);
		Assert.Null(s.At(0, c + 1));
		Assert.Null(s.At(1, c + 1));
		Assert.Equal(t, s.At(0, c).type);
		Assert.Equal(t, s.At(0, c + 2).type);
		Assert.IsNotType<BubbleLockChild>(s.At(0, c + 2));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void SpawnersAddTheirColourEachShotUntilTheirColourMatches()
	{
		// One spawner a colour: the shot's colour disarms its own, the other two spawn.
		LevelScene s = LevelScene.Load("1s 1 - - - 2s 2 - - - 3s 3 - - - - - - - - 33,\n- - - - - - - - - - - - - - - - - - - 1,", 30, null, ObstacleScene.Obstacles);
		LevelScene.Frames(2);
		int t = s.ActualType, c = 5 * (t - 1);
		// Index 0 stays unused, so each colour from 1 to 3 is its own index.
		int[] before = new int[4];
		for (int u = 1; u <= 3; u++) before[u] = ObstacleScene.CountType(s, u);

		// Worked for t = 2: the spawner at column 5 turns into a plain colour 2 bubble and the one
		// at column 6 leaves, colour 2's count ends one lower, and colours 1 and 3 each gain one.
		s.ShootInto(1, c);
		LevelScene.Seconds(0.5f);
		Assert.IsNotType<BubbleSpawn>(s.At(0, c));
		Assert.Equal(t, s.At(0, c).type);
		Assert.Null(s.At(0, c + 1));
		for (int u = 1; u <= 3; u++) Assert.Equal(u == t ? before[u] - 1 : before[u] + 1, ObstacleScene.CountType(s, u));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void AFrogLeftOpenForFiveShotsFillsTheLineBelow()
	{
		// A frog at row 0, column 0.
		LevelScene s = LevelScene.Load("25 - - - - - - - - - - - - - - - - - - - 33,", 30, null, ObstacleScene.Obstacles);
		LevelScene.Frames(2);
		BubbleFrog frog = (BubbleFrog)s.At(0, 0);
		// Four shot ends bring its counter to 1, and the grid still holds only its two starting
		// bubbles.
		for (int i = 0; i < 4; i++) s.ShootUpAt(5.25f);
		LevelScene.Seconds(0.5f);
		Assert.Equal("1", frog.counterLabel.text);
		Assert.Equal(2, s.Count());

		// The fifth fills row 1: the count goes from 2 to 22, one bubble of type 1 to 4 in each of
		// the 20 columns, each placed at its grid cell, and the counter is back at 5.
		s.ShootUpAt(5.25f);
		LevelScene.Seconds(1.5f);
		Assert.Equal(22, s.Count());
		for (int c = 0; c < 20; c++) Assert.InRange(s.At(1, c).type, 1, 4);
		Assert.Equal(ObstacleScene.Cell(1, 7), (Vector2)s.At(1, 7).transform.localPosition);
		Assert.Equal("5", frog.counterLabel.text);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ASnailSlimesANeighbourAndAMatchCleansItInsteadOfPoppingIt()
	{
		// A snail right of each colour's pair; the first shot end slimes the pair's right one.
		LevelScene s = LevelScene.Load("1 1 20 - 2 2 20 - 3 3 20 - - - - - - - - - 33,", 30, null, ObstacleScene.Obstacles);
		LevelScene.Frames(2);
		// Only the first group is checked after this shot end: row 0, column 1 is slimed.
		s.ShootUpAt(7.25f);
		LevelScene.Seconds(0.5f);
		Assert.IsType<BubbleSnailInfected>(s.At(0, 1));

		// Groups are four columns wide: for t = 3, c = 8. The shot takes the pair's left bubble
		// out, and the slimed one at 9 is cleaned into a plain colour 3 bubble instead of leaving.
		int t = s.ActualType, c = 4 * (t - 1);
		s.ShootInto(1, c);
		Assert.Null(s.At(0, c));
		Assert.Equal(t, s.At(0, c + 1).type);
		Assert.IsNotType<BubbleSnailInfected>(s.At(0, c + 1));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ARotatorTurnsItsNeighboursOnEveryShot()
	{
		// Row 0 holds colours 1 and 2 at columns 1 and 2; row 1 holds colour 3 at column 2.
		LevelScene s = LevelScene.Load("- 1 2 - - - - - - - - - - - - - - - - - 33,\n- 29 3,", 30, null, ObstacleScene.Obstacles);
		LevelScene.Frames(2);
		// One shot end moves each neighbour one place round: 1 from (0,1) to (0,2), 2 from (0,2)
		// to (1,2) and 3 from (1,2) to (2,2), leaving (0,1) empty. The position check shows the
		// object moved as well as its grid entry.
		s.ShootUpAt(7.25f);
		Assert.Null(s.At(0, 1));
		Assert.Equal(1, s.At(0, 2).type);
		Assert.Equal(2, s.At(1, 2).type);
		Assert.Equal(3, s.At(2, 2).type);
		Assert.Equal(ObstacleScene.Cell(2, 2), (Vector2)s.At(2, 2).transform.localPosition);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void AMysteryBubbleSwallowsTheShotAndGivesItsReward()
	{
		// One gives a green bubble in its place, the other four more shots.
		LevelScene s = LevelScene.Load("- - - 37 - - 38 - - - - - - - - - - - - - 33,", 30, null, ObstacleScene.Obstacles);
		LevelScene.Frames(2);
		// The first reward: the cell holds a plain type 4 bubble, the count rises to 3, and one of
		// the 30 shots is used, leaving 29.
		s.ShootInto(0, 3);
		Assert.Equal(4, s.At(0, 3).type);
		Assert.IsNotType<BubbleMystery>(s.At(0, 3));
		Assert.Equal(3, s.Count());
		Assert.Equal(29, s.data.playerBubbles);

		// The second leaves its cell empty, drops the count to 2 and adds four shots: 29 - 1 + 4 =
		// 32.
		s.ShootInto(0, 6);
		Assert.Null(s.At(0, 6));
		Assert.Equal(2, s.Count());
		Assert.Equal(32, s.data.playerBubbles);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void UndoBringsBackTheMysteryBubble()
	{
		LevelScene s = LevelScene.Load("- - - 37 - - - - - - - - - - - - - - - - 33,", 30, null, ObstacleScene.Obstacles);
		LevelScene.Frames(2);
		s.ShootInto(0, 3);
		// Undo is tapped at the button's screen position, and two frames follow before the grid is
		// read.
		LevelScene.Tap(s.undoButton.transform.position);
		LevelScene.Frames(2);

		// The mystery is back, and the grid holds its two starting pieces again.
		Assert.IsType<BubbleMystery>(s.At(0, 3));
		Assert.Equal(2, s.Count());
	}

	[Fact]
	public void FungusSpreadsSidewaysAndDownEverySecondShotWithTheStone()
	{
		// A three-row block, with the owned item set inside the load callback before play.
		LevelScene s = LevelScene.Load("1 2 3 - - - - - - - - - - - - - - - - - 33,\n2 36 3,\n- 1 2,", 30, null, scene => {
			ObstacleScene.Obstacles(scene);
			scene.game.getItem(27).quantity = 1;  // the data file's "fungus" stone
		});
		LevelScene.Frames(2);
		// After one shot end nothing is infected yet; after eight in all something is, but none of
		// row 0's three cells.
		s.ShootUpAt(7.25f);
		LevelScene.Seconds(0.5f);
		Assert.False(s.level.ExistAnyInfectedChildToDisarm());

		for (int i = 0; i < 7; i++) s.ShootUpAt(7.25f);
		LevelScene.Seconds(0.5f);
		Assert.True(s.level.ExistAnyInfectedChildToDisarm());
		for (int c = 0; c < 3; c++) Assert.IsNotType<BubbleInfectedChild>(s.At(0, c));
		// A checked cell that is infected can still match by colour only while it is not fully
		// infected.
		foreach (Bubble b in new[] { s.At(1, 0), s.At(1, 2), s.At(2, 1), s.At(2, 2) }) {
			BubbleInfectedChild child = b as BubbleInfectedChild;
			if (child != null) Assert.Equal(!child.IsFullInfected, child.canMatchByTypeWithOtherBubbles);
		}
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ASmallCageHitByAShotFallsOpensAndWinsTheLevelWhereALeftSpecialBursts()
	{
		// The shock booster is owned and wired to its button; row 0, column 5 is read as the cage.
		LevelScene s = ObstacleScene.WithOwnedBooster("- - - - - 33,", "shock", c => c.shockButton);
		Bubble cage = s.At(0, 5);
		Bubble shock = s.controler.actualBall.GetComponent<Bubble>();
		// Tapping the switch plane swaps the two loaded shots, so the shock becomes the next one
		// and the other shot is fired into the cage.
		LevelScene.Tap(s.controler.SwithPlane.transform.position);
		LevelScene.Seconds(0.3f);
		Assert.Same(shock.gameObject, s.controler.nextBall);

		// One hit takes the cage out of the grid and marks the level complete.
		s.ShootInto(0, 5);
		Assert.Null(s.At(0, 5));
		Assert.True(GamePlayUserData.isLevelCompeed);
		// The cage falls to the floor, opens, and is collected 1.7 s later; 3.5 s after the win
		// the shots left are fired off, the shock first.
		LevelScene.Seconds(3);
		// At 3 s the cage's animation is on but no score is shown; at 4.5 s the cage shows 50, and
		// the shock, fired off after the win, shows 100.
		Assert.True(cage.bubbleAnimation.activeSelf);
		Assert.Equal("", cage.scoreText.text);
		LevelScene.Seconds(1.5f);
		Assert.Equal("50", cage.scoreText.text);
		Assert.Equal("100", shock.scoreText.text);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ASpiderNestHitOnAnyOfItsCellsStealsTheNextShot()
	{
		LevelScene s = LevelScene.Load("- - - - 41 - - - - - - - - - - - - - - - 33,\n- - - 42 42,", 30, null, ObstacleScene.Obstacles);
		LevelScene.Frames(2);
		// The next shot and the one after it are kept to see which one the nest takes.
		GameObject next = s.controler.nextBall, third = s.controler.firstBall;
		// Into the nest's lower-left cell: that part hands the hit to the nest.
		s.ShootInto(1, 3);
		// Of 30 shots two are gone, the fired one and the stolen next one. The third becomes the
		// loaded shot, and the stolen object is destroyed, which Unity's bool conversion reports
		// as false.
		Assert.Equal(28, s.data.playerBubbles);
		Assert.Same(third, s.controler.actualBall);
		Assert.False(next);

		// The second spider position's clip events are called by hand: while frozen, a tap at (3,
		// -3) fires nothing, the count stays at 28 and the nest stays in its cell.
		SpiderAnimControl spider = s.controler._spiderPositions[1].GetComponent<SpiderAnimControl>();
		spider.FreezeShoot();  // the spider clip's events
		LevelScene.Tap(new Vector3(3, -3, 0));
		Assert.Same(third, s.controler.actualBall);
		spider.UnfreezeShoot();
		Assert.Equal(28, s.data.playerBubbles);
		Assert.IsType<BubbleSpider>(s.At(0, 4));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ASpiderNestHitWithTheLastShotStealsNothing()
	{
		// Only one shot, plus the no-bubbles popup prefab: hitting the nest with it leaves no next
		// shot to take.
		LevelScene s = LevelScene.Load("- - - - 41 - - - - - - - - - - - - - - - 33,\n- - - 42 42,", 1, null, scene => {
			ObstacleScene.Obstacles(scene);
			LevelTests.NoBubblesPrefab(scene);
		});
		LevelScene.Frames(2);
		s.ShootInto(1, 3);
		LevelScene.Seconds(1);

		// The count ends at 0, and the no-bubbles popup is shown.
		Assert.Equal(0, s.data.playerBubbles);
		Assert.NotNull(ObstacleScene.Shown<NoBubblesPopup>(s));
		Assert.Null(EngineHost.LastException);
	}
}
