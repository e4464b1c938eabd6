/*
 * Switches on each listed GameObject when this component awakes, skipping a null array and any
 * unassigned or destroyed entries.
 */
using UnityEngine;

public class ActivateOnAwake : MonoBehaviour
{
	public GameObject[]		objectsToActivateOnAwake;

	// Use this for initialization
	void Awake()
	{
		if(objectsToActivateOnAwake != null)
		{
			for(int i = 0, objectsLength = objectsToActivateOnAwake.Length; i < objectsLength; ++i)
			{
				GameObject obj = objectsToActivateOnAwake[i];
				if(obj)
				{
					obj.SetActive(true);
				}
			}
		}
	}
}
