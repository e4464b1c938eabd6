/*
 * Clicking logs a message and loads scene 0.
 */
using UnityEngine;

public class GamePlayTryAginButton : MonoBehaviour {
	
	void OnMouseDown()
	{
		Debug.Log("SASA");
		Application.LoadLevel (0);
	}
}
