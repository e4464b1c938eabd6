/*
 * Drives one level node on the map. Init reads the user and game models, wires the node's tap to
 * open a pre-level or buy-lives popup, and wires the photo frame's getLive button to send a life
 * to a friend over Facebook. It labels the node with its level number, then either hides the node
 * when it is beyond the user's MaxLevel or adds star copies, capped at maxStars. MapSetup fills
 * friendFacebookId and calls activeState to toggle the node's highlight animation.
 */
using UnityEngine;
using System.Collections;
using GarraVel;

public class MapLevelSetup : BaseBehaviour {
	public GameObject starPrototype;
	public int level;

	private Transform _starTransform;
	private TextMesh _levelText;
	private GameObject activeAnimation;

	public int maxStars =3;
	public string friendFacebookId =string.Empty;

	private UserModel _userModel;
	private GameModel _gameModel;
	private PopupManager _popupManager;

	protected override void Init() {
		_userModel = (_mainController as BubbleAgeManager).GetModel("User") as UserModel;
		_gameModel = (_mainController as BubbleAgeManager).GetModel("Game") as GameModel;
		_popupManager =_mainObject.GetComponent("PopupManager") as PopupManager;
		Button button = gameObject.GetComponent("Button") as Button;
		// The path photoFrame/getLive must exist under this node, or FindChild returns null and
		// the GetComponent call throws.
		Button liveButton = (gameObject.transform.FindChild("photoFrame/getLive").GetComponent("Button") as Button);
		button.onTapEnd +=(showPreLevel);
		liveButton.onTapEnd +=(sendLive);
		// The send-life button shows only while a Facebook session is valid.
		liveButton.gameObject.SetActive(FacebookAndroid.isSessionValid());
		_levelText = gameObject.GetComponentInChildren(typeof(TextMesh)) as TextMesh;
		_levelText.text = level.ToString();
		_starTransform = gameObject.transform.Find("stars");
		activeAnimation = (gameObject.transform.Find ("activeAnimation")).gameObject;
		// Nodes past MaxLevel stay hidden; with MaxLevel 5, node 6 is deactivated and gets no
		// stars.
		if (_userModel.MaxLevel < level) {
			gameObject.SetActive (false);
		} else {
			// Clamps the stored star count, so a stored 4 shows 3 stars with the default maxStars.
			addStars(Mathf.Min(_userModel.GetLevelStars(level),maxStars));
		}
	}

	private void Start() {
		if (level == _userModel.MaxLevel && level < 11) {
		}
	}

	/// <summary>
	/// With no whole paid life (as the HUD shows it) and no free lives left, the buy-lives popup
	/// opens instead of the level.
	/// </summary>
	private void showPreLevel(GameObject button) {
		if ((int)_gameModel.lives > 0 || _gameModel.freeLives > 0) {
			// The level number travels to the popup through an added PopupData component.
			GameObject popup= _popupManager.CreatePopup("PreLevel_popup");
			(popup.AddComponent ("PopupData") as PopupData).data =level;
			_popupManager.ShowPopup(popup);
		}else{
			GameObject popup= _popupManager.CreatePopup("BuyLives_popup");
			_popupManager.ShowPopup(popup);
		}
		// Any PlaySound receiver up the hierarchy gets the clip name; DontRequireReceiver keeps
		// this silent when none exists.
		SendMessageUpwards ("PlaySound", "locationClick", SendMessageOptions.DontRequireReceiver);

	}

	private void sendLive(GameObject button) {
		// The button hides before the session check, so it disappears even when no request is
		// sent.
		button.gameObject.SetActive (false);
		if (FacebookAndroid.isSessionValid () && friendFacebookId!=string.Empty) {
			var sendRequest = gameObject.AddComponent("FacebookSendRequest") as FacebookSendRequest;
			var data		= new Hashtable ();
			var giftData	= new Hashtable ();
			
			// Payload sent with the request has the shape data: {gift: life, qty: 1}.
			giftData["gift"]="life";
			giftData["qty"]	=1;
			data["data"]	=giftData;

			sendRequest.title	=_gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_TITTLE);
			sendRequest.message	=_gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_MESSAGE);
			sendRequest.to		=new System.Collections.Generic.List<string>{friendFacebookId};
			sendRequest.data	=data;
			sendRequest.Send ();
			// The request component is removed right after Send; Unity defers the destroy to the
			// end of the frame.
			DestroyObject(sendRequest);
		}
	}

	/// <summary>
	/// True shows and plays the highlight animation and hides the icon child; false stops it and
	/// shows the icon again. Does nothing while activeAnimation is unset.
	/// </summary>
	public void activeState(bool state) {
		if(activeAnimation){
			activeAnimation.SetActive(state);
			(gameObject.transform.FindChild("icon")).gameObject.SetActive(!state);
			if(state){
				activeAnimation.animation.Play();
			}else{
				activeAnimation.animation.Stop();
			}
 		}
	}

	/// <summary>
	/// Offsets are local to the stars child: one star centred, two at x ±0.15 lowered 0.05, three
	/// as a centred star plus two at x ±0.20 lowered 0.10. Zero or any other count hides the stars
	/// container.
	/// </summary>
	private void addStars(int starsNumber) {
		if (starsNumber == 1) {
			createStar(Vector3.zero);
		}else if (starsNumber == 2) {
			createStar(new Vector3(-0.15f, -0.05f, 0f));
			createStar(new Vector3(0.15f, -0.05f, 0f));
		}else if (starsNumber == 3) {
			createStar(Vector3.zero);
			createStar(new Vector3(-0.20f, -0.10f, 0f));
			createStar(new Vector3(0.20f, -0.10f, 0f));
		} else {
			_starTransform.gameObject.SetActive(false);
		}
	}

	private void createStar(Vector3 position) {
		var star = Instantiate(starPrototype) as GameObject;
		star.transform.parent = _starTransform;
		star.transform.localPosition = position;
		// Halves the copy's x and y scale and keeps z.
		star.transform.localScale = new Vector3(star.transform.localScale.x / 2, star.transform.localScale.y / 2, star.transform.localScale.z);
	}
}
