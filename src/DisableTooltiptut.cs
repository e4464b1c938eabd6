/*
 * Hides the assigned tutorial object when this object's collider is clicked.
 */
using UnityEngine;

public class DisableTooltiptut : MonoBehaviour {
	
	public GameObject	_tutorial;
	
	void OnMouseDown()
	{		
		_tutorial.SetActive (false);
	}
}
