/*
 * Drives one friend row: it shows the friend's position, score, name and photo, and turns on an
 * invite, send-life or Facebook-connect button as the caller supplies data. Awake hides all three
 * buttons and fetches the game model, and Start writes position and score into child text meshes.
 * Setting FbId or senderFBId to a non-empty id shows the matching button and wires its tap.
 * addPhoto starts a coroutine that downloads the image and, on success, swaps the frame's sprite
 * setup for a plain mesh carrying the downloaded texture. An invite tap subscribes to a static
 * dialog-completed event, and OnDestroy removes that subscription.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendSlot : MonoBehaviour 
{
	/// <summary>
	/// Backing field for Name; Start does not show it, and only the Name setter writes it into
	/// headSlotText.
	/// </summary>
	public string name;
	public string photo;
	public string position;
	public string score;
	
	public GameObject photoFrame;
	public GameObject defaultAvatar;
	
	public GameObject inviteBtn;
	public GameObject sentLifeBtn;
	public GameObject facebookConnectBtn;
	
	public Mesh singleTextureMesh;
	
	private GameModel _gameModel;

	/// <summary>
	/// An empty string means no recipient; the senderFBId and FbId setters show their button only
	/// when the id is not empty.
	/// </summary>
	public string giftFbId = string.Empty;
	public string inviteFbId = string.Empty;

	private void Awake()
	{
		// All action buttons start hidden; the setters and setFacebookConnectionText show them
		// later.
		inviteBtn.SetActive(false);
		sentLifeBtn.SetActive(false);
		facebookConnectBtn.SetActive(false);
		
		_gameModel = BubbleLand.GameHelpers.GetGameModel();
	}

	private void OnDestroy()
	{
		// The event is static, so without this line it would keep this destroyed row reachable and
		// still call onComplete on it; removing a handler that was never added does nothing.
		FacebookManager.dialogCompletedWithUrlEvent -= onComplete;
		photoFrame = null;
		
		inviteBtn = null;
		sentLifeBtn = null;
		facebookConnectBtn = null;
		
		_gameModel = null;
	}

	private void Start()
	{
		gameObject.transform.FindChild("positionText").GetComponent<TextMesh>().text = position;
		gameObject.transform.FindChild("scoreText").GetComponent<TextMesh>().text = score;
	}
	
	public void setFacebookConnectionText()
	{
		// Each call shrinks the font by 7 and moves the label down 0.1 units, so calling it twice
		// shrinks and shifts it twice; the connect text wraps at 13 characters.
		gameObject.transform.FindChild("headSlotText").GetComponent<TextMesh>().fontSize -= 7;
		gameObject.transform.FindChild("headSlotText").transform.position += new Vector3(0f, -0.1f, 0f);
		gameObject.transform.FindChild("headSlotText").GetComponent<TextMesh>().text = ConversionUtils.lineWrap(_gameModel.GetText(GameTextConsts.FACEBOOK_BUTTON_CONNECT), 13, false);
		
		activeFacebookConnectBtn();
	}
	
	public void addPhoto(string path)
	{
        if (string.IsNullOrEmpty(path))
            return;

        // The frame is shown at once, and the texture arrives later from the coroutine.
        photoFrame.SetActive(true);
		StartCoroutine(loadImage(path));
	}
	
	private IEnumerator loadImage(string path) 
	{
		WWW photoLoader = new WWW(path);
		yield return photoLoader;
		// On a failed download nothing changes: the default avatar and the frame keep their
		// current look.
		if(string.IsNullOrEmpty(photoLoader.error))
		{
			if (defaultAvatar != null)
				defaultAvatar.SetActive(false);
			   
			SingleSprite singleSpriteComponent = photoFrame.GetComponent<SingleSprite>();
			TPHelper tpHelper = photoFrame.GetComponent<TPHelper>();
			TPMeshTexture tpMeshTexture = photoFrame.GetComponent<TPMeshTexture>();
			
			// These components are removed so that only the plain mesh and the downloaded texture
			// stay on the frame; Destroy takes effect at the end of the frame.
			if(singleSpriteComponent != null) 
			{
				Destroy(singleSpriteComponent);
			}
			
			if(tpMeshTexture != null) 
			{
				Destroy(tpMeshTexture);
			}
			
			if(tpHelper != null) 
			{
				Destroy(tpHelper);
			}
			
			MeshFilter meshFilter = photoFrame.GetComponent<MeshFilter>();
			meshFilter.sharedMesh = singleTextureMesh;
			photoFrame.renderer.material.mainTexture = photoLoader.texture;
		}
	}
	
	public string Name 
	{
		get { return name; }
		set
		{
			name = value;
			// setFacebookConnectionText also writes headSlotText, so whichever runs last sets the
			// label.
			gameObject.transform.FindChild("headSlotText").GetComponent<TextMesh>().text = name;
		}
	}

	public string FbId
	{
		get { return inviteFbId; }
		set
		{
			inviteFbId = value;
			if (inviteFbId != string.Empty)
				activInviteBtn();
		}
	}

	public string senderFBId
	{
		set
		{
			giftFbId = value;
			if (giftFbId != string.Empty)
				activeSentLifeBtn();
		}
	}

	private void activInviteBtn()
	{
		inviteBtn.SetActive(true);
		inviteBtn.GetComponent<Button>().onTapEnd += inviteFriend;
	}

	private void activeSentLifeBtn()
	{
		sentLifeBtn.SetActive(true);
		sentLifeBtn.GetComponent<Button>().onTapEnd += sentGift;
	}
	
	private void activeFacebookConnectBtn()
	{
		facebookConnectBtn.SetActive(true);
		facebookConnectBtn.GetComponent<Button>().onTapEnd += OnFacebookConnectClick;
		
		if (photoFrame != null)
			photoFrame.SetActive(false);
			
		if (defaultAvatar != null)
			defaultAvatar.SetActive(false);
	}

	private void inviteFriend(GameObject button)
	{
		// The handler is held once, however often the row invites, and removed when the row goes, so
		// while the row lives every completed dialog hides its invite button.
		FacebookManager.dialogCompletedWithUrlEvent -= onComplete;
		FacebookManager.dialogCompletedWithUrlEvent += onComplete;
		FacebookSendRequest request = gameObject.AddComponent<FacebookSendRequest>();
		request.title = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_TITTLE);
		request.message = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_MESSAGE);
		request.to = new List<string> {inviteFbId.ToString()};
		
		request.Send();
	}

	private void sentGift(GameObject button) 
	{
		// The button is hidden before the session check, so a tap with no valid session hides it
		// and sends nothing.
		button.SetActive(false);

		if (FacebookAndroid.isSessionValid() && giftFbId != string.Empty)
		{
			var request = gameObject.AddComponent<FacebookSendRequest>();
			
			// Builds the payload {"data": {"gift": "life", "qty": 1}} for the request.
			var giftData = new Hashtable();
			var details = new Hashtable();
			details["gift"] = "life";
			details["qty"] = 1;
			giftData["data"] = details;
			
			request.title = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_TITTLE);
			request.message = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_MESSAGE);
			request.to = new List<string> { giftFbId };
			request.data = giftData;
			
			request.Send();

			// The component is removed right after Send; Destroy is deferred until the end of the
			// frame.
			Destroy(request);
		}
	}

	private void onComplete(string str)
	{
		inviteBtn.SetActive(false);
	}
	
	private void OnFacebookConnectClick(GameObject button)
	{
		PopupManager _popupManager = BubbleLand.GameHelpers.GetPopupManager();
		GameObject facebookPopup = _popupManager.CreatePopup("Facebook_Connection_popup");
		facebookPopup.AddComponent<PopupData>().data = false;
		// The current popup is only hidden for now, so it sits under the connection popup instead
		// of being closed.
		_popupManager.TemporaryHideLastPopup();
		_popupManager.ShowPopup(facebookPopup, -1);
	}
}
