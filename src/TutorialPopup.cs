/*
 * Tutorial popup whose state number comes from the PopupData data on the same GameObject. That
 * number selects the localized title, three slot descriptions and three pictures. Init labels
 * playBtn and wires both closeBtn and playBtn to the same close handler. Start, which runs after
 * Init, fills in the content.
 */
using System;
using UnityEngine;
public class TutorialPopup : BaseBehaviour {
	private GameModel _gameModel;
	private PopupManager _popupManager;
	private UnityEngine.Object data;
	private int tutorialState;
	
	protected override void Init() {		
		_gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
		_popupManager = _mainObject.GetComponent<PopupManager>();
		
		Button closeBtn = gameObject.transform.FindChild("closeBtn").GetComponent<Button>();
		Button playBtn = gameObject.transform.FindChild("playBtn").GetComponent<Button>();
		playBtn.transform.FindChild("idle/buttonText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_play");
		playBtn.transform.FindChild("end/buttonText").GetComponent<TextMesh>().text = _gameModel.GetText("btn_play");
		closeBtn.onTapEnd += close;
		playBtn.onTapEnd += close;
	}
	
	protected override void Clean() {
		_gameModel = null;
		_popupManager = null;
	}
	
	private void Start() {		
		// The data object is unboxed to int, so the opener must store an int there. For example,
		// state 3 reads label_tut_3 and tut_3_1 through tut_3_3.
		tutorialState = (int) gameObject.GetComponent<PopupData>().data;
		
		transform.FindChild("popupNameText").gameObject.GetComponent<TextMesh>().text = _gameModel.GetText("label_tut_"+tutorialState.ToString());
		transform.FindChild("popupNameTextShadow").gameObject.GetComponent<TextMesh>().text = _gameModel.GetText("label_tut_"+tutorialState.ToString());
		
		// The slots are named slot1 to slot3, matching the 1-based index used in the text keys and
		// the texture names.
		for (int i = 1; i <= 3; i++) {
			GameObject slot = transform.FindChild("slot"+i).gameObject;
			slot.transform.FindChild("description").GetComponent<TextMesh>().text = updateTutorialText(_gameModel.GetText("tut_"+tutorialState.ToString()+"_"+i.ToString()));
			slot.transform.FindChild("picture").gameObject.GetComponent<TPHelper>().OnTextureChange(getTextureName(i));
		}
	}
	
	private string getTextureName(int slotNumber) {
		string name = string.Empty;
		
		// States 1 to 15 each map to a texture prefix. Any other state leaves the prefix empty,
		// which gives bare names such as "1.png".
		switch (tutorialState) {
			case 1:
				name = "tutorial_ho_to_play_";
				break;
			case 2:
				name = "tutorial_cage_";
				break;
			case 3:
				name = "tutorial_wood_bubble_";
				break;
			case 4:
				name = "tutorial_stone_";
				break;
			case 5:
				name = "tutorial_beehive_";
				break;
			case 6:
				name = "tutorial_suprise_";
				break;
			case 7:
				name = "tutorial_switch_";
				break;
			case 8:
				name = "tutorial_ice_";
				break;
			case 9:
				name = "tutorial_spiders_";
				break;
			case 10:
				name = "tutorial_snail_";
				break;
			case 11:
				name = "tutorial_lock_";
				break;
			case 12:
				name = "tutorial_hutchet_";
				break;
			case 13:
				name = "tutorial_hawk_";
				break;
			case 14:
				name = "tutorial_frog_";
				break;
			case 15:
				name = "tutorial_infection_";
				break;
		}
		
		// For example, state 2 and slot 3 yield "tutorial_cage_3.png".
		return name + slotNumber.ToString() + ".png";
	}
	
	private string updateTutorialText(string text) {
		return ConversionUtils.lineWrap(text,38,true);
	}
	
	private void close(GameObject button) {
		closePopup();
	}
	
	private void closePopup() {
		_popupManager.HideLastPopup();
	}
}
