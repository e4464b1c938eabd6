/*
 * Releasing a click on this slot disables its collider and asks the linked popup to buy one slot.
 */
using UnityEngine;

public class UnlockSingleAreaSlot : MonoBehaviour {
	
	public UnlockAreaPopup _unlockPopup;
	
	private void OnMouseUp()
	{
		collider.enabled = false;
		_unlockPopup.BuySingleSlot();
	}
	
	
}
