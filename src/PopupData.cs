using UnityEngine;

// Missing from the project, written from its callers: the argument a popup reads in Start.
public class PopupData : MonoBehaviour {
	
	public object data;
}
