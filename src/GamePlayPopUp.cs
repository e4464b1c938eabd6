/*
 * Shows one of four localized text popups at a time and hides it again after one second. Start
 * fills their texts from the helper's text lookup. ShowPopup hides every popup, shows the chosen
 * one and restarts the timer coroutine, which then resets actualPopupID and clears the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamePlayPopUp : MonoBehaviour {
	public HellpersController _helpers;

	public static bool isActivate = true;

	public GameObject[] popup;

	/// <summary>
	/// -1 means no popup is showing; DeactivatePopup sets it back to this.
	/// </summary>
	public int actualPopupID = -1;
	
	void Start () {
		isActivate = true;
		// Start indexes entries 0 to 3, so popup must hold at least four objects.
		popup[0].GetComponent<TextMesh>().text = _helpers.GetTextFromGameModel("text_drop_1");
		popup[1].GetComponent<TextMesh>().text = _helpers.GetTextFromGameModel("text_pop_1");
		popup[2].GetComponent<TextMesh>().text = _helpers.GetTextFromGameModel("text_drop_2");
		popup[3].GetComponent<TextMesh>().text = _helpers.GetTextFromGameModel("text_pop_2");
	}
	
	public void DisablePopUps(){
		foreach(GameObject go in popup){
			go.SetActive(false);
		}
	}

	public void ShowPopup(int popupID){
		if(actualPopupID != -1 && isActivate){
			base.StopCoroutine("DeactivatePopup");
			foreach(GameObject go in popup){
				go.SetActive(false);
			}
			popup[popupID].SetActive(true);
			base.StartCoroutine("DeactivatePopup");
			actualPopupID = popupID;
		} else {
			foreach(GameObject go in popup){
				go.SetActive(false);
			}
			popup[popupID].SetActive(true);
			base.StopCoroutine("DeactivatePopup");
			base.StartCoroutine("DeactivatePopup");
			actualPopupID = popupID;
		}
	}
	
	public void ClearScreen(){
		foreach(GameObject go in popup){
			go.SetActive(false);
		}
	}

	IEnumerator DeactivatePopup(){
		yield return new WaitForSeconds(1f);
		actualPopupID = -1;
		ClearScreen();
	}
}
