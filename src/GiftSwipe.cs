/*
 * Scrolls GiftPopup's list with a vertical one-finger swipe that starts on this object's collider.
 */
using UnityEngine;
using System.Collections;

public class GiftSwipe : MonoBehaviour {

    bool _start_tap= false;
    public GiftPopup _popup;

    void Start() {

    }

    void Update() {    

			if (Input.touchCount == 1) 
			{
				// A move of more than 2 units scrolls once, with a downward move calling the up
				// handler. Delay re-arms the swipe after 0.5 s, and lifting the finger disarms it.
				if (_start_tap && Mathf.Abs (Input.touches[0].deltaPosition.y) > 2)
				{
					 _start_tap = false;
				    if (Input.touches[0].deltaPosition.y <0) {
				        _popup.onArrowUpTouch(_popup.arrowUp);
				    } else {
				         _popup.onArrowDownTouch( _popup.arrowDown);
				    }
				    StartCoroutine( "Delay");
				}
				
				if (Input.touches[0].phase == TouchPhase.Canceled || Input.touches[0].phase == TouchPhase.Ended)          
				{
					StopCoroutine("Delay");
					_start_tap = false;
				}
			}
    }

	private IEnumerator Delay()
	{
	    yield return new WaitForSeconds(0.5f);
	    _start_tap = true;
	}

    void OnMouseDown() {
        _start_tap = true;
    }
}
