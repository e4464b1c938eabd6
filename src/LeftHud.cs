/*
 * Each click on this object's collider toggles the panel state, cross-fading a panel clip and
 * playing a matching arrow clip; reverse swaps the clip pairs.
 */
using UnityEngine;

public class LeftHud : MonoBehaviour
{

	private int _stan; // 0= hide, 1= show
	public Animation hud_animation;
	public Animation arrowAnimation;
	
	// Swaps the in and out animations
	public bool reverse;
	
	// Use this for initialization
	void Start ()
	{
		// Starts shown, so the first click plays the out clips, or the in clips when reverse is
		// set.
		_stan = 1;
		
	}


	// Click Left Hud
	private void OnMouseDown ()
	{
			if (_stan == 0) {
				_stan = 1;
				if (!reverse) {
					hud_animation.CrossFade ("lPanelIn");
					arrowAnimation.Play("arrodUp");
				} else {
					hud_animation.CrossFade ("lPanelOut");
					arrowAnimation.Play("arrodDown");
				}
				
			} else if (_stan == 1) {	
				_stan = 0;
				if (!reverse) {
					hud_animation.CrossFade ("lPanelOut");
					arrowAnimation.Play("arrodDown");
				} else {
					hud_animation.CrossFade ("lPanelIn");
					arrowAnimation.Play("arrodUp");
				}
			}
	}
}
