/*
 * Cycles the renderer's main texture through the tail array, one frame every time seconds, with a
 * coroutine that restarts itself after each frame until a non-looping run reaches the end.
 */
using UnityEngine;
using System.Collections;

public class Animator : MonoBehaviour {
	
	public Texture2D[] tail;
	public float	time = 0.5f;
	public bool		loop = true;
	
	bool Stop = false;
	
	int i = 0;
	
	void Start () 
	{
		StartCoroutine(WaitForChange());
	}
	
	IEnumerator WaitForChange()
	{
		yield return new WaitForSeconds(time);
		
		if (i == tail.Length && loop)
		{
			i = 0;
		}
		else if (i == tail.Length && !loop)
		{
			i = tail.Length - 1;
			renderer.material.mainTexture = tail[i];
			Stop = true;
		}
		
		renderer.material.mainTexture = tail[i];
		
		i++;
		
		if (!Stop)
		{
			StartCoroutine(WaitForChange());
		}
	}
}
