/*
 * Shows the current gameplay multiplier from GamePlayUserData on this object's TextMesh at start.
 */
using UnityEngine;

public class FxBubbleDestroyText : MonoBehaviour 
{
	TextMesh infoText;
	
	void Start () 
	{
		infoText = gameObject.GetComponent<TextMesh>();
		
		infoText.text = GamePlayUserData._actualGameplayMultiplier.ToString();
	}
}
