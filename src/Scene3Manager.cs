/*
 * Runs the third scene. Handlers wired in Awake react to trigger volumes by switching storm
 * weather on or off, sweeping a wave maker across the water, and at the end trigger starting the
 * boss sequence. Turning the storm on or off changes the sound, tints the backgrounds, clouds and
 * rocks over 1 s, sets the water-plane wave flags and sets the boat's particleEmissionAmount;
 * isStormWeather keeps either change from repeating. The boss sequence moves and zooms the camera,
 * opens the basket and raises the fish. After that, each touch launches a fish prefab. GameEndAct
 * removes the touch handlers before the end movie.
 */
using UnityEngine;
using System.Collections;
using HedgehogTeam.EasyTouch;
using LitJson;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

/// <summary>
/// Scene3 scene manager.
/// </summary>
public class Scene3Manager : BaseSceneManager
{
	public SpriteRenderer BG1;
	public SpriteRenderer BG2;
	public Transform clouds_changeable;
	public Transform rocks_changeable;
	[Tooltip ("负责背景切换的4个位置")]
	public TriggerController[] stormTri;
	[Tooltip ("水面")]
	public WaterTester waterPlane;
	[Tooltip ("End触发")]
	public TriggerController endTri;
	public TriggerController treasureTri;
	public TriggerController waveTri;
	public TriggerController waveTri2;
	public TreasureboxCollection treasurebox;
	public SanjiaolongStatus sanjiaolong;
	public ShayuAnimation[] shayus;
	public Transform basket;
	public Transform fish;
	public GameObject fishPrefab;

	public Transform waveMaker;
	public GameObject fingerGuideClick;

	/// <summary>
	/// Stays set for a whole MakeWave sweep plus its 6 s cooldown, so wave triggers within 10 s of
	/// a sweep's start do nothing.
	/// </summary>
	private bool isMakingWave;
	/// <summary>
	/// Cleared by each shot and set again when the basket fish finishes its 1.5 s rise, allowing
	/// one shot per rise.
	/// </summary>
	private bool fishCanShoot = true;
	/// <summary>
	/// The copy picked up in OnFingerDown_Shayu, moved by DragRecognizer_Shayu and let go in
	/// OnFingerUp_Shayu; null when nothing is held.
	/// </summary>
	private Transform selectedScene3Fish;
	private Scene3Boat player;
	private bool isStormWeather;

	// Use this for initialization
	void Awake ()
	{
		player = playerTransform.GetComponent<Scene3Boat> ();
		userInput = GetComponent<UserInput> ();
		treasureTri.onTriggerEnter += () => {
			App.MgrTool.YieldMethod (0.5f, delegate() {
				treasurebox.ShowFingerGuideClick ();
			});
		};

		// Indices 0 and 3 run the same ending steps, and 1 and 2 the same starting steps. The
		// weather flag, not which trigger fired, decides whether anything happens.
		stormTri [0].onTriggerEnter += () => { //天气暴风雨开始淡出
			if (isStormWeather) {
				App.MgrAudio.DestroyAudio ("rain");
				App.MgrAudio.Play ("rain_stop");//播放暴风雨停止
				ChangeCloudsColor (false);
				ChangeRocksColor (false);
				BG1.DOColor (new Color (1f, 1f, 1f, 1f), 1f);
				BG2.DOColor (new Color (1f, 1f, 1f, 0f), 1f);
				StopCoroutine ("MakeWave");
				waterPlane.needDetectWave = false;
				waterPlane.createWater = false;
				isStormWeather = false;
				player.particleEmissionAmount = 40;
			}
		};
		stormTri [1].onTriggerEnter += () => { //天气暴风雨出现
			if (!isStormWeather) {//这是个标记量
				App.MgrAudio.Play ("rain_start");//播放暴风雨开始
				App.MgrTool.YieldMethod (0.847f, delegate() {
					App.MgrAudio.Play ("rain",true);
				});
				ChangeCloudsColor (true);
				ChangeRocksColor (true);
				BG1.DOColor (new Color (1f, 1f, 1f, 0f), 1f);
				BG2.DOColor (new Color (1f, 1f, 1f, 1f), 1f);
				// MakeWave checks isStormWeather before doing anything, so the flag must already
				// be true when its first step runs, which happens in this call.
				isStormWeather = true;
				StartCoroutine (MakeWave (new Vector3 (251.4f, -1.2f, 0f)));
				waterPlane.needDetectWave = true;
				waterPlane.createWater = true;
				player.particleEmissionAmount = 100;
			}
		};
		stormTri [2].onTriggerEnter += () => {
			if (!isStormWeather) {
				App.MgrAudio.Play ("rain_start");//播放暴风雨开始
				App.MgrTool.YieldMethod (0.847f, delegate() {
					App.MgrAudio.Play ("rain",true);
				});
				ChangeCloudsColor (true);
				ChangeRocksColor (true);
				BG1.DOColor (new Color (1f, 1f, 1f, 0f), 1f);
				BG2.DOColor (new Color (1f, 1f, 1f, 1f), 1f);
				isStormWeather = true;
				StartCoroutine (MakeWave (new Vector3 (251.4f, -1.2f, 0f)));
				waterPlane.needDetectWave = true;
				waterPlane.createWater = true;
				player.particleEmissionAmount = 100;			
			}
		};
		stormTri [3].onTriggerEnter += () => { //天气暴风雨结束
			if (isStormWeather) {
				App.MgrAudio.DestroyAudio ("rain");
				App.MgrAudio.Play ("rain_stop");//播放暴风雨停止
				ChangeCloudsColor (false);
				ChangeRocksColor (false);
				BG1.DOColor (new Color (1f, 1f, 1f, 1f), 1f);
				BG2.DOColor (new Color (1f, 1f, 1f, 0f), 1f);
				StopCoroutine ("MakeWave");
				waterPlane.needDetectWave = false;
				waterPlane.createWater = false;
				isStormWeather = false;
				player.particleEmissionAmount = 40;
			}
		};
		// Turns off water-plane wave detection and creation and restores the calm particle amount,
		// but leaves isStormWeather, the tints and the rain as they are.
		stormTri [4].onTriggerEnter += () => { 
			if (isStormWeather) {
				StopCoroutine ("CreateWaves");
				waterPlane.needDetectWave = false;
				waterPlane.createWater = false;
				player.particleEmissionAmount = 40;
			}
		};
		// These sweeps start from other points; MakeWave ignores them unless the storm is on and
		// no sweep is running.
		waveTri.onTriggerEnter += () => {
			StartCoroutine (MakeWave (new Vector3 (229.7f, -1.2f, 0f)));
		};
		waveTri2.onTriggerEnter += () => {
			StartCoroutine (MakeWave (new Vector3 (276.4f, -1.2f, 0f)));
		};
		endTri.onTriggerEnter += () => {
			sanjiaolong.StartAction ();
			foreach (var item in shayus) {
				item.StartAction ();
			}
			EnterBossMode ();
			userInput.getHorizontalInput = false;
		};
	}

	/// <summary>
	/// 与手里剑方向一致发射
	/// </summary>
	/// <param name="eventData">Event data.</param>
	void OnFingerDown_ShootFish (FingerDownEvent eventData)
	{
		if (!fishCanShoot)
			return;
		// The fish flies along the line from the basket's screen position to the touch. The
		// vertical part is clamped to 200–2000 pixels, so the direction always points upward.
		Vector2 basketPos = Camera.main.WorldToScreenPoint (basket.position);
		Vector2 clickPos = eventData.Position - basketPos;
		clickPos = new Vector2 (clickPos.x, Mathf.Clamp (clickPos.y, 200f, 2000f));
		GameObject newFish = Instantiate (fishPrefab);
		newFish.transform.position = fish.position;
		// Three seconds after the shot the fish starts a 4 s fade and is deactivated when it ends,
		// about 7 s in; MakeFloating below fires at the same 3 s mark if the fish is still active.
		App.MgrTool.YieldMethod (3f, delegate() {
			newFish.GetComponent<SpriteRenderer> ().DOColor (new Color (1f, 1f, 1f, 0f), 4f)
					.SetEase (Ease.InQuint).OnComplete (() => {
				newFish.SetActive (false);//4秒过去之后鱼消失
			});
		});
		// Force is the horizontal screen fraction times a random 40–70, capped at 25. A touch 540
		// px right of the basket on a 1080 px screen gives 20 to 35, capped to 25; a touch
		// straight above gives zero force.
		float dis = (eventData.Position.x - basketPos.x) / Screen.width;
		newFish.GetComponent<Rigidbody> ().AddForce (Vector3.Normalize (new Vector3 (clickPos.x, clickPos.y, 0f))
							* Mathf.Clamp (Mathf.Abs (dis) * UnityEngine.Random.Range (40f, 70f), 0f, 25f));
		App.MgrTool.YieldMethod (3f, delegate() {//3秒过去之后鱼开始上下浮动
			if (newFish.activeInHierarchy) {
				newFish.GetComponent<Scene3Fish> ().MakeFloating ();
			}	
		});
		Vector3 selfPos = fish.localPosition;
		fishCanShoot = false;
		// The basket fish dips 0.5 and rises back over 1.5 s, and finishing that rise re-enables
		// shooting.
		fish.localPosition = selfPos + new Vector3 (0f, -0.5f, 0f);
		fish.DOLocalMoveY (0.5f, 1.5f).SetRelative ().OnComplete (() => {
			fishCanShoot = true;
		});
	}

	/// <summary>
	/// Returns at once unless the storm is on and no sweep is running. The wave maker rises to
	/// local y 6.5 in 2 s while drifting 50 left over 4 s, drops back from 3 s, and at 4 s is reset
	/// to startPos with the water-plane flags cleared. A new sweep is allowed from 10 s.
	/// </summary>
	IEnumerator MakeWave (Vector3 startPos)
	{
		if (isMakingWave || !isStormWeather)
			yield break;
		App.MgrAudio.Play ("big_wave");
		waterPlane.canMakeBigWave = true;
		isMakingWave = true;
		waterPlane.isMakingWave = true;
		waveMaker.position = startPos;
		waveMaker.DOLocalMoveY (6.5f, 2f).SetEase (Ease.Linear);
		waveMaker.DOLocalMoveX (-50f, 4f).SetRelative ();
		yield return new WaitForSeconds (3f);
		//3秒后马上返回
		waveMaker.DOLocalMoveY (-1.2f, 1f).SetEase (Ease.Linear);
		yield return new WaitForSeconds (1f);
		waveMaker.position = startPos;
		waterPlane.isMakingWave = false;
		waterPlane.canMakeBigWave = false;
		yield return new WaitForSeconds (6f);
		isMakingWave = false;
	}

	void OnFingerUp_Shayu (FingerUpEvent eventData)
	{
		if (null != selectedScene3Fish) {
			
			// The held copy sinks 10 units over 3 s while fading out between 1 s and 2 s; clearing
			// the reference right away stops the drag.
			selectedScene3Fish.DOMoveY (-10f, 3f).SetRelative ();
			Sequence s = DOTween.Sequence ();
			s.AppendInterval (1f).Append (selectedScene3Fish.GetComponent<SpriteRenderer> ().DOColor (new Color (1f, 1f, 1f, 0f), 1f)).AppendCallback (delegate() {
			});
			s.Play ();
			selectedScene3Fish = null;
		}
	}

	void DragRecognizer_Shayu (DragGesture gesture)
	{
		if (null != selectedScene3Fish) {
			selectedScene3Fish.position = Camera.main.ScreenToWorldPoint (new Vector3 (gesture.Position.x, gesture.Position.y, 10f));
		}
	}

	// Update is called once per frame
	void Update ()
	{

	}

	void OnDisable ()
	{
		// Only the shooting handler is removed here; removing a delegate that was never added
		// leaves the event unchanged.
		userInput.fingerDown.OnFingerDown -= OnFingerDown_ShootFish;
	}

	void OnFingerDown_Shayu (FingerDownEvent figerEvent)
	{
		// A hit on an object named Scene3Fish leaves that object in place and creates a copy under
		// the finger, drawn at sorting order 121. The original loses its collider while it dips
		// 0.5 and rises over 2 s, so it cannot be picked again until then.
		Ray touchRay = Camera.main.ScreenPointToRay (new Vector3 (figerEvent.Position.x, figerEvent.Position.y, 10f));
		RaycastHit info;
		if (Physics.Raycast (touchRay, out info)) {
			if ("Scene3Fish" == info.collider.transform.name) {
				selectedScene3Fish = Instantiate (info.collider.gameObject).transform;
				selectedScene3Fish.GetComponent<SpriteRenderer> ().sortingOrder = 121;
				selectedScene3Fish.position = Camera.main.ScreenToWorldPoint (new Vector3 (figerEvent.Position.x, figerEvent.Position.y, 10f));
				Transform tmp = info.collider.transform; //备份从水里抛出来的鱼
				Vector3 sloPos = tmp.localPosition;
				tmp.GetComponent<BoxCollider> ().enabled = false;
				tmp.localPosition = sloPos + new Vector3 (0f, -0.5f, 0f);
				tmp.DOLocalMoveY (0.5f, 2f).SetRelative ().OnComplete (() => {
					tmp.GetComponent<BoxCollider> ().enabled = true;//隔2秒后才能重新点击
				});
			}
		}
	}

	void ChangeCloudsColor (bool isStorm)
	{
		// In the storm, the child named 云5 gets a darker tone than the other sprites; on return,
		// every child shares one light tint.
		SpriteRenderer[] children = clouds_changeable.GetComponentsInChildren<SpriteRenderer> ();
		foreach (var item in children) {
			if (isStorm) {
				if (item.name == "云5") {
					item.DOColor (new Color (149f / 255f, 126f / 255f, 156f / 255f, 255f / 255f), 1f);
				} else {
					item.DOColor (new Color (164f / 255f, 145f / 255f, 172f / 255f, 255f / 255f), 1f);
				}
			} else {
				item.DOColor (new Color (252f / 255f, 249f / 255f, 233f / 255f, 255f / 255f), 1f);
			}
		}
	}

	void ChangeRocksColor (bool isStorm)
	{
		SpriteRenderer[] children = rocks_changeable.GetComponentsInChildren<SpriteRenderer> ();
		foreach (var item in children) {
			if (isStorm) {
				item.DOColor (new Color (131f / 255f, 113f / 255f, 141f / 255f, 255f / 255f), 1f);
			} else {
				item.DOColor (new Color (213f / 255f, 216f / 255f, 239f / 255f, 255f / 255f), 1f);
			}
		}
	}

	IEnumerator CreateWaves ()
	{
		// Loops until stopped. Every 1.2–2 s it calls ObjectEnteredWater at a point 25 units left
		// or right of the player, chosen at random.
		while (true) {
			waterPlane.ObjectEnteredWater (
		 		playerTransform.position + Vector3.right * 25f * (UnityEngine.Random.value > 0.5f ? 1f : -1f), 5f, 60f, false);
			yield return new WaitForSeconds (UnityEngine.Random.Range (1.2f, 2f));
		}
	}

	/// <summary>
	/// 进入Boss模式 三角龙出现
	/// </summary>
	void EnterBossMode ()
	{
		StartCoroutine (ZoomCameraFieldOfView (40));
		waterPlane.createWater = true;
		// The player is tweened to a fixed point in 0.5 s and its X position is frozen in the
		// rigidbody.
		playerTransform.DOMove (new Vector3 (310.4f, -2.6f, 0f), 0.5f);
		playerTransform.GetComponent<Rigidbody> ().constraints = RigidbodyConstraints.FreezePositionX;
		player.exploreForce = 1f;
		StartCoroutine (SanjiaolongMovie ());
	}

	IEnumerator SanjiaolongMovie ()
	{
		SanjiaolongStatus._instance.PlayHujiuAnimator ();
		yield return new WaitForSeconds (4f);
		SanjiaolongStatus._instance.PlayHuxiAnimator ();
	}

	/// <summary>
	/// rate is the number of equal steps, one per physics step, toward a field of view of 75 on
	/// wide screens or 90 otherwise. From 65 with rate 40, a wide screen adds 0.25 per step.
	/// LookAtEnd runs alongside during the first 4 s.
	/// </summary>
	IEnumerator ZoomCameraFieldOfView (float rate)
	{
		Camera cam = Camera.main;
		cam.GetComponent<CameraController> ().enabled = false;
		StartCoroutine (LookAtEnd (20f));
		yield return new WaitForSeconds (4f);
		cam.transform.DOMove (new Vector3 (320.2f, -1.5f, -10f), 1f);
		if (isWideScreen) {
			float interval = (75f - cam.fieldOfView) / rate;
			for (int i = 0; i < rate; i++) {
				cam.fieldOfView += interval;
				yield return new WaitForFixedUpdate ();//这里要注意下，不能用yield return null，因为right screen需要时间会延长
			}	
		} else {
			float interval = (90f - cam.fieldOfView) / rate;
			for (int i = 0; i < rate; i++) {
				cam.fieldOfView += interval;
				yield return new WaitForFixedUpdate ();
			}	
		}
		yield return new WaitForSeconds (0.5f);
		App.MgrAudio.Play ("box_open");//播放打开宝箱
		basket.DOLocalRotate (new Vector3 (0f, 0f, 40f), 1f);
		Vector3 oldPos = fish.localPosition;
		fish.localPosition = oldPos + new Vector3 (0f, -0.5f, 0f);
		fish.gameObject.SetActive (true); //视线对准篮子才展示鱼
		// Shooting is enabled only after this 2 s rise finishes, while the guide handler is added
		// 1 s after the rise starts.
		fish.DOLocalMoveY (0.5f, 2f).SetRelative ().OnComplete (() => {
			userInput.fingerDown.OnFingerDown += OnFingerDown_ShootFish;		//变成视线MoveOver之后才能点击屏幕，打开篮子
		});
		yield return new WaitForSeconds (1f);
		userInput.fingerDown.OnFingerDown += OnFingerDown_Guide;
		StartCoroutine (ContinueDetectTouch (fingerGuideClick, 5f));
	}

	void OnFingerDown_Guide (FingerDownEvent eventData)
	{
		canShowGuide = false;
		time = 0f;
	}

	IEnumerator LookAtEnd (float rate)
	{
		Camera cam = Camera.main;
		cam.transform.DOMove (new Vector3 (327f, -3.3f, -10f), 2f);
		yield return new WaitForSeconds (2f);
		// After the 2 s move, the field of view is stepped to 65 in rate equal steps, one per
		// frame; rate 20 from 60 adds 0.25 per frame.
		float interval = (65f - cam.fieldOfView) / rate;
		for (int i = 0; i < rate; i++) {
			cam.fieldOfView += interval;
			yield return null;
		}
	}

	public void GameEndAct ()
	{
		// Removing both touch handlers at once means later touches neither shoot fish nor reach
		// the guide handler; the end movie follows 1 s later.
		userInput.fingerDown.OnFingerDown -= OnFingerDown_ShootFish;
		userInput.fingerDown.OnFingerDown -= OnFingerDown_Guide;
		App.MgrTool.YieldMethod (1f, delegate() {
			ShowEndMovie ();
			canShowGuideFlag = false; //能不能显示小提示
		});
	}

}
