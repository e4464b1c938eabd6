using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests
{
	[Fact]
	public void LivesShopBeforeAndAfterBillingStartsAndARefillTheServerVerifies()
	{
		using Game g = new Game();
		g.Player().SetLives(0, g.server.State.Now);
		g.Boot(typeof(InitGameRemote));
		Assert.Equal(0, (int)g.game.lives);
		MapLevelSetup node = g.Node(1);

		// With no life the map node opens the lives shop whether billing has started or not.
		g.Tap(node.gameObject);
		BuyLivesPopup shop = g.Shown<BuyLivesPopup>();
		Assert.False(Game.Child(shop, "slot_1").activeSelf);
		g.Tap(shop, "buyBtn");
		Assert.Null(EngineHost.LastException);
		Assert.False(Game.Busy(shop));
		g.Tap(shop, "closeBtn");

		g.Run(typeof(CheckPayments));
		Assert.True(g.config.isBillingSupported && g.config.isShopInitialized);
		Assert.Equal(14, g.config.mobileProducts.Count);
		Assert.False(GoogleIABStandIn.AutoVerifySignatures);

		g.Tap(node.gameObject);
		shop = g.Shown<BuyLivesPopup>();
		g.Tap(shop, "slot_4");
		Assert.True(Game.Child(shop, "slot_4/greenCheckmark").activeSelf);
		g.Tap(shop, "buyBtn");
		Assert.False(Game.Busy(shop));
		Assert.Equal(0, (int)g.game.lives);
		Assert.Empty(GoogleIABStandIn.Consumed);

		GoogleIABStandIn.AllowNextPurchase("order-1", "token-1");
		g.Tap(shop, "buyBtn");
		Assert.True(g.Until(() => g.game.lives == 5));
		Assert.Equal(new[] { Game.Prefix + "life3" }, GoogleIABStandIn.Consumed);
		Assert.Contains("token-1", g.Account.Purchases);
		Assert.Equal("disabled", Game.Child(shop, "slot_4").renderer.material.shader.name);
		Assert.True(Game.Child(shop, "slot_1/greenCheckmark").activeSelf);
		Assert.Null(EngineHost.LastException);
	}
}
