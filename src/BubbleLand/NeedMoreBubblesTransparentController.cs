/*
 * Shows and hides the parent object with move-in, loop and move-out clips on this object's
 * Animation, and enables the button collider only while shown. The isOn flag guards each step: the
 * parent is hidden again only in OnMoveOutCompleted, so a move-out must be followed by that call
 * before a new move-in can run.
 */
using UnityEngine;

namespace BubbleLand {
	[RequireComponent(typeof(Animation))]
	public class NeedMoreBubblesTransparentController : MonoBehaviour {

		public string movieInAnimationName;
		public string moveOutAnimationName;
		public string loopAnimationName;
		
		public Collider buttonCollider;

		private GameObject parent;
		private Animation thisAnimation;
		
		private bool isOn;

		public void PlayMoveInAnimation() {
			if (!isOn) {
				isOn = true;
				parent.SetActive(true);
				buttonCollider.enabled = true;
				animation.Play(movieInAnimationName);
			}
		}
		
		public void PlayLoopAnimation () {
			if (isOn) {
				animation.Play(loopAnimationName);	
			} else {
				PlayMoveInAnimation();
			}
		}
		
		public void PlayMoveOutAnimation () {
			if (isOn) {
				animation.Play(moveOutAnimationName);
				buttonCollider.enabled = false;
			}
		}
		
		public void OnMoveOutCompleted () {
			if (isOn) {
				isOn = false;
				parent.SetActive(false);
				buttonCollider.enabled = false;
			}
		}

		private void Awake () {
			parent = transform.parent.gameObject;
			// Starts hidden with the button off until PlayMoveInAnimation is called.
			parent.SetActive(false);
			thisAnimation = animation;
			buttonCollider.enabled = false;
		}
	}
}
