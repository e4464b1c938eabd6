/*
 * Gift button for the HUD. Init caches the popup manager, the game model and the event manager,
 * and listens for gift updates, each of which puts the event's amount on the label. Start shows
 * the count of received gifts, or leaves the label blank when there are none. A tap opens the gift
 * popup while the Facebook session is valid, and otherwise a Facebook connection popup.
 */
using UnityEngine;
using BubbleLand;

public class GiftHUDSetup : BaseBehaviour {
	private PopupManager _popupManager;
	private GameModel _gameModel;
	private EventManager _eventManager;

	public GarraVel.TextSetter giftValue;

    protected override void Init() {
		_popupManager = _mainObject.GetComponent<PopupManager>();
		_gameModel = (_mainController as BubbleAgeManager).GetModel("Game") as GameModel;
		_eventManager = _mainObject.GetComponent<EventManager>();
		
		_eventManager.AddHandler("GiftUpdateEvent", giftUpdate);
	}

    protected override void Clean() {
		if (_eventManager) {
			_eventManager.RemoveHandler("GiftUpdateEvent", giftUpdate);
		}
		
		_popupManager = null;
		_gameModel = null;
		_eventManager = null;
	}

	protected virtual void giftUpdate(IEvent evt) {
		// A null event yields 0, which shows as "0"; only Start leaves the label empty for zero
		// gifts.
		int giftToAdd = ((evt!=null) ? (evt as GiftEvent).giftToAdd : 0);
		
		giftValue.Text = giftToAdd.ToString();
	}

	private void Start() {
		Button button = gameObject.GetComponent<Button>();
		button.onTapEnd += showGift;

		int countOfGift = _gameModel.GiftsRecived.Count;
		giftValue.Text = (countOfGift>0) ? countOfGift.ToString(): string.Empty;
	}

	private void showGift(GameObject button) {
        GameObject popup;
        if (GameHelpers.IsFacebookSessionValid()) {
            popup = _popupManager.CreatePopup("Gift_popup");
        }
        else {
            popup = _popupManager.CreatePopup("Facebook_Connection_popup");
            // The connection popup gets a PopupData component holding false before it is shown.
            popup.AddComponent<PopupData>().data = false;
        }

		_popupManager.ShowPopup(popup);
	}
}
