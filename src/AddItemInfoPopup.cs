/*
 * Info popup shown when an item runs short. Start reads a type string from the PopupData
 * component, fills the title, its shadow, the description and both button states with texts keyed
 * by that type, and wires the two buttons. The close button only hides the last popup. The show
 * button hides it and opens the buy popup for the same type, so the type string also picks the
 * prefab name.
 */
using UnityEngine;

public class AddItemInfoPopup : BaseBehaviour
{
	//Components
	private PopupManager _popupManager;
	private GameModel _gameModel;
	
	//Vars
	private string _type;
	
	protected override void Init()
	{
		_popupManager = _mainObject.GetComponent<PopupManager>();
		_gameModel = (_mainController as BubbleAgeManager).GetModel( "Game" ) as GameModel;
	}
	
	protected override void Clean()
	{
		_popupManager = null;
		_gameModel = null;
	}
	
	private void Start()
	{
		PopupData pd = gameObject.GetComponent<PopupData>();
		// The type is spliced into every key, e.g. "Cash" (as BuyBoosterPopup passes it) gives
		// label_noCash, info_noCash and btn_addCash, and on show the BuyCash_popup prefab.
		_type = (string)pd.data;
		
		//Buttons
		Button closeBtn = gameObject.transform.FindChild( "closeBtn" ).GetComponent<Button>();
		Button showBtn = gameObject.transform.FindChild( "showBtn" ).GetComponent<Button>();
		
		GameObject popupName = gameObject.transform.FindChild( "popupNameText" ).gameObject;
		GameObject popupNameShadow = gameObject.transform.FindChild( "popupNameTextShadow" ).gameObject;
		GameObject description = gameObject.transform.FindChild( "descriptionText" ).gameObject;
		
		//Components
		TextMesh popupNameText = popupName.GetComponent<TextMesh>();
		TextMesh popupNameShadowText = popupNameShadow.GetComponent<TextMesh>();
		TextMesh descriptionText = description.GetComponent<TextMesh>();
		
		//Set the type
		popupNameText.text = _gameModel.GetText( "label_no" + _type );
		popupNameShadowText.text = _gameModel.GetText( "label_no" + _type );
		descriptionText.text = _gameModel.GetText( "info_no" + _type ).lineWrap( 55, true );
		
		// The button has separate idle and end children, each with its own buttonText, so both get
		// the same label.
		GameObject playTextIdle = showBtn.gameObject.transform.FindChild( "idle" ).gameObject.transform.FindChild( "buttonText" ).gameObject;
		GameObject playTextEnd = showBtn.gameObject.transform.FindChild( "end" ).gameObject.transform.FindChild( "buttonText" ).gameObject;
		playTextIdle.GetComponent<TextMesh>().text = _gameModel.GetText( "btn_add" + _type );
		playTextEnd.GetComponent<TextMesh>().text = _gameModel.GetText( "btn_add" + _type );
		
		showBtn.onTapEnd += show;
		closeBtn.onTapEnd += close;
	}
	
	private void close( GameObject button )
	{
		_popupManager.HideLastPopup();
	}
	
	private void show( GameObject button )
	{
		_popupManager.HideLastPopup();
		
		GameObject buyPopup = _popupManager.CreatePopup( "Buy" + _type + "_popup" );
		_popupManager.ShowPopup( buyPopup );
	}
}
