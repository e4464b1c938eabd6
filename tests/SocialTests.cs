// The social jobs (ui.txt J2, J25-J31): signing in with Facebook and merging the account, inviting friends, sending,
// receiving and accepting gifts, random friends and the friends' scores, and what the game does without a session.
using System.Collections.Generic;
using System.Linq;
using BubblesServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact owns its Game through a using declaration and ends by asserting
/// EngineHost.LastException is null, so an exception inside any stepped frame fails it even when
/// every visible assertion held.
/// </summary>
public class SocialTests
{
	/// <summary>
	/// Both login entries must request exactly these permissions; Assert.Equal compares element by
	/// element, so the order counts as well as the contents.
	/// </summary>
	static readonly string[] Permissions = { "public_profile", "email", "user_friends" };

	[Fact]
	public void FirstRunChoosesFacebookAfterAFailedLoginAndLoadsFriendsAndGifts()
	{
		using Game g = new Game();
		// The Loader scene's first-run choice, shown by CheckUserRemote.
		GameObject loader = g.Make("Loader", "userType/facebookBtn,userType/mobileBtn,loadingText", null);
		GameObject choice = Game.Child(loader, "userType");
		// Hidden first, so the wait below passes only once the queued tasks show the choice.
		choice.SetActive(false);
		choice.AddComponent<UserTypeChoose>();
		// The wait further down treats every returned component comparing equal to null, as a
		// destroyed Unity component does, as the whole chain having run.
		List<Component> tasks = g.Queue(typeof(APIConfigRemote), typeof(FacebookInitalization), typeof(CheckUserRemote), typeof(CheckFacebook),
			typeof(UpdateRandomFriends), typeof(CheckGifts), typeof(InitGameRemote));
		Assert.True(Scene.Until(() => choice.activeSelf));
		Scene.Frames(1);

		// No session is open yet: the tap requests the permissions but the login fails, so the
		// choice stays up and the loading text stays hidden.
		g.Tap(choice, "facebookBtn");
		Assert.Equal(Permissions, FacebookStandIn.LastPermissions);
		Assert.True(choice.activeSelf);
		Assert.False(Game.Child(loader, "loadingText").activeSelf);

		g.OpenSession(false);
		g.Tap(choice, "facebookBtn");
		Assert.True(Scene.Until(() => tasks.TrueForAll(t => t == null)));
		Assert.Equal(Game.MyFbId, g.data.GetProperty("facebook_id"));
		Assert.Equal(true, g.data.GetProperty("merge"));
		Assert.EndsWith(GameServer.FacebookGateway, g.main.GetComponent<RemoteManager>().url);
		Assert.Equal(new[] { Game.AliceId }, g.server.State.Users[Game.MyFbId].FriendIds);
		Assert.Equal("Test Player", g.user.Username);
		Assert.Equal(Game.AliceId, g.user.GetFriend(0).userId);
		// The random friends keep the server's order; index 1 is Bob, whose id the gift test also
		// gives Bob as SenderUid.
		Assert.Equal(new[] { "Alice", "Bob", "Carol" }, g.game.RandomFriends.Select(f => f.name));
		Assert.Equal("100000000000102", g.game.RandomFriends[1].id);
		Assert.Equal("Alice", g.game.GiftsRecived.Single().senderName);
		Assert.Equal("life", g.game.GiftsRecived[0].label);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void ConnectingFromTheStartUpPopupMergesTheAccountAndTheNextStartWithoutSessionInsistsOnIt()
	{
		using Game g = new Game();
		// Assert.Same further down proves the merge files this very server-side object under
		// MyFbId, not a copy of it.
		User mobile = g.Player(1);
		g.Boot(typeof(CheckFacebook), typeof(InitGameRemote), typeof(StartPopups));
		FacebookConnectionPopup connect = g.Shown<FacebookConnectionPopup>();
		// The popup can be dismissed on this first start; after the sessionless restart the same
		// check expects the close button hidden.
		Assert.True(Game.Child(connect, "closeBtn").activeSelf);
		Assert.Equal("[mobile_facebookc]", Game.Text(connect, "popupNameTextShadow"));

		g.OpenSession(false);
		g.Tap(connect, "connectBtn");
		Assert.Equal(Permissions, FacebookStandIn.LastPermissions);
		// GetProperty returns an object, hence the is true pattern, which is simply false for a
		// null or non-boolean value.
		Assert.True(Scene.Until(() => g.data.GetProperty("merge") is true));
		Assert.True(Scene.Until(() => g.main.GetComponent<StartPopups>() == null && g.main.GetComponent<SceneChange>() == null));
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Same(mobile, g.server.State.Users[Game.MyFbId]);
		Assert.Equal(Game.MyFbId, g.data.GetProperty("facebook_id"));
		Assert.EndsWith(GameServer.FacebookGateway, g.main.GetComponent<RemoteManager>().url);
		Assert.Equal(Game.AliceId, g.user.GetFriend(0).userId);
		Assert.Equal(3, g.game.RandomFriends.Count);
		Assert.Single(g.game.GiftsRecived);
		Assert.Null(g.Shown<FacebookConnectionPopup>());

		// The next start has no session: the connection popup comes without its close button.
		FacebookStandIn.CloseSession();
		// A restart of the game: the level-1 score of 1000 must survive it along with the merge.
		g.Start(true);
		g.Boot(typeof(CheckFacebook), typeof(InitGameRemote), typeof(StartPopups));
		Assert.Equal(1000, g.user.GetLevelScore(1));
		Assert.False(Game.Child(g.Shown<FacebookConnectionPopup>(), "closeBtn").activeSelf);
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void WithoutASessionTheBoardAndTheButtonsOfferTheConnectionAndAFailedLoginIsExplained()
	{
		using Game g = new Game();
		g.Player(1).Name = "Test Player";
		// No session is opened, so the player is alone on the board and the other slots offer the
		// connection instead.
		g.Boot(typeof(InitGameRemote));
		GameObject counter = g.GiftCounter();
		g.Tap(g.Node(1).gameObject);
		PreLevelPopup pre = g.Shown<PreLevelPopup>();
		Assert.Equal("Test", Game.Text(pre, "friend_1/headSlotText"));
		Assert.Equal("1,000", Game.Text(pre, "friend_1/scoreText"));
		Assert.Equal("[btn_fb_connect]", Game.Text(pre, "friend_2/headSlotText").Trim());
		Assert.Equal("6", Game.Text(pre, "friend_6/positionText"));
		Assert.False(Game.Child(pre, "friend_2/photoFrame").activeSelf);

		g.Tap(pre, "friend_2/facebookConnectBtn");
		FacebookConnectionPopup connect = g.Shown<FacebookConnectionPopup>();
		Assert.False(pre.gameObject.activeSelf);
		g.Tap(connect, "closeBtn");
		Assert.True(pre.gameObject.activeSelf);

		g.Tap(pre, "inviteAll");
		connect = g.Shown<FacebookConnectionPopup>();
		// Without a session inviteAll opens the connection popup and no dialog, so LastDialogType
		// stays null.
		Assert.Null(FacebookStandIn.LastDialogType);
		g.Tap(connect, "connectBtn");
		Assert.True(Scene.Until(() => g.Shown<InfoPopup>() != null));
		Assert.Equal("no Facebook on this machine", Game.Text(g.Shown<InfoPopup>(), "description"));
		Assert.False(FacebookStandIn.SessionOpen);
		g.Tap(g.Shown<InfoPopup>(), "closeBtn");
		Assert.True(pre.gameObject.activeSelf);

		g.Tap(pre, "exitBtn");
		g.Tap(counter);
		Assert.NotNull(g.Shown<FacebookConnectionPopup>());
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void FriendsScoresOnThePreLevelAndResultPopupsWithALifeAndInvitesToSend()
	{
		using Game g = new Game();
		g.Player(1);
		g.OpenSession();
		g.Run(Game.Social);
		g.Tap(g.Node(1).gameObject);
		PreLevelPopup pre = g.Shown<PreLevelPopup>();
		// Each row is position, head text and score text. Rows 3 and 5 are invites, which put the
		// friend's name in the score slot, so Alice appears both with her score and as an invite.
		string[][] board = { new[] { "1", "Alice", "5,000" }, new[] { "2", "Test", "1,000" }, new[] { "3", "[text_invite]", "Alice" }, new[] { "5", "[text_invite]", "Carol" } };
		AssertBoard(pre, board);
		Assert.True(Game.Child(pre, "friend_1/sentLifeBtn").activeSelf);
		Assert.False(Game.Child(pre, "friend_2/sentLifeBtn").activeSelf);
		Assert.False(Game.Child(pre, "friend_6").activeSelf);

		g.Tap(pre, "friend_1/sentLifeBtn");
		Assert.Equal(Game.AliceId, FacebookStandIn.LastDialogOptions["to"]);
		Assert.Contains("\"life\"", FacebookStandIn.LastDialogOptions["data"]);
		Assert.False(Game.Child(pre, "friend_1/sentLifeBtn").activeSelf);
		// An invite tapped while the session is lost sends nothing; the row invites again once it is back.
		FacebookStandIn.CloseSession();
		g.Tap(pre, "friend_4/inviteBtn");
		g.OpenSession();
		g.Tap(pre, "friend_4/inviteBtn");
		Assert.Equal("100000000000102", FacebookStandIn.LastDialogOptions["to"]);
		// An invite carries no data entry, unlike a gift, and only the tapped row's invite button
		// hides.
		Assert.False(FacebookStandIn.LastDialogOptions.ContainsKey("data"));
		Assert.False(Game.Child(pre, "friend_4/inviteBtn").activeSelf);
		Assert.True(Game.Child(pre, "friend_3/inviteBtn").activeSelf);
		g.Tap(pre, "inviteAll");
		// Three dialogs: the life, the invite made once the session was back, and inviteAll; the
		// invite tapped without a session added none.
		Assert.Equal(3, FacebookStandIn.DialogsShown);
		Assert.False(FacebookStandIn.LastDialogOptions.ContainsKey("to"));
		g.Tap(pre, "exitBtn");

		// The result popup after winning level 1, as the level shows it.
		new GameObject("-MainComponents");
		g.user.CurrentLevel = 1;
		GameObject result = g.popups.CreatePopup("Result_popup");
		result.GetComponent<ResultPopup>().resultData = new ResultData { result = true, stars = 2, goldWon = 20, currentLevelScore = 1000 };
		g.popups.ShowPopup(result);
		Scene.Frames(2);
		AssertBoard(result.GetComponent<ResultPopup>(), board);
		g.Tap(result, "inviteAll");
		Assert.Equal(4, FacebookStandIn.DialogsShown);
		Assert.Null(EngineHost.LastException);
	}

	/// <summary>
	/// Checks each given row against one board slot, where row[0] both names the slot and is its
	/// expected position text: {"3", "[text_invite]", "Alice"} reads friend_3/positionText,
	/// headSlotText and scoreText and expects "3", "[text_invite]" and "Alice". Slots not listed
	/// are not checked.
	/// </summary>
	static void AssertBoard(Component popup, string[][] rows)
	{
		foreach (string[] row in rows) {
			string slot = "friend_" + row[0] + "/";
			Assert.Equal(row, new[] { Game.Text(popup, slot + "positionText"), Game.Text(popup, slot + "headSlotText"), Game.Text(popup, slot + "scoreText") });
		}
	}

	[Fact]
	public void GiftsAreSentReceivedAndAcceptedWithTheirCooldowns()
	{
		using Game g = new Game();
		User me = g.Player();
		me.SetLives(4, 1e9);
		me.GiftTimes["shock"] = 1e9 - 600; // a shock gift was accepted ten minutes ago
		// Two paint gifts and one shock gift wait on the server; the Deleted ids checked below
		// join a request id and MyFbId with an underscore.
		g.server.State.AppRequests.AddRange(new[] {
			new AppRequest { Id = "900000000000002", GiftName = "paint", TargetUid = Game.MyFbId, SenderName = "Alice Friend", SenderUid = Game.AliceId },
			new AppRequest { Id = "900000000000003", GiftName = "paint", TargetUid = Game.MyFbId, SenderName = "Bob", SenderUid = "100000000000102" },
			new AppRequest { Id = "900000000000004", GiftName = "shock", TargetUid = Game.MyFbId, SenderName = "Carol", SenderUid = "100000000000103" } });
		EngineHost.Step(1000f); // the game has run a while before it (re)loads its data
		g.OpenSession();
		g.Run(Game.Social);
		GameObject counter = g.GiftCounter();
		// The counter starts at 4 and ends at 3, the same as the three labels left in GiftsRecived
		// by then.
		Assert.Equal("4", Game.Text(counter, "value"));

		g.Tap(counter);
		GiftPopup gifts = g.Shown<GiftPopup>();
		g.Tap(gifts, "sendLife");
		Assert.Equal("apprequests", FacebookStandIn.LastDialogType);
		Assert.Contains("\"gift\":\"life\"", FacebookStandIn.LastDialogOptions["data"]);
		Assert.False(FacebookStandIn.LastDialogOptions.ContainsKey("to"));

		g.Tap(gifts, "receivedBtn");
		Assert.False(Game.Child(gifts, "sendLife").activeSelf);
		Assert.True(Game.Child(gifts, "arrowDown").activeSelf);
		g.Tap(gifts, "message_1/greenButton");
		Assert.Equal(5, g.game.lives);
		Assert.Equal("[btn_sendBack]", Game.Text(gifts, "message_1/btnText"));
		g.Tap(gifts, "message_2/greenButton");
		Assert.Equal(1, g.game.getItem("paint").quantity);
		Assert.Equal(new[] { "900000000000001_" + Game.MyFbId, "900000000000002_" + Game.MyFbId }, FacebookStandIn.Deleted);
		// Bob's paint waits for the paint cooldown (2 h) that has just started; the accepted rows offer a gift back.
		Assert.StartsWith("Time: 01h:59m:5", Game.Text(gifts, "message_3/timeText"));
		g.Tap(gifts, "message_3/greenButton");
		Assert.Equal(1, g.game.getItem("paint").quantity);

		g.Tap(gifts, "arrowDown");
		Assert.Equal("Carol", gifts.messageSlots[2].GetComponent<GiftMessageSlot>().senderName);
		// After scrolling one row, slot 3 holds Carol's shock; the ten minutes between this timer
		// and Bob's paint timer match the shock gift accepted 600 s before 1e9.
		Assert.StartsWith("Time: 01h:49m:5", Game.Text(gifts, "message_3/timeText"));
		g.Tap(gifts, "message_1/greenButton");
		// The scroll moved Alice's accepted paint into slot 1, whose green button now sends a
		// paint back to her.
		Assert.Equal(Game.AliceId, FacebookStandIn.LastDialogOptions["to"]);
		Assert.Contains("\"paint\"", FacebookStandIn.LastDialogOptions["data"]);
		Assert.Equal(new[] { "life", "paint", "shock" }, g.game.GiftsRecived.Select(r => r.label));
		Assert.Equal("3", Game.Text(counter, "value"));
		// The server records the accepted paint and its cooldown in its own time, so this waits
		// instead of asserting at once.
		Assert.True(Scene.Until(() => g.Account.Item("paint") == 1 && g.Account.GiftTimes.ContainsKey("paint")));
		Assert.Equal(5, g.Account.Lives(1e9, 1800));
		Assert.Equal(new[] { "900000000000003", "900000000000004" }, g.server.State.AppRequests.Select(r => r.Id));
		Assert.Null(EngineHost.LastException);
	}
}
