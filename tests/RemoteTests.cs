// The boot chain and the client's remote calls end to end, against the game server stand-in started in-process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Amf;
using BubblesServer;
using Prime31;
using UnityEngine;
using Xunit;

public class RemoteTests : IDisposable
{
	readonly GameServer server = new GameServer(0);
	readonly List<string> calls = new List<string>(); // "Service.method" as the server answered them
	GameObject main;
	string problem; // the last ConnectionProblemEvent
	UserModel user;
	GameModel game;
	ConfigModel config;
	PersistentData cookie;
	HttpListener gateway;

	public RemoteTests()
	{
		server.State.Clock = () => 1e9; // one server day, and no refill of lives unless a test moves it
		server.Log = line => { if (line.StartsWith("  ")) lock (calls) calls.Add(line.Trim().Split(' ')[0]); };
		WWW.BaseAddress = server.BaseAddress;
		AMFRequest.ClearGlobalHeaders();
		FacebookStandIn.Reset();
		GoogleIABStandIn.Reset();
	}

	public void Dispose()
	{
		server.Dispose();
		if (gateway != null) gateway.Close();
		FacebookStandIn.Reset();
	}

	User Account { get { lock (server.State) return server.State.Users.Values.Distinct().Single(); } }

	string[] Calls()
	{
		lock (calls) { string[] done = calls.ToArray(); calls.Clear(); return done; }
	}

	// The start: the boot scene's main object, the popup prefabs the chain creates (CheckFacebook, SetupGameRemote),
	// Bootstrap; then frames until the last task (StartPopups) has run or a task failed.
	void Boot(string dataPath = null)
	{
		main = Scene.Main(dataPath);
		BootScene.AddBootPopups(main);
		problem = null;
		main.GetComponent<EventManager>().AddHandler("ConnectionProblemEvent", e => problem = ((ConnectionProblemEvent)e).messageToSend);
		new GameObject("Bootstrap").AddComponent<Bootstrap>().loadLevel = "Loader";
		UIScene.Until(() => problem != null || main.GetComponent<StartPopups>() == null);
		Assert.Null(problem);
		Scene.Models(main, out user, out game, out config);
		cookie = main.GetComponent<BubbleAgeManager>().dataSaver;
	}


	T Remote<T>() where T : Component { return main.AddComponent<T>(); }

	// In place of the server: a gateway on its address that answers every call with this content.
	void Gateway(object content)
	{
		server.Dispose();
		HttpListener http = gateway = new HttpListener();
		http.Prefixes.Add(server.BaseAddress + "/");
		http.Start();
		System.Threading.Tasks.Task.Run(() => {
			for (;;) {
				HttpListenerContext c;
				try { c = http.GetContext(); } catch (Exception) { return; }
				AMFBody call = AMFMessage.FromBytes(new BinaryReader(c.Request.InputStream).ReadBytes((int)c.Request.ContentLength64)).Bodies[0];
				AMFMessage reply = new AMFMessage();
				reply.Bodies.Add(new AMFBody(call.Response + "/onResult", "null", new Amf3Wrapper(content)));
				byte[] bytes = reply.ToBytes();
				c.Response.OutputStream.Write(bytes, 0, bytes.Length);
				c.Response.Close();
			}
		});
	}

	// For calls the client hears nothing back from: the server changes its state under this lock.
	bool OnServer(Func<bool> check) { lock (server.State) return check(); }

	static Amf3Array Items(params object[] nameCount)
	{
		Amf3Array a = new Amf3Array();
		for (int i = 0; i < nameCount.Length; i += 2) a.AssociativeArray.Add((string)nameCount[i], nameCount[i + 1]);
		return a;
	}

	// A bool-reply call: runs it and hands back what its onComplete got.
	static bool Answer(Action<Action<bool>> execute)
	{
		bool? answer = null;
		execute(b => answer = b);
		UIScene.Until(() => answer != null);
		return answer.Value;
	}

	[Fact]
	public void FirstStartCreatesAMobileUserAndASecondStartUsesTheStoredCredentials()
	{
		Boot();
		Assert.Equal(new[] { "MobileService.createUser", "InitService.initGame", "InitService.setup" }, Calls());
		User account = Account;
		Assert.Equal("stand-in-device-0001", account.DeviceCode);
		Assert.Equal(account.Id, cookie.GetProperty("mobile_id"));
		Assert.Equal((account.Id + "PASSWORD_SALT_PLACEHOLDER").toMD5(), cookie.GetProperty("mobile_pass"));
		Assert.Equal(true, cookie.GetProperty("installed"));
		// initGame filled the models
		Assert.Equal(account.Id, user.Id);
		Assert.Equal(new[] { 1000, 20, 1, 1 }, new[] { user.Coins, user.Cash, user.MaxLevel, user.CurrentLevel });
		Assert.Equal(server.State.Data.Levels.Count, config.LevelsNumber);
		Assert.Equal(25, config.GetLevel(1).bubblesNum);
		Assert.True(config.GetArea(0).owned);
		Assert.False(config.GetArea(1).owned); // keyed from 0
		Assert.Equal("shielding", game.getItem(server.State.Data.Items.Count - 1).name);
		Assert.Equal("Play", game.GetText("btn_play"));
		Assert.Equal(new[] { 0.0, 0.0, 0.0 }, new[] { "life", "paint", "shock" }.Select(g => game.GetGift(g).timestamp));
		Assert.Equal(new[] { 5.0, 5.0, 0.0, 1e9 }, new[] { game.lives, game.maxLives, game.freeLives, game.timestamp });
		Assert.Equal(1800, config.appConfig.LifeRefillTime);
		Assert.Equal(4, config.gameConfig.GoodDrop);
		Assert.NotEqual(config.bubblesConfig.ZeroInfectedObstacle, config.bubblesConfig.FullInfectedObstacle);
		// the billing check, then StartPopups showed the connect popup; the first day's bonus waits behind it
		Assert.True(config.isBillingSupported);
		Assert.True(main.transform.Find("Facebook_Connection_popup(Clone)").gameObject.activeSelf);
		DailyBonusPopup bonus = main.GetComponentsInChildren<DailyBonusPopup>(true).Single();
		Assert.Equal(1, bonus.currentDay);
		Assert.False(bonus.gameObject.activeSelf);

		string saved = EngineHost.PersistentDataPath;
		AMFRequest.ClearGlobalHeaders();
		account.Coins = 1234;
		Boot(saved);
		Assert.Equal(new[] { "InitService.initGame", "InitService.setup" }, Calls());
		Assert.Equal(account.Id, user.Id);
		Assert.Equal(1234, user.Coins);
		Assert.Empty(main.GetComponentsInChildren<DailyBonusPopup>(true)); // same day: no second bonus
	}

	[Fact]
	public void StartWithAFacebookSessionMergesTheUserAndFetchesGiftsAndFriends()
	{
		User account = server.State.AddUser(null); // this device's account, which had its daily bonus today
		account.DeviceCode = EngineHost.DeviceUniqueIdentifier;
		account.LastLoginDay = (long)(1e9 / 86400);
		User friend = server.State.AddUser("100000000000101");
		friend.FacebookId = friend.Id;
		friend.Name = "Alice";
		FacebookStandIn.OpenSession("token", new FacebookMeResult { id = "100000000000001", name = "Test Player" },
			new Dictionary<string, object> { { "me/friends?fields=id", "{\"data\":[{\"id\":\"100000000000101\"}]}" } });
		Boot();
		Assert.Equal(new[] { "MobileService.createUser", "UserService.fbMerge", "InitService.initGame", "InitService.setup" }, Calls());
		// fbMerge: the mobile account is the Facebook account now, and the client signs in with it
		Assert.Same(account, server.State.Users["100000000000001"]);
		Assert.Equal(account.Id, cookie.GetProperty("mobile_id"));
		Assert.Equal(new[] { "100000000000101" }, account.FriendIds);
		Assert.Equal("100000000000001", cookie.GetProperty("facebook_id"));
		Assert.Equal(("100000000000001" + "YOUR_PASSWORD_SALT").toMD5(), cookie.GetProperty("facebook_pass"));
		Assert.Equal(true, cookie.GetProperty("merge"));
		Assert.EndsWith(GameServer.FacebookGateway, main.GetComponent<RemoteManager>().url);
		Assert.Equal("100000000000001", user.Id);
		Assert.Equal("Alice", user.GetFriend("100000000000101").username);
		// the two XML helpers answer after the chain has gone on
		UIScene.Until(() => game.GiftsRecived != null && game.RandomFriends != null);
		GiftRecived gift = game.GiftsRecived.Single();
		Assert.Equal(new[] { "900000000000001", "life", "100000000000101" }, new[] { gift.requestId, gift.label, gift.senderId });
		Assert.Equal(new[] { "Alice", "Bob", "Carol" }, game.RandomFriends.Select(f => f.name));

		// GiftMessageSlot accepts it: the request is used up and the gift's cooldown starts
		AcceptGiftRemote accept = Remote<AcceptGiftRemote>();
		accept.giftName = gift.label;
		accept.Execute();
		UIScene.Until(() => OnServer(() => server.State.AppRequests.Count == 0));
		Assert.Equal(1e9, account.GiftTimes["life"]);
		Assert.Equal(new[] { "GiftsService.acceptGift" }, Calls());

		// a session open again later: the merge is found done and nothing is sent
		Assert.True(UIScene.Run(main, Remote<CheckFacebook>()));
		Assert.Empty(Calls());
		// a session whose profile cannot be read (getMe answers an error) still ends the task
		FacebookStandIn.OpenSession("token", null, null);
		Assert.True(UIScene.Run(main, Remote<CheckFacebook>()));
	}

	[Fact]
	public void ALifeIsTakenAndLivesRefillOverTime()
	{
		Boot();
		server.State.Clock = () => 1e9 + 100;
		Assert.True(UIScene.Run(main, Remote<RemoveLifeRemote>()));
		Assert.Equal(new[] { 4.0, 5.0, 1e9 + 100 }, new[] { game.lives, game.maxLives, game.timestamp });
		// half of free_life_time later
		server.State.Clock = () => 1e9 + 1000;
		Assert.True(UIScene.Run(main, Remote<GetLivesRemote>()));
		Assert.Equal(new[] { 4.5, 5.0, 0.0 }, new[] { game.lives, game.maxLives, game.freeLives });
	}

	[Fact]
	public void AWinIsSavedAndPaidAndCurrencyChangesReachTheServer()
	{
		Boot();
		int coinsEvent = 0;
		main.GetComponent<EventManager>().AddHandler(BubbleConsts.COINS_UPDATE_EVENT, e => coinsEvent = ((CoinsEvent)e).coinsToAdd);
		SaveUserRemote save = Remote<SaveUserRemote>();
		save.level = 1;
		save.score = 900;
		save.stars = 2;
		save.isCompleted = true;
		Hashtable result = null;
		save.onComplete = r => result = r;
		save.Execute();
		UIScene.Until(() => result != null);
		Assert.Equal(20, result["goldWon"]);
		Assert.Equal(20, coinsEvent);
		Assert.Equal(1020, user.Coins);
		Assert.True(game.levelComplete);
		User account = Account;
		Assert.Equal(new[] { 900, 2, 1020 }, new[] { account.Scores[1], account.Stars[1], account.Coins });

		UserCurrencyRemote currency = Remote<UserCurrencyRemote>();
		currency.coins = 50;
		currency.cash = -3;
		currency.Execute();
		UIScene.Until(() => OnServer(() => account.Cash == 17));
		Assert.Equal(1070, account.Coins);
	}

	[Fact]
	public void BoostersAreBoughtUsedAndAddedOnTheServer()
	{
		Boot();
		User account = Account;
		// BuyBoosterPopup: a permanent booster for cash; one the cash does not cover is refused
		Assert.True(Answer(done => { PurchasePowerUpRemote r = Remote<PurchasePowerUpRemote>(); r.powerUpName = "choice"; r.onComplete = done; r.Execute(); }));
		Assert.False(Answer(done => { PurchasePowerUpRemote r = Remote<PurchasePowerUpRemote>(); r.powerUpName = "bubbles"; r.onComplete = done; r.Execute(); }));
		Assert.Equal(new[] { 1, 15 }, new[] { account.Item("choice"), account.Cash });
		// PreLevelPopup's Play: bought boosters paid in coins, owned ones given back
		account.Items["precision"] = 1;
		PreLevelPowerupsRemote preLevel = Remote<PreLevelPowerupsRemote>();
		preLevel.powerupToSend = Items("groundhog", 2);
		Assert.True(UIScene.Run(main, preLevel));
		RemoveItemRemote remove = Remote<RemoveItemRemote>();
		remove.powerupToRemove = Items("precision", -1);
		Assert.True(UIScene.Run(main, remove));
		UIScene.Until(() => preLevel == null && remove == null); // each removes itself on the reply
		Assert.Equal(new[] { 2, 0, 900 }, new[] { account.Item("groundhog"), account.Item("precision"), account.Coins });
		// in a level: owned stock used, and a booster bought for cash and used at once (its backend popup shows)
		Assert.True(Answer(done => { UpdatePowerUpInGame r = Remote<UpdatePowerUpInGame>(); r.powerUp = Items("choice", -1); r.onComplete = done; r.Execute(); }));
		Assert.Equal(0, account.Item("choice"));
		GameObject components = new GameObject("-MainComponents");
		components.SetActive(false);
		GamePlayUserData data = components.AddComponent<GamePlayUserData>();
		data.backendDelayPopup = new GameObject("backendDelayPopup");
		data.buyExtraBubbles = new GameObject("NeedMoreBubbles");
		new GameObject("beezAnimation");
		components.SetActive(true);
		data.enabled = false;
		BuyPowerupsRemote buy = Remote<BuyPowerupsRemote>();
		buy.powerupToSend = Items("paint", 0);
		bool bought = false;
		buy.complete += t => bought = true;
		buy.Execute();
		Assert.True(data.backendDelayPopup.activeSelf);
		UIScene.Until(() => bought);
		Assert.Equal(13, account.Cash);
		// MapSetup's chest: its booster added
		Assert.True(Answer(done => { AddItemRemote r = Remote<AddItemRemote>(); r.itemsDataToSend = new Dictionary<string, int> { { "meteor", 1 } }; r.onComplete = done; r.Execute(); }));
		Assert.Equal(1, account.Item("meteor"));
	}

	[Fact]
	public void AnAreaIsPaidForInSlotsOrAllAtOnceAndClaimed()
	{
		Boot();
		User account = Account;
		// UnlockAreaPopup: one slot of social value, then the rest of area 2 at once, then MapSetup claims it
		Assert.True(Answer(done => { PurchaseValueRemote r = Remote<PurchaseValueRemote>(); r.onComplete = done; r.Execute(); }));
		Assert.Equal(new[] { 18, 10 }, new[] { account.Cash, account.Value });
		Assert.True(Answer(done => { BuyAreaRemote r = Remote<BuyAreaRemote>(); r.areaId = 2; r.onComplete = done; r.Execute(); }));
		Assert.Equal(new[] { 16, 20 }, new[] { account.Cash, account.Value });
		Assert.True(Answer(done => { ClaimAreaRemote r = Remote<ClaimAreaRemote>(); r.areaId = 2; r.onComplete = done; r.Execute(); }));
		Assert.Contains(2, account.OwnedAreas);
		// the next initGame brings the area and its prize to the models
		Assert.True(UIScene.Run(main, Remote<InitGameRemote>()));
		Assert.True(config.GetArea(1).owned);
		Assert.Equal(new[] { 1100, 18, 20 }, new[] { user.Coins, user.Cash, user.SocialValue });
	}

	[Fact]
	public void AReceiptIsVerifiedOnceAndCreditedOnce()
	{
		Boot();
		Func<string, int, int> verify = (token, state) => {
			int? status = null;
			VerifyProductRemote r = Remote<VerifyProductRemote>();
			r.produtId = Game.Prefix + "coins1";
			r.receiptData = "{\"orderId\":\"o-" + token + "\",\"productId\":\"" + r.produtId + "\",\"purchaseState\":" + state + ",\"purchaseToken\":\"" + token + "\"}";
			r.signature = "";
			r.onResponseStatus = (remote, s, product) => { Assert.Equal(r.produtId, product); status = s; };
			r.Execute();
			UIScene.Until(() => status != null);
			return status.Value;
		};
		Assert.Equal(1, verify("t1", 0));
		Assert.Equal(1, verify("t1", 0)); // verified again after a restart: not paid twice
		Assert.Equal(0, verify("t2", 1)); // cancelled
		Assert.Equal(1000 + 2500, Account.Coins);
	}

	[Fact]
	public void ServerFailuresReachTheFailPath()
	{
		Boot();
		Amf3Object wrong = new Amf3Object();
		wrong["fbId"] = Account.Id;
		wrong["password"] = "wrong";
		AMFRequest.addGlobalHeader("data", false, wrong);
		Assert.False(UIScene.Run(main, Remote<GetLivesRemote>()));
		Assert.Contains("Wrong password", problem);

		problem = null;
		server.Dispose();
		bool failed = false;
		BuyAreaRemote buy = Remote<BuyAreaRemote>();
		buy.areaId = 2;
		buy.onFail = () => failed = true;
		buy.Execute();
		UIScene.Until(() => failed);
		Assert.NotNull(problem);
		// boosters added or given back: the caller hears of the failure
		Assert.False(Answer(done => { AddItemRemote r = Remote<AddItemRemote>(); r.itemsDataToSend = new Dictionary<string, int> { { "meteor", 1 } }; r.onComplete = done; r.Execute(); }));
		problem = null;
		Assert.False(UIScene.Run(main, Remote<RemoveItemRemote>()));
		Assert.NotNull(problem);
		problem = null;
		Assert.False(UIScene.Run(main, Remote<PreLevelPowerupsRemote>()));
		Assert.NotNull(problem);
	}

	[Fact]
	public void RepliesTheClientCannotUseEndTheCallAsAFailure()
	{
		Boot();
		FacebookStandIn.OpenSession("token", new FacebookMeResult { id = "100000000000001", name = "Test Player" }, null);
		Amf3Object refused = new Amf3Object();
		refused["redirect"] = 0;
		Gateway(refused);
		// fbMerge refused: CheckFacebook ends, signed out of Facebook
		Assert.True(UIScene.Run(main, Remote<CheckFacebook>()));
		Assert.False(FacebookAndroid.isSessionValid());
		// a receipt reply without a status: the payment hears of it and the problem is shown
		bool failed = false;
		VerifyProductRemote verify = Remote<VerifyProductRemote>();
		verify.receiptData = "{}";
		verify.onResponseFail = r => failed = true;
		verify.Execute();
		UIScene.Until(() => problem != null && verify == null);
		Assert.True(failed);
	}
}
