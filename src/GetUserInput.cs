/*
 * Turns held mouse input and taps into the static horizontalFactor and the OnTouchDown event,
 * based on the static touchType. Update checks touchType in a fixed order and returns after the
 * first branch that applies. Entering ZhangyuBattle subscribes OnHandTap once, and GameOver
 * unsubscribes it and disables the component.
 */
using UnityEngine;



public class GetUserInput : MonoBehaviour
{
	private float touchTime;
	/// <summary>
	/// Horizontal movement factor
	/// </summary>
	[Tooltip("水平方向移动系数  最左为-1，最右为1")]
	public static float horizontalFactor = 0f;
	[Tooltip ("加速度增量")]
	public float accelerationInterval = 0.1f;
	[Tooltip ("衰退率")]
	public float recessionRate = 0.1f;

	/// <summary>
	/// 触摸类型 在这个Controller中控制
	/// </summary>
	public static ScreenTouchType touchType;
	/// <summary>
	/// Interaction Item touch function call
	/// </summary>
	public static System.Action InteractiveTouch;

	public static System.Action<bool> OnTouchDown;

	[Tooltip ("检测间隔")]
	public float touchInterval = 0.3f;
	private bool isBattleMode;
	private bool isGameOver;

	TapRecognizer tapRecognizer;
	DragRecognizer dragRecognizer;

	public FingerDownDetector fingerDown;//handle slow motion, for zhangyu boss


	void Awake()
	{
		tapRecognizer = GetComponent <TapRecognizer>();
		dragRecognizer = GetComponent <DragRecognizer>();
		fingerDown = GetComponent<FingerDownDetector>();
	}

    void Update()
    {
        touchTime += Time.deltaTime;

		if (Input.GetMouseButton (0) && touchType == ScreenTouchType.skillTouch) {
			if (Input.mousePosition.x > Screen.width / 2f) {
				// Each held frame moves the factor 0.1 toward the pressed side, so full deflection
				// from 0 takes 10 frames; a press exactly at the centre leaves it unchanged.
				horizontalFactor += accelerationInterval;
			} else if(Input.mousePosition.x < Screen.width / 2f){
				horizontalFactor -= accelerationInterval;
			}
			horizontalFactor = Mathf.Clamp (horizontalFactor, -1f, 1f);
			return;
		} 
		if (touchType == ScreenTouchType.ZhangyuBattle && isBattleMode == false) {
			tapRecognizer.OnGesture += OnHandTap;
			isBattleMode = true;
			return;
		}
		if (touchType == ScreenTouchType.Interactive) {
			// This is called every frame in this mode, so InteractiveTouch must have a handler.
			InteractiveTouch ();
			horizontalFactor = Mathf.Lerp (horizontalFactor, 0, recessionRate);
			return;
		} else if (touchType == ScreenTouchType.GameOver && isGameOver == false) {
			tapRecognizer.OnGesture -= OnHandTap;
			this.enabled = false;
			isGameOver = true;
			return;
		} else if (touchType == ScreenTouchType.NoTouch || isBattleMode == true) {

			// Once battle mode is set, this zeroes the factor every frame unless an earlier branch
			// applies.
			horizontalFactor = 0;
			return;
		} else {
			// Lerp at recessionRate 0.1 keeps 90% per frame: 1, 0.9, 0.81.
			horizontalFactor = Mathf.Lerp (horizontalFactor, 0, recessionRate);
        
		}

    }

	private void OnHandTap(TapGesture e){

		// Taps closer than touchInterval to the last accepted one are ignored, and OnTouchDown
		// must have a subscriber.
		if (touchTime > touchInterval) {
			GameObject selected = e.Selection;

			if (null != selected && e.Selection.name == "BossZhangyu") {
				//enter shuotou mode
				OnTouchDown (true);

			} else {
				OnTouchDown (false);
			}
			touchTime = 0;
		}
	}

	/// <summary>
	/// 摧毁时注销手势响应
	/// </summary>
	void OnDestroy(){
		tapRecognizer.OnGesture-= OnHandTap;
	}
}

public enum ScreenTouchType
{
	skillTouch,
	ZhangyuBattle,
	Interactive,
	GameOver,
	NoTouch
}
