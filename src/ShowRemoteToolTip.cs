/*
 * Forwards taps on this object to the parent HUDTooltip: a press begins the tooltip, and release
 * or the pointer leaving cancels it once.
 */
using UnityEngine;

public class ShowRemoteToolTip : MonoBehaviour {
	
	public HUDTooltip _parent;
	/// <summary>
	/// Set on press so that only the first of release or exit sends onTapCancel.
	/// </summary>
	private bool isActive = false;
	
	private void OnMouseDown()
	{
		_parent.onTapBegin(gameObject);
		isActive = true;
	}
	
	private void OnMouseUp()
	{
		if(isActive){
			_parent.onTapCancel(gameObject);
			isActive = false;
		}
	}
	
	private void OnMouseExit()
	{
		if(isActive){
			_parent.onTapCancel(gameObject);
			isActive = false;
		}
	}
}
