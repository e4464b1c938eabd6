/*
 * Android Facebook login popup that links the player's Facebook account to the game. connect
 * starts a read-permission login and subscribes to the plugin's session-opened and login-failed
 * events. Success, failure and the post-pause check each unsubscribe both handlers and clear
 * _isConnecting. On success, the id from a 'me' request is compared with the one stored in
 * PersistentData. A match restarts the game with the merge flag set, while a mismatch asks the
 * backend to merge accounts before restarting.
 */
using UnityEngine;


using Prime31;

public class FacebookConnectionPopup : BaseBehaviour
{
	private GameModel _gameModel;
	private PopupManager _popupManager;
	private SpinnerLoader _loader;
	
	/// <summary>
	/// True from connect until a login result arrives or the post-pause check runs;
	/// checkConnectStatus acts only while it is set.
	/// </summary>
	private bool _isConnecting = false;
	
	public TextMesh _facebookConectText;
	public TextMesh _connectWithText;
	public TextMesh _facebookText;
	public GarraVel.TextSetter connectText;
	
	public FacebookConnectionPopup() {}
	
	protected override void Init ()
	{
		_popupManager = _mainObject.GetComponent<PopupManager>();
		_loader = gameObject.GetComponent<SpinnerLoader>();
	}
	
	protected override void Clean ()
	{
		_popupManager = null;
		_loader = null;
	}	
	
	// Use this for initialization
	private void Start ()
	{
		_gameModel = _mainController.GetModel("Game") as GameModel;
		
		// The popup's data must be a boxed bool; true hides the close button.
		bool isClose = (bool) gameObject.GetComponent<PopupData>().data;
		
		if (Debug.isDebugBuild) {
			Debug.Log("isClose=" + isClose);
		}
		
		gameObject.transform.FindChild("closeBtn").gameObject.SetActive(!isClose);
		
		Button closeButton = gameObject.transform.FindChild("closeBtn").gameObject.GetComponent<Button>();
		Button connectButton = gameObject.transform.FindChild("connectBtn").gameObject.GetComponent<Button>();
		
		closeButton.onTapEnd += close;
		connectButton.onTapEnd += connect;
		
		_facebookConectText.text = _gameModel.GetText("mobile_facebookc");
		gameObject.transform.FindChild("popupNameTextShadow").gameObject.GetComponent<TextMesh>().text = _facebookConectText.text;
		_connectWithText.text = _gameModel.GetText("mobile_cwfacebook");
		_facebookText.text = _gameModel.GetText("mobile_facebook");
		connectText.Text = _gameModel.GetText("mobile_connect");
	}
	
	/// <summary>
	/// On resume during a login, waits 0.25 s before checkConnectStatus; if a login callback has
	/// cleared _isConnecting by then, the check does nothing.
	/// </summary>
	private void OnApplicationPause( bool pause )
	{
		if( !pause && _isConnecting )
		{
			Invoke("checkConnectStatus", 0.25f);
		}
	}
	
	private void connect( GameObject button )
	{
		_isConnecting = true;
		_loader.Show();
		string [] permissions = {"public_profile", "email", "user_friends"};
		FacebookAndroid.loginWithReadPermissions(permissions);
		
		FacebookManager.sessionOpenedEvent += loginSuccess;
		FacebookManager.loginFailedEvent += loginFail;
	}
	
	private void close( GameObject button )
	{
		_popupManager.HideLastPopup();
	}
	
	/// <summary>
	/// Abandons a login that produced no callback: it drops both event handlers and hides the
	/// spinner without showing an error.
	/// </summary>
	private void checkConnectStatus()
	{
		if( _isConnecting )
		{
			FacebookManager.sessionOpenedEvent -= loginSuccess;
			FacebookManager.loginFailedEvent -= loginFail;
			
			 _isConnecting = false;
			_loader.Hide();
		}
	}
	
	private void reInitGame()
	{
		_mainObject.AddComponent<ReInitGame>().Launch();
		
		_popupManager.Reset();
		_popupManager.RemoveAll();
	}
	
	/// <summary>
	/// Logs out of Facebook and hides the spinner, leaving this popup open.
	/// </summary>
	private void mergeFail() {
		Debug.Log("Merge Failed. Loging out from FB.");
		FacebookAndroid.logout();
		_loader.Hide();
	}
	
	private void loginSuccess(){
		Debug.Log("Login Succedd - still here");
		Debug.Log("FacebookConnectionPopup::LoginSuccess " + GetHashCode());
		_isConnecting = false;
		
		FacebookManager.sessionOpenedEvent -= loginSuccess;
		FacebookManager.loginFailedEvent -= loginFail;

		var boot = GameObject.FindWithTag ("GameController");
		var deviceData = boot.GetComponent<PersistentData>();
		// merge is saved as false before the 'me' request, so every failure path leaves it false;
		// only a matching id sets it to true.
		deviceData.SaveProperty("merge", false, true);

		Facebook.instance.getMe (delegate(string error, FacebookMeResult result) {
			if(error != null) {
				Debug.Log ("FacebookConnectionPopup:: Request for user's data is failed! - error: " + error);
				mergeFail();
				return;
			}
			if(result == null){
				Debug.Log ("FacebookConnectionPopup:: 'me' Graph Request failed: result=" + result);
				mergeFail();
				return;
			}
			Debug.Log("FacebookConnectionPopup:: 'me' Graph Request result=" + result);
			var data = Json.decodeObject<FacebookMeResult>(result);
			string fbId = data.id;
			object storedFbId = deviceData.GetProperty("facebook_id");
			// The stored id comes back as an object and is compared as a string; a missing id
			// counts as a mismatch and goes to the backend merge.
			if (storedFbId != null && storedFbId.ToString() == fbId) {
				if (Debug.isDebugBuild) {
					Debug.Log("Facebook ID match to current account.");
				}
				deviceData.SaveProperty("merge", true, true);
				reInitGame();
			} else {
				if (Debug.isDebugBuild) {
					Debug.Log("Facebook ID doesn't match to current account. Calling merge command on backend.");
				}
				var request = _mainObject.AddComponent<MergeUserRemote>();
				request.fbResponseData = data;
				request.fail += mergeFail;
				request.complete += reInitGame;
				request.Execute();
			}			
		});
	}
	
	/// <summary>
	/// Clears the connecting state, logs out, unsubscribes and hides the spinner, then adds an
	/// Info_popup carrying the plugin's error message and hides the last popup.
	/// </summary>
	private void loginFail( P31Error error ){
		Debug.Log("DEBUG - fb login fail: " + error.message);
		
		_isConnecting = false;
		FacebookAndroid.logout();
		
		FacebookManager.sessionOpenedEvent -= loginSuccess;
		FacebookManager.loginFailedEvent -= loginFail;
		
		_loader.Hide();
		
		GameObject popup = _popupManager.CreatePopup("Info_popup");
		InfoPopup iPopup = popup.GetComponent<InfoPopup>();
		iPopup.titleText.text = "Error";
		iPopup.descriptionText.text = error.message;
		_popupManager.AddPopup(popup, 1);
		_popupManager.HideLastPopup();
	}	
}
