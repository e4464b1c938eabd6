/*
 * Sets the playback speeds of the two idle clips at start, and offers methods that cross-fade to
 * either one.
 */
using UnityEngine;

public class LeftHudAnimationControl : MonoBehaviour
{
	// Idle Speed
	public float idleSpeedIn = 1f;

	public float idleSpeedOut = 1f;
	
	void Start ()
	{
		animation["lPanelIdle"].speed = idleSpeedIn;
		animation["lPanelOutIdle"].speed = idleSpeedOut;
	}
	
	public void PlayIdleUpAnimation(){
		animation.CrossFade("lPanelOutIdle");
	}
	
	public void PlayIdleDownAnimation(){
		animation.CrossFade("lPanelIdle");
	}
}
