/*
 * Aims the shooter emitter and scrubs two frozen animation states to match one aim angle. Each
 * LateUpdate takes the angle from the first touch, as an offset from the angle held when that
 * touch began, or points it at the spider anchor while the spider freeze is set. It then clamps
 * the angle to plus or minus maxAngle, and UpdateAnimationTime applies it to the emitter rotation
 * and both animation times. Start must run before anything calls UpdateAnimationTime, since it
 * finds the emitter and the two states.
 */
using System.Collections;
using UnityEngine;

public class PlayerAnimationontroller : MonoBehaviour
{
    private static readonly string WORK_STATE_NORMAL_NAME = "Work";
    private static readonly string WORK_STATE_PUSHED_NAME = "Work_pushed";

    private static PlayerAnimationontroller instance;
    public static PlayerAnimationontroller Instance
    {
        get
        {
            return instance;
        }
    }

    public float Angle 
    {
        get { return angle; }
    }

    private AnimationState workAnimation;
    private AnimationState workPushedAnimation;

    public float maxAngle = 75.5f;
    public float minDistanceForUsingVerticalOffset;
    public float maxDistanceForUsingVerticalOffset = 4f;

    public float[] sensitivityValues;
    
    private Transform emiter;
    
    private Vector2 startWorldPosition;
    private float startAngle;
    private float angle;
    private float sensivity = 1f;
    
    private int sensivityIndex;

    private bool buttonIsPushed;
    /// <summary>
    /// Switches between the normal and pushed states only on a real change, then re-applies the
    /// current angle so the newly played state shows the same pose.
    /// </summary>
    private bool ButtonIsPushed
    {
        set
        {
            if (buttonIsPushed != value)
            {
                buttonIsPushed = value;
                animation.Play(buttonIsPushed ? WORK_STATE_PUSHED_NAME : WORK_STATE_NORMAL_NAME);
                UpdateAnimationTime();
            }
        }
    }

    /// <summary>
    /// Holds the pushed pose for 0.3 seconds. The coroutine is started by name so the string form
    /// of StopCoroutine can cancel a pending release, and each push restarts the timer.
    /// </summary>
    public void PushButtonForAWhile()
    {
        ButtonIsPushed = true;
        this.StopCoroutine("PullButton");
        this.StartCoroutine("PullButton");
    }

    public IEnumerator PullButton()
    {
        yield return new WaitForSeconds(0.3f);
        ButtonIsPushed = false;
    }


    void Awake()
    {
        // Only the first awakened instance is kept as Instance; later ones log an error but still
        // run.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogError("More than once instance.");
        }

        // Swapping keeps the damper's denominator in LateUpdate positive.
        if (minDistanceForUsingVerticalOffset > maxDistanceForUsingVerticalOffset) {
            float temp = minDistanceForUsingVerticalOffset;
            minDistanceForUsingVerticalOffset = maxDistanceForUsingVerticalOffset;
            maxDistanceForUsingVerticalOffset = temp;
        }

        // Index 1 is used when no sensitivity has been saved.
        sensivityIndex = PlayerPrefs.GetInt(GameSettingsPopup.SENSITIVITY_KEY, 1);
        UpdateSensitivity();
        Singleton<EventManager>.Instance.AddHandler("SensitivityChange", OnSensitivityChange);
    
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
        var eventManager = Singleton<EventManager>.Instance;
        // Unity's object truth test is false once the manager is destroyed, so handler removal is
        // skipped during teardown.
        if (eventManager)
        {
            eventManager.RemoveHandler("SensitivityChange", OnSensitivityChange);
        }
    }

    // Use this for initialization
    void Start()
    {
        emiter = GameObject.Find("TargetShooter").transform;
        emiter.eulerAngles = new Vector3(0, 0, 0);

        workAnimation = animation[WORK_STATE_NORMAL_NAME];
        // Speed 0 freezes each state so only code moves it; time 0.5 is the centre pose, angle 0.
        workAnimation.normalizedSpeed = 0f;
        workAnimation.normalizedTime = 0.5f;

        workPushedAnimation = animation[WORK_STATE_PUSHED_NAME];
        workPushedAnimation.normalizedSpeed = 0f;
        workPushedAnimation.normalizedTime = 0.5f;

        angle = 0f;
        startAngle = 0f;

        UpdateAnimationTime();
    }

    void LateUpdate()
    {
        Camera camera = Camera.main;
        if (camera != null)
        {
            Transform emiterTransform = emiter.transform;

            if (SpiderAnimControl.FREEZE && SpiderAnimControl.SpiderAnchor)
            {
                Vector2 lookat = (Vector2)SpiderAnimControl.SpiderAnchor.transform.position - (Vector2)emiterTransform.position;
                // Rad2Deg converts radians to degrees; 90 minus the angle makes straight up 0, so
                // a target to the right gives a positive angle.
                angle = 90.0f - (Mathf.Atan2(lookat.y, lookat.x) * Mathf.Rad2Deg);
                ButtonIsPushed = false;
            }
            else
            {
                Vector2 emitterWorldPosition = emiterTransform.position;
	
                Vector2 touchPosition = Vector2.zero;
                bool haveTouch = false;
                bool touchIsBegun = false;

                haveTouch = Input.touches.Length > 0;
                if (haveTouch)
                {
                    Touch touch = Input.touches[0];
                    TouchPhase touchPhase = touch.phase;
                    // Only the first touch is read; an ended or cancelled touch counts as none,
                    // and the method then returns, leaving the angle and pose unchanged.
                    haveTouch = touchPhase == TouchPhase.Began || touchPhase == TouchPhase.Moved || touchPhase == TouchPhase.Stationary;
                    touchIsBegun = touch.phase == TouchPhase.Began;
                    touchPosition = touch.position;
                }

                if (haveTouch)
                {
                    Vector2 worldTarget = camera.ScreenToWorldPoint(touchPosition);
                    if (touchIsBegun)
                    {
                        // The frame a touch begins only records the anchor point and angle; later
                        // frames measure the drag from them.
                        startWorldPosition = worldTarget;
                        startAngle = angle;
                    }
                    else
                    {


                        Vector2 emitterToTouch = worldTarget - emitterWorldPosition;
                        //*** calculating horizontal = horizontal + vertical * k, k - damper, start in 1, end in 0

                        Vector2 dragDelta = worldTarget - startWorldPosition;

                        // Drag is scaled to degrees by 0.55 * maxAngle * sensitivity /
                        // orthographicSize, e.g. a 1-unit sideways drag with maxAngle 75.5,
                        // sensitivity 1 and size 5 gives about 8.3 degrees.
                        float horizontalOffset = dragDelta.x * 0.55f * maxAngle * sensivity / camera.orthographicSize;
                        // The damper rises from 0 to 1 as the touch lies further sideways from the
                        // emitter, between the two distances; with 0 and 4, a touch 2 units away
                        // gives 0.5.
                        float damper = (Mathf.Abs(emitterToTouch.x) - minDistanceForUsingVerticalOffset) / (maxDistanceForUsingVerticalOffset - minDistanceForUsingVerticalOffset);
                        damper = Mathf.Clamp(damper, 0.0f, 1.0f);

                        float verticalOffset = dragDelta.y * 0.55f * maxAngle * sensivity / camera.orthographicSize;
                        // Vertical drag is mixed in by side: right of the emitter an upward drag
                        // lowers the angle, left of it raises it; 8.3 degrees of upward drag at
                        // damper 0.5 shifts it by about 4.15.
                        if (emitterToTouch.x >= 0)
                        {
                            horizontalOffset -= verticalOffset * damper;
                        }
                        else
                        {
                            horizontalOffset += verticalOffset * damper;
                        }
                        angle = startAngle + horizontalOffset;
                    }
                }
                else
                {
                    return;
                }
            }

            // Angles above 180 are wrapped to negative before clamping, so 270 becomes -90 and
            // then -maxAngle.
            if (angle > 180)
            {
                angle -= 360;
            }

            if (angle > maxAngle)
            {
                angle = maxAngle;
            }
            else if (angle < -maxAngle)
            {
                angle = -maxAngle;
            }
            UpdateAnimationTime();
        }
    }

    void OnSensitivityChange(IEvent e)
    {
        var sensitivityEvent = e as SensitivityEvent;
        this.sensivityIndex = sensitivityEvent.Sensitivity;
        UpdateSensitivity();
    }
    
    /// <summary>
    /// An index past the end is clamped to the last value, e.g. index 5 with three values uses the
    /// third; an empty array keeps the current sensitivity, and no array sets 1.
    /// </summary>
    void UpdateSensitivity()
    {
        if (sensitivityValues != null)
        {
            int count = sensitivityValues.Length;
            if (sensivityIndex >= count)
            {
                sensivityIndex = count - 1;
            }
            if (count > 0)
            {
                this.sensivity = sensitivityValues[sensivityIndex];
            }
        }
        else { this.sensivity = 1f;
            }
    }

    private void UpdateAnimationTime()
    {
        // Maps -maxAngle to maxAngle onto animation time 0 to 1, so angle 0 gives 0.5; the same
        // angle sets the emitter rotation about Vector3.back, keeping pose and emitter in step.
        float normalizedTime = (angle + maxAngle) / (2 * maxAngle);

        emiter.transform.rotation = Quaternion.AngleAxis(angle, Vector3.back);

        workAnimation.normalizedTime = normalizedTime;
        workPushedAnimation.normalizedTime = normalizedTime;
    }

}
