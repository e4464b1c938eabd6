using UnityEngine;

/**
 * Sets camera position initially, depending on resolution.
 */
public class CameraPositionAdjust : MonoBehaviour
{
    // ratio of the screen is width / height
    // (typical 1.777 is 16/9 aspect ratio or 1.333 is 4/3 aspect ratio)
    public Vector3 positionForWideScreens;
    public Vector3 positionForNarrowScreens;

    /**
     * Sets camera to position based on actual screen resolution.
     */
    void Start()
    {
        // Aspect ratios above 1.4 use the wide setting, e.g. 16/9 is about 1.78, so 16:9 counts as
        // wide and 4:3 (1.33) counts as narrow.
        if ((float) Screen.width / (float) Screen.height > 1.4f) // wider aspect ration
        {
            transform.position = positionForWideScreens;
        }
        else
        {
            transform.position = positionForNarrowScreens;
        }
    }
}
