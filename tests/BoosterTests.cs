/*
 * Plays the level's boosters and helps through LevelScene and ObstacleScene. Each test loads a
 * layout and may edit the models in the Load callback before anything wakes. It then taps or
 * shoots through simulated touches. Finally it checks the level state, the local user and, where a
 * GameServer runs, the server's copy of the account. Every test ends by asserting that EngineHost
 * recorded no exception.
 */
using BubblesEngine;
using BubblesServer;
using UnityEngine;
using Xunit;

// The level's boosters and helps (gameplay.txt G27, G30, G35); the booster buttons (G26), the
// acorn bar (G28) and frenzy (G29) are played in SpecialTests with the specials they give.
public class BoosterTests {

	/// <summary>
	/// Three colour pairs on the ceiling and a small cage (token 33) at column 20, so
	/// GetMostPopuparColors has three colours to hand to the three slots.
	/// </summary>
	const string Pairs = "1 1 2 2 3 3 - - - - - - - - - - - - - - 33,";

	[Fact]
	public void EachColourSlotGivesAFreeBubbleWithAPackThenSellsThem()
	{
		// The callback gives one pack before the scene wakes. The pack price of 100 is set only
		// after the server starts, and the user starts with 150 cash.
		LevelScene s = LevelScene.Load(Pairs, 30, null, scene => scene.game.getItem("pack").quantity = 1);
		User account;
		using (GameServer server = ObstacleScene.Server(s, 150, out account)) {
			s.game.getItem("pack").price = 100;
			GameObject[] slots = ObstacleScene.ColourSlots(s, 3);
			LevelScene.Frames(2);
			int[] colours = s.loader.GetMostPopuparColors();
			Assert.False(slots[0].GetComponent<ExtraBubbles>().cashIcon.activeSelf);

			LevelScene.Tap(slots[1].transform.position);
			Assert.Equal(colours[1], s.ActualType);
			// Shots go 30, 31, 32, 33 over the three taps. Cash stays at 150 after the first tap
			// of each slot and drops only on the repeat tap of slot 1, from 150 to 50.
			Assert.Equal(31, s.data.playerBubbles);
			Assert.Equal(150, s.user.Cash);
			Assert.True(slots[1].GetComponent<ExtraBubbles>().cashIcon.activeSelf);
			LevelScene.Tap(slots[2].transform.position);
			Assert.Equal(colours[2], s.ActualType);
			LevelScene.Tap(slots[1].transform.position);
			Assert.Equal(50, s.user.Cash);
			Assert.Equal(colours[2], s.ActualType);
			// The bought bubble reaches the front only after a delay, so slot 2's colour stays in
			// front until then.
			LevelScene.Seconds(1.8f);
			Assert.Equal(colours[1], s.ActualType);
			Assert.Equal(33, s.data.playerBubbles);
			// Waits for the server's copy of the account to reach the same 50.
			UIScene.Until(() => account.Cash == 50);
		}
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void UnderFiveShotsThePanelSellsMoreShots()
	{
		LevelScene s = LevelScene.Load(Pairs, 5, null, scene => {
			// A price of 2 and a pack of 5 shots. Starting with 5 shots, one shot leaves 4, under
			// five, which shows the button. Buying gives 4 + 5 = 9 shots and 10 - 2 = 8 cash.
			LevelScene.Set(scene.config.appConfig, "_extraBubblesPriceInLevel", 2, "_extraBubblesQuantityInLevel", 5);
		});
		User account;
		using (GameServer server = ObstacleScene.Server(s, 10, out account)) {
			GameObject buy = ObstacleScene.BuyShotsButton(s);
			LevelScene.Frames(2);
			Assert.False(buy.activeInHierarchy);
			s.ShootUpAt(7.25f);
			Assert.True(buy.activeInHierarchy);

			LevelScene.Tap(buy.transform.position);
			Assert.Equal(9, s.data.playerBubbles);
			Assert.Equal(8, s.user.Cash);
			Assert.NotNull(s.controler.firstBall);
			UIScene.Until(() => account.Cash == 8);
		}
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void TutorialTipsShowAtTheStartOfTheirLevelAndAtTheFirstLanding()
	{
		LevelScene s = LevelScene.Load(Pairs);
		TitorialToolTips tutorial = ObstacleScene.Tutorial(s);
		LevelScene.Frames(1);
		Assert.True(tutorial.Tooltips[0].activeSelf);
		// With the empty Language dictionary that LevelScene.Models sets, the tip's text is
		// asserted as its bracketed key.
		Assert.Equal("[arrow_tut_1]", tutorial.Tooltips[0].transform.Find("1/text1").GetComponent<TextMesh>().text);
		Assert.True(tutorial.Collid.collider.enabled);

		// Level 4 shows no tip at the start; its tip 3 appears only after the first shot has
		// landed.
		s = LevelScene.Load(Pairs, 30, null, scene => ObstacleScene.Level(scene, 4));
		tutorial = ObstacleScene.Tutorial(s);
		LevelScene.Frames(2);
		Assert.DoesNotContain(tutorial.Tooltips, tip => tip.activeSelf);
		s.ShootUpAt(7.25f);
		LevelScene.Seconds(2);
		Assert.True(tutorial.Tooltips[3].activeSelf);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void WithTheGroundhogFrenzyStartsAgainAfterItsStartingShotIsUndone()
	{
		LevelScene s = LevelScene.Load("33 - 33 - 33 - 33 - 1 2 3 1 2 3 1 2 3,", 30, null, scene => {
			ObstacleScene.Specials(scene);
			scene.game.getItem("groundhog").quantity = 1;
		});
		FrenzyModeController frenzy = s.level.gebrilCharacter.GetComponent<FrenzyModeController>();
		LevelScene.Frames(2);
		// A shot straight into a cage drops the cage.
		s.ShootInto(0, 0);
		s.ShootInto(0, 2);
		s.ShootInto(0, 4);
		// Undoing the third cage shot must leave the glass hidden, and repeating the shot must
		// show the glass and the throw animation again.
		LevelScene.Tap(s.undoButton.transform.position);
		LevelScene.Frames(2);
		Assert.False(frenzy.chipmunkGlass.activeSelf);

		s.ShootInto(0, 4);
		Assert.True(frenzy.chipmunkGlass.activeSelf);
		Assert.True(frenzy.throwAnimation.activeSelf);
		Assert.Null(EngineHost.LastException);
	}
}
