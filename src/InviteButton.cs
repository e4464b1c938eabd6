/*
 * On mouse release, sends a Facebook invite with localized title and message when a connection
 * exists; otherwise it asks the unlock popup to open its connect-to-Facebook popup.
 */
using UnityEngine;

public class InviteButton : MonoBehaviour {

    public UnlockAreaPopup _unlockPopup;
	void OnMouseUp () {
		if(_unlockPopup.IsFacebookConnection()){
            // A new FacebookSendRequest component is added to this object on every click.
            FacebookSendRequest FBSend = this.gameObject.AddComponent<FacebookSendRequest>();
            FBSend.title = _unlockPopup._gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_TITTLE);
            FBSend.message = _unlockPopup._gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_MESSAGE);
            FBSend.Send();
        }else{
            _unlockPopup.CreateConnectToFacebookPopup();
        }
	}
	
    void onComplete(string str){
        _unlockPopup.Close();
    }
}
