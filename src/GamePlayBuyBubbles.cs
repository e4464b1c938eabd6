/*
 * Clicking this object's collider hides the parent object and the fade overlay.
 */
using UnityEngine;

public class GamePlayBuyBubbles : MonoBehaviour {
	
	public int bubblesToBuy;
	public GameObject parent;
	public GameObject fade;
	
	void OnMouseDown()
	{
        parent.SetActive(false);
		fade.SetActive(false);
	}
}
