using UnityEngine;

// The argument a popup reads in Start.
public class PopupData : MonoBehaviour {
	
	public object data;
}
