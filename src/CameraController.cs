/*
 * Follows the _target boat in FixedUpdate by aiming at the target plus a horizontal look-ahead,
 * the starting depth gap, a manual up/down look and CameraOffset. It eases toward that point with
 * SmoothDamp and adds a fading shake, and a perspective camera also clamps the result. Zoom runs
 * first each step to widen the view with the boat's speed. Shake, LookUp, LookDown and
 * ResetLookUpDown only set fields that the next step reads.
 */
using UnityEngine;

/// <summary>
/// 摄像机跟随控制器
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour 
{
    public bool absoluteY = false;
	public float clampPosY;
	public float clampPosY_Down;
	public Vector3 CameraOffset;
	
	/// the clamp on the Horizontal position of the camera, with this set to 0, means the camera will not clamp horizontal
	public float clampPosX = -1;

	public bool FollowsPlayer { get; set; }

	/// Horizontal and Vertical look range 
	public float HorizontalLookDistance = 3f; 
	public Camera camera2th;
	public Transform liquidWaterPlane;
	public bool EnableEffectsOnMobile;


	/// 往左右看时的检测值
	float LookAheadTrigger = 0.2f; 
	/// 往上下看时的检测值
	float ManualUpDownLookDistance = 3f; 
	/// 往左右看时最远视距，建议5以内
	/// 当HorizontalOffsetRate=40时,检测值单位 5= 5 * 40
	//因为视角原理，player水平最大速度与视距成正比关系，设置过大慢慢滑行看不到前方障碍物，请酌情修改
	[Tooltip("")]
	public float HorizontalOffsetRate = 40f;

	/// 初秒向前看后，返回到边上复位的速度，建议0.5
	float ResetSpeed = 0.5f; 
	float CameraSpeed = .3f;

	[Range(1.0f, 20.0f)]
	public float MinimumZoom = 5f;
	[Range(1.0f, 20.0f)]
	public float MaximumZoom = 10f;
	public float ZoomSpeed = .1f;

	protected Vector3 _lookDirectionModifier = new Vector3(0f, 0f, 0f);

	protected Vector3 _lastTargetPosition;
	protected Vector3 _currentVelocity;
	/// the camera's offset in its position
	protected Vector3 _lookAheadPos;

	protected float _shakeIntensity;
	protected float _shakeDecay;
	protected float _shakeDuration;
	protected float _currentZoom;


	public Transform _target;
	protected Camera _camera;

	protected BaseBoatController _targetController;

	protected Bounds _levelBounds;

	protected float _xMin, _xMax, _yMin, _yMax;
	protected float _offsetZ;

    /// for outside use to let the Camera follow player or not
    /// usage:如果要让摄像机不跟随，设置 m_CameraController.FollowsPlayer =false ，反之true

	protected virtual void Start()
	{
		_camera = this.GetComponent<Camera>();
		_targetController = _target.GetComponent<BaseBoatController>();
		FollowsPlayer = true;


		_currentZoom = MinimumZoom;


		_lastTargetPosition = _target.position;
		// Depth gap between camera and target, re-added every step so the camera keeps its
		// starting distance.
		_offsetZ = (transform.position - _target.position).z;
		transform.parent = null;

		Zoom();
	}

	protected virtual void FixedUpdate()
	{

		if (!FollowsPlayer) {
			return;
		}
		Zoom();

		//distance player moved
		float targetDeltaX = (_target.position - _lastTargetPosition).x;
		bool targetMoved = Mathf.Abs(targetDeltaX) > LookAheadTrigger;

		if (targetMoved)
		{   //Mathf.Sign 用于返回参数符号（字符），如+1或-1
			// A move over 0.2 units in one step snaps the look-ahead to HorizontalLookDistance in
			// that direction, e.g. dx = -0.25 gives (-3, 0, 0).
			_lookAheadPos = HorizontalLookDistance * Vector3.right * Mathf.Sign(targetDeltaX);
		}
		else 
		{
			// Otherwise it eases back to zero: a 0.02 s step at ResetSpeed 0.5 gives 0.01 per
			// step, so 3 units take 6 s.
			_lookAheadPos = Vector3.MoveTowards(_lookAheadPos, Vector3.zero, Time.deltaTime * ResetSpeed);
		}
		Vector3 aheadTargetPos = _target.position + _lookAheadPos + Vector3.forward * _offsetZ + _lookDirectionModifier + CameraOffset;

		Vector3 newPos = Vector3.SmoothDamp(transform.position, aheadTargetPos, ref _currentVelocity, CameraSpeed);

		Vector3 shakeOffset = new Vector3(0f, 0f, 0f);
		if (_shakeDuration > 0)
		{
			// Shake size scales with the remaining duration, so it fades; Shake(new Vector3(0.5f,
			// 1, 2)) starts at up to 0.5 units and ends after 0.5 s.
			shakeOffset = Random.insideUnitSphere * _shakeIntensity * _shakeDuration;
			_shakeDuration -= _shakeDecay * Time.deltaTime;
		}
		newPos += shakeOffset;

		if (!_camera.orthographic)
		{
			float targetX, targetY;
			float targetZ = 0f;
			if (_levelBounds.size != Vector3.zero) {
				targetX = Mathf.Clamp(newPos.x, _xMin, _xMax);
				targetY = Mathf.Clamp(newPos.y, _yMin, _yMax);
			} else {
				// Without level bounds, x is shifted by UserInput.clampFactor /
				// HorizontalOffsetRate, e.g. 80 / 40 = 2 units.
				targetX = newPos.x + UserInput.clampFactor/HorizontalOffsetRate;
				targetY = newPos.y;
			}

			targetZ = newPos.z;
            if (absoluteY) {
                targetY = transform.position.y;
            }

			// A zero cap disables that side. The lower cap is checked only when the upper one did
			// not fire, and x has only a lower limit.
			if ((clampPosY != 0f && targetY > clampPosY)) {
				targetY = clampPosY;
			} else if (clampPosY_Down != 0f && targetY < clampPosY_Down) {
				targetY = clampPosY_Down;
			}
			if ((clampPosX != 0f && targetX < clampPosX)) {
				targetX = clampPosX;
			} 

			transform.position =  new Vector3(targetX, targetY, targetZ);
		}
		else
		{
			transform.position = newPos;
		}

		// This runs only while following, so the first delta after FollowsPlayer is turned back on
		// spans the whole pause.
		_lastTargetPosition = _target.position;
	}

	// 多人游戏时，根据速度调摄像机视角，速度越大摄像机呈放大状态
	protected virtual void Zoom()
	{
		float targetSpeed = Mathf.Abs(_targetController.Speed);
		float v = 0;
		// Target zoom rises linearly with speed: 0 gives MinimumZoom and 5 gives MaximumZoom,
		// going past it above 5. Speed 2.5 with 5 and 10 gives 7.5, a 77.5 degree view.
		_currentZoom = Mathf.SmoothDamp(_currentZoom, targetSpeed / 5f * (MaximumZoom - this.MinimumZoom) + MinimumZoom, ref v, ZoomSpeed);

		_camera.fieldOfView = 70f + _currentZoom;
		if (camera2th) {
			camera2th.fieldOfView = _camera.fieldOfView;
			// liquidWaterPlane must be set whenever camera2th is; its scale is (82, 37, 1) at zoom
			// 5 and grows by (1.8, 0.8) per zoom unit.
			liquidWaterPlane.localScale = new Vector3 (82, 37, 1) + new Vector3 (1.8f, 0.8f, 0) * (_currentZoom - 5);
		}

		GetLevelBounds ();
	}

	protected virtual void GetLevelBounds()
	{

		if (_levelBounds.size == Vector3.zero)
			return;

		// Reads Camera.main, and this value is the full view height. Size 5 and aspect 1.6 inset
		// the bounds by 8 in x and 5 in y.
		float cameraHalfHeight = Camera.main.orthographicSize * 2f;
		float cameraHalfWidth = cameraHalfHeight * Camera.main.aspect;
		_xMin = _levelBounds.min.x + cameraHalfWidth / 2f;
		_xMax = _levelBounds.max.x - cameraHalfWidth / 2f;
		_yMin = _levelBounds.min.y + cameraHalfHeight / 2f;
		_yMax = _levelBounds.max.y - cameraHalfHeight / 2f;
	}

	/// a public method to be called from outside to make the camera shake
	public virtual void Shake(Vector3 shakeParameters)
	{
		_shakeIntensity = shakeParameters.x;
		_shakeDuration = shakeParameters.y;
		_shakeDecay = shakeParameters.z;
	}

	public virtual void LookUp() 
	{
		_lookDirectionModifier = new Vector3(0f, ManualUpDownLookDistance, 0f);
	}

	public virtual void LookDown()
	{
		_lookDirectionModifier = new Vector3(0f, -ManualUpDownLookDistance, 0f);
	}

	//归位
	public virtual void ResetLookUpDown()
	{
		_lookDirectionModifier = new Vector3(0f, 0f, 0f);
	}
}
