/*
 * Level-lost popup offering a repair for cash or finishing the level. Init fills the button labels
 * and price, wires both buttons and picks the background and text from the BubbleConsts lose
 * flags. Each button's handler detaches itself after the first tap.
 */
using UnityEngine;
using GarraVel;

public class LosePopup : BaseBehaviour
{
    public GameObject exitBtn;
    public GameObject playAgainBtn;
    public TextMesh description;
    private int price;
    private GameModel _gameModel;
    private ConfigModel _configModel;
    private GameConfigData _gameConfigData;
    private UserModel _userModel;
    private UserCurrencyRemote _userRemote;
    private EventManager _eventManager;
    private PopupManager _popupManager;
	
  
	
	
	#region Init & Clean
        protected override void Init()
        {
            _configModel = _mainController.GetModel("Config") as ConfigModel;
            _gameModel = _mainController.GetModel("Game") as GameModel;
            _userModel = _mainController.GetModel("User") as UserModel;
            _gameConfigData = _configModel.gameConfig;
            // The currency remote is added to this popup's object and reused for the charge in
            // buyExtraLife.
            _userRemote = base.gameObject.AddComponent<UserCurrencyRemote>();
			_eventManager = _mainObject.GetComponent<EventManager>();
			_popupManager = _mainObject.GetComponent<PopupManager>();
			
            ((exitBtn.transform.FindChild("idle")).transform.FindChild("exitButtonText")).gameObject.GetComponent<TextMesh>().text = _gameModel.GetText("btn_finish");
            ((exitBtn.transform.FindChild("end")).transform.FindChild("exitButtonText")).gameObject.GetComponent<TextMesh>().text = _gameModel.GetText("btn_finish");
            Transform idleBtn = playAgainBtn.transform.FindChild("idle");
            Transform endBtn = playAgainBtn.transform.FindChild("end");
			
            (idleBtn.FindChild("playAgainText")).gameObject.GetComponent<TextMesh>().text = _gameModel.GetText("btn_repair");
            (endBtn.FindChild("playAgainText")).gameObject.GetComponent<TextMesh>().text = _gameModel.GetText("btn_repair");
            // The same price is shown on both button states and later charged in buyExtraLife.
            price = _gameConfigData.RepairPrice;
            (idleBtn.FindChild("price")).gameObject.GetComponent<TextMesh>().text = price.ToString();
            (endBtn.FindChild("price")).gameObject.GetComponent<TextMesh>().text = price.ToString();
			
            exitBtn.GetComponent<Button>().onTapEnd += new System.Action<GameObject>(finishGame);
            playAgainBtn.GetComponent<Button>().onTapEnd += new System.Action<GameObject>(buyExtraLife);
			
            string descriptionText = string.Empty;
            TPHelper backgroundHelper = base.transform.FindChild("background").gameObject.GetComponent<TPHelper>();
            // The bee flag wins if both are set. The flag of the shown cause stays set while the
            // other one is cleared. With neither set, the description stays empty and the
            // background unchanged.
            if (BubbleConsts.LOSE_POPUP_BEEZE)
            {
                BubbleConsts.LOSE_POPUP_HAWK = false;
                backgroundHelper.OnTextureChange("beehive_attack");
				descriptionText = _gameModel.GetText("text_failCauseDoom");
            }
            else if (BubbleConsts.LOSE_POPUP_HAWK)
            {
                BubbleConsts.LOSE_POPUP_BEEZE = false;
                backgroundHelper.OnTextureChange("die-hawk");
                descriptionText = _gameModel.GetText("text_failCauseBomb");
            }
            description.text = descriptionText;
        }
		
		protected override void Clean()
        {
			_gameModel = null;
			_userModel = null;
			_userRemote = null;
			_configModel = null;
			_gameConfigData = null;
			_popupManager = null;
			_eventManager = null;
        }
	#endregion
	
	
		
        // Use this for initialization
        void Start()
        {
            if (!SoundsArray.isMute)
            {
                audio.Play();
            }
        }
        private void buyExtraLife(GameObject button)
        {
			GamePlaySoundController.Instance.PlayClickSound();
            // Equal cash is enough: a price of 50 with cash of 50 buys the repair, while cash of
            // 40 ends the level as if Finish were tapped.
            if (price > _userModel.Cash)
            {
                finishGame(this.gameObject);
            }
            else
            {
                // Cash is taken locally and announced first, then the same negative amount is sent
                // to the server through _userRemote.
                _userModel.Cash -= price;
				_eventManager.DispatchEvent(new CashEvent(-price));

                _userRemote.cash = -price;
                _userRemote.Execute();
                _eventManager.DispatchEvent(new ExtraBubblesEvent(0));
                closePopup();
            }
            // Removed after either outcome, so later taps on this button do nothing.
            playAgainBtn.GetComponent<Button>().onTapEnd -= new System.Action<GameObject>(buyExtraLife);

        }
        private void finishGame(GameObject button)
        {
			GamePlaySoundController.Instance.PlayClickSound();
			// EndLevelEvent(0, false) hands the end of the level to its listeners; the handler
			// then detaches so it runs only once.
			_eventManager.DispatchEvent(new EndLevelEvent(0, false));
            exitBtn.GetComponent<Button>().onTapEnd -= new System.Action<GameObject>(finishGame);

        }

        private void closePopup()
        {
        	_popupManager.HideLastPopup();
        }
}
