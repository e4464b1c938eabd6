/*
 * Selectable power-up button that holds a price, an unlock level and a quantity. UpdateState
 * recomputes the tooltip text and the shader from the level compared with the user level and from
 * the disable flag; every setter and each CoinsUpdateEvent call it. A tap is ignored while the
 * button is disabled or locked; otherwise it opens the buy-coins popup when coins fall short, or
 * sends activeSlot with itself to the parent. setDisableState and setIdleState flip isDisable and
 * refresh only when the flag changes.
 */
using UnityEngine;

public class PowerUp : BaseBehaviour
{
	public int id;
	public string name;
	public string description;
	public int price;
	
	public bool isBuy = true;
	
	public int _level = 0;
	public int _quantity = 0;
	public string powerUpSlotGraphName;
	public bool isDisable = false;

	private int _userLevel;
	
	
	private Shader _normalShader;
	// Shader may be set in Editor or in runtime
	public Shader grayShader;
	private Material _currentMaterial;
	private Button _button;
	private HUDTooltip _tooltip;

	protected PopupManager _popupManager;
	protected GameModel _gameModel;
	protected UserModel _userModel;
	
	private StateButton stateButton;

	protected override void Init()
	{
		_button = gameObject.GetComponent<Button>();
		_button.onTapEnd += powerUpTouch;

		_tooltip = gameObject.GetComponent<HUDTooltip>();

		_popupManager = BubbleLand.GameHelpers.GetPopupManager();
		_userModel = ((BubbleAgeManager)_mainController).GetModel("User") as UserModel;
		_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;

		// renderer.material gives this renderer its own material instance; its starting shader is
		// saved to restore later.
		_currentMaterial = gameObject.transform.FindChild("idle").renderer.material;
		_normalShader = _currentMaterial.shader;
		
		stateButton = gameObject.GetComponent<StateButton>();

		// This reassigns _popupManager, so the main object's PopupManager replaces the helper's
		// value.
		_popupManager = _mainObject.GetComponent<PopupManager>();
		var eventManager = Singleton<EventManager>.Instance;
		if (eventManager)
		{
			// Registered here and removed in Clean, so coin changes refresh the state while the
			// button exists.
			eventManager.AddHandler("CoinsUpdateEvent", OnCoinsAmountChange);
		}
	}

	protected override void Clean()
	{
		var eventManager = Singleton<EventManager>.Instance;
		if (eventManager)
		{
			eventManager.RemoveHandler("CoinsUpdateEvent", OnCoinsAmountChange);
		}

		_popupManager = null;
		_userModel = null;
		_gameModel = null;
		
		_tooltip = null;
		
		_button = null;
		_currentMaterial = null;
		_normalShader = null;
		
		stateButton = null;
	}
	
	private void powerUpTouch(GameObject gameObject) 
	{
		// Locked means the item level is above the user level, e.g. level 5 with user level 3.
		if(isDisable || _level > _userLevel)
		{
			return;
		}
		
		// Coins equal to the price are enough.
		if(_userModel.Coins < price)
		{
			_popupManager.TemporaryHideLastPopup();
			BubbleLand.GameHelpers.ShowBuyCoinsPopup();
		}
		else
		{
			// gameObject here is the tapped object passed in, which hides the component's own
			// property.
			gameObject.transform.parent.SendMessage("activeSlot", this);
		}
	}
	
	
	public void setDisableState(GameObject gameObject) 
	{
		if(isDisable) 
		{
			return;
		}
		
		isDisable = true;
		
		UpdateState();
	}
	
	public void setIdleState(GameObject gameObject) 
	{
		if(!isDisable) 
		{
			return;
		}
		
		isDisable = false;
		
		UpdateState();
	}
	
	public int Quantity 
	{
		get{return _quantity;}
		set
		{
			_quantity = value;

			// A positive quantity asks the parent to activate the slot at once; zero or less only
			// stores the value.
			if(value > 0)
			{
				gameObject.transform.parent.SendMessage("activeSlot", this);
			}
			
		}
	}

	public int UserLevel
	{
		set
		{
			_userLevel = value;

			UpdateState();
		}
	}

	
	public int Level
	{
		get{return _level;}
		
		set
		{
			_level = value;
			
			UpdateState();
		}
	}
	
	public int Price
	{
		get{return price;}
		set
		{
			price = value;
			
			transform.FindChild("idle/powerUpPrice").GetComponent<TextMesh>().text = price.ToString();
			transform.FindChild("end/powerUpPrice").GetComponent<TextMesh>().text = price.ToString();
			
			UpdateState();
		}
	}

	/// <summary>
	/// Uses _userModel, _tooltip and _gameModel, so it needs Init to have run before any setter is
	/// called.
	/// </summary>
	private void UpdateState()
	{
		bool notEnoughMoney = (price > _userModel.Coins);

		bool isLocked = (_level > _userLevel);

		bool isSlotLocked = (isLocked || isDisable);

		if (isLocked)
		{
			// The locked tooltip shows the item's level from the game model, not _level.
			_tooltip.description = ConversionUtils.addValueToString(_gameModel.GetText("text_unlock"), new string[] { _gameModel.getItem(name).level.ToString() });
		}
		else
		{
			_tooltip.description = ConversionUtils.replaceNewLineSpecialString(_gameModel.GetText(name));
		}

		// The gray shader marks locked or disabled slots; a lack of coins does not change the
		// shader.
		Shader shader = isSlotLocked ? grayShader : _normalShader;
		
		if(stateButton)
		{
			// With a StateButton, both the normal and the highlighted visuals get the shader.
			stateButton.stateNormal	.renderer.material.shader = shader;
			stateButton.stateHighlighted.renderer.material.shader = shader;
		}
		else
		{
			gameObject.renderer.material.shader = shader;
		}

		// An empty description turns the tooltip off.
		_tooltip.isDisable = string.IsNullOrEmpty(_tooltip.description);
	}

	private void OnCoinsAmountChange(IEvent evt)
	{
		UpdateState();
	}
}
