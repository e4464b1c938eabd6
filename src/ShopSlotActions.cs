/*
 * Tap-selectable shop slot that shows a check mark while active. Activating it sends an updateSlot
 * message, carrying this slot's GameObject, to the parent.
 */
using UnityEngine;

public class ShopSlotActions : BaseBehaviour {
	public GameObject _checkMark;
	private Tap _slot;
	public bool active = false;
	
	protected override void Init() {		
		_slot = gameObject.GetComponent<Tap>();
		_slot.onTap += setSlot;
		
		if (active) {
			activeSlot();
		}
		else {
			inactiveSlot();
		}
	}
	
	private void setSlot() {
		// Tapping a slot that is already active does nothing, so updateSlot is not sent again.
		if (!active) {
			activeSlot();
		}
	}
	
	public void activeSlot() {
		active = _checkMark.renderer.enabled = true;
		gameObject.transform.parent.SendMessage("updateSlot", gameObject);
	}
	
	public void inactiveSlot() {
		active = _checkMark.renderer.enabled = false;
	}
}
