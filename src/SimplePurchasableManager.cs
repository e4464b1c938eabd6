/*
 * Drives one power-up button: it shows either the owned quantity or the price, and checkUserMoney
 * either spends one owned unit or charges cash. Init gathers the models, managers and two
 * remote-call components. Start needs _gameModel from Init; it loads the item, sets the price and
 * picks the display. An owned unit is reported as -1 through UpdatePowerUpInGame. A cash purchase
 * deducts cash, dispatches a negative CashEvent and sends the item with 0 through
 * BuyPowerupsRemote.
 */
using UnityEngine;
using Amf;

public class SimplePurchasableManager : BaseBehaviour
{
    #region Public fields
    public string objectName = string.Empty;
    public GamePlaySoundController _sound;
    private int objectPrice;
    public TextMesh priceTxt;
    public GameObject bgPrice;

    public int bubblesQuantity;
    public TextMesh quantityText;

    public bool acidBubble;
    public int specialBubbleIndex;

    #endregion

    #region Privete fields
    // Game Models
    private BuyPowerupsRemote _userRemote;
    private GameModel _gameModel;
    private UserModel _userModel;

    // Controllers
    private PopupManager _popupManager;
    private EventManager _eventManager;
    public bool ignorQuantity;
    private UpdatePowerUpInGame powerupUpdate;
    private ItemData _boosterData;
    private HUDTooltip _tooltip;
    #endregion

    #region Ixdano cicle functions
    protected override void Init()
    {
        _popupManager = _mainObject.GetComponent<PopupManager>();
        _gameModel = _mainController.GetModel("Game") as GameModel;
        _userModel = _mainController.GetModel("User") as UserModel;
        _eventManager = _mainObject.GetComponent<EventManager>();
        _userRemote = this.GetComponent<BuyPowerupsRemote>();
        _tooltip = this.GetComponent<HUDTooltip>();
    }

    protected override void Clean()
    {
        _gameModel = null;
        _popupManager = null;
        _eventManager = null;
        _boosterData = null;
        if (powerupUpdate != null)
        {
            // The UpdatePowerUpInGame component is destroyed, not only dereferenced, when this
            // manager cleans up.
            Destroy(powerupUpdate);
            powerupUpdate = null;
        }
    }
    #endregion


    private void Start()
    {

        _boosterData = _gameModel.getItem(objectName);
        getObjectCost();

        // Unless ignorQuantity is set, the quantity label starts empty and is filled only when
        // stock exists.
        if (!ignorQuantity)
            quantityText.text = string.Empty;

        if (_boosterData.quantity > 0)
        {
            // The update component is looked up only when stock exists at start, and the owned
            // branch of checkUserMoney uses it.
            powerupUpdate = this.gameObject.GetComponent<UpdatePowerUpInGame>();
            setVisibleCashSymbol(false);
        }
        updateBubblesValue();

    }

    private void updateBubblesValue()
    {
        if (_boosterData.quantity > 0)
        {
            if (quantityText != null)
                quantityText.text = _boosterData.quantity.ToString();
        }
        else
        {
            if (priceTxt != null)
                priceTxt.text = objectPrice.ToString();
        }
    }


    private void setVisibleCashSymbol(bool show)
    {
        if (bgPrice)
            bgPrice.SetActive(show);
    }

    public bool checkUserMoney()
    {
        // Once the level is complete, nothing is used or bought.
        if (GamePlayUserData.isLevelCompeed)
            return false;

        // Acid bubbles never draw on owned stock and always take the cash path.
        if (_boosterData.quantity > 0 && acidBubble != true)
        {
            updateBubblesValue();
            _boosterData.quantity -= 1;
            // When the last unit is used, the price background returns, the quantity label is
            // hidden and updateBubblesValue then writes the price.
            if (_boosterData.quantity == 0)
            {
                setVisibleCashSymbol(true);
                if (quantityText)
                {
                    quantityText.gameObject.SetActive(false);
                }
            }
            Amf3Array powerUps = new Amf3Array();
            powerUps.AssociativeArray.Add(objectName, -1);
            powerupUpdate.powerUp = powerUps;
            powerupUpdate.Execute();
            updateBubblesValue();

            return true;
        }

        // The comparison is strict, so cash equal to the price is enough; cash 10 with price 3
        // leaves 7 and dispatches CashEvent(-3).
        if (objectPrice > _userModel.Cash)
        {
            GameObject cashPopup = _popupManager.CreatePopup("BuyCash_popup");
            _popupManager.ShowPopup(cashPopup);
            return false;
        }
        else
        {
            GamePlaySoundController.Instance.PlayButtonSound();
            _userModel.Cash -= objectPrice;
            _eventManager.DispatchEvent(new CashEvent(-objectPrice));
            Amf3Array powerUps = new Amf3Array();
            powerUps.AssociativeArray.Add(objectName, 0);
            _userRemote.powerupToSend = powerUps;
            _userRemote.Execute();
            return true;
        }
    }

    private void getObjectCost()
    {
        ItemData object2buy = _gameModel.getItem(objectName);
        if (object2buy != null)
        {
            objectPrice = object2buy.price;
        }
        else
        {
            Debug.LogError("There are not defined item for '" + objectName + "'.");
        }

        // The overrides apply in order, so acidBubble's 3 wins even for an item named snail; a
        // missing item leaves objectPrice at its previous value after the error log.
        if (objectName == "snail")
            objectPrice = 0;
        if (acidBubble)
            objectPrice = 3;

        if (priceTxt != null)
        {
            priceTxt.text = objectPrice.ToString();
        }

        if (_tooltip != null)
        {
            _tooltip.Price = objectPrice;
        }

    }
}
