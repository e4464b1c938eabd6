/*
 * Shop button for one coloured special bubble. setBubble must be called first: it stores the id,
 * picks the mesh texture from a fixed id-to-name table, makes the next use free when the player
 * owns a bubble pack, and subscribes the tap handler. A free tap adds the bubble at once and shows
 * the cash icon. A paid tap adds it 1.7 seconds after the purchase check passes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BubbleLand;

public class ExtraBubbles : BaseBehaviour {
	
	public int bubbleID;	
	public GameObject bubble;
	public GameObject cashIcon;
	
	public bool freeBubble;
	
	Dictionary<int, string>	bubblesTextureName;
	
	void getExtraBubble (GameObject button)
	{
		if(freeBubble)
		{
			freeBubble = false;
			
			if (cashIcon != null)
			{
				cashIcon.SetActive(true);
			}
			
			GameObject.Find("-Player_Prefab").GetComponent<PlayerControler>().addSpecialBubbles(bubbleID);
		}
		else if(gameObject.GetComponent<SimplePurchasableManager>().checkUserMoney () )
		{
			StartCoroutine("AddExtraBubbles");	
		}
	}
	
	IEnumerator AddExtraBubbles()
	{
		yield return new WaitForSeconds(1.7f);
		GameObject.Find("-Player_Prefab").GetComponent<PlayerControler>().addSpecialBubbles(bubbleID);
	}
	
	private void createBubbleDictionary()
	{
		bubblesTextureName = new Dictionary<int, string> ();
		bubblesTextureName.Add (1, "Bubble Normal Yellow");
		bubblesTextureName.Add (2, "Bubble Normal Red");
		bubblesTextureName.Add (3, "bubble_teal");
		bubblesTextureName.Add (4, "Bubble Normal Green");
		bubblesTextureName.Add (5, "bubble_blue");
	}
	
	public void setBubble(int id)
	{
		bubbleID = id;
		
		createBubbleDictionary ();
		
		if(GamePlayUserData.bubblePack > 0)
		{
			if(cashIcon != null)
			{
				cashIcon.SetActive(false);
			}
			freeBubble = true;
		}
		
		gameObject.GetComponent<Button> ().onTapEnd += getExtraBubble;
		
		TPMeshTexture mesh = bubble.gameObject.GetComponent<TPMeshTexture>();
		
		// Only ids 1 to 5 have an entry; any other id makes the dictionary indexer throw
		// KeyNotFoundException.
		mesh.texture = bubblesTextureName[bubbleID];
		
		mesh.UpdateView();
		
		GameModel gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
		
		gameObject.GetComponent<HUDTooltip>().description = gameModel.GetText("info_pack");
	}
	

	protected string createPath(string buttonName)
	{
		string	_path = string.Empty;
		
		_path = DeviceSupportInfo.GraphicPrefix;
		
		// High is mapped to Med, so both produce the path Graphics/Med/GamePlay/Bubbles/ followed
		// by the button name.
		if(_path == "High")
			_path = "Med";
		
		return	 "Graphics/" + _path +  "/GamePlay/Bubbles/" + buttonName;
	}
}
