using System;
using UnityEngine;

// PopupManager calls onPopupFinishEnd when it closes the popup this sits on.
public class PopupDelegate : MonoBehaviour {
	
	public Action onPopupFinishEnd;
}
