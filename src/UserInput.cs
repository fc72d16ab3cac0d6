/*
 * Turns the first touch into static steering values that other classes read, such as Scene1Boat's
 * engine sounds. Each Update compares finger 0 with a reference screen x. A finger to the right
 * adds accelerationInterval to both factors, one to the left subtracts it, and with no touch both
 * decay toward zero. The reference is screen centre, the boat's live screen x or its screen x
 * recorded at finger-down. Which one depends on the boat's side of the camera's clampPosX and on
 * atStartZone, which the finger-up handler sets.
 */
using UnityEngine;

[RequireComponent( typeof(ScreenRaycaster) )]
[RequireComponent(typeof(TapRecognizer))]
[RequireComponent(typeof(ScreenRaycaster))]
[RequireComponent(typeof(DragRecognizer))]
[RequireComponent(typeof(FingerDownDetector))]
[RequireComponent(typeof(FingerUpDetector))]
public class UserInput : MonoBehaviour
{
    public Transform boat;

    // 水平方向移动系数	 最左为-1，最右为1
    [Tooltip("水平方向移动系数  最左为-1，最右为1")]
    public static float horizontalFactor = 0;

    /// <summary>
    /// Steps like horizontalFactor but is clamped to [-4, 4] and decays more slowly by default, so
    /// it keeps building after horizontalFactor saturates.
    /// </summary>
    public static float clampFactor = 0;

    // 加速度增量
    [Tooltip("加速度增量")]
    public float accelerationInterval = 0.1f;

    // 衰退率
    [Tooltip("衰退率")]
    public float recessionRate = 0.1f;

    // clampFactor衰退率
    [Tooltip("clampFactor衰退率")]
    public float clampRecessionRate = 0.025f;

    // 是否检测屏幕左右的点击
    [Tooltip("是否检测屏幕左右的点击")]
    public bool getHorizontalInput = true;

    [HideInInspector]
    public TapRecognizer tapRecognizer;
    [HideInInspector]
    public DragRecognizer dragRecognizer;
    [HideInInspector]
    public FingerDownDetector fingerDown;
    [HideInInspector]
    public FingerUpDetector fingerUp;

    private bool atStartZone = false;

    private void Awake()
    {
        if (!boat)
        {
            // Needs a scene object named Boat when none is assigned.
            boat = GameObject.Find("Boat").GetComponent<Transform>();
        }

        tapRecognizer = GetComponent<TapRecognizer>();
        dragRecognizer = GetComponent<DragRecognizer>();
        fingerDown = GetComponent<FingerDownDetector>();
        fingerUp = GetComponent<FingerUpDetector>();

        // Only finger-up is hooked here; finger-down is hooked from FingerUp_OnFingerUp, so
        // lastPosX is first recorded after a lift in the start zone.
        fingerUp.OnFingerUp += FingerUp_OnFingerUp;
    }

    bool isFingerDown = false;
    void FingerUp_OnFingerUp(FingerUpEvent eventData)
    {
        // Past clampPosX, finger-down is unhooked, so isFingerDown stays false until a lift
        // happens back in the zone.
        if (boat.position.x > Camera.main.GetComponent<CameraController>().clampPosX)
        {
            atStartZone = false;
            fingerDown.OnFingerDown -= FingerDown_OnFingerDown;
        }
        else
        {
            atStartZone = true;
            // Removed first, so that however many lifts come here it is hooked up once.
            fingerDown.OnFingerDown -= FingerDown_OnFingerDown;
            fingerDown.OnFingerDown += FingerDown_OnFingerDown;
        }
        isFingerDown = false;
    }

    //过程中用来标志屏幕中心点的位置
    float lastPosX = 0;
    void FingerDown_OnFingerDown(FingerDownEvent eventData)
    {
        //记录起始屏幕中心点
        lastPosX = Camera.main.WorldToScreenPoint(boat.position).x;
        isFingerDown = true;
    }

    private void Update()
    {
        float tmpBoatScreenX = 0;

        // Left of clampPosX before any lift in the zone, steering is measured from screen centre;
        // once atStartZone is set, or while a finger is down, it is measured from lastPosX;
        // otherwise from the boat's live screen x.
        if (boat.position.x < Camera.main.GetComponent<CameraController>().clampPosX && !atStartZone)
        {
            tmpBoatScreenX = Screen.width / 2f;
        }
        else if (boat.position.x < Camera.main.GetComponent<CameraController>().clampPosX || isFingerDown)
        {
            tmpBoatScreenX = lastPosX;
        }
        else
        {
            tmpBoatScreenX = Camera.main.WorldToScreenPoint(boat.position).x;
        }

        // 检测左右水平点击
        if (getHorizontalInput && FingerGestures.Touches.Count > 0)
        {
            // With the default step of 0.1, horizontalFactor takes 10 frames to go from 0 to 1 and
            // clampFactor 40 frames to reach 4; a finger exactly at the reference changes neither.
            if (FingerGestures.GetFinger(0).Position.x > tmpBoatScreenX)
            {
                horizontalFactor += accelerationInterval;
                clampFactor += accelerationInterval;
            }
            else if (FingerGestures.GetFinger(0).Position.x < tmpBoatScreenX)
            {
                horizontalFactor -= accelerationInterval;
                clampFactor -= accelerationInterval;
            }

            horizontalFactor = Mathf.Clamp(horizontalFactor, -1f, 1f);
            clampFactor = Mathf.Clamp(clampFactor, -4f, 4f);
        }
        else
        {
            // At rate 0.1 each frame keeps 90%: 1 falls to 0.9, then 0.81, and takes 22 frames to
            // drop below 0.1 without ever reaching zero.
            horizontalFactor = Mathf.Lerp(horizontalFactor, 0, recessionRate);
            clampFactor = Mathf.Lerp(clampFactor, 0, clampRecessionRate);
        }
    }
}
