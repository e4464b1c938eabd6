/*
 * Each fact loads a level from a row text through LevelScene.Load, with ObstacleScene adding the
 * specials, obstacles or boosters it needs. It then fires the special from the entry that gives it
 * and checks the grid cell by cell through At(row, column) and Count. Boosters that are owned or
 * bought run against a GameServer held in a using block, so server and client amounts are both
 * checked before it is disposed. Every fact ends by asserting that no engine exception was
 * recorded.
 */
using BubblesEngine;
using BubblesServer;
using UnityEngine;
using Xunit;

// The shot specials (gameplay.txt S1-S6) from the entry that gives them: the booster buttons
// (G26), the acorn bar (G28) and frenzy mode (G29); animation events are called as the clip would.
public class SpecialTests {

	[Fact]
	public void AnOwnedPaintBoosterRecoloursTheBubblesAroundTheOneItHits()
	{
		LevelScene s = LevelScene.Load("- 2 1 3 - - - - - - - - - - - - - - - - 33,", 30, null, ObstacleScene.Specials);
		ObstacleScene.Boosters(s);
		User account;
		using (GameServer server = ObstacleScene.Server(s, 10, out account)) {
			account.Items["paint"] = 1;
			// The client's quantity is set to match the server account, so both sides start with
			// one paint.
			s.game.getItem("paint").quantity = 1;
			LevelScene.Frames(2);
			LevelScene.Tap(s.controler.paintButton.transform.position);
			Assert.Equal(ObstacleScene.Paint, s.ActualType);
			Assert.Equal(31, s.data.playerBubbles);
			Assert.Equal(0, s.game.getItem("paint").quantity);
			UIScene.Until(() => account.Item("paint") == 0);
			// The owned paint is spent on both sides while the server's Cash stays at 10, so
			// nothing was bought.
			Assert.Equal(10, account.Cash);

			s.ShootInto(0, 2);
			// Hitting (0,2) recolours its neighbours (0,1) and (0,3) as well, leaving four
			// bubbles.
			Assert.Equal(new[] { 1, 1, 1 }, new[] { s.At(0, 1).type, s.At(0, 2).type, s.At(0, 3).type });
			Assert.Equal(4, s.Count());
		}
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ABoughtShockBlastsTwoRingsDropsCagesAndDisarmsTheFungus()
	{
		LevelScene s = LevelScene.Load("1 2 3 36 1 2 - - - - - - - - - - - - - - 33,\n- 33,", 30, null, scene => {
			ObstacleScene.Obstacles(scene);
			ObstacleScene.Specials(scene);
		});
		ObstacleScene.Boosters(s);
		User account;
		using (GameServer server = ObstacleScene.Server(s, 10, out account)) {
			LevelScene.Frames(2);
			LevelScene.Tap(s.controler.shockButton.transform.position);
			Assert.Equal(ObstacleScene.Shock, s.ActualType);
			// Not owned, the shock is bought: Cash drops from 10 to 8 on the client, then on the
			// server.
			Assert.Equal(8, s.user.Cash);
			UIScene.Until(() => account.Cash == 8);

			// Taken before the shot, since afterwards the cell no longer holds this bubble.
			Bubble cage = s.At(1, 1);
			s.ShootInto(1, 1);
			for (int c = 0; c < 3; c++) Assert.Null(s.At(0, c));
			Assert.NotNull(cage.GetComponent<FallingBubble>());
			Assert.IsType<BubbleInfected>(s.At(0, 3));
			Assert.NotNull(s.At(0, 4));
			for (int i = 0; i < 4; i++) s.ShootUpAt(7.25f);
			LevelScene.Seconds(0.5f);
			// Four more shots and half a second leave no infected child to disarm.
			Assert.False(s.level.ExistAnyInfectedChildToDisarm());
		}
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void AMeteorFliesThroughWhatItTouchesAndDropsTheBigCageWhole()
	{
		LevelScene s = ObstacleScene.WithOwnedBooster("- - - - - - - - - - 30 - - - - - - - - - 33,\n- - - - - - - - - 31 31,\n- - - - - - - - - 1 2,", "meteor", c => c.meteorButton);
		Assert.Equal(ObstacleScene.Meteor, s.ActualType);

		s.ShootUpAt(5.0f);
		// Only one bubble, at (0,20), survives, and the level is not completed.
		Assert.Equal(1, s.Count());
		Assert.NotNull(s.At(0, 20));
		Assert.False(GamePlayUserData.isLevelCompeed);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ALavaChestnutBurnsTwoRingsAroundItsCellButNotWhatALockHolds()
	{
		LevelScene s = ObstacleScene.WithOwnedBooster("1 2 3o 1 2 - - - - - - - - - - - - - - - 33,\n3 1 2 3,", "chestnut", c => c.lavaButton);
		Assert.Equal(ObstacleScene.Lava, s.ActualType);
		AudioSource lava = GamePlaySoundController.Instance.lavaSound = new GameObject("lava", typeof(AudioSource)).GetComponent<AudioSource>();
		// Muted during the shot, so timesPlayed staying 0 shows the lava sound respects the mute;
		// the mute is cleared right after.
		SoundsArray.isMute = true;

		s.ShootInto(2, 2);
		SoundsArray.isMute = false;
		Assert.Equal(0, lava.timesPlayed);
		for (int c = 0; c < 4; c++) Assert.Null(s.At(1, c));
		Assert.Null(s.At(0, 2));
		// Row 0 keeps its four outer bubbles with their types; only (0,2) burns.
		Assert.Equal(new[] { 1, 2, 1, 2 }, new[] { s.At(0, 0).type, s.At(0, 1).type, s.At(0, 3).type, s.At(0, 4).type });
		Assert.IsNotType<BubbleLockChild>(s.At(0, 1));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void FortyFiveDropsOpenTheAcornBarWhoseAcornBlastsTwoRings()
	{
		// A rotator hangs from one bubble with three lines below it: the first shot turns that
		// bubble away and all of it falls.
		string cluster = "1 2 3 1 2 3 1 2 3 1 2 3 1 2 3 1 2 3 1 2 3";
		LevelScene s = LevelScene.Load("- - - - 1 - - - - - - - 1 2 3 1 2 3 1 - 33,\n- - - 29,\n" + cluster + ",\n" + cluster.Substring(2) + ",\n" + cluster, 30, null, scene => {
			ObstacleScene.Obstacles(scene);
			ObstacleScene.Specials(scene);
			ObstacleScene.Level(scene, 8);
			GamePlayAcidController bar = scene.level.acid;
			bar.GetAcidBubble.layer = 13;
			// Given its own position, so the later tap at that position reaches the acorn bubble.
			bar.GetAcidBubble.transform.position = new Vector3(14, -2, 0);
			ChestuntAnimController thrower = bar.throwObject.AddComponent<ChestuntAnimController>();
			thrower.tornadoObject = bar.tornadoObject;
			// The thrower gets the bar's tornado object and ignorEvent false before the test calls
			// throwAnimationComplete on it directly.
			thrower.ignorEvent = false;
		});
		TitorialToolTips tutorial = ObstacleScene.Tutorial(s);
		GamePlayAcidController acid = s.level.acid;
		LevelScene.Frames(2);
		s.ShootUpAt(1.25f);
		LevelScene.Seconds(1);
		Assert.Equal(8, s.Count());
		Assert.True(GamePlayAcidController.isAcidOpen);
		// Undoing the drop that filled the bar closes it again, and takes its acorn away.
		acid.tornadoObject.GetComponent<TornadoSimpleManager>().showPorcupine();
		LevelScene.Tap(s.undoButton.transform.position);
		LevelScene.Frames(2);
		// Undo closes the bar and hides its acorn; repeating the same shot then reopens it.
		Assert.False(GamePlayAcidController.isAcidOpen || acid.GetAcidBubble.activeSelf);
		s.ShootUpAt(1.25f);
		LevelScene.Seconds(1);
		Assert.True(GamePlayAcidController.isAcidOpen);
		Assert.True(acid.tornadoObject.activeSelf);

		acid.tornadoObject.GetComponent<TornadoSimpleManager>().showPorcupine();
		Assert.True(tutorial.Tooltips[7].activeSelf);
		LevelScene.Tap(acid.GetAcidBubble.transform.position);
		Assert.True(acid.throwObject.activeSelf);
		acid.throwObject.GetComponent<ChestuntAnimController>().throwAnimationComplete();
		Assert.Equal(ObstacleScene.Acorn, s.ActualType);
		LevelScene.Seconds(0.5f);
		// Taking the acorn into the shooter closes the bar.
		Assert.False(GamePlayAcidController.isAcidOpen);

		s.ShootInto(0, 15);
		// Two rings around (0,15): columns 13 to 17 are cleared, while 12 and 18, three away,
		// remain.
		for (int c = 13; c <= 17; c++) Assert.Null(s.At(0, c));
		Assert.NotNull(s.At(0, 12));
		Assert.NotNull(s.At(0, 18));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ThreeDroppingShotsInARowStartFrenzyAndItsOnionsEndIt()
	{
		LevelScene s = LevelScene.Load("33 - 33 - 33 - 33 - 1 2 3 1 2 3 1 2 3,", 30, null, scene => {
			ObstacleScene.Specials(scene);
			ObstacleScene.Level(scene, 6);
			new GameObject("SharedPrefabs").AddComponent<SharedPrefabs>();
			ObstacleScene.Colour(scene, 1).gameObject.AddComponent<ParticleRenderer>();
			// emit starts false, so burst.emit being true later shows the onion burst it.
			ObstacleScene.Colour(scene, 1).gameObject.AddComponent<ParticleEmitter>().emit = false;
		});
		TitorialToolTips tutorial = ObstacleScene.Tutorial(s);
		FrenzyModeController frenzy = s.level.gebrilCharacter.GetComponent<FrenzyModeController>();
		LevelScene.Frames(2);
		// A shot straight into a cage drops the cage.
		s.ShootInto(0, 0);
		s.ShootInto(0, 2);
		Assert.True(frenzy.idleAnimation.activeSelf);
		Assert.True(tutorial.Tooltips[5].activeSelf);
		s.ShootInto(0, 4);
		Assert.True(frenzy.chipmunkGlass.activeSelf);
		// The third dropping shot in a row shows the glass and the throw animation.
		Assert.True(frenzy.throwAnimation.activeSelf);

		for (int i = 0; i < 3; i++) frenzy.addOnionToUserBall();
		Assert.False(frenzy.throwAnimation.activeSelf);
		Assert.Equal(ObstacleScene.Onion, s.ActualType);
		LevelScene.Frames(1);
		// Three onions end the throw, load an onion as the shot, and start fever mode one frame
		// later.
		Assert.True(s.level.IsFeverMode());

		ParticleEmitter burst = s.At(0, 11).particleEmitter;  // a yellow one that an onion bursts
		// Shots at row 1, columns 8, 11 and 14; of row 0's columns 8 to 16 only those with c % 3
		// == 1 remain, that is 10, 13 and 16.
		for (int c = 8; c <= 14; c += 3) s.ShootInto(1, c);
		for (int c = 8; c <= 16; c++) Assert.Equal(c % 3 == 1, s.At(0, c) != null);
		Assert.True(burst.emit);
		LevelScene.Seconds(2);
		Assert.False(s.level.IsFeverMode());
		Assert.False(frenzy.chipmunkGlass.activeSelf);
		Assert.Null(EngineHost.LastException);
	}
}
