/*
 * Controls one map chest named treasure_N. Init parses N from the name, loads chest N-1's config,
 * shows the closed model and labels progress as min(stars, amount)/amount, so 25 stars against 20
 * shows 20/20. Start hides the chest unless area N-1 is owned, but shows it already open when
 * PreviousStars covered its amount. OpenChest, reached through MapSetup's OpenChest broadcast,
 * opens it once, adds one booster and the cash and coins to the models, and shows the rewards.
 */
using UnityEngine;
using System;
using GarraVel;


public class TreasureSetup : BaseBehaviour {
	public GameObject chestOpen;
	public GameObject chestClose;
	public string closeName = "map_chest_closed";
	public string openName = "map_chest_opened";
	public AddonsDecorator decorator;
	public bool open;
	public int chestId;
	private ConfigModel _configModel;
	private UserModel _userModel;
	private GameModel _gameModel;
	private ChestInfo chestData;
	
	protected override void Init() {
		_configModel = (_mainController as BubbleAgeManager).GetModel("Config") as ConfigModel;
		_userModel = (_mainController as BubbleAgeManager).GetModel("User") as UserModel;
		_gameModel =(_mainController as BubbleAgeManager).GetModel("Game") as GameModel;
		chestId = int.Parse(gameObject.name.Split(new char[] {'_'})[1]);
		chestData = _configModel.appConfig.GetChestInfo(chestId - 1);
		chestOpen.SetActive(false);
		chestClose.SetActive(true);
		(gameObject.transform.FindChild("chestText").GetComponent("TextMesh") as TextMesh).text = Mathf.Min(_userModel.Stars,chestData.amount) + "/" + chestData.amount;

	}

	protected override void Clean() {
		_configModel = null;
		_userModel = null;
		_gameModel = null;
		chestOpen = null;
		chestClose = null;
	}

	private void Start() {
		AreaData area = _configModel.GetArea(chestId - 1);
		gameObject.SetActive(area.owned);
		if(chestData.amount <= _userModel.PreviousStars) {
			open = true;
			chestOpen.SetActive(true);
			chestClose.SetActive(false);
			gameObject.SetActive(true);
		}
	}

	public void OpenChest() {
		// The open flag keeps rewards from being granted twice, including for chests Start already
		// showed open.
		if (open) {
			return;
		}
		open = true;
		chestOpen.SetActive(true);
		chestClose.SetActive(false);
		var cashRecived = chestData.cash;
		var coinsRecived = chestData.coins;
		var boosterRecived = chestData.booster;
		var boosterData = _gameModel.getItem(boosterRecived);
		boosterData.quantity++;
		_userModel.Cash += cashRecived;
		_userModel.Coins += coinsRecived;
		
		
		decorator.DecorateWithCash(gameObject, cashRecived);
		decorator.DecorateWithCoins(gameObject, coinsRecived);
		decorator.DecorateWithBooster(gameObject, boosterRecived);
	}
}
