/*
 * Popup for running out of lives: Init fetches the popup manager and game model, and Start fills
 * the labels and wires exit to close and buy to replace this popup with the lives shop.
 */
using UnityEngine;

public class NoLivePopup : BaseBehaviour
{
	public GameObject buyLiveBtn;
	public GameObject exitBtn;
	
	public TextMesh headText;
	public TextMesh descriptionText;
	
	private PopupManager _popupManager;
	private GameModel _gameModel;
	
	protected override void Init()
	{
		_popupManager = _mainObject.GetComponent<PopupManager>();
		_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
	}
	
	protected override void Clean()
	{
		_popupManager = null;
		_gameModel = null;
		
		buyLiveBtn = null;
		exitBtn = null;
		
		headText = null;
		descriptionText = null;
	}
	
	private void Start()
	{
		headText.text = _gameModel.GetText("btn_watch");
		// The description wraps at 22 characters.
		descriptionText.text = ConversionUtils.lineWrap(_gameModel.GetText("info_noLifes"), 22, true);
		
		gameObject.transform.FindChild("buttonText").GetComponent<TextMesh>().text = "ADD LIVES";
		
		exitBtn.GetComponent<Button>().onTapEnd += closePopup;
		buyLiveBtn.GetComponent<Button>().onTapEnd += goToShopPopup;
	}
	
	private void closePopup(GameObject button) 
	{
		_popupManager.HideLastPopup();
	}
	
	private void goToShopPopup(GameObject button)
	{
		// This popup is hidden before the shop is created, so the shop replaces it instead of
		// stacking on it.
		_popupManager.HideLastPopup();
		GameObject shopPopup = _popupManager.CreatePopup("BuyLives_popup");
		_popupManager.ShowPopup(shopPopup);
	}
}
