/*
 * Exit only writes a debug log message and does nothing else.
 */
using UnityEngine;

public class GameplayTouchActions : MonoBehaviour {

	public void Exit(){
		Debug.Log("dupa");

	}
	
}
