/*
 * Builds and pays out the daily login reward popup. Start relies on the references Init stores. It
 * walks the day slots up to days, adds each unlocked slot's coin value to a running total and
 * greys out locked slots with disableShader. It then adds the flat daily bonus, the permanent
 * booster bonus when the coins item is owned, and a cash bonus once the streak reaches days.
 * collect credits the two totals to the user model, announces them through the event manager,
 * sends them in a UserCurrencyRemote and hides the popup; buyBooster opens the booster shop and
 * then collects as well.
 */
using System.Collections;

using UnityEngine;



public class DailyBonusPopup : BaseBehaviour
{
	private PopupManager _popupManager;
	private EventManager _eventManager;
	private GameModel _gameModel;
	private UserModel _userModel;
	private AppConfigData _appConfigData;
	
	public Shader disableShader;
	
	/// <summary>
	/// Streak length: slots 1 to currentDay count as unlocked, so it must be set before Start runs.
	/// Zero or less leaves every slot locked, and only the flat daily bonus (plus any booster
	/// bonus) is paid.
	/// </summary>
	public int currentDay;
	public int days = 5;
	
	/// <summary>
	/// Totals built once by Start and read by collect; no other method in this class changes them.
	/// </summary>
	private int _dailyCoinsBonus;
	private int _dailyCashBonus;
	
	public DailyBonusPopup() {}
	
	protected override void Init ()
	{
		_popupManager = _mainObject.GetComponent<PopupManager>();
		_eventManager = _mainObject.GetComponent<EventManager>();
		_gameModel = _mainController.GetModel("Game") as GameModel;
		_userModel = _mainController.GetModel("User") as UserModel;
		_appConfigData = ((ConfigModel)_mainController.GetModel("Config")).appConfig;
	}
	
	protected override void Clean ()
	{
		_popupManager = null;
		_eventManager = null;
		_gameModel = null;
		_userModel = null;
		_appConfigData = null;
		disableShader = null;
	}

	void Start()
	{
		ItemData coinsItem = _gameModel.getItem("coins");
		
		Button collectButton = gameObject.transform.FindChild("collectBtn").GetComponent<Button>();
		Button buyButton = gameObject.transform.FindChild("buyBtn").GetComponent<Button>();
		TextMesh permanentBonusValue = gameObject.transform.FindChild("permanentBonusValue").GetComponent<TextMesh>();
		TextMesh permanentBonusText = gameObject.transform.FindChild("permanentBonusText").GetComponent<TextMesh>();
		
		collectButton.onTapEnd += collect;
						
		// Slot i is worth CoinsForDay * i. Example: with CoinsForDay 10 and currentDay 3, the
		// unlocked total is 10+20+30 = 60, while slots 4 and 5 still show 40 and 50 but are greyed
		// out.
		for( int i = 1; i <= days; ++i )
		{
			int coinValue = _appConfigData.CoinsForDay * i;
			gameObject.transform.FindChild("dayValue_" + i).GetComponent<TextMesh>().text = coinValue.ToString();
			
			if( i <= currentDay )
			{
				_dailyCoinsBonus += coinValue;
			}
			else
			{
				GameObject dayItem = gameObject.transform.FindChild("day_" + i).gameObject;
				dayItem.renderer.material.shader = disableShader;
				dayItem.transform.FindChild("day_number").renderer.material.shader = disableShader;
				dayItem.transform.FindChild("day_reward_day").renderer.material.shader = disableShader;
				dayItem.transform.FindChild("day_reward_coin").renderer.material.shader = disableShader;
				
				// The cash icon is greyed along with the fifth slot whenever that slot is still
				// locked.
				if( i == 5 )
				{
					gameObject.transform.FindChild("cash").renderer.material.shader = disableShader;
				}
			}
		}
		
		// Cash is all-or-nothing: it is paid only once currentDay reaches days, otherwise
		// _dailyCashBonus stays 0.
		if( currentDay >= days )
		{
			_dailyCashBonus = _appConfigData.CashForDays;
		}

		_dailyCoinsBonus += _appConfigData.DailyBonus;
		gameObject.transform.FindChild("freeBonusValue").GetComponent<TextMesh>().text = _appConfigData.DailyBonus.ToString();
		
		// An owned coins booster (quantity above 0) adds its permanent bonus and hides the buy
		// button; otherwise the double-bonus offer text is shown and the value label is hidden.
		if( coinsItem.quantity > 0 )
		{
			_dailyCoinsBonus += _appConfigData.CoinsPowerupBonus;
			
			permanentBonusText.text = _gameModel.GetText("text_permanentBonus");
			permanentBonusValue.text = _appConfigData.CoinsPowerupBonus.ToString();
			
			buyButton.gameObject.SetActive(false);
		}
		else
		{
			permanentBonusText.text = _gameModel.GetText("text_doubleBonus");
			
			// The buy handler is attached only while the booster's level is within the user's
			// MaxLevel; above that the button stays visible but greyed, and tapping it does
			// nothing.
			if( coinsItem.level <= _userModel.MaxLevel )
			{
				buyButton.onTapEnd += buyBooster;	
			}
			else
			{
				buyButton.transform.FindChild("idle").renderer.material.shader = disableShader;
				buyButton.transform.FindChild("end").renderer.material.shader = disableShader;
				gameObject.transform.FindChild("permanentIcon").renderer.material.shader = disableShader;
			}
			
			permanentBonusValue.gameObject.SetActive(false);
		}
		
		GameObject collectButtonTemp = collectButton.gameObject;
		TextMesh bonusValueText1 = collectButtonTemp.transform.FindChild("idle").gameObject.transform.FindChild("bonusText").GetComponent<TextMesh>();
		TextMesh bonusValueText2 = collectButtonTemp.transform.FindChild("end").gameObject.transform.FindChild("bonusText").GetComponent<TextMesh>();
		
		// The idle and end children of the collect button both carry the same total.
		bonusValueText1.text = _dailyCoinsBonus.ToString();
		bonusValueText2.text = _dailyCoinsBonus.ToString();
		
		gameObject.transform.FindChild("cashText").GetComponent<TextMesh>().text = _appConfigData.CashForDays.ToString();
		
		gameObject.transform.FindChild("popupNameText").GetComponent<TextMesh>().text = _gameModel.GetText("label_bonus");
		gameObject.transform.FindChild("popupNameTextShadow").GetComponent<TextMesh>().text = _gameModel.GetText("label_bonus");
		
		gameObject.transform.FindChild("freeBonusText").GetComponent<TextMesh>().text = _gameModel.GetText("text_dailyBonus");
		collectButtonTemp.transform.FindChild("idle").gameObject.transform.FindChild("buttonText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_collectBonus");
		collectButtonTemp.transform.FindChild("end").gameObject.transform.FindChild("buttonText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_collectBonus");
	}
	
	/// <summary>
	/// Opens the coins booster purchase popup, passing the booster id and an unbought flag in a
	/// Hashtable through PopupData, then pays the daily reward straight away through collect.
	/// </summary>
	private void buyBooster( GameObject button )
	{		
		GameObject popup = _popupManager.CreatePopup("BuyBooster_popup");
		PopupData popupData = popup.AddComponent<PopupData>();
		Hashtable data = new Hashtable();
		data.Add("booster", "coins");
		data.Add("bought", false);
		popupData.data = data;
		_popupManager.ShowPopup(popup);
		
		collect(null);
	}
	
	/// <summary>
	/// Credits both totals to the user model, even when the cash bonus is 0, dispatches a coins
	/// event and a cash event with the same amounts, and sends them through a new
	/// UserCurrencyRemote added to the main object before hiding the last popup.
	/// </summary>
	private void collect( GameObject button )
	{
		_userModel.Cash += _dailyCashBonus;
		_userModel.Coins += _dailyCoinsBonus;
		
		_eventManager.DispatchEvent(new CoinsEvent(_dailyCoinsBonus));
		_eventManager.DispatchEvent(new CashEvent(_dailyCashBonus));
		
		UserCurrencyRemote remote = _mainObject.AddComponent<UserCurrencyRemote>();
		remote.cash = _dailyCashBonus;
		remote.coins = _dailyCoinsBonus;
		remote.Execute();
		
		_popupManager.HideLastPopup();
	}
}
