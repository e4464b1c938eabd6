/*
 * Sets up the map's booster buttons and keeps them in step with booster events. Start gives each
 * booster one of three states from the user's max level and the item's quantity: locked, buyable
 * or bought. Buyable and bought buttons get different tint handlers and open the same BuyBooster
 * pop-up with a different "bought" flag. The unlock handler moves a button from locked to buyable,
 * and the bought handler moves it from buyable to bought, removing exactly the handlers the
 * earlier state added. Init registers both event handlers and Clean removes them.
 */
using System;
using System.Collections;
using UnityEngine;

public class MapBoostersSetup : BaseBehaviour
{
    public GameObject[] boosters;

    private GameModel _gameModel;
    private UserModel _userModel;
    private EventManager _eventManager;
    private PopupManager _popupManager;

    protected override void Init()
    {
        _gameModel = _mainController.GetModel("Game") as GameModel;
        _userModel = _mainController.GetModel("User") as UserModel;
        _eventManager = _mainObject.GetComponent<EventManager>();
        _popupManager = _mainObject.GetComponent<PopupManager>();

        // Both handlers find buttons by child name, so boosters must be children of this object
        // named "booster_" plus the item name.
        _eventManager.AddHandler("PernamenetBoosterBoughtEvent", boosterBought);
        _eventManager.AddHandler("PernamenetBoosterUnlockEvent", boosterUnlocked);
    }

    protected override void Clean()
    {
        if(_eventManager)
        {
            _eventManager.RemoveHandler("PernamenetBoosterBoughtEvent", boosterBought);
            _eventManager.RemoveHandler("PernamenetBoosterUnlockEvent", boosterUnlocked);
        }

        _eventManager = null;
        _popupManager = null;

        _gameModel = null;
        _userModel = null;
    }
	
	private void Start () 
    {
        int length = boosters.Length;
        for (int i = 0; i < length; i++)
        {
            GameObject booster = boosters[i];
            HUDBooster hudBooster = booster.GetComponent<HUDBooster>();
            HUDTooltip hudTooltip = booster.GetComponent<HUDTooltip>();
            Button buttonBooster = booster.GetComponent<Button>();

            // The item name is the second underscore-separated part of the object name. Any
            // further parts are dropped, and a name without an underscore throws.
            string itemName = booster.name.Split('_')[1];
            ItemData item = _gameModel.getItem(itemName);

            hudTooltip.description = ConversionUtils.addValueToString(_gameModel.GetText("text_unlock"), 
                new string[] { item.level.ToString() });

            // A booster is locked while the user's highest reached level is below the item's
            // level: MaxLevel 4 against level 5 stays locked, while level 4 is unlocked.
            if (_userModel.MaxLevel < item.level)
            {
                hudTooltip.isDisable = false;
                hudBooster.Lock = true;
            }
            else
            {
                hudTooltip.isDisable = false;
                hudTooltip.description = _gameModel.GetText("booster_" + item.name);
                hudBooster.Lock = false;
                // Quantity 0 means not yet owned, so the button gets the buy tint handlers and the
                // buy pop-up. Any other quantity gets the status ones.
                if (item.quantity == 0)
                {
                    hudBooster.Bought = false;
                    buttonBooster.onTapBegin += startBuy;
                    buttonBooster.onTapEnd += endBuy;
                    buttonBooster.onTapEnd += buyPopup;
                    buttonBooster.onTapCancel += endBuy;
                }
                else
                {
                    hudBooster.Bought = true;
                    buttonBooster.onTapBegin += startStatus;
                    buttonBooster.onTapEnd += endStatus;
                    buttonBooster.onTapEnd += statusPopup;
                    buttonBooster.onTapCancel += endStatus;
                }
            }
        }
	}


    private void boosterUnlocked(IEvent evt)
    {
        // Acts only on a booster that is present and still locked, so a repeated unlock event adds
        // no second set of handlers. It then opens the buy pop-up at once.
        string boosterName = (evt as UnlockBoosterEvent).boosterName;
        if(transform.FindChild("booster_" + boosterName) != null)
        {
            GameObject booster = transform.FindChild("booster_" + boosterName).gameObject;
            HUDBooster hudBooster = booster.GetComponent<HUDBooster>();
            HUDTooltip hudTooltip = booster.GetComponent<HUDTooltip>();
            Button buttonBooster = booster.GetComponent<Button>();

            if(hudBooster.Lock)
            {
                hudTooltip.isDisable = true;
                hudBooster.Lock = false;

                hudBooster.Bought = false;
                buttonBooster.onTapBegin += startBuy;
                buttonBooster.onTapEnd += endBuy;
                buttonBooster.onTapEnd += buyPopup;
                buttonBooster.onTapCancel += endBuy;

                showBoosterPopup(boosterName, false);
            }
        }
    }

    private void boosterBought(IEvent evt)
    {
        string boosterName = (evt as PernamentBoosterEvent).boosterName;
        GameObject booster = transform.FindChild("booster_" + boosterName).gameObject;
        HUDBooster hudBooster = booster.GetComponent<HUDBooster>();
        Button buttonBooster = booster.GetComponent<Button>();

        // The Bought guard stops a repeated event from swapping handlers twice. The removals must
        // mirror the additions made in Start or boosterUnlocked.
        if(!hudBooster.Bought)
        {
            hudBooster.Bought = true;
            buttonBooster.onTapBegin -= startBuy;
            buttonBooster.onTapEnd -= endBuy;
            buttonBooster.onTapEnd -= buyPopup;
            buttonBooster.onTapCancel -= endBuy;

            buttonBooster.onTapBegin += startStatus;
            buttonBooster.onTapEnd += endStatus;
            buttonBooster.onTapEnd += statusPopup;
            buttonBooster.onTapCancel += endStatus;
        }
    }

    private void buyPopup(GameObject button)
    {
        string boosterName = button.name.Split('_')[1];
        showBoosterPopup(boosterName, false);
    }

    private void statusPopup(GameObject button)
    {
        string boosterName = button.name.Split('_')[1];
        showBoosterPopup(boosterName, true);
    }

    /// <summary>
    /// The pop-up reads its parameters from the attached PopupData: the booster name under
    /// "booster" and whether it is already owned under "bought".
    /// </summary>
    private void showBoosterPopup(string type, bool alreadyBought)
    {
        GameObject popupGO = _popupManager.CreatePopup("BuyBooster_popup");
        PopupData data = popupGO.AddComponent<PopupData>();
        Hashtable hash = new Hashtable();
        hash.Add("booster", type);
        hash.Add("bought", alreadyBought);
        data.data = hash;
        _popupManager.ShowPopup(popupGO);
    }

    /// <summary>
    /// Buy buttons tint their "button" child to 0.7 grey while pressed and back to 0.5 on release
    /// or cancel. Status buttons tint their own renderer instead.
    /// </summary>
    private void startBuy(GameObject button)
    {
        button.transform.FindChild("button").renderer.material.SetColor("_Color", new Color(0.7f, 0.7f, 0.7f, 1));
    }

    private void endBuy(GameObject button)
    {
        button.transform.FindChild("button").renderer.material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1));
    }

    private void startStatus(GameObject button)
    {
        button.renderer.material.SetColor("_Color", new Color(0.7f, 0.7f, 0.7f, 1));
    }

    private void endStatus(GameObject button)
    {
        button.renderer.material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1));
    }
}
