/*
 * Destroys its game object 0.8 seconds after it starts.
 */
using UnityEngine;

public class EnergyFxBubble : MonoBehaviour {
	
	void Start () 
	{
		Destroy(gameObject, 0.8f);
	}
}
