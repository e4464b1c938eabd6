/*
 * Shows a Facebook friend-invite dialog when the player's current level has an entry in the app
 * config's invites and inviteToShow is set, then completes. The flag is cleared before sending, so
 * the dialog appears at most once each time the flag is set. The task completes and removes itself
 * whether or not the dialog was shown.
 */
using UnityEngine;

public class CheckInvites : BaseBehaviour, ITask 
{
	#region ITask
	
	public event OnTaskDelegate fail;

	public event OnTaskDelegate complete;
	
	#endregion ITask

    private UserModel _userModel;
    private GameModel _gameModel;
    private AppConfigData _appConfigData;

    protected override void Init() 
    {
        BubbleAgeManager bubbleAgeManager = (BubbleAgeManager)_mainController;
        _userModel = bubbleAgeManager.GetModel("User") as UserModel;
        _gameModel = bubbleAgeManager.GetModel("Game") as GameModel;

        _appConfigData = ((ConfigModel)bubbleAgeManager.GetModel("Config")).appConfig;
	}

	protected override void Clean()
    {
        _userModel = null;
        _gameModel = null;
        _appConfigData = null;
	}

    public void Execute() 
    {

        if (_appConfigData.Invites.ContainsKey(_userModel.CurrentLevel) && _userModel.inviteToShow) 
        {
            //Show facebook invite
            _userModel.inviteToShow = false;
            // A temporary FacebookSendRequest is added only to open the dialog, and it is removed
            // right after Send returns.
            FacebookSendRequest request = _mainObject.AddComponent<FacebookSendRequest>();
            request.title = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_TITTLE);
            request.message = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_MESSAGE);

            request.Send();

            Destroy(request);
        }



		complete(this);
		Destroy(this);
	}
}
