/*
 * Moves up to three bubbles each frame. Each bubble has a BubbleSwith state and can pass through a
 * middle point before it settles on its target.
 */
using UnityEngine;

public class GameplazBubbleSwitcher : MonoBehaviour {

	public BubbleSwith _ActualBall = new BubbleSwith ();
	public BubbleSwith _NextBall = new BubbleSwith ();
	public BubbleSwith _FirstBall = new BubbleSwith ();

	void Update(){
		if (_ActualBall.onTheMove) {
			// BubbleSwith is a struct, so MoveBubbles changes a copy. The result must be stored
			// back here, or the move would never advance or stop.
			_ActualBall = MoveBubbles(_ActualBall);
		}

		if (_NextBall.onTheMove) {
			_NextBall = MoveBubbles(_NextBall);
		}

		if (_FirstBall.onTheMove){
			_FirstBall = MoveBubbles(_FirstBall);
		}
	}


	public BubbleSwith MoveBubbles(BubbleSwith bubble){
		if (bubble.onTheMove) {
			float dist;
			if (bubble.goUp){
				bubble.buuble.transform.position = Vector3.Lerp(bubble.buuble.transform.position, bubble.middlePosition, .5f);
				dist = Vector3.Distance(bubble.buuble.transform.position, bubble.middlePosition);
			}else{
				bubble.buuble.transform.position = Vector3.Lerp(bubble.buuble.transform.position, bubble.targetPosition, .5f);
				dist = Vector3.Distance(bubble.buuble.transform.position, bubble.targetPosition);
			}

			// Each Lerp by 0.5 halves the gap: starting 1.6 away, it goes to 0.8, then 0.4, then
			// 0.2, and 0.2 is under 0.3, so the bubble stops on the third frame.
			if (dist < .3f && !bubble.goUp){
				bubble.onTheMove = false;
			}else if (dist < .2f && bubble.goUp){
				bubble.goUp = false;
				dist = Vector3.Distance(bubble.buuble.transform.position, bubble.targetPosition);
			}
		}
		
		return bubble;
	}

	public struct BubbleSwith{
		public GameObject buuble;
		public Vector3 targetPosition;
		public Vector3 middlePosition;
		public bool onTheMove;
		public bool goUp;
	}
}
