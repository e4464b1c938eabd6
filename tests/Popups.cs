// Test helper for the shop and social tests: a client against stubs/Server, the popup prefabs in the PopupManager's
// inspector list (children named as the code finds them, inspector fields set: ui.txt Appendix A), the start-up
// tasks run by the TaskManager, and taps that go through ButtonManager (a touch also makes the mouse messages).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// Holds one client and its server for a test; disposing it disposes the server.
/// </summary>
public sealed class Game : IDisposable
{
	public const string MyFbId = "100000000000001", AliceId = "100000000000101", Prefix = BubbleConsts.ANDROID_PRODUCT_EXTENSION + ".";
	/// <summary>
	/// Task lists for Run and Queue, in run order; Login is the first two of Social's six tasks,
	/// and Boot always runs Login first.
	/// </summary>
	public static readonly Type[] Login = { typeof(APIConfigRemote), typeof(CheckUserRemote) };
	public static readonly Type[] Social = { typeof(APIConfigRemote), typeof(CheckUserRemote), typeof(CheckFacebook),
		typeof(UpdateRandomFriends), typeof(CheckGifts), typeof(InitGameRemote) };

	public readonly BubblesServer.GameServer server = new BubblesServer.GameServer(0);
	public GameObject main, prefabs, loader;
	public PopupManager popups;
	public UserModel user;
	public GameModel game;
	public ConfigModel config;
	public PersistentData data;
	/// <summary>
	/// Messages of every ConnectionProblemEvent, added by the handler each Start registers; a
	/// second start does not clear them.
	/// </summary>
	public readonly List<string> problems = new List<string>();
	/// <summary>
	/// Decides which children Make makes touchable. buttons gives a Button to names ending in Btn,
	/// Btn2 or Button, or starting with slot_ and a digit, arrow, powerUp_ or powerUpSlot_ and a
	/// digit, send and a capital, or padLock_, and to getLive exactly. touchable gives a
	/// BoxCollider to names starting with button and a space, and to inviteAll or swipe exactly.
	/// </summary>
	static readonly Regex buttons = new Regex(@"Btn2?$|Button$|^(slot_\d|arrow|powerUp(Slot)?_\d|send[A-Z]|padLock_|getLive$)"), touchable = new Regex(@"^(button |inviteAll$|swipe$)");
	/// <summary>
	/// Counts the touchable children placed since the last Start.
	/// </summary>
	int places;

	public Game()
	{
		// The server's clock returns a fixed value, so server time does not pass.
		server.State.Clock = () => 1e9;
		FacebookStandIn.Reset();
		GoogleIABStandIn.Reset();
		Start(false);
	}

	public void Dispose() { server.Dispose(); }

	// The app starts (again) on this device: a fresh engine, main object and static caches; the saved data stays on
	// a second start, the server keeps its state.
	public void Start(bool again)
	{
		// A second start passes the persistent data path, so the saved data stays; the first start
		// passes null.
		main = UIScene.Main(again ? EngineHost.PersistentDataPath : null);
		// Static state outlives the main object, so the AMF headers, the purchased items and
		// ManagePayments' non-public consumedProductsCache are cleared; the reflection lookup
		// fails if that field is not found.
		Amf.AMFRequest.ClearGlobalHeaders();
		CheckPayments.purchasedItems = null;
		typeof(ManagePayments).GetField("consumedProductsCache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// Requests made through WWW are pointed at this server's base address.
		WWW.BaseAddress = server.BaseAddress;
		popups = main.GetComponent<PopupManager>();
		Scene.Models(main, out user, out game, out config);
		data = main.GetComponent<PersistentData>();
		main.GetComponent<EventManager>().AddHandler("ConnectionProblemEvent", e => problems.Add(((ConnectionProblemEvent)e).messageToSend));
		// Screen places restart from the first spot for the new engine.
		places = 0;
		// Objects under an inactive holder are inactive in the hierarchy, so their components do
		// not Awake while they sit there; DontDestroyOnLoad keeps the holder over scene loads.
		prefabs = new GameObject("prefabs");
		prefabs.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(prefabs);
		// BuildPopups comes last, because it needs popups to list each prefab and the holder to
		// put it under.
		BuildPopups();
	}

	// ---- server side
	public BubblesServer.User Account { get { lock (server.State) return server.State.FindByDevice(EngineHost.DeviceUniqueIdentifier); } }

	// The account this device had before the test (createUser gives it back), with levels won.
	public BubblesServer.User Player(params int[] levelsWon)
	{
		// A new server user with no Facebook id, bound to this device. Each level won gets 1000
		// times its number as score and two stars, so Player(1, 3) scores 1000 and 3000.
		BubblesServer.User u = server.State.AddUser(null);
		u.DeviceCode = EngineHost.DeviceUniqueIdentifier;
		foreach (int level in levelsWon) { u.Scores[level] = 1000 * level; u.Stars[level] = 2; }
		return u;
	}

	// A Facebook account for this player, whose friend Alice plays too: its session is open, or a login opens it.
	public void OpenSession(bool open = true)
	{
		// The friend account gets its Facebook id, a level 1 score of 5000 and three stars.
		BubblesServer.User alice = server.State.AddUser(AliceId);
		alice.FacebookId = AliceId;
		alice.Name = "Alice Friend";
		alice.Scores[1] = 5000;
		alice.Stars[1] = 3;
		FacebookMeResult me = new FacebookMeResult { id = MyFbId, name = "Test Player" };
		// The Graph API friends request answers with the friend's id only.
		Dictionary<string, object> graph = new Dictionary<string, object> { { "me/friends?fields=id", "{\"data\":[{\"id\":\"" + AliceId + "\"}]}" } };
		// With open, the session starts already open; otherwise a later login is allowed to open
		// it with the same token and graph.
		if (open) FacebookStandIn.OpenSession("token-1", me, graph);
		else FacebookStandIn.AllowLogin("token-1", me, graph);
	}

	// ---- client side
	// Runs these start-up tasks as Bootstrap does (in this order, one after another) until each has removed itself.
	public void Run(params Type[] tasks)
	{
		// Each task removes its component when done, so the wait is for every added component to
		// compare equal to null, as destroyed Unity objects do; if Scene.Until returns false, the
		// assert fails with this message.
		List<Component> added = Queue(tasks);
		Assert.True(Scene.Until(() => added.TrueForAll(c => c == null)), "start-up tasks did not end");
		Scene.Frames(1);
	}

	// The config and the user's sign-in, then these tasks.
	public void Boot(params Type[] more)
	{
		// Login's tasks come first, then the extra ones, all in one Run.
		List<Type> all = new List<Type>(Login);
		all.AddRange(more);
		Run(all.ToArray());
	}

	// Queues and starts the tasks without waiting (a task may wait for the player).
	public List<Component> Queue(params Type[] tasks)
	{
		TaskManager manager = main.GetComponent<TaskManager>();
		List<Component> added = new List<Component>();
		for (int i = 0; i < tasks.Length; i++) {
			// The cast throws for a type that is not an ITask, after its component has already
			// been added.
			added.Add(main.AddComponent(tasks[i]));
			manager.AddTask((ITask)added[i], i, -1);
		}
		// Tasks start only once all are queued, and Queue returns at once, so the caller can tap
		// while a task waits for the player.
		manager.StartTasks();
		return added;
	}

	// The gift counter of the HUD (GiftHUDSetup on its button).
	public GameObject GiftCounter()
	{
		// The component goes on giftHudButton and writes through a TextSetter on its value child;
		// one frame lets it start before the counter is used.
		GameObject hud = Make("HUD", "giftHudButton/value", null);
		GiftHUDSetup counter = Child(hud, "giftHudButton").AddComponent<GiftHUDSetup>();
		counter.giftValue = Child(hud, "giftHudButton/value").AddComponent<GarraVel.TextSetter>();
		Scene.Frames(1);
		return counter.gameObject;
	}

	// A finger down and up on the object: ButtonManager turns it into onTapEnd, the engine into OnMouseDown/Up.
	public void Tap(GameObject target)
	{
		// A hidden target fails here with its name, instead of a tap that hits nothing.
		Assert.True(target.activeInHierarchy, target.name + " is not shown");
		UIScene.Tap(target);
	}

	public void Tap(Component popup, string path) { Tap(Child(popup, path)); }
	public void Tap(GameObject popup, string path) { Tap(Child(popup, path)); }

	// A level node of the map (MapLevelSetup); its own Button sits in the middle of the screen.
	public MapLevelSetup Node(int level, Transform map = null)
	{
		// Make returns the node active, so it is switched off while MapLevelSetup is added; Unity
		// delays Awake on an inactive object, so level and starPrototype are set when Awake runs
		// on reactivation.
		GameObject n = Make("Level " + level, "levelId,stars,activeAnimation,icon,photoFrame/getLive,photoFrame/name,photoFrame/photo,photoFrame/blank", map, typeof(Button));
		n.SetActive(false);
		Child(n, "activeAnimation").AddComponent<Animation>();
		Child(n, "photoFrame/name").AddComponent<GarraVel.TextSetter>();
		MapLevelSetup node = n.AddComponent<MapLevelSetup>();
		node.level = level;
		node.starPrototype = Child(n, "icon");
		n.SetActive(true);
		return node;
	}

	// The spinner a shop shows while it waits for the store or the server.
	public static bool Busy(Component popup) { return popup.transform.Find("loader(Clone)") != null; }

	// The popup shown now, if it is a T.
	public T Shown<T>() where T : Component { return main.GetComponentInChildren<T>(); }

	/// <summary>
	/// Transform.Find returns null when a path finds nothing, so these throw a
	/// NullReferenceException instead of returning null.
	/// </summary>
	public static GameObject Child(Component o, string path) { return o.transform.Find(path).gameObject; }
	public static GameObject Child(GameObject o, string path) { return o.transform.Find(path).gameObject; }
	public static string Text(Component o, string path) { return o.transform.Find(path).GetComponent<TextMesh>().text; }
	public static string Text(GameObject o, string path) { return Text(o.transform, path); }

	// ---- prefabs
	// Children from comma-separated paths, each with a renderer and a text; buttons get a Button, other touchable
	// objects a BoxCollider, each at its own place on the screen. A prefab sits under the inactive holder.
	public GameObject Make(string name, string paths, Transform parent, params Type[] components)
	{
		// The root stays inactive while parts and components are added, so no component wakes on a
		// half-built tree.
		GameObject root = Scene.Build(name, paths.Split(','));
		root.SetActive(false);
		// Every child but the root gets a renderer and a text mesh; only those matching buttons or
		// touchable also get a screen place.
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) {
			if (t == root.transform) continue;
			t.gameObject.AddComponent<MeshRenderer>();
			t.gameObject.AddComponent<TextMesh>();
			if (buttons.IsMatch(t.name)) t.gameObject.AddComponent<Button>();
			else if (touchable.IsMatch(t.name)) t.gameObject.AddComponent<BoxCollider>();
			else continue;
			// Ten places a row, two units apart: x runs from -9 to 9 and y rises from -19, so
			// place 13 sits at (-3, -17).
			t.position = new Vector3(places % 10 * 2 - 9, places / 10 * 2 - 19, 0);
			places++;
		}
		foreach (Type type in components) root.AddComponent(type);
		// Under the inactive holder, a prefab stays inactive in the hierarchy even after
		// SetActive(true).
		root.transform.parent = parent;
		root.SetActive(true);
		return root;
	}

	public GameObject Prefab(string name, string paths, params Type[] components)
	{
		GameObject p = Make(name, paths, prefabs.transform, components);
		// The popup manager finds the prefab by this name in its list.
		popups.popups.Add(new NamePrefabPair { name = name, prefab = p });
		return p;
	}

	static string Each(int count, string format)
	{
		string[] all = new string[count];
		// Each # becomes the 1-based index, so Each(2, "slot_#/priceText") gives
		// slot_1/priceText,slot_2/priceText; every # in the format is replaced, which FriendRows
		// relies on.
		for (int i = 0; i < count; i++) all[i] = format.Replace("#", (i + 1).ToString());
		return string.Join(",", all);
	}

	static TextMesh Mesh(GameObject o, string path) { return o.transform.Find(path).GetComponent<TextMesh>(); }

	/// <summary>
	/// Uses loader, which BuildPopups builds before any popup.
	/// </summary>
	void Spinner(GameObject popup) { popup.AddComponent<SpinnerLoader>().loaderPrefab = loader; }

	void Shop(string name, Type type, int offers, string amount)
	{
		// Each offer is a slot_N child with a check mark, a price and an amount text, and slot_N
		// matches buttons, so every slot is tappable.
		GameObject p = Prefab(name, "buyBtn,closeBtn,popupNameText,popupNameTextShadow," + Each(offers, "slot_#/greenCheckmark,slot_#/priceText,slot_#/" + amount), type);
		BuyPopup shop = p.GetComponent<BuyPopup>();
		shop.offerNumber = offers;
		shop._currentSlot = Child(p, "slot_1");
		// Only the lives shop gets a disable shader.
		if (shop is BuyLivesPopup) ((BuyLivesPopup)shop).disableShader = Shader.Find("disabled");
		Spinner(p);
	}

	FriendSlot[] Friends(GameObject popup)
	{
		// The popup must already hold friend_1 to friend_6 with these children, as Each(6,
		// FriendRows) makes them; Child throws if one is absent.
		FriendSlot[] slots = new FriendSlot[6];
		for (int i = 0; i < 6; i++) {
			FriendSlot s = slots[i] = Child(popup, "friend_" + (i + 1)).AddComponent<FriendSlot>();
			s.photoFrame = Child(s, "photoFrame");
			s.defaultAvatar = Child(s, "defaultAvatar");
			s.inviteBtn = Child(s, "inviteBtn");
			s.sentLifeBtn = Child(s, "sentLifeBtn");
			s.facebookConnectBtn = Child(s, "facebookConnectBtn");
		}
		return slots;
	}

	const string FriendRows = "friend_#/positionText,friend_#/scoreText,friend_#/headSlotText,friend_#/photoFrame,friend_#/defaultAvatar,friend_#/inviteBtn,friend_#/sentLifeBtn,friend_#/facebookConnectBtn";

	void BuildPopups()
	{
		// Built first under the holder but not listed as a popup; Spinner and the unlock popup
		// both use it.
		loader = Make("loader", "Squirell_Animation,loaderText", prefabs.transform);
		Child(loader, "Squirell_Animation").AddComponent<Animation>();

		GameObject p = Prefab("Info_popup", "closeBtn,title,description", typeof(InfoPopup));
		p.GetComponent<InfoPopup>().titleText = Mesh(p, "title");
		p.GetComponent<InfoPopup>().descriptionText = Mesh(p, "description");

		// Coins and cash shops have five offers showing cashText; lives have four showing
		// titleText.
		Shop("BuyCoins_popup", typeof(BuyCoinsPopup), 5, "cashText");
		Shop("BuyCash_popup", typeof(BuyCashPopup), 5, "cashText");
		Shop("BuyLives_popup", typeof(BuyLivesPopup), 4, "titleText");

		p = Prefab("BuyBooster_popup", "buyBtn/idle/buttonText,buyBtn/end/buttonText,closeBtn,boosterIcon,popupNameText,popupNameTextShadow,boosterPrizeText,boosterNameText,boosterDescriptionText",
			typeof(AudioSource), typeof(BuyBoosterPopup));
		Child(p, "boosterIcon").AddComponent<TPHelper>();
		Child(p, "boosterIcon").AddComponent<SingleSprite>();
		Spinner(p);

		Prefab("AddItemInfo_popup", "closeBtn,showBtn/idle/buttonText,showBtn/end/buttonText,popupNameText,popupNameTextShadow,descriptionText", typeof(AddItemInfoPopup));

		p = Prefab("DailyBonus_popup", "collectBtn/idle/bonusText,collectBtn/idle/buttonText,collectBtn/end/bonusText,collectBtn/end/buttonText,buyBtn/idle,buyBtn/end,"
			+ "permanentBonusValue,permanentBonusText,permanentIcon,cash,cashText,freeBonusValue,freeBonusText,popupNameText,popupNameTextShadow,"
			+ Each(5, "dayValue_#,day_#/day_number,day_#/day_reward_day,day_#/day_reward_coin"), typeof(DailyBonusPopup));
		p.GetComponent<DailyBonusPopup>().disableShader = Shader.Find("disabled");

		// Made with no component type, so the spinner goes on first and FacebookConnectionPopup is
		// added after it, wired to the children.
		p = Prefab("Facebook_Connection_popup", "closeBtn,connectBtn,popupNameTextShadow,title,connectWith,facebook,connectText");
		Spinner(p);
		FacebookConnectionPopup connect = p.AddComponent<FacebookConnectionPopup>();
		connect._facebookConectText = Mesh(p, "title");
		connect._connectWithText = Mesh(p, "connectWith");
		connect._facebookText = Mesh(p, "facebook");
		connect.connectText = Child(p, "connectText").AddComponent<GarraVel.TextSetter>();

		// Five powerUp_N entries with idle and end price texts, three powerUpSlot_N quantities and
		// six friend rows; powerUp_N and powerUpSlot_N get Buttons from the buttons pattern.
		p = Prefab("PreLevel_popup", "tutBooster/1/text,tutPlay/1/text,exitBtn,playBtn/idle/buttonText,playBtn/end/buttonText,inviteAll/idle/headSlotText,inviteAll/end/headSlotText,"
			+ "levelTxt,levelTxtShadow,levelNumberTxt,levelNumberTxtShadow,topScoreTxt,popupDescription," + Each(5, "powerUp_#/idle/powerUpPrice,powerUp_#/end/powerUpPrice,")
			+ Each(3, "powerUpSlot_#/powerUpQuantity") + "," + Each(6, FriendRows), typeof(AudioSource));
		Child(p, "inviteAll").AddComponent<InviteAllButton>();
		Child(p, "playBtn").AddComponent<PreLevelPowerupsRemote>();
		Child(p, "playBtn").AddComponent<RemoveItemRemote>();
		PreLevelPopup pre = p.AddComponent<PreLevelPopup>();
		pre._tutorialBooster = Child(p, "tutBooster");
		pre._tutorialClickToPlay = Child(p, "tutPlay");
		pre.exitBtn = Child(p, "exitBtn");
		pre.playBtn = Child(p, "playBtn");
		pre.inviteAll = Child(p, "inviteAll");
		pre.levelTxt = Mesh(p, "levelTxt");
		pre.levelTxtShadow = Mesh(p, "levelTxtShadow");
		pre.levelNumberTxt = Mesh(p, "levelNumberTxt");
		pre.levelNumberTxtShadow = Mesh(p, "levelNumberTxtShadow");
		pre.topScoreTxt = Mesh(p, "topScoreTxt");
		pre.popupDescription = Mesh(p, "popupDescription");
		// Children count from 1 but slot graph names from 0: powerUp_1 uses slot_powerUp0.
		pre.powerUpArray = new PowerUp[5];
		for (int i = 0; i < 5; i++) {
			GameObject o = Child(p, "powerUp_" + (i + 1));
			o.AddComponent<HUDTooltip>();
			pre.powerUpArray[i] = o.AddComponent<PowerUp>();
			pre.powerUpArray[i].grayShader = Shader.Find("gray");
			pre.powerUpArray[i].powerUpSlotGraphName = "slot_powerUp" + i;
		}
		pre.powerUpSlotArray = new PowerUpSlot[3];
		for (int i = 0; i < 3; i++) {
			GameObject o = Child(p, "powerUpSlot_" + (i + 1));
			// Each slot starts with the slot_empty texture.
			o.AddComponent<TPMeshTexture>().texture = "slot_empty";
			o.AddComponent<TPHelper>();
			pre.powerUpSlotArray[i] = o.AddComponent<PowerUpSlot>();
		}
		pre.friendSlotArray = Friends(p);

		p = Prefab("Result_popup", "exitBtn,mainBtn/idle/buttonText,mainBtn/end/buttonText,inviteAll/idle/headSlotText,inviteAll/end/headSlotText,star_1,star_2,star_3,"
			+ "levelSuccesBar/levelResultText,levelSuccesBar/scoreText,levelSuccesBar/scoreValue,levelSuccesBar/coinsText,levelSuccesBar/coinsValue,"
			+ "levelFailBar/barFailText,levelFailBar/failDescriptionText,failImage,succesImage,headTxt,headTxtShadow,levelNumberTxt,levelNumberTxtShadow,topScoreTxt," + Each(6, FriendRows),
			typeof(AudioSource));
		// inviteAll already has a BoxCollider from Make; InviteAllButton goes on it here, as in
		// the pre-level popup.
		Child(p, "inviteAll").AddComponent<InviteAllButton>();
		ResultPopup result = p.AddComponent<ResultPopup>();
		result.failImage = Child(p, "failImage");
		result.succesImage = Child(p, "succesImage");
		result.failBar = Child(p, "levelFailBar");
		result.inviteAll = Child(p, "inviteAll");
		result.exitBtn = Child(p, "exitBtn");
		result.mainBtn = Child(p, "mainBtn");
		result.headTxt = Mesh(p, "headTxt");
		result.headTxtShadow = Mesh(p, "headTxtShadow");
		result.levelNumberTxt = Mesh(p, "levelNumberTxt");
		result.levelNumberTxtShadow = Mesh(p, "levelNumberTxtShadow");
		result.topScoreTxt = Mesh(p, "topScoreTxt");
		result.friendSlotArray = Friends(p);

		p = Prefab("UnlockArea_popup", "exitBtn,buyAllBtn,description,title,titleShadow,price,"
			+ Each(3, "invite_#/enabled mark,invite_#/button invite,invite_#/button buy/buy_button_text,invite_#/_inviteText"), typeof(PurchaseValueRemote));
		UnlockAreaPopup area = p.AddComponent<UnlockAreaPopup>();
		area.exitBtn = Child(p, "exitBtn");
		area.buyAllBtn = Child(p, "buyAllBtn");
		area.description = Mesh(p, "description");
		area._title = Mesh(p, "title");
		area._titleShadow = Mesh(p, "titleShadow");
		area._priceText = Mesh(p, "price");
		// Shares the one loader built at the top of BuildPopups.
		area.loaderPrefab = loader;
		area.disabledButtonShader = Shader.Find("disabled");
		area._invite_Slots = new GameObject[3];
		// The names button invite and button buy match touchable, so Make gave them BoxColliders;
		// both buttons point back to this popup.
		for (int i = 0; i < 3; i++) {
			area._invite_Slots[i] = Child(p, "invite_" + (i + 1));
			Child(area._invite_Slots[i], "button invite").AddComponent<InviteButton>()._unlockPopup = area;
			Child(area._invite_Slots[i], "button buy").AddComponent<UnlockSingleAreaSlot>()._unlockPopup = area;
		}

		p = Prefab("Gift_popup", "closeBtn,giftBtn/press,giftBtn/unpress,receivedBtn/press,receivedBtn/unpress,liveGift,paintBubbleGift,shockBubbleGift,arrowUp,arrowDown,"
			+ "sendLife,sendPaint,sendShock,swipe," + Each(3, "message_#/greenButton/idle,message_#/greenButton/end,message_#/photoFrame,message_#/giftFrame,message_#/btnText,message_#/messageText,message_#/messageHead,message_#/timeText"));
		GiftPopup gifts = p.AddComponent<GiftPopup>();
		gifts.arrowUp = Child(p, "arrowUp");
		gifts.arrowDown = Child(p, "arrowDown");
		gifts.SwileBollider = Child(p, "swipe");
		// swipe has a BoxCollider from Make, and GiftSwipe on it reports to the popup.
		gifts.SwileBollider.AddComponent<GiftSwipe>()._popup = gifts;
		string[] names = { "life", "paint", "shock" };
		gifts.sendGiftButton = new Button[3];
		gifts.messageSlots = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			// The name is send plus the capitalised gift, so life gives sendLife. That matches
			// send[A-Z], so Make already gave it the Button read here; without it GetComponent
			// would return null.
			gifts.sendGiftButton[i] = Child(p, "send" + char.ToUpper(names[i][0]) + names[i].Substring(1)).GetComponent<Button>();
			gifts.sendGiftButton[i].gameObject.AddComponent<SendGiftButton>().giftName = names[i];
			GameObject row = gifts.messageSlots[i] = Child(p, "message_" + (i + 1));
			Child(row, "giftFrame").AddComponent<TPMeshTexture>();
			// Each row's greenButton carries AcceptGiftRemote, and the slot's fields point at that
			// row's own children.
			Child(row, "greenButton").AddComponent<AcceptGiftRemote>();
			GiftMessageSlot slot = row.AddComponent<GiftMessageSlot>();
			slot.greenButton = Child(row, "greenButton");
			slot.photoFrame = Child(row, "photoFrame");
			slot.giftFrame = Child(row, "giftFrame");
			slot.btnText = Mesh(row, "btnText");
			slot.messageText = Mesh(row, "messageText");
			slot.messageHead = Mesh(row, "messageHead");
			slot.timeText = Mesh(row, "timeText");
			slot.grayShader = Shader.Find("gray");
		}
	}
}
