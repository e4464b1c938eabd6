using System;
using UnityEngine;

// Missing from the project, written from its callers: PopupManager calls onPopupFinishEnd when it
// closes the popup this sits on.
public class PopupDelegate : MonoBehaviour {
	
	public Action onPopupFinishEnd;
}
