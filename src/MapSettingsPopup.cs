/*
 * Settings popup on the map that adds Facebook and more-games controls to the base SettingsPopup.
 * additionalInit reads the session state once, shows either the connect button or the invite
 * button, wires taps and fills the optional localized labels. Invite taps reuse one
 * FacebookSendRequest component and fall back to the connect flow when there is no session. A
 * more-games tap only sets a flag and hides the popup, and Clean reads that flag to launch the
 * promo after cleanup, then unhooks the Facebook buttons.
 */
using UnityEngine;


public class MapSettingsPopup : SettingsPopup
{
	[HideInInspector]
	public TextMesh _facebook_text;
	
	[HideInInspector]
	public TextMesh _settings_text;
	
	[HideInInspector]
	public TextMesh _settings_text_shadow;
	
	[HideInInspector]
	public TextMesh moreGamesText;
	
	[HideInInspector]
	public TextMesh facebookInviteText;
	
	
	private Button facebookButton;
	private Button facebookInviteButton;
	
	private FacebookSendRequest inviteRequest;
	
	private bool shouldShowMoreGamesScene;
	
	
	protected override void additionalInit()
	{
		bool isLogged = FacebookAndroid.isSessionValid();
		
		GameObject btnFacebook = gameObject.transform.FindChild("facebookBtn").gameObject;
		facebookButton = btnFacebook.GetComponent<Button>();
		
		GameObject btnFacebookInvite = gameObject.transform.FindChild("facebookInviteBtn").gameObject;
		facebookInviteButton = btnFacebookInvite.GetComponent<Button>();

		// Exactly one of the two buttons is visible, chosen when the popup opens; it is not
		// updated while the popup stays open.
		btnFacebook.SetActive(!isLogged);
		btnFacebookInvite.SetActive(isLogged);

		facebookButton.onTapEnd += connectToFacebok;
		facebookInviteButton.onTapEnd += OnFacebookInviteClick;
		
		Button moreGamesBtn = gameObject.transform.FindChild("MoreGamesBtn").GetComponent<Button>();
		moreGamesBtn.onTapEnd += onMoreGamesClick;
		
		// The label fields are optional; the Unity object check skips any that are unset or
		// destroyed.
		if(_facebook_text) { _facebook_text.text = _gameModel.GetText("mobile_facebook"); }
		if(_settings_text) { _settings_text.text = _gameModel.GetText("mobile_settings"); }
		if(_settings_text_shadow) { _settings_text_shadow.text = _gameModel.GetText("mobile_settings"); }
		if(moreGamesText) { moreGamesText.text = _gameModel.GetText("crossPromo_text"); }
		if(facebookInviteText) { facebookInviteText.text = _gameModel.GetText("invite_friends"); }
	}
	
	protected override void Clean()
	{
		base.Clean();
		
		// The flag is cleared before the launch, so a second Clean does not start the promo again.
		if(shouldShowMoreGamesScene)
		{
			shouldShowMoreGamesScene = false;
			_mainObject.AddComponent<MapToPromo>().Launch();
		}
		
		if(facebookButton != null)
		{
			facebookButton.onTapEnd -= connectToFacebok;
		}

		if(facebookInviteButton != null)
		{
			facebookInviteButton.onTapEnd -= OnFacebookInviteClick;
		}

		facebookButton = null;
		facebookInviteButton = null;
	}
	
	private void connectToFacebok(GameObject button)
	{
		checkStatus(); // For case when we have session, but don't check it
			
		GameObject facebookPopup = _popupManager.CreatePopup("Facebook_Connection_popup");
		facebookPopup.AddComponent<PopupData>().data = false;
		_popupManager.AddPopup(facebookPopup, 1);
		// The connection popup is added first and then the last popup is hidden.
		_popupManager.HideLastPopup();
	}
	
	private void OnFacebookInviteClick(GameObject button)
	{
		if (FacebookAndroid.isSessionValid())
		{
			_popupManager.HideLastPopup();

			// Created on the first tap and kept for later taps; title and message are set again on
			// each send, and no recipient is set here.
			if (inviteRequest == null)
			{
				inviteRequest = gameObject.AddComponent<FacebookSendRequest>();
			}

			inviteRequest.title = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_TITTLE);
			inviteRequest.message = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_MESSAGE);
			inviteRequest.Send();
		}
		else
		{
			// With no session, the tap falls back to the connect flow; the button argument is not
			// used there.
			connectToFacebok(null);
		}
	}
	
	private void onMoreGamesClick(GameObject button)
	{
		// ignoreClicks comes from the base class and blocks repeat taps after the first.
		if(ignoreClicks) { return; }
		ignoreClicks = true;
		
		shouldShowMoreGamesScene = true; // Launch promo scene on cleanup
		_popupManager.HideLastPopup();
	}
}
