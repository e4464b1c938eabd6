/*
 * Pans and zooms the main camera from touch input, with inertia after a swipe. Each LateUpdate
 * first advances any remaining inertia, then reads touches. One touch drives the start, move and
 * end of a swipe, two touches drive zoom, and none resets the pinch state. swipeAcceleration
 * carries inertia between frames, and _start marks that the next pinch frame must record a fresh
 * finger distance.
 */
using UnityEngine;

public class MapGestures : MonoBehaviour
{
    public float maxAccel = 5f;
    public float accelTreshold = 1f;
    public float swipeSpeed = 1f;
    public float accelBoost = 10f;
    public float minZoom = 0.5f;

    [HideInInspector]
    public Vector3 swipeAcceleration = Vector3.zero;

    private Vector3 _lastPosition;
    private Vector3 _lastTransition;
    private bool _start;
    private float _initSize;
    private float _minScale;
    private float _maxScale;
    private float _initDistance;

    private Camera _camera;
    private Transform _cameraTransform;

    private bool _isPinch;
    private bool _isSwipe;
	
    private void Awake()
    {
        _camera = Camera.main;
        _cameraTransform = _camera.transform;

        _lastPosition = Vector3.zero;
        _lastTransition = Vector3.zero;
        _initSize = _camera.orthographicSize;

        // The map collider's width is the largest view width zoom allows. minZoom sets the
        // smallest width as a fraction of it, capped at the full width.
        _maxScale = gameObject.collider.bounds.size.x;

        _minScale = Mathf.Min(minZoom * _maxScale, _maxScale);

        useGUILayout = false;
    }

    private void LateUpdate()
    {
        // Inertia runs until the remaining offset drops to accelTreshold, then the rest is dropped
        // at once.
        if(swipeAcceleration.magnitude > accelTreshold)
        {
            smoothEnd();
        }
        else
        {
            swipeAcceleration = Vector3.zero;
        }

        deviceUpdate();
    }

    public void Reset()
    {
        _isSwipe = false;
        _isPinch = false;
        // MapBlock calls this when it blocks gestures. Setting _start makes the next pinch measure
        // its starting distance anew.
        _start = true;
    }

    private void editorUpdate()
    {
        if(Input.GetMouseButtonDown(0))
        {
            _start = true;
            start(Input.mousePosition);
        }

        if(Input.GetMouseButton(0))
        {
            if(Input.GetKey(KeyCode.LeftAlt))
            {
                zoom(Input.mousePosition, new Vector3(Screen.width / 2, Screen.height / 2, 0f));
            }
            else
            {
                move(Input.mousePosition);
            }
        }

        if(Input.GetMouseButtonUp(0))
        {
            _start = false;
            end(Input.mousePosition);
            _isPinch = false;
        }
    }

    private void deviceUpdate()
    {
        if(Input.touchCount == 1)
        {
            Touch touchFirst = Input.GetTouch(0);
            Vector3 position = new Vector3(touchFirst.position.x, touchFirst.position.y, 0f);

            if(touchFirst.phase == TouchPhase.Began)
            {
                start(position);
            }
            else if(touchFirst.phase == TouchPhase.Moved)
            {
                move(position);
            }
            else if(touchFirst.phase == TouchPhase.Ended)
			{
                end(position);
			}
        }
        else if(Input.touchCount == 2)
        {
            Touch firstTouch = Input.touches[0];
            Touch secondTouch = Input.touches[1];

            zoom(new Vector3(firstTouch.position.x, firstTouch.position.y, 0f), new Vector3(secondTouch.position.x, secondTouch.position.y, 0f));
        }
        else
        {
            _isPinch = false;
            _start = true;
        }
    }

    private void start(Vector3 position)
	{
        _isSwipe = true;
        swipeAcceleration = Vector3.zero;
        _lastPosition = position;
    }

    private void move(Vector3 position)
    {
        if(!_isSwipe)
        {
            start(position);
        }

        // The camera moves opposite the finger so the map follows it: 100 pixels right at
        // swipeSpeed 1 shifts the camera 1.75 units left.
        Vector3 transition = (position - _lastPosition) * swipeSpeed * 0.0175f;
        _lastPosition = position;

        _cameraTransform.position -= transition;

        _lastTransition = transition;
    }

    private void end(Vector3 position)
    {
        if(!_isSwipe) return;

        if(_isPinch) return;

        // This is the speed of the last moved frame, capped at maxAccel. For example, 0.05 units
        // over 0.02 s gives 2.5, and with accelBoost 10 the inertia is the last step times 25. A
        // speed of at most 1 ends without inertia.
        float accel = _lastTransition.magnitude / Time.deltaTime;
        accel = Mathf.Min(accel, maxAccel);
        
        if(accel > 1f)
        {
            swipeAcceleration = _lastTransition * accel * accelBoost;
            smoothEnd();
        }
        _isSwipe = false;
        _lastTransition = Vector3.zero;
    }

    private void smoothEnd()
    {
        // Each frame moves a 2*deltaTime fraction of the remaining acceleration, capped at 0.75
        // per axis either way.
        float x = Mathf.Clamp(Mathf.Lerp(0, swipeAcceleration.x, 2f * Time.deltaTime), -0.75f, 0.75f);
        float y = Mathf.Clamp(Mathf.Lerp(0, swipeAcceleration.y, 2f * Time.deltaTime), -0.75f, 0.75f);
        Vector3 cameraOffset = new Vector3(x, y, 0f);
        _cameraTransform.position -= cameraOffset;
        swipeAcceleration -= cameraOffset;
    }

    private void zoom(Vector3 first, Vector3 second)
    {
        _isPinch = true;
        // The finger left after the pinch pans from where it is then, not from before the pinch.
        _isSwipe = false;
        float pinchDistance = Vector3.Distance(first, second);

        if(_start)
        {
            _start = false;
            _initDistance = pinchDistance;
        }

        // _initDistance is replaced each frame, so delta is the per-frame change. Fingers
        // spreading from 200 to 250 pixels give 0.5, which shrinks the orthographic size and zooms
        // in.
        float delta = (pinchDistance - _initDistance) * 0.01f;

        _initDistance = pinchDistance;

        float width = (_camera.orthographicSize - delta) * _camera.aspect * 2f;

        // A step that would take the view width outside the allowed range is dropped rather than
        // clamped. The transform scale follows the size, as in MapConstrains.
        if(_minScale <= width && width <= _maxScale)
        {
            _camera.orthographicSize -= delta;
            _cameraTransform.localScale = new Vector3(_cameraTransform.localScale.x - delta / _initSize, _cameraTransform.localScale.y - delta / _initSize, 1f);
        }
    }
}
