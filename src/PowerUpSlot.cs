/*
 * Slot that holds one chosen power-up. addSlotGraph copies the power-up's name, texture and
 * quantity into the slot and disables that power-up in the list. Tapping a filled, buyable slot
 * refunds the price in coins, re-enables the power-up and sends updatePowerUpSlot to the parent.
 * cleanSlot restores the saved texture and empties the slot. While isLock is set, Update checks
 * the "aid" item every frame and unlocks once its quantity is positive.
 */
using UnityEngine;

public class PowerUpSlot : BaseBehaviour
{
	public bool isLock = false;
	public bool isEmpty = false;
	public string assetRoot = "Graphics";
	public string assetPaht = "Popups";
	public string lockTextureName = "popup_preLvl_lockedSlot";
	public int index = 0;
	
	public string powerUpName;
	
	private string textureNormalID;
	private Texture2D currentPowerUpTexture;
	public PowerUp currentPowerUp;
	private EventManager _eventManager;
	
	private UserModel _userModel;
	private GameModel _gameModel;
	
	private Button _button;

    /// <summary>
    /// Copied from the power-up in addSlotGraph; it is false until then, so taps on a slot that was
    /// never filled are ignored.
    /// </summary>
    private bool _isBuy;
	
	
	
	protected override void Init()
	{
		gameObject.transform.FindChild("powerUpQuantity").GetComponent<TextMesh>().text = string.Empty;
		
		_userModel = ((BubbleAgeManager)_mainController).GetModel("User") as UserModel;
		_eventManager = _mainObject.GetComponent<EventManager>();
		_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
		
		_button = gameObject.GetComponent<Button>();
		_button.onTapEnd += touchPowerUpSlot;
		
		// The starting texture id is saved so cleanSlot can restore it.
		textureNormalID = gameObject.GetComponent<TPMeshTexture>().texture;
	}
	
	private void Update()
	{
		if(!isLock)
		{
			return;
		}
		
		if(isLock) 
		{
			ItemData aid = _gameModel.getItem("aid");
			
			if(aid.quantity > 0) 
			{
				// Once unlocked, Update returns early and stops checking.
				isLock = false;
			}
			else 
			{
				setLockTexture();
			}
		}
	}
	
	protected override void Clean()
	{
		_userModel = null;
		_gameModel = null;
		_eventManager = null;
	}
	
	private Texture2D getTexture(string textureName)
	{
        // Builds assetRoot/prefix/assetPaht/textureName for Resources.Load.
        string path = assetRoot + "/" + DeviceSupportInfo.GraphicPrefix + "/" + assetPaht + "/" + textureName;

        return Resources.Load(path, typeof(Texture2D)) as Texture2D;
	}

	private void setLockTexture()
	{
		gameObject.GetComponent<TPHelper>().OnTextureChange("popup_preLvl_lockedSlot.png");
	}
	
	public void addSlotGraph(PowerUp powerUp, int index)
	{
		this.index = index;
		
		currentPowerUp = powerUp;
		
		powerUpName = powerUp.name;
		
		string slotGraphName = powerUp.powerUpSlotGraphName;
		
		gameObject.GetComponent<TPHelper>().OnTextureChange(slotGraphName);
        _isBuy = powerUp.isBuy;

		// For example, an item quantity of 3 shows "x3".
		gameObject.transform.FindChild("powerUpQuantity").GetComponent<TextMesh>().text = "x" + _gameModel.getItem(powerUp.name).quantity.ToString();
		
		// isEmpty is true while the slot holds a power-up and false after cleanSlot.
		isEmpty = true;
		
		currentPowerUp.setDisableState(currentPowerUp.gameObject);
	}
	
	public void touchPowerUpSlot(GameObject currentSlot) 
	{
        if (!_isBuy)
            return;

		if(isLock && isEmpty) 
		{
			return;
		}
		
		if(currentPowerUp == null) 
		{
			return;
		}
		
		// Refund: coins grow by the price, and a positive CoinsEvent tells listeners.
		_userModel.Coins += currentPowerUp.price;
		_eventManager.DispatchEvent(new CoinsEvent(currentPowerUp.price));
		
		currentPowerUp.setIdleState(currentPowerUp.gameObject);
		gameObject.transform.parent.SendMessage("updatePowerUpSlot", this);
	}
	
	public void cleanSlot()
	{
		gameObject.transform.FindChild("powerUpQuantity").GetComponent<TextMesh>().text = string.Empty;
		
		gameObject.GetComponent<TPHelper>().OnTextureChange(textureNormalID);
		
		currentPowerUp = null;
		// Clears the quantity label and resets the index and power-up reference so the slot can
		// take a new power-up.
		index = 0;
		
		isEmpty = false;
	}
}
