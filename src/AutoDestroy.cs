/*
 * Destroys its game object time seconds after it starts.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {
	
	public float	time = 1.0f;
	
	void Start () 
	{
		Destroy(gameObject, time);
	}
	
	void Update () 
	{

	}
}
