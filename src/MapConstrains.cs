/*
 * Keeps the main camera's view inside this object's BoxCollider. Awake gives the camera a
 * BoxCollider the size of its view, then shrinks the orthographic size until the view is no wider
 * than the map. It scales the camera transform down by the same fraction so that collider keeps
 * matching the view. Every LateUpdate compares the two colliders' bounds and moves the camera back
 * through hardConstrains. CenterTo and SmoothCenterTo place the camera through calculateCenter;
 * the smooth version pauses gestures until iTween finishes.
 */
using UnityEngine;

public class MapConstrains : MonoBehaviour
{
    public MapGestures gestures;

    public bool isSoft = true;
    public float softTime = 0.25f;
    public float softMargin = 0.05f;

    private float _softMarginRatio;

    private BoxCollider _mapCollider;
    private BoxCollider _cameraCollider;
    private Transform _cameraTransform;

    private float cameraSizeWidth = 0;
    private float mapWidth = 0;

    private void Awake()
    {
        Camera camera = Camera.main;

        _mapCollider = gameObject.GetComponent<BoxCollider>();
        _cameraCollider = camera.GetComponent<BoxCollider>();
        _cameraTransform = camera.gameObject.transform;

        if(_cameraCollider == null)
        {
            _cameraCollider = camera.gameObject.AddComponent<BoxCollider>();
        }

        // View height is twice the orthographic size, and width is that times the aspect: size 5
        // at aspect 1.5 gives a 15 by 10 collider.
        float size = camera.orthographicSize * 2f;
        float aspect = camera.aspect;
        _cameraCollider.size = new Vector3(size * aspect, size, 1f);

        // This height-to-width ratio divides the y soft margin, so the extra band on y is
        // extents.x times softMargin, the same absolute width as on x.
        _softMarginRatio = _mapCollider.bounds.extents.y / _mapCollider.bounds.extents.x;

        float oldSize = camera.orthographicSize;
        // Shrinks in 0.05 steps until the view width is at most the map width. With a 12-wide map,
        // aspect 1.5 and size 5, it stops near size 4.
        while(true)
        {
            cameraSizeWidth = 2f * ((float)Screen.width / (float)Screen.height) * Camera.main.orthographicSize;
            mapWidth = gameObject.transform.localScale.x * _mapCollider.size.x;

            if (cameraSizeWidth > mapWidth)
            {
                camera.orthographicSize -= 0.05f;
            }
            else
            {
                break;
            }
        }
        float delta = oldSize - camera.orthographicSize;

        // Scaling by delta over the old size keeps the camera's collider matching the smaller
        // view. Delta 1 over size 5 takes scale 1 to 0.8, and 15 times 0.8 matches the new 12-wide
        // view.
        _cameraTransform.localScale = new Vector3(_cameraTransform.localScale.x - delta / oldSize, _cameraTransform.localScale.y - delta / oldSize, 1f);
    }

    private void LateUpdate()
    {
        Bounds mapBounds = _mapCollider.bounds;
        Bounds cameraBounds = _cameraCollider.bounds;

        float deltaX = cameraBounds.center.x - mapBounds.center.x;
        float deltaY = cameraBounds.center.y - mapBounds.center.y;

        float hardMarginX = Mathf.Abs(deltaX) - (mapBounds.extents.x - cameraBounds.extents.x);
        float hardMarginY = Mathf.Abs(deltaY) - (mapBounds.extents.y - cameraBounds.extents.y);

        // hardConstrains ignores the soft margins it is given: in either mode the view is clamped
        // at the map's edge.
        if(isSoft)
        {
            float softMarginX = Mathf.Abs(deltaX) - (mapBounds.extents.x * (1f + softMargin) - cameraBounds.extents.x);
            float softMarginY = Mathf.Abs(deltaY) - (mapBounds.extents.y * (1f + softMargin / _softMarginRatio) - cameraBounds.extents.y);

            hardConstrains(softMarginX, softMarginY, deltaX > 0f, deltaY > 0f);

            hardMarginX -= Mathf.Max(0f, softMarginX);
            hardMarginY -= Mathf.Max(0f, softMarginY);
        }
        else
        {
            hardConstrains(hardMarginX, hardMarginY, deltaX > 0f, deltaY > 0f);
        }
    }

    public void CenterTo(Vector3 newPosition)
    {
        _cameraTransform.position = calculateCenter(newPosition);
    }

    public void SmoothCenterTo(Vector3 newPosition)
    {
        Vector3 location = calculateCenter(newPosition);
        gestures.enabled = false;

        // Gestures stay off during the 0.5 second move. They come back in SmoothCenterComplete,
        // which iTween calls on this object by name.
        iTween.MoveTo(_cameraTransform.gameObject, iTween.Hash("x", location.x, "y", location.y, "time", 0.5f,
                                           "oncomplete", "SmoothCenterComplete",
                                           "oncompletetarget", gameObject));
    }

    public void SmoothCenterComplete()
    {
        gestures.enabled = true;
    }

    private void hardConstrains(float xMargin, float yMargin, bool xDirection, bool yDirection)
    {
        Bounds mapBounds = _mapCollider.bounds;
        Bounds cameraBounds = _cameraCollider.bounds;
        Camera camera = Camera.main;

        Vector3 location = _cameraTransform.position;

        // When the map is wider than the view, only an edge that has crossed is corrected, by
        // putting the view's edge on the map's: map min.x 0 with view extents 6 puts the camera at
        // x 6. Otherwise the view is centred on the map.
        if(mapBounds.size.x > cameraBounds.size.x)
        {
            if(mapBounds.min.x > cameraBounds.min.x)
            {
                location.x = mapBounds.min.x + cameraBounds.extents.x;
            }
            else if(mapBounds.max.x < cameraBounds.max.x)
            {
                location.x = mapBounds.max.x - cameraBounds.extents.x;
            }
        }
        else
        {
            location.x = mapBounds.center.x;
        }

        if(mapBounds.size.y > cameraBounds.size.y)
        {
            if(mapBounds.min.y > cameraBounds.min.y)
            {
                location.y = mapBounds.min.y + cameraBounds.extents.y;
            }
            else if(mapBounds.max.y < cameraBounds.max.y)
            {
                location.y = mapBounds.max.y - cameraBounds.extents.y;
            }
        }
        else
        {
            location.y = mapBounds.center.y;
        }

        _cameraTransform.position = location;
    }

    private void softConstrains(float xMargin, float yMargin, bool xDirection, bool yDirection)
    {
        xMargin = Mathf.Max(0f, xMargin);
        yMargin = Mathf.Max(0f, yMargin);

        if(xMargin > 0f || yMargin > 0f)
        {
            Vector3 beforeLocation = _cameraTransform.position;
            Vector3 afterLocation = new Vector3(beforeLocation.x - (xDirection ? xMargin : -xMargin), beforeLocation.y - (yDirection ? yMargin : -yMargin), beforeLocation.z);

            _cameraTransform.position = Vector3.Lerp(beforeLocation, afterLocation, softTime * Time.fixedDeltaTime);
        }
    }

    private Vector3 calculateCenter(Vector3 newPosition)
    {
        Vector3 cameraPosition = _cameraTransform.position;
        Vector3 delta = cameraPosition - newPosition;

        Camera camera = Camera.main;
        if (camera)
        {
            cameraSizeWidth = 2f * ((float)Screen.width / (float)Screen.height) * Camera.main.orthographicSize;
            mapWidth = gameObject.transform.localScale.x * _mapCollider.size.x; 
            // With a main camera, newPosition.x is not used. Instead x is half the map width plus
            // the collider centre and the object's x, less 2, so width 20 at the origin gives 8.
            // In both branches y ends equal to newPosition.y, and z is kept.
            return new Vector3((mapWidth / 2) + _mapCollider.center.x + transform.position.x - 2, cameraPosition.y - delta.y, cameraPosition.z);
        }
        else
        {
            return new Vector3(cameraPosition.x, cameraPosition.y - delta.y, cameraPosition.z);
        }
    }
}
