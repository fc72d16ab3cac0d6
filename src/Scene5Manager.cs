/*
 * Runs a boat level in which trigger zones switch the weather, turn a rail section on and off, and
 * start a boss sequence. Awake caches the water materials and subscribes lambdas to
 * TriggerController events. Update compares the player's x with two rail bounds to swap boat
 * physics, camera and audio. The end trigger zooms the camera and then hooks touch handlers, so
 * that holding a finger runs a fan that raycasts every 0.1 s and dismisses the fog it hits,
 * rate-limited by flagTime. Once bossFog has 11 or fewer children, DetectFogNumber unhooks the
 * handlers, dismisses the rest of the fog and calls ShowEndMovie.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

#pragma warning disable 618 // the particle system startColor warning

public class Scene5Manager : BaseSceneManager {
	
	public SpriteRenderer BG1;
	public SpriteRenderer BG2;
	public SpriteRenderer BG3;

	public Transform clouds_changeable;
	public Transform fog_changeable;

	public SpriteRenderer rock;

	[Tooltip("负责背景切换的4个位置")]
	public TriggerController[] stormTri;

	[Tooltip("铁轨开始和结束为止")]
	public Transform[] RailwayPos;

	public MeshRenderer waterMR1;
	public MeshRenderer waterMR2;
	public SpriteRenderer waterSR;

	public TriggerController xipanyuTri;
	public XipanyuAnimation[] xipanyu;
	
	public TriggerController endTri;

	public Transform Chuifengji;
	public Transform bossFog;

	public JialongAnimation jialong;

	public Transform yezishu;
	public Transform flower;

	public GameObject fingerGuideClick;

	[Tooltip("吹风机吹散雾的间隔")]
	public float chuifengjiInterval = 1f;

	/// <summary>
	/// Water tints are RGB in 0..1 stored as Vector3 so ChangeWaterToNight can Slerp them; for
	/// example 41/255 is about 0.161.
	/// </summary>
	Vector3 water1Normal = new Vector3(41f/255f, 154f/255f, 172f/255f);
	Vector3 water1Storm = new Vector3(62f/255f, 137f/255f, 159f/255f);

	Vector3 water2Normal = new Vector3(54f/255f, 172f/255f, 188f/255f);
	Vector3 water2Storm = new Vector3(80f/255f, 145f/255f, 167f/255f);

	public MeshRenderer liquidWater;

	public TriggerController m_railwayStart;
	public TriggerController m_railwayEnd;

	public TriggerController m_fogTrigger;
	public TriggerController m_fogTrigger2;

	/// <summary>
	/// Fetched from the inherited playerTransform in Awake; Update and the fan handlers tune its
	/// speed, force and aim.
	/// </summary>
	Scene5Boat player;

	/// <summary>
	/// True once Update has applied the rail settings, so each branch of Update runs once per
	/// crossing rather than every frame.
	/// </summary>
	bool onRailway;

	bool chuifengjiFlag;
	/// <summary>
	/// Seconds since the last fog was dismissed; ChuifengInterval adds to it every frame and
	/// DetectChuisanFog resets it to 0 on a hit.
	/// </summary>
	float flagTime;

	/// <summary>
	/// Set by the railway start trigger and cleared by the end trigger; Update returns at once
	/// while it is false.
	/// </summary>
	bool canOnTheRailway;

	public Ferr2DT_PathTerrain[] m_railwayFerr;

	/// <summary>
	/// Shared by both fog triggers, so the two share one 2-second cooldown for the Shengqi
	/// animation.
	/// </summary>
	float fogTime;

	Material waterBG1;
	Material waterBG2;

	void Awake() {
		if (liquidWater)
			liquidWater.sortingOrder = 81;

		yezishu.GetComponent<Animator>().speed = 0.25f;

		// Reading .material gives each renderer its own material instance, so the _Color writes in
		// ChangeWaterToNight affect only these two meshes.
		waterBG1 = waterMR1.material;
		waterBG2 = waterMR2.material;
		waterSR.color = new Color(67f/255f, 190f/255f, 202f/255f);
		player = playerTransform.GetComponent<Scene5Boat>();
		userInput = GetComponent<UserInput>();
		// Activates the parent of the first entry, which assumes every entry sits under that same
		// parent, then starts each one moving.
		xipanyuTri.onTriggerEnter += ()=>{
			xipanyu[0].transform.parent.gameObject.SetActive(true);
			foreach(XipanyuAnimation xipanyuItem in xipanyu) {
				xipanyuItem.StartMove();
			}
		};
		// Triggers 0 and 3 clear the storm and triggers 1 and 2 start it; the isStormWeather check
		// turns repeat entries into no-ops, so the tweens and coroutines are not restarted.
		stormTri[0].onTriggerEnter += ()=>{
			if(isStormWeather) {
				TurnToStorm(false);
				isStormWeather = false;
			}
		};
		stormTri[1].onTriggerEnter += ()=>{
			if(!isStormWeather) {
				TurnToStorm(true);
				isStormWeather = true;
			}
		};
		stormTri[2].onTriggerEnter += ()=>{
			if(!isStormWeather) {
				TurnToStorm(true);
				isStormWeather = true;
			}
		};
		stormTri[3].onTriggerEnter += ()=>{
			if(isStormWeather) {
				TurnToStorm(false);
				isStormWeather = false;
			}
		};
		m_railwayStart.onTriggerEnter += ()=>{
			if(!canOnTheRailway) {
				canOnTheRailway = true;
				// Rail colliders go on together with the sorting orders, and liquidWater is set to
				// 81 here and dropped to 60 at the end trigger.
				SetTheRailwayCollider(true);
				liquidWater.sortingOrder = 81;
			}
		};
		m_railwayEnd.onTriggerEnter += ()=>{
			if(canOnTheRailway) {
				canOnTheRailway = false;
				SetTheRailwayCollider(false);
				liquidWater.sortingOrder = 60;
			}
		};
		endTri.onTriggerEnter += ()=>{
			EnterBossMode();
			userInput.getHorizontalInput = false;
		};

		m_fogTrigger.onTriggerEnter += ()=>{
			// Example: with fogTime at 10, an entry at 11.5 is ignored and an entry at 12.1 plays
			// the animation and moves fogTime to 12.1.
			if(Time.time - fogTime > 2f) {
				fogTime = Time.time;
				PlayerStatus._instance.PlayShengqiAnimator();
			}
		};
		m_fogTrigger2.onTriggerEnter += ()=>{
			if(Time.time - fogTime > 2f) {
				fogTime = Time.time;
				PlayerStatus._instance.PlayShengqiAnimator();
			}
		};
	}
	
	// Update is called once per frame
	void Update () {
		if(!canOnTheRailway)
			return;
		// The rail settings apply only while x is strictly between RailwayPos[0] and
		// RailwayPos[1]; at exactly a bound neither branch runs.
		if(playerTransform.position.x > RailwayPos[0].position.x && playerTransform.position.x < RailwayPos[1].position.x && !onRailway) {
			player.acceleration = 1.5f;
			player.moveSpeed = 7.8f;
			player.autoFixBoatRotate = false;
			player.exploreForce = 0f;
			player.SetWaveFX(false);
			onRailway = true;
			Camera.main.GetComponent<CameraController>().absoluteY = true;
			// absoluteY is turned on before the tween so the camera holds y 1.4 while the boat is
			// on the rail.
			Camera.main.transform.DOMoveY(1.4f, 1.5f);
			App.MgrAudio.Play("waterfall_in");
			// The looping waterfall sound starts 0.967 s after the intro clip begins.
			App.MgrTool.YieldMethod(0.967f, ()=>{
				App.MgrAudio.Play("waterfall", true);
			});
		} else if((playerTransform.position.x < RailwayPos[0].position.x || playerTransform.position.x > RailwayPos[1].position.x) && onRailway) {
			// Invoke looks up the method by name, so renaming SetBoatOnWater breaks this; onSky is
			// cleared 0.5 s after leaving the rail.
			Invoke("SetBoatOnWater", 0.5f);
			player.acceleration = 0.6f;
			player.moveSpeed = 8f;
			player.MakeBoatHorizontal();
			player.exploreForce = 3f;
			UserInput.horizontalFactor = 0f;
			player.SetWaveFX(true);
			onRailway = false;
			// absoluteY is turned off only after the camera reaches y -0.2, so the controller does
			// not take over halfway through the move.
			Camera.main.transform.DOMoveY(-0.2f, 0.5f).OnComplete(()=>{
				Camera.main.GetComponent<CameraController>().absoluteY = false;
			});
			App.MgrTool.YieldMethod(0.967f, ()=>{
				App.MgrAudio.DestroyAudio("waterfall");
				App.MgrAudio.Play("waterfall_out");
			});
		}
	}

	void SetBoatOnWater() {
		player.onSky = false;
	}

	/// <summary>
	/// Rail meshes sort at 90 when active and at 61 when inactive, which puts them above or below
	/// liquidWater's 81 or 60.
	/// </summary>
	void SetTheRailwayCollider(bool isCollider) {
		if(isCollider) {
			foreach(Ferr2DT_PathTerrain railway in m_railwayFerr) {
				railway.GetComponent<MeshCollider>().enabled = true;
				railway.GetComponent<MeshRenderer>().sortingOrder = 90;
			}
		} else {
			foreach(Ferr2DT_PathTerrain railway in m_railwayFerr) {
				railway.GetComponent<MeshCollider>().enabled = false;
				railway.GetComponent<MeshRenderer>().sortingOrder = 61;
			}
		}
	}

	/// <summary>
	/// The current weather; the stormTri lambdas flip it after calling TurnToStorm.
	/// </summary>
	bool isStormWeather;

	public void TurnToStorm(bool isStorm) {
		ChangeCloudsColor(isStorm);
		ChangeRocksColor(isStorm);
		ChangeFogDispear(isStorm);
		if(isStorm) {
			App.MgrAudio.Play("rain_start");
			// The rain loop starts 0.847 s after rain_start.
			App.MgrTool.YieldMethod(0.847f,()=>{
				App.MgrAudio.Play("rain", true);
			});
			ChangeBackground(0);
			// Each call starts the blend from the fixed start colour, whatever the water colour
			// currently is.
			StartCoroutine(ChangeWaterToNight(true));
			waterSR.DOColor(new Color(100f/255f, 150f/255f, 172f/255f), 1f);
		} else {
			App.MgrAudio.DestroyAudio("rain");
			App.MgrAudio.Play("rain_stop");
			ChangeBackground(1);
			StartCoroutine(ChangeWaterToNight(false));
			waterSR.DOColor(new Color(67f/255f, 190f/255f, 202f/255f), 1f);
		}
	}

	void EnterBossMode() {
		jialong.StartAction();
		jialong.PlayHujiuAnimator();
		StartCoroutine(ZoomCameraFieldOfView(40f));
		ChangeBackground(2);
		// Snaps the boat to the boss spot in 0.5 s and freezes its X so that only vertical motion
		// remains.
		playerTransform.DOMove(new Vector3(310.4f, -1.8f, 0), 0.5f);
		playerTransform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX;
		player.exploreForce = 1f;

		for(int i = 0;i < bossFog.childCount;i ++) {
			bossFog.GetChild(i).GetComponent<Scene5Fog>().StartMove();
		}

		// ChuifengInterval runs for the rest of the scene and keeps flagTime growing between hits.
		StartCoroutine(ChuifengInterval());
		StartCoroutine(DetectFogNumber(11));
	}

	/// <summary>
	/// rate is used as a step count. Example: with a widescreen and a field of view of 50 after
	/// LookAtEnd, each of the 40 fixed steps adds (75-50)/40 = 0.625.
	/// </summary>
	IEnumerator ZoomCameraFieldOfView(float rate) {
		Debug.Log("ZoomCameraFieldOfView");
		Camera cam = Camera.main;
		// The CameraController is disabled so it cannot override the scripted pans and zoom.
		cam.GetComponent<CameraController>().enabled = false;
		StartCoroutine(LookAtEnd(40f));
		yield return new WaitForSeconds(4f);
		cam.transform.DOMove(new Vector3(320.2f, 0f, -10f), 1f);
		if(isWideScreen) {
			float interval = (75f - cam.fieldOfView) / rate;
			for(int i = 0;i< rate;i ++) {
				cam.fieldOfView += interval;
				yield return new WaitForFixedUpdate();
			}
		} else {
			float interval = (90f - cam.fieldOfView) / rate;
			for(int i = 0;i< rate;i ++) {
				cam.fieldOfView += interval;
				yield return new WaitForFixedUpdate();
			}
		}

		// Fan input is hooked only after the zoom; DetectFogNumber removes these three handlers.
		userInput.dragRecognizer.OnGesture += DragRecognizer_Chuifengji;
		userInput.fingerDown.OnFingerDown += FingerDown_Chuifengji;
		userInput.fingerUp.OnFingerUp += FingerUp_Chuifengji;

		userInput.fingerDown.OnFingerDown += FingerDown_Guide;
		userInput.dragRecognizer.OnGesture += DragRecognizer_Guide;

		player.DetectChuifengji();
		yield return new WaitForSeconds(2);
		StartCoroutine(ContinueDetectTouch(fingerGuideClick, 5f));
		jialong.PlayHuxiAnimation();
	}
		
	void DragRecognizer_Guide(DragGesture gesture) {
		canShowGuide = false;
		time = 0;
	}

	void FingerDown_Guide(FingerDownEvent eventData) {
		canShowGuide = false;
		time = 0;
	}

	void FingerUp_Chuifengji(FingerUpEvent eventData) {
		App.MgrAudio.DestroyAudio("fan");
		App.MgrAudio.Play("fan_stop");
		player.StopChuifengji();
		StopCoroutine("IEDetectChuisanFog");

		yezishu.GetComponent<Animator>().speed = 0.25f;
		Floating[] flowers = flower.GetComponentsInChildren<Floating>();
		foreach(Floating flowerItem in flowers) {
			flowerItem.enabled = false;
		}
	}

	/// <summary>
	/// Pans linearly to x 325.9 over 2 s, then moves the field of view to 50 in rate per-frame
	/// steps.
	/// </summary>
	IEnumerator LookAtEnd(float rate) {
		Camera cam = Camera.main;
		cam.transform.DOMove(new Vector3(325.9f, 0f, -10f), 2f).SetEase(Ease.Linear);
		yield return new WaitForSeconds(2f);
		float interval = (50f - cam.fieldOfView) / rate;
		for(int i = 0;i< rate;i ++) {
			cam.fieldOfView += interval;
			yield return null;
		}
	}

	/// <summary>
	/// Ignores multi-touch, and aims and animates the plants only when the touch lies right of a
	/// point 3 units to the right of the boat.
	/// </summary>
	void FingerDown_Chuifengji(FingerDownEvent eventData) {
		if(FingerGestures.Touches.Count < 2) {
			player.ActiveChuifengji();
			App.MgrAudio.DestroyAudio("fan_stop");
			App.MgrAudio.Play("fan", true);
			StartCoroutine("IEDetectChuisanFog");
			if(eventData.Position.x > Camera.main.WorldToScreenPoint(playerTransform.position + Vector3.right * 3f).x) {
				StartCoroutine(ChuifengjiAim(eventData));
				yezishu.GetComponent<Animator>().speed = 1f;
				Floating[] flowers = flower.GetComponentsInChildren<Floating>();
				foreach(Floating flowerItem in flowers) {
					flowerItem.enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Re-aims at the finger-down position for 30 frames.
	/// </summary>
	IEnumerator ChuifengjiAim(FingerDownEvent eventData) {
		for(int i = 0;i < 30;i ++) {
			player.ChuifengjiAimTo(eventData.Position);
			yield return null;
		}
	}

	/// <summary>
	/// Samples finger 0 every 0.1 s until FingerUp_Chuifengji or DetectFogNumber stops it by name.
	/// </summary>
	IEnumerator IEDetectChuisanFog() {
		while(true) {
			DetectChuisanFog(FingerGestures.GetFinger(0).Position);
			yield return new WaitForSeconds(0.1f);
		}
	}
		
	/// <summary>
	/// Uses the same threshold as FingerDown_Chuifengji, so drags left of the boat do not turn the
	/// fan.
	/// </summary>
	void DragRecognizer_Chuifengji(DragGesture gesture) {
		if(gesture.Position.x > Camera.main.WorldToScreenPoint(playerTransform.position + Vector3.right * 3f).x) {
			player.ChuifengjiAimTo(gesture.Position);
		}
	}

	/// <summary>
	/// Puts the plants back at rest: the animator at 0.25 speed and every Floating child disabled.
	/// </summary>
	void SetYezishuAndFlowerStatus() {
		yezishu.GetComponent<Animator>().speed = 0.25f;
		Floating[] flowers = flower.GetComponentsInChildren<Floating>();
		foreach(Floating flowerItem in flowers) {
			flowerItem.enabled = false;
		}
	}

	IEnumerator DetectFogNumber(int leftFogNum) {
		
		// Polls every 0.5 s; for example, with 14 fog children it waits until three have left
		// bossFog.
		while(bossFog.childCount > leftFogNum) {
			yield return new WaitForSeconds(0.5f);
		}

		App.MgrAudio.DestroyAudio("fan");
		App.MgrAudio.Play("fan_stop");
		player.StopChuifengji();
		canShowGuideFlag = false;
		userInput.dragRecognizer.OnGesture -= DragRecognizer_Chuifengji;
		userInput.fingerDown.OnFingerDown -= FingerDown_Chuifengji;
		userInput.fingerUp.OnFingerUp -= FingerUp_Chuifengji;
		StopCoroutine("IEDetectChuisanFog");
		player.touchFactor = 0f;
		player.StopDetectChuifengji();

		ChangeBackground(3);
		jialong.PlayGanxieAnimator();

		yezishu.GetComponent<Animator>().speed = 0.25f;
		Floating[] flowers = flower.GetComponentsInChildren<Floating>();
		foreach(Floating flowerItem in flowers) {
			flowerItem.enabled = false;
		}

		// The count is captured first and GetChild(0) is used each time; any exception is logged
		// and the loop moves on to the next wait.
		int count = bossFog.childCount;
		for(int i = 0;i < count;i ++) {
			try {
				bossFog.GetChild(0).GetComponent<Scene5Fog>().MakeDispear();
			} catch(System.Exception) {
				Debug.Log("error");
			}
			// Fog objects are dismissed 0.35 s apart before the end movie starts.
			yield return new WaitForSeconds(0.35f);
		}
		ShowEndMovie();
	}

	IEnumerator ChuifengInterval() {
		while(true) {
			flagTime += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Example: with chuifengjiInterval at 1 and flagTime at 0.6, no ray is cast.
	/// </summary>
	void DetectChuisanFog(Vector2 touchPos) {
		if(flagTime < chuifengjiInterval)
			return;
		// A z of 10 sets the distance from the camera at which the screen point is converted to
		// world space.
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, 10f));
		// The ray starts 0.8 above the fan and aims at the touch point offset 1.5 down; any
		// Default-layer collider it hits is assumed to carry Scene5Fog.
		RaycastHit2D hit = Physics2D.Raycast(Chuifengji.position + Vector3.up * 0.8f, worldPos - Chuifengji.position - Vector3.up * 1.5f, 1000, LayerMask.GetMask("Default"));

		if(hit.collider) {
			hit.transform.GetComponent<Scene5Fog>().MakeDispear();
			flagTime = 0;
			jialong.PlayKaixinAnimator();
		}
	}

	/// <summary>
	/// Pushes the boat along its right axis for 30 frames.
	/// </summary>
	IEnumerator BoatMoveToSecondRailway() {
		for(int i = 0;i < 30;i ++) {
			playerTransform.GetComponent<Rigidbody>().AddForce(playerTransform.right);
			yield return null;
		}
	}

	/// <summary>
	/// 0 fades BG1 to BG2, 1 fades BG2 to BG1, 2 fades BG1 to BG3 and 3 fades BG3 to BG1; any other
	/// n does nothing.
	/// </summary>
	void ChangeBackground(int n) {
		if(n == 0) {
			BG1.DOColor(new Color(1f, 1f, 1f, 0), 1f);
			BG2.DOColor(new Color(1f, 1f, 1f, 1), 1f);
		} else if(n == 1) {
			BG2.DOColor(new Color(1f, 1f, 1f, 0), 1f);
			BG1.DOColor(new Color(1f, 1f, 1f, 1), 1f);
		} else if(n == 2) {
			BG1.DOColor(new Color(1f, 1f, 1f, 0), 1f);
			BG3.DOColor(new Color(1f, 1f, 1f, 1), 1f);
		} else if(n == 3) {
			BG3.DOColor(new Color(1f, 1f, 1f, 0), 1f);
			BG1.DOColor(new Color(1f, 1f, 1f, 1), 1f);
		}
	}

	void ChangeCloudsColor(bool isStorm) {
		SpriteRenderer[] clouds = clouds_changeable.GetComponentsInChildren<SpriteRenderer>();

		foreach(SpriteRenderer cloud in clouds) {
			if(isStorm) {
				// Storm clouds turn grey at alpha 100/255, and the calm colour uses the default
				// alpha of 1.
				cloud.DOColor(new Color(103f/255f, 122f/255f, 143f/255f, 100f/255f), 1f);
			} else {
				cloud.DOColor(new Color(236f/255f, 254f/255f, 240f/255f), 1f);
			}
		}
	}

	void ChangeRocksColor(bool isStorm) {
		if(isStorm) {
			rock.DOColor(new Color(141f/255f, 124f/255f, 153f/255f, 100f/255f), 1f);
			rock.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(new Color(180f/255f, 164f/255f, 182f/255f, 100f/255f), 1f);
			// The particle start colour is set at once, not tweened like the sprites.
			rock.transform.GetChild(1).GetComponent<ParticleSystem>().startColor = new Color(117f/255f, 115f/255f, 137f/255f);
		} else {
			rock.DOColor(new Color(223f/255f, 200f/255f, 192f/255f), 1f);
			rock.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(new Color(1f, 1f, 1f, 1f), 1f);
			rock.transform.GetChild(1).GetComponent<ParticleSystem>().startColor = new Color(172f/255f, 189f/255f, 192f/255f);
		}
	}

	/// <summary>
	/// Fog fades out during storms and back in when the weather clears, each over 1.5 s.
	/// </summary>
	void ChangeFogDispear(bool dispear) {
		SpriteRenderer[] fogs = fog_changeable.GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer fog in fogs) {
			if(dispear) {
				fog.DOColor(new Color(1f, 1f, 1f, 0f), 1.5f);
			} else {
				fog.DOColor(new Color(1f, 1f, 1f, 1), 1.5f);
			}
		}
	}

	/// <summary>
	/// Each of the 20 steps covers 15% of the remaining gap, so about 0.85^20, or roughly 4%, of
	/// the gap is still left after about 1 s. The while loop runs once because of yield break.
	/// </summary>
	IEnumerator ChangeWaterToNight(bool isStorm) {
		if(isStorm) {
			while(true) {
				Vector3 tmp1 = water1Normal;
				Vector3 tmp2 = water2Normal;

				for(int i = 0;i < 20;i ++) {
					tmp1 = Vector3.Slerp(tmp1, water1Storm, 0.15f);
					tmp2 = Vector3.Slerp(tmp2, water2Storm, 0.15f);
					waterBG1.SetColor("_Color", new Color(tmp1.x, tmp1.y, tmp1.z, 0.5f));
					waterBG2.SetColor("_Color", new Color(tmp2.x, tmp2.y, tmp2.z, 0.5f));
					yield return new WaitForSeconds(0.05f);
				}
				yield break;
			}
		} else {
			while(true) {
				Vector3 tmp1 = water1Storm;
				Vector3 tmp2 = water2Storm;

				for(int i = 0;i < 20;i ++) {
					tmp1 = Vector3.Slerp(tmp1, water1Normal, 0.15f);
					tmp2 = Vector3.Slerp(tmp2, water2Normal, 0.15f);
					waterBG1.SetColor("_Color", new Color(tmp1.x, tmp1.y, tmp1.z, 0.5f));
					waterBG2.SetColor("_Color", new Color(tmp2.x, tmp2.y, tmp2.z, 0.5f));
					yield return new WaitForSeconds(0.05f);
				}
				yield break;
			}
		}
	}
}
