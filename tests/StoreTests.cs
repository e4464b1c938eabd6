// The shop's jobs (ui.txt J19-J24): billing start-up, Google Play purchases verified by the server, spending coins and
// cash, the daily bonus, and the error popup when a purchase cannot reach the server.
using System.Text.Json;
using UnityEngine;
using Xunit;

public class StoreTests
{
	[Fact]
	public void LivesShopBeforeAndAfterBillingStartsAndARefillTheServerVerifies()
	{
		using Game g = new Game();
		g.Player().SetLives(0, 1e9);
		g.Boot(typeof(InitGameRemote));
		MapLevelSetup node = g.Node(1);

		// With no life the map node opens the lives shop whether billing has started or not: buying fails quietly.
		g.Tap(node.gameObject);
		BuyLivesPopup shop = g.Shown<BuyLivesPopup>();
		// Before billing starts the first slot is hidden, and buying ends without an exception and
		// leaves the shop idle.
		Assert.False(Game.Child(shop, "slot_1").activeSelf);
		g.Tap(shop, "buyBtn");
		Assert.Null(EngineHost.LastException);
		Assert.False(Game.Busy(shop));
		g.Tap(shop, "closeBtn");

		g.Run(typeof(CheckPayments));
		Assert.True(g.config.isBillingSupported && g.config.isShopInitialized && !g.config.shopInitializationInProgress);
		// CheckPayments starts billing and loads the 14 mobile products.
		Assert.Equal(14, g.config.mobileProducts.Count);

		g.Tap(node.gameObject);
		shop = g.Shown<BuyLivesPopup>();
		Assert.Equal("[info_refill]", Game.Text(shop, "slot_4/titleText"));
		g.Tap(shop, "slot_4");
		Assert.True(Game.Child(shop, "slot_4/greenCheckmark").activeSelf);
		// No purchase has been allowed yet, so the store refuses it: lives stay 0 and nothing is
		// consumed.
		g.Tap(shop, "buyBtn");
		Assert.False(Game.Busy(shop));
		Assert.Equal(0, (int)g.game.lives);
		Assert.Empty(GoogleIABStandIn.Consumed);

		GoogleIABStandIn.AllowNextPurchase("order-1", "token-1");
		g.Tap(shop, "buyBtn");
		Assert.True(Scene.Until(() => g.game.lives == 5));
		// The refill is consumed only after the server verified it: lives go from 0 to 5 and the
		// account keeps the purchase token.
		Assert.Equal(new[] { Game.Prefix + "life3" }, GoogleIABStandIn.Consumed);
		Assert.Contains("token-1", g.Account.Purchases);
		// The refill slot is then greyed with the disabled shader, and the selection moves to
		// slot_1.
		Assert.Equal("disabled", Game.Child(shop, "slot_4").renderer.material.shader.name);
		Assert.True(Game.Child(shop, "slot_1/greenCheckmark").activeSelf);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void CoinsTheServerCannotVerifyStayUnconsumedUntilTheNextStartThenBuyPreLevelBoosters()
	{
		using Game g = new Game();
		g.Player().Coins = 50;
		// This price string is shown unchanged on slot_2, so slot_2 sells the coins1 product.
		GoogleIABStandIn.Prices[Game.Prefix + "coins1"] = "1,99 €";
		g.Boot(typeof(InitGameRemote), typeof(CheckPayments));
		// The server's coin offers changed after the client read them: it cannot verify offer 1 for now.
		JsonElement offers = g.server.State.Data.Config["coins_packages"];
		// The old offers are kept so they can be put back before the restart, when the pending
		// purchase is verified.
		lock (g.server.State) g.server.State.Data.Config["coins_packages"] = JsonDocument.Parse("\"1000-0.99\"").RootElement;

		// A booster the player cannot afford leads to the coins shop; the pre-level popup waits behind it.
		g.Tap(g.Node(1).gameObject);
		PreLevelPopup pre = g.Shown<PreLevelPopup>();
		// The booster costs 100 while the player has 50, hence the coins shop.
		Assert.Equal("100", Game.Text(pre, "powerUp_1/idle/powerUpPrice"));
		g.Tap(pre, "powerUp_1");
		BuyCoinsPopup shop = g.Shown<BuyCoinsPopup>();
		Assert.False(pre.gameObject.activeSelf);
		Assert.Equal("1,99 €", Game.Text(shop, "slot_2/priceText"));
		Assert.Equal("2,500", Game.Text(shop, "slot_2/cashText"));
		g.Tap(shop, "slot_2");
		// No purchase is allowed yet, so nothing becomes owned.
		g.Tap(shop, "buyBtn");
		Assert.Empty(GoogleIABStandIn.Owned);
		GoogleIABStandIn.AllowNextPurchase("order-2", "token-2");
		g.Tap(shop, "buyBtn");
		Assert.True(Scene.Until(() => !Game.Busy(shop)));
		Assert.Single(GoogleIABStandIn.Owned);
		Assert.Empty(GoogleIABStandIn.Consumed);
		Assert.Equal(50, g.user.Coins);
		// The store sold coins1 but the server could not verify it, so it stays owned and
		// unconsumed, and the 50 coins are unchanged on both sides.
		Assert.Equal(50, g.Account.Coins);

		lock (g.server.State) g.server.State.Data.Config["coins_packages"] = offers;
		g.Start(true);
		g.Boot(typeof(InitGameRemote), typeof(CheckPayments));
		g.Tap(g.Node(1).gameObject);
		g.Tap(g.Shown<PreLevelPopup>(), "powerUp_1");
		shop = g.Shown<BuyCoinsPopup>();
		g.Tap(shop, "slot_2");
		// No new purchase is allowed before this buy; the coins come once the still-owned coins1
		// is verified and consumed: 50 + 2500 = 2550.
		g.Tap(shop, "buyBtn");
		Assert.True(Scene.Until(() => g.user.Coins == 2550));
		Assert.Equal(new[] { Game.Prefix + "coins1" }, GoogleIABStandIn.Consumed);
		Assert.Empty(GoogleIABStandIn.Owned);
		Assert.Equal(2550, g.Account.Coins);

		// Back in the pre-level popup: a booster is charged, refunded from its slot, another charged and sent on Play.
		g.Tap(shop, "closeBtn");
		pre = g.Shown<PreLevelPopup>();
		g.Tap(pre, "powerUp_1");
		Assert.Equal(2450, g.user.Coins);
		// Each booster costs 100: 2550 becomes 2450 and the slot shows x3, and tapping the slot
		// refunds it.
		Assert.Equal("x3", Game.Text(pre, "powerUpSlot_1/powerUpQuantity"));
		g.Tap(pre, "powerUpSlot_1");
		Assert.Equal(2550, g.user.Coins);
		g.Tap(pre, "powerUp_2");
		Assert.Equal(2450, g.user.Coins);
		g.Tap(pre, "playBtn");
		// Play sends the chosen boosters to the server: pack reaches 2 and the account's lives
		// read 4.
		Assert.True(Scene.Until(() => g.Account.Item("pack") == 2 && g.Account.Lives(1e9, 1800) == 4));
		Assert.Equal(2450, g.Account.Coins);
		Assert.Equal(0, g.Account.Item("groundhog"));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void DailyBonusThenABoosterWithTooLittleCashLeadsToTheCashShopAndTheNextDayItIsBought()
	{
		using Game g = new Game();
		g.Player().Cash = 5;
		g.Boot(typeof(InitGameRemote), typeof(SetupGameRemote), typeof(CheckPayments), typeof(StartPopups));
		DailyBonusPopup bonus = g.Shown<DailyBonusPopup>();
		Assert.Equal("150", Game.Text(bonus, "collectBtn/idle/bonusText"));
		// Buying the coins booster collects the day's bonus first.
		g.Tap(bonus, "buyBtn");
		// Buying the booster collects the 150 bonus first; the coins reach 1150 on both the server
		// and the client.
		Assert.True(Scene.Until(() => g.Account.Coins == 1150));
		Assert.Equal(1150, g.user.Coins);
		BuyBoosterPopup booster = g.Shown<BuyBoosterPopup>();
		Assert.Equal("10", Game.Text(booster, "boosterPrizeText"));
		g.Tap(booster, "buyBtn");
		// The booster costs 10 but the player holds 5 cash, so the no-cash info appears.
		AddItemInfoPopup noCash = g.Shown<AddItemInfoPopup>();
		Assert.Equal("[label_noCash]", Game.Text(noCash, "popupNameText"));
		g.Tap(noCash, "showBtn");
		BuyCashPopup shop = g.Shown<BuyCashPopup>();
		g.Tap(shop, "slot_3");
		GoogleIABStandIn.AllowNextPurchase("order-3", "token-3");
		g.Tap(shop, "buyBtn");
		// The cash2 pack adds 60: 5 becomes 65 on both client and server.
		Assert.True(Scene.Until(() => g.user.Cash == 65));
		Assert.Equal(65, g.Account.Cash);
		Assert.Equal(new[] { Game.Prefix + "cash2" }, GoogleIABStandIn.Consumed);
		g.Tap(shop, "closeBtn");
		// Closing the cash shop leaves no buy popup shown at all.
		Assert.Null(g.Shown<BuyPopup>());

		// The server's clock moves one day (86400 s) ahead, so a new daily bonus is due.
		g.server.State.Clock = () => 1e9 + 86400;
		g.Start(true);
		string bought = null;
		// Records the booster name carried by the bought event.
		g.main.GetComponent<EventManager>().AddHandler("PernamenetBoosterBoughtEvent", e => bought = ((PernamentBoosterEvent)e).boosterName);
		g.Boot(typeof(InitGameRemote), typeof(SetupGameRemote), typeof(StartPopups));
		bonus = g.Shown<DailyBonusPopup>();
		Assert.Equal("350", Game.Text(bonus, "collectBtn/idle/bonusText"));
		g.Tap(bonus, "buyBtn");
		g.Tap(g.Shown<BuyBoosterPopup>(), "buyBtn");
		Assert.True(Scene.Until(() => g.user.Cash == 55));
		Assert.Equal(1, g.game.getItem("coins").quantity);
		Assert.Equal("coins", bought);
		Assert.Null(g.Shown<BuyBoosterPopup>());
		Assert.Equal(55, g.Account.Cash);
		Assert.Equal(1, g.Account.Item("coins"));
		// The second day: cash 65 - 10 = 55, one coins item, and the account's coins 1150 + 350 =
		// 1500.
		Assert.Equal(1500, g.Account.Coins);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void AnAreaIsUnlockedWithAFriendSlotAndThenTheRestBoughtForCash()
	{
		using Game g = new Game();
		g.Player(1, 2, 3);
		g.OpenSession();
		g.Run(Game.Social);
		// The map: levels 1-4, the padlock and obstacle of area 2, its path and reward decorator.
		GameObject map = g.Make("Map", "padLock_2/padText,areaPart_2,dot,cash,coins,tutorial", null);
		// Kept inactive until every reference is set, so the map components find their fields
		// filled when they wake.
		map.SetActive(false);
		for (int level = 1; level <= 4; level++) g.Node(level, map.transform);
		Game.Child(map, "padLock_2").SetActive(false);
		Game.Child(map, "areaPart_2").AddComponent<AreaSetup>();
		AddonsDecorator decorator = map.AddComponent<AddonsDecorator>();
		decorator.cashPrefab = Game.Child(map, "cash");
		decorator.coinsPrefab = Game.Child(map, "coins");
		decorator.cashTargetPosition = decorator.coinTargetPosition = map.transform;
		MapLevelsPath path = map.AddComponent<MapLevelsPath>();
		path.pathElement = Game.Child(map, "dot");
		MapSetup setup = map.AddComponent<MapSetup>();
		setup.path = path;
		setup.decorator = decorator;
		setup._tutorial = Game.Child(map, "tutorial").GetComponent<TextMesh>();
		setup._tutorialObject = Game.Child(map, "tutorial");
		map.SetActive(true);
		Scene.Frames(1);

		g.Tap(map, "padLock_2");
		UnlockAreaPopup area = g.Shown<UnlockAreaPopup>();
		// Area 2 costs 4; the first friend slot is already met, and the second can be bought for 2
		// instead of invited.
		Assert.Equal("4", Game.Text(area, "price"));
		Assert.True(Game.Child(area, "invite_1/enabled mark").activeSelf);
		Assert.True(Game.Child(area, "invite_2/button buy").activeSelf);
		Assert.Equal("2", Game.Text(area, "invite_2/button buy/buy_button_text"));
		g.Tap(area, "invite_2/button invite");
		Assert.Equal("apprequests", FacebookStandIn.LastDialogType);
		// The invite is an apprequests dialog with no preset recipient.
		Assert.False(FacebookStandIn.LastDialogOptions.ContainsKey("to"));

		g.Tap(area, "invite_2/button buy");
		Assert.True(Scene.Until(() => g.user.SocialValue == 10));
		Scene.Frames(1);
		Assert.Equal(18, g.user.Cash);
		area = g.Shown<UnlockAreaPopup>();
		// Buying the second slot raises SocialValue to 10, leaves 18 cash, and lowers the area
		// price to 2.
		Assert.Equal("2", Game.Text(area, "price"));
		Assert.True(Game.Child(area, "invite_2/enabled mark").activeSelf);
		g.Tap(area, "buyAllBtn");
		Assert.True(Scene.Until(() => g.user.MaxLevel == 4));
		Assert.Null(g.Shown<UnlockAreaPopup>());
		Assert.False(Game.Child(map, "padLock_2").activeSelf);
		Assert.True(Game.Child(map, "Level 4").activeSelf);
		Assert.True(Scene.Until(() => g.Account.OwnedAreas.Contains(2)));
		Assert.Equal(20, g.Account.Value);
		Assert.Equal(new[] { 18, 1100 }, new[] { g.Account.Cash, g.Account.Coins });
		// buyAll unlocks area 2 up to level 4, and server and client agree on 18 cash and 1100
		// coins.
		Assert.Equal(new[] { 18, 1100 }, new[] { g.user.Cash, g.user.Coins });
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void APurchaseThatCannotReachTheServerShowsTheErrorPopupThatEndsTheGame()
	{
		using Game g = new Game();
		g.Player().SetLives(0, 1e9);
		g.Boot(typeof(InitGameRemote), typeof(CheckPayments));
		// The scene's error popup, kept inactive until a connection problem.
		GameObject error = g.Make("ErrorTerminate", "closeBtn,closeBtn2,title,titleShadow,description", null, typeof(ErrorTerminatePopup));
		ErrorTerminatePopup popup = error.GetComponent<ErrorTerminatePopup>();
		popup.titleText = error.transform.Find("title").GetComponent<TextMesh>();
		popup.titleTextShadow = error.transform.Find("titleShadow").GetComponent<TextMesh>();
		popup.descriptionText = error.transform.Find("description").GetComponent<TextMesh>();
		Assert.False(error.activeSelf);

		g.Tap(g.Node(1).gameObject);
		BuyLivesPopup shop = g.Shown<BuyLivesPopup>();
		GoogleIABStandIn.AllowNextPurchase("order-4", "token-4");
		// The server is gone before the buy, so the store purchase cannot be verified.
		g.server.Dispose();
		g.Tap(shop, "buyBtn");
		Assert.True(Scene.Until(() => error.activeSelf));
		Assert.Single(g.problems);
		Assert.Equal("Connection Error", popup.titleText.text);
		Assert.False(Game.Busy(shop));
		Assert.Single(GoogleIABStandIn.Owned);
		// The error popup shows with one recorded problem; the purchase stays owned and
		// unconsumed, and the shop is idle.
		Assert.Empty(GoogleIABStandIn.Consumed);
		g.Tap(error, "closeBtn");
		// Closing the error popup asks the engine to quit.
		Assert.True(EngineHost.QuitRequested);
	}
}
