using UnityEngine;

/*
 * 

//Add tap to button that you want. Just simple delegate call
Tap tapButton = button.AddComponent<Tap>();
tapButton.onTap = OnAddComplete;

//On complete tap button call onAddComplete()
void OnAddComplete()
{
	Debug.Log(EventKeys.OnAddComplete+" complete");
}

Notice:
	You neet to add collider to button that you want tounch.
*/

[RequireComponent (typeof(BoxCollider))]
public class Tap : MonoBehaviour
{
	public delegate void OnTapDelegate();
	
	public LayerMask layer;
	public OnTapDelegate onTap;

	private bool _start;

	/// <summary>
    /// Unity message
    /// </summary>
	private void Update()
	{
		// Only the first touch is read. Any extra fingers are ignored.
		if(Input.touchCount == 0) {
			return;
		}
		Touch touch = Input.touches[0];
		// Started tap
		if(touch.phase == TouchPhase.Began) {
			// A tap must start and end on this collider. The finger may leave and return between
			// those.
			_start = checkCollision(touch.position);
		} else if(touch.phase == TouchPhase.Ended) {
			if(_start && checkCollision(touch.position)) {
				call();
			} else {
				resetTouch();
			}
		} else if(touch.phase == TouchPhase.Canceled) {
			resetTouch();
		}
	}

	/// <summary>
    /// Unity message
    /// </summary>
    private void OnDestroy()
	{
		onTap = null;
	}
	
	/// <summary>
	/// Check is not collision detected.
	/// </summary>
	protected bool checkCollision(Vector3 touch)
	{
		Ray ray = Camera.main.ScreenPointToRay(touch);
		RaycastHit hit;
		bool status;

		// A zero mask (Nothing) is treated as all layers.
		if(layer.value == 0)
		{
			status = Physics.Raycast(ray, out hit, int.MaxValue);
		}
		else
		{
			status = Physics.Raycast(ray, out hit, int.MaxValue, layer);
		}

		// Only the nearest hit counts. Any collider in front blocks the tap.
		if(status && hit.collider == gameObject.collider) {
			return true;
		}
		return false;
	}

	private void resetTouch()
	{
		_start = false;
	}

	private void call()
	{
		// onTap may be unset, and is null after OnDestroy.
		if(onTap != null) {
			onTap();
		}
	}
}
