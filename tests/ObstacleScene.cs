// Test helper for the obstacle, special and booster tests, on top of LevelScene: the prefabs of the
// obstacles and shot specials with their inspector fields (gameplay.txt 2.3), type numbers as the
// server's data.json uses them, the objects they look up, the lose popup, a game server, and shots
// aimed at grid cells.
using System;
using System.Collections.Generic;
using System.Linq;
using BubblesEngine;
using BubblesServer;
using UnityEngine;
using Xunit;

public static class ObstacleScene
{
	public const int Bomb = 27, Hive = 32, Frog = 25, Fungus = 36, Rotator = 29, Mystery = 37 /* and 38 */, Nest = 41, BigCage = 30;
	public const int Lava = 11, Meteor = 12, Paint = 13, Onion = 14, Shock = 15, Acorn = 43;

	// A bubble prefab under the scene's prefab holder; placed ones go into the loader's list.
	public static T Prefab<T>(LevelScene s, string name, int type, bool placed = true) where T : Bubble
	{
		T bubble = s.Prefab<T>(name, type);
		if (placed) s.loader.bubbles = s.loader.bubbles.Concat(new Bubble[] { bubble }).ToArray();
		return bubble;
	}

	public static Bubble Colour(LevelScene s, int type)
	{
		return s.controler.standardBalls[type - 1].GetComponent<Bubble>();
	}

	static GameObject Part(Bubble b, string name, params Type[] components)
	{
		return LevelScene.Child(b.gameObject, name, components);
	}

	// Every obstacle of the layout format, colours that ice, fungus and snails may take, the
	// shared decorations, the hawk and the lose popup. Use as LevelScene.Load's scene step.
	public static void Obstacles(LevelScene s)
	{
		for (int t = 1; t <= 5; t++) Colour(s, t).canBeInfected = true;
		BubbleBomb bomb = Prefab<BubbleBomb>(s, "bomb", Bomb);
		bomb.counterLabel = Part(bomb, "counter", typeof(TextMesh)).GetComponent<TextMesh>();
		bomb.bubbleAnimation = Part(bomb, "bird", typeof(Animation));
		BubbleBeehive hive = Prefab<BubbleBeehive>(s, "hive", Hive);
		hive.armedGraphics = Part(hive, "armed");
		hive.disarmedGraphcs = Part(hive, "stone");
		hive.bubbleBeezContainers = new[] { Part(hive, "beez") };
		hive.beezContainer = new[] { Part(hive, "bee0", typeof(BeezMovement)), Part(hive, "bee1", typeof(BeezMovement)) };
		BubbleFrog frog = Prefab<BubbleFrog>(s, "frog", Frog);
		frog.counterLabel = Part(frog, "counter", typeof(TextMesh)).GetComponent<TextMesh>();
		frog.decoration = Part(frog, "tongue");
		Prefab<BubbleInfected>(s, "fungus", Fungus).disarmedDecoration = LevelScene.Child(s.prefabs, "x");
		Prefab<BubbleRotate>(s, "rotator", Rotator);
		for (int i = 0; i < 2; i++) {
			BubbleMystery mystery = Prefab<BubbleMystery>(s, "mystery" + i, Mystery + i);
			mystery.questionMark = Part(mystery, "?");
			mystery.rewards = new[] { new PrefabProbabilityPair { prefab = Colour(s, 4).gameObject, probability = new[] { 0f, 1f },
				type = i == 0 ? MysteryType.MysterySpawnBubble : MysteryType.MysteryBonusShootRandomBubbles } };
		}
		BubbleSpider nest = Prefab<BubbleSpider>(s, "nest", Nest);
		nest.decoration = Part(nest, "web");
		Prefab<CageBig>(s, "bigCage", BigCage).bubbleAnimation = LevelScene.Child(s.prefabs, "open", typeof(Animation));
		BubbleSnail snail = (BubbleSnail)s.loader.bubbles.First(b => b is BubbleSnail);
		snail.slimeDecorationPrefab = LevelScene.Child(s.prefabs, "slime");
		s.loader.lockBubbles = new BubbleLock[6];
		s.loader.spawnBubbles = new BubbleSpawn[6];
		for (int t = 1; t <= 5; t++) {
			BubbleLock lockBubble = Prefab<BubbleLock>(s, "lock" + t, t, false);
			lockBubble.canMatchByTypeWithOtherBubbles = true;
			lockBubble.decoration = Part(lockBubble, "chain");
			s.loader.lockBubbles[t] = lockBubble;
			BubbleSpawn spawn = Prefab<BubbleSpawn>(s, "spawn" + t, t, false);
			spawn.canMatchByTypeWithOtherBubbles = true;
			spawn.customDecoration = Part(spawn, "nest");
			s.loader.spawnBubbles[t] = spawn;
		}
		SharedPrefabs shared = new GameObject("SharedPrefabs").AddComponent<SharedPrefabs>();
		shared.HalfInfectedBubbleDecorationPrefab = LevelScene.Child(s.prefabs, "half");
		shared.FullInfectedBubbleDecorationPrefab = LevelScene.Child(s.prefabs, "full");

		// The spiders left and right of the shooter, and the puff of a stolen bubble.
		s.controler._spiderPositions = new Transform[2];
		for (int i = 0; i < 2; i++) {
			GameObject spider = new GameObject("spider" + i, typeof(Animation), typeof(SpiderAnimControl));
			spider.transform.position = new Vector3(2 + 6.5f * i, -6, 0);
			LevelScene.Child(spider, "spiderAnchor");
			s.controler._spiderPositions[i] = spider.transform;
		}
		s.controler.NestDestroyFX = LevelScene.Child(s.prefabs, "puff");

		GameObject hawk = new GameObject("Hawk_2", typeof(Animation), typeof(HawkController));
		LevelScene.Child(hawk, "Bird");
		LosePopup(s);
	}

	// The lose popup prefab as LosePopup finds its parts.
	public static void LosePopup(LevelScene s)
	{
		GameObject p = s.Popup("Lose_popup", "exitBtn/idle/exitButtonText", "exitBtn/end/exitButtonText", "playAgainBtn/idle/playAgainText",
			"playAgainBtn/idle/price", "playAgainBtn/end/playAgainText", "playAgainBtn/end/price", "description");
		LosePopup lose = p.AddComponent<LosePopup>();
		p.AddComponent<AudioSource>();
		LevelScene.Path(p, "background").AddComponent<TPHelper>();
		lose.exitBtn = LevelScene.Button(p, "exitBtn", 0);
		lose.playAgainBtn = LevelScene.Button(p, "playAgainBtn", 2);
		lose.description = LevelScene.Path(p, "description").GetComponent<TextMesh>();
	}

	// The shot specials behind the booster buttons (paint, shock, lava, acorn, meteor in
	// specialBalls) and the frenzy onion; after Obstacles, whose types the blasts drop or disarm.
	public static void Specials(LevelScene s)
	{
		BubbleColor paint = Prefab<BubbleColor>(s, "paint", Paint, false);
		paint.bubblesToExchangeSpawn = s.controler.standardBalls.Select(b => b.GetComponent<Bubble>()).ToArray();
		BubbleShock shock = Prefab<BubbleShock>(s, "shock", Shock, false);
		BubbleChestNut lava = Prefab<BubbleChestNut>(s, "lava", Lava, false);
		lava.decoration = Part(lava, "shell", typeof(MeshRenderer));
		BubbleAcorn acorn = Prefab<BubbleAcorn>(s, "acorn", Acorn, false);
		BubbleMeteor meteor = Prefab<BubbleMeteor>(s, "meteor", Meteor, false);
		meteor.gameObject.AddComponent<ParticleEmitter>();
		BubbleOnion onion = Prefab<BubbleOnion>(s, "onion", Onion, false);
		foreach (BubbleSpecial special in new BubbleSpecial[] { shock, lava, acorn, onion }) {
			special.manualCollectReward = 100;
			special.typesToDrop = s.loader.bubbles.Where(b => b is CageSmall || b is CageBig).ToArray();
			special.typesToDisarm = s.loader.bubbles.Where(b => b is BubbleBomb || b is BubbleBeehive || b is BubbleInfected).ToArray();
		}
		s.controler.specialBalls = new[] { paint.gameObject, shock.gameObject, lava.gameObject, acorn.gameObject, meteor.gameObject };
		s.level.gebrilCharacter.GetComponent<FrenzyModeController>().onionBubble = onion.gameObject;
	}

	// Each booster button's purchase components, woken after the scene (they look up
	// "-MainComponents"), and its item at the data file's price.
	public static void Boosters(LevelScene s)
	{
		List<BaseData> items = new List<BaseData>();
		for (int i = 0; s.game.getItem(i) != null; i++) items.Add(s.game.getItem(i));
		GameObject[] buttons = { s.controler.paintButton, s.controler.shockButton, s.controler.lavaButton, null, s.controler.meteorButton };
		string[] names = { "paint", "shock", "chestnut", null, "meteor" };
		for (int i = 0; i < 5; i++) {
			if (buttons[i] == null) continue;
			buttons[i].AddComponent<BuyPowerupsRemote>();
			buttons[i].AddComponent<UpdatePowerUpInGame>();
			SimplePurchasableManager purchase = buttons[i].AddComponent<SimplePurchasableManager>();
			purchase.objectName = names[i];
			purchase.specialBubbleIndex = i;
			purchase.quantityText = LevelScene.Child(buttons[i], "quantity", typeof(TextMesh)).GetComponent<TextMesh>();
			items.Add(new ItemData { id = items.Count, name = names[i], price = i < 2 ? 2 : 3 });
		}
		s.game.Items = items;
	}

	// A level with the obstacle and special prefabs and the booster buttons, where the player owns one
	// booster and taps its button.
	public static LevelScene WithOwnedBooster(string layout, string item, Func<PlayerControler, GameObject> button)
	{
		LevelScene s = LevelScene.Load(layout, 30, null, scene => {
			Obstacles(scene);
			Specials(scene);
		});
		Boosters(s);
		s.game.getItem(item).quantity = 1;
		LevelScene.Frames(2);
		LevelScene.Tap(button(s.controler).transform.position);
		return s;
	}

	// The bubble pack slots (BuyExtraColorBubble): one per colour, each a button with its
	// purchase of the "pack" item.
	public static GameObject[] ColourSlots(LevelScene s, int count)
	{
		GameObject[] slots = new GameObject[count];
		for (int i = 0; i < count; i++) {
			slots[i] = new GameObject("slot" + i, typeof(Button), typeof(BuyPowerupsRemote), typeof(HUDTooltip));
			slots[i].transform.position = new Vector3(30 + 2 * i, -2, 0);
			slots[i].AddComponent<SimplePurchasableManager>().objectName = "pack";
			slots[i].GetComponent<SimplePurchasableManager>().quantityText = LevelScene.Child(slots[i], "quantity", typeof(TextMesh)).GetComponent<TextMesh>();
			ExtraBubbles slot = slots[i].AddComponent<ExtraBubbles>();
			slot.bubble = LevelScene.Child(slots[i], "bubble", typeof(TPMeshTexture));
			slot.cashIcon = LevelScene.Child(slots[i], "cash");
		}
		new GameObject("colourSlots").AddComponent<BuyExtraColorBubble>()._bubblesArray = slots;
		return slots;
	}

	// The "need more bubbles" panel's buy button, woken when the panel slides in; it sits in the
	// HUD, off the play area.
	public static GameObject BuyShotsButton(LevelScene s)
	{
		GameObject panel = s.data.buyExtraBubbles.transform.Find("panel").gameObject;
		panel.transform.position = new Vector3(60, -8, 0);
		panel.AddComponent<UserCurrencyRemote>();
		panel.AddComponent<Button>();
		BuyExtraBubbles buy = panel.AddComponent<BuyExtraBubbles>();
		buy.headText = LevelScene.Child(panel, "head", typeof(TextMesh)).GetComponent<TextMesh>();
		buy.priceText = LevelScene.Child(panel, "price", typeof(TextMesh)).GetComponent<TextMesh>();
		buy.costText = LevelScene.Child(panel, "cost", typeof(TextMesh)).GetComponent<TextMesh>();
		return panel;
	}

	// A game server with a signed-in player holding that cash; the level's remote calls reach it.
	public static GameServer Server(LevelScene s, int cash, out User account)
	{
		GameServer server = Scene.Server(out account);
		account.Cash = cash;
		s.user.Cash = cash;
		Scene.Connect(s.main, server);
		return server;
	}

	// The level plays as level number n (tutorials and items go by it). Use in the scene step.
	public static void Level(LevelScene s, int n)
	{
		s.config.Levels[n - 1] = s.config.Levels[0];
		s.user.CurrentLevel = n;
	}

	// The tutorial tips of "-Tutorial": ten hidden tips, each with its text at 1/text1.
	public static TitorialToolTips Tutorial(LevelScene s)
	{
		GameObject root = GameObject.Find("-Tutorial");
		GameObject collid = LevelScene.Child(root, "blocker", typeof(BoxCollider));
		collid.collider.enabled = false;
		GameObject[] tips = new GameObject[10];
		for (int i = 0; i < 10; i++) {
			tips[i] = LevelScene.Child(root, "tip" + i);
			LevelScene.Path(tips[i], "1/text1").AddComponent<TextMesh>();
			tips[i].SetActive(false);
		}
		TitorialToolTips tutorial = root.AddComponent<TitorialToolTips>();
		tutorial.Collid = collid;
		tutorial.Tooltips = tips;
		return tutorial;
	}

	// The centre of a grid cell in collision-manager space (x is also the world x).
	public static Vector2 Cell(int line, int column)
	{
		Vector2 position;
		Bubble.GetWorldPosition(line, column, out position);
		return position;
	}

	// Shoots straight up under a cell: the shot stops below the first bubble in its way.
	public static void ShootInto(this LevelScene s, int line, int column)
	{
		s.ShootUpAt(Cell(line, column).x);
	}

	public static int CountType(LevelScene s, int type)
	{
		return s.Count(b => b.type == type);
	}

	// The popup on show, if it is of that kind.
	public static T Shown<T>(LevelScene s) where T : Component
	{
		return s.main.GetComponentInChildren<T>();
	}
}
