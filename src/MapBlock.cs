/*
 * Turns map gestures off while the first touch lies over anything on disableLayers, raycasting
 * from the main camera each frame that has a touch. With no touches the last state stays.
 */
using UnityEngine;

public class MapBlock : MonoBehaviour
{
    public MapGestures gestures;
    public LayerMask disableLayers;

    private Camera _camera;
	
    private void Awake()
    {
        _camera = Camera.main;
    }

    private void OnDestroy()
    {
        _camera = null;
        gestures = null;
    }

	private void Update () 
    {
        if(Input.touchCount > 0)
        {
            Touch touch = Input.touches[0];
            block = checkTouch(touch.position);
        }
    }

    /// <summary>
    /// True enables gestures. False disables them and resets their swipe and pinch state, so a
    /// later touch starts afresh.
    /// </summary>
    private bool block
    {
        set
        {
            gestures.enabled = value;
            if(!value) gestures.Reset();
        }
    }

    private bool checkTouch(Vector2 touch)
    {
        Ray ray = _camera.ScreenPointToRay(touch);
        if(Physics.Raycast(ray, int.MaxValue, disableLayers))
        {
            return false;
        }
        return true;
    }
}
