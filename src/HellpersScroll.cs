using UnityEngine;

// This class detects swipe gestures in up or down direction and triggers the appropriate
// callbacks. It does not support diagonal swipes.
//
// The class automatically adds a Collider component when it's initialized, which should
// cover the entire region in which you want to detect swipes.
[RequireComponent(typeof(Collider))]
public class HellpersScroll : MonoBehaviour {
	
	// callbacks:
	
	public System.Action<GameObject> onScrollUp;
	public System.Action<GameObject> onScrollDown;
	
	public LayerMask layerMask;
	
	private bool touchInProgress = false;
	private float touchTime;
	private Vector2 touchStartPosition;
	
	private static readonly float MAX_SWIPE_TIME = 0.2f;
	
	// a swipe must cover at least this fraction of screen height
	// to be detected
	private static readonly float MIN_DISTANCE_FOR_SWIPE = 0.1f;
	
	private void Update() {
		if(touchInProgress) {
			touchTime += Time.deltaTime;
		}
		// only checking for touches at the moment
		if (Input.touchCount == 1) {
			Touch touch = Input.touches[0];
					
			// swipe
			if(touch.phase == TouchPhase.Began) {
				TouchBegin(touch.position);
			}
			else if(touch.phase == TouchPhase.Ended) {
				TouchEnd(touch.position);
			}
			else if(touch.phase == TouchPhase.Canceled) {
				TouchCancel();
			}
		}
	}
	
	// finger went down, starting a touch
	private void TouchBegin(Vector2 position) {
		Camera camera = Camera.main;
		if (camera == null) return;
		Ray ray = camera.ScreenPointToRay(position);
		RaycastHit hit;
		// The assignment is deliberate. A touch that begins off the collider's layers clears any
		// swipe still in progress, so only a touch starting on the region can finish as one.
		if(touchInProgress = Physics.Raycast(ray, out hit, int.MaxValue, layerMask)) {
			// start of potential swipe
			touchTime = 0;
			touchStartPosition = position;
		}
	}
	
	// finger lifted, completing a touch
	private void TouchEnd(Vector2 position) {
		if(touchInProgress) {
			touchInProgress = false;
			// check if it's a swipe
			// minimum distance for swipe scales with resolution, up to a limit
			float minDistanceForSwipe = Screen.dpi*MIN_DISTANCE_FOR_SWIPE;
			if(minDistanceForSwipe > 40) {
				minDistanceForSwipe = 40;
			}
			float distance = (touchStartPosition - position).magnitude;
			if(distance > minDistanceForSwipe && touchTime <= MAX_SWIPE_TIME) {
				// it's a swipe, direction is determined by y position
				if(touchStartPosition.y > position.y) {
					if(onScrollUp != null) {
						onScrollUp(gameObject);
					}
				}
				else {
					if(onScrollDown != null) {
						onScrollDown(gameObject);
					}
				}
			}
		}
	}
	
	// lost the touch, either due to a pause menu or an incoming call
	private void TouchCancel() {
		if(touchInProgress) {
			touchInProgress = false;
		}
	}
}
