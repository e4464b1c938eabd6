/*
 * Button that sends an app request with the invite texts, or opens the connection popup when the
 * Facebook session isn't valid.
 */
using UnityEngine;
using GarraVel;
public class InviteAllButton : BaseBehaviour
{
    public GameModel _gameModel;
	private PopupManager _popupManager;
    /// <summary>
    /// Must be called before a tap with a valid session, since the request texts come from
    /// _gameModel.
    /// </summary>
    public void setGameModel(GameModel gameModel)
    {
        _gameModel = gameModel;
    }
	
	protected override void Init()
    {
    	_popupManager = _mainObject.GetComponent<PopupManager>();
	}
	
    void OnMouseDown()
    {
        if (!FacebookAndroid.isSessionValid())
        {
            GameObject popup =  _popupManager.CreatePopup ("Facebook_Connection_popup");
            popup.AddComponent<PopupData>().data = false;
            // The current popup is hidden only temporarily, so it can come back after the
            // connection popup.
            _popupManager.TemporaryHideLastPopup();
            _popupManager.ShowPopup(popup);
        }
        else
        {
            FacebookSendRequest request = gameObject.AddComponent<FacebookSendRequest>();
            request.title = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_TITTLE);
            request.message = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_MESSAGE);			
            request.Send();
        }


    }
	
	protected override void Clean()
    {
    	_popupManager = null;
	}


}
