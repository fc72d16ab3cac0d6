/*
 * Runs the sea-hunt level as a chain of trigger zones wired up in Awake. These are a bird flight
 * that must be re-armed, a maweizao stretch where the boat slows and then stops until enough
 * maweizao are cut by swipes, and a boss fight with a camera zoom and a tap-to-fire cannon.
 * Coroutines poll the shared counters maweizaoNumber and ZhangyuInstance maxHitNum; at zero they
 * unsubscribe their input handlers and give movement back. Swipes are hit-tested as a raycast
 * segment at depth 10 and drawn by DrawLine. Finger-guide hints start through ContinueDetectTouch,
 * and input handlers clear canShowGuide and time.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// 海上狩猎场景的管理器
/// </summary>
public class Scene1Manager : BaseSceneManager {

	public Transform bossTransform;
	[Tooltip("海鸟")]public BaseAnimalAnimation[] hainiao;
	[Tooltip("需要切断的马尾藻的数量")]public int maweizaoNumber = 10;
	[Tooltip("到达该位置，海鸟起飞")]public TriggerController hainiaoTri;
	[Tooltip("到达该位置，海鸟起飞")]public TriggerController hainiaoResetTri;
	[Tooltip("到达该位置，船减速")]public TriggerController maweizaoTri;
	[Tooltip("到达该位置，船没有速度")]public TriggerController maweizao2Tri;
	[Tooltip("到达该位置，进入Boss战")]public TriggerController bossTri;
	[Tooltip("炮弹检测间隔")]public float touchInterval = 0.3f;
	
	/// <summary>
	/// Seconds since the last accepted cannon tap. Only DetectZhangyuHP advances it, so taps do
	/// nothing before the boss fight.
	/// </summary>
	private float touchTime;
	public GameObject fingerGuideSlide;
	public GameObject fingerGuideClick;
	/// <summary>
	/// Set while DrawLine runs. Callers stop the running line and clear this first, so a new swipe
	/// replaces the old line.
	/// </summary>
	private bool isDrawLine;
	private Coroutine drawLine;
	private float originSpeed;
	private bool enterMaweizao;
	private bool leaveMaweizao;
	/// <summary>
	/// World point of the last press; while it is still zero, no swipe is processed.
	/// </summary>
	private Vector3 oldPos;
	private Scene1Boat player;
	private float hainiaoTime;
	private bool hainiaoCanAct;
	
	void Awake() {
		player = playerTransform.GetComponent<Scene1Boat>();
		originSpeed = player.moveSpeed;

		if(!userInput)
			userInput = GetComponent<UserInput>();
		
		// A flight needs hainiaoCanAct, which only the reset trigger sets, and more than 7 s since
		// the last flight; a flight at 20 s blocks another until after 27 s.
		hainiaoTri.onTriggerEnter += () => {
			if(hainiaoCanAct) {
				if(Time.time - hainiaoTime > 7f) {	// 防止一个个海鸟飞起，间隔必须大于7秒
					foreach(var hn in this.hainiao)
						hn.StartAnimation();
					player.SetHainiaoStatus(0);
					hainiaoCanAct = false;

					hainiaoTime = Time.time;
				}
			}
		};
		
		hainiaoResetTri.onTriggerEnter += () => {
			foreach(var hn in this.hainiao) {
				hn.gameObject.SetActive(true);
				hn.GetComponent<HainiaoAnimation>().ResetHainiaoPos();
				hn.GetComponent<HainiaoAnimation>().StartCry();
			}
			hainiaoCanAct = true;
		};
		
		bossTri.onTriggerEnter += () => {
			EnterBossMode();
			StartCoroutine(DetectZhangyuHP());
		};

		maweizaoTri.onTriggerEnter += () => {	// 进入马尾藻区域
			StartCoroutine(DetectEnterMaweizao());
		};
		
		maweizao2Tri.onTriggerEnter += () => {	// 进入马尾藻区域
			StartCoroutine(DetectLeaveMaweizao());
		};
	}

	/// <summary>
	/// 第二种交互方式，滤镜检测到手指抬起后执行。
	/// </summary>
	/// <param name="eventData">鼠标抬起事件数据，包含屏幕位置等属性.</param>
	private void OnFingerUp_Maweizao(FingerUpEvent eventData) {
		if(oldPos != Vector3.zero) {
			// Screen points become world points 10 units in front of the camera, and the ray runs
			// from the press point for exactly the swipe length.
			Vector3 dir = Camera.main.ScreenToWorldPoint(new Vector3(eventData.Position.x, eventData.Position.y, 10f)) - oldPos;
			float dis = Vector3.Distance(oldPos, Camera.main.ScreenToWorldPoint(new Vector3(eventData.Position.x, eventData.Position.y, 10f)));
			RaycastHit[] hits = Physics.RaycastAll(oldPos, dir, dis, LayerMask.GetMask("Interactive"));	// 发一条线段，检测该线段碰到的所有物体
			if(drawLine != null) StopCoroutine(drawLine);
			isDrawLine = false;
			drawLine = StartCoroutine(DrawLine(oldPos, Camera.main.ScreenToWorldPoint(new Vector3(eventData.Position.x, eventData.Position.y, 10f)), 15));
			App.MgrAudio.Play("cut_leaves_" + Random.Range(1, 4), false, 1, 1);	// 播放马尾藻被砍断音效
			foreach(var hit in hits) {
				// A hit counts only if a parent has an Animator. The trigger named after the hit
				// object plays the cut, then every child under the hit's parent is destroyed.
				if(hit.transform.GetComponentInParent<Animator>()) {	// 如果被碰到的是马尾藻
					maweizaoNumber--;
					hit.transform.GetComponentInParent<Animator>().SetTrigger(hit.transform.gameObject.name);	// 触发被砍掉的动作
					
					// 直接销毁被砍物体的父级下的所有子物体
					Transform par = hit.transform.parent;
					for(int i = 0; i < par.childCount; i++)
						Destroy(par.GetChild(i).gameObject);
				}
			}
		}
	}

	/// <summary>
	/// 第二种交互方式，滤镜检测到手指按下后执行。
	/// </summary>
	/// <param name="eventData">鼠标按下事件数据，包含屏幕位置等属性.</param>
	private void OnFingerDown_Maweizao(FingerDownEvent eventData) {
		oldPos = Camera.main.ScreenToWorldPoint(new Vector3(eventData.Position.x, eventData.Position.y, 10f));
	}

	/// <summary>
	/// 马尾藻场景的交互
	/// </summary>
	private void MaweizaoInteractive() {
		// Mouse version of the finger handlers above, without the cutting sound.
		if(Input.GetMouseButtonDown(0)) {
			oldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 10));
		}
		
		if(Input.GetMouseButtonUp(0) && oldPos != Vector3.zero) {
			Vector3 dir = Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 10)) - oldPos;
			float dis = Vector3.Distance(oldPos, Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 10)));
			RaycastHit[] hits = Physics.RaycastAll(oldPos, dir, dis, LayerMask.GetMask("Interactive"));	// 发一条线段，检测该线段碰到的所有物体
			if(drawLine != null) StopCoroutine(drawLine);
			isDrawLine = false;
			drawLine = StartCoroutine(DrawLine(oldPos, Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 10)), 15));
			foreach(var hit in hits) {
				if(hit.transform.GetComponentInParent<Animator>()) {	// 如果被碰到的是马尾藻
					maweizaoNumber--;
					hit.transform.GetComponentInParent<Animator>().SetTrigger(hit.transform.gameObject.name);	// 触发被砍掉的动作
					
					// 直接销毁被砍物体的父级下的所有子物体
					Transform par = hit.transform.parent;
					for(int i = 0; i < par.childCount; i++)
						Destroy(par.GetChild(i).gameObject);
				}
			}
		}
	}

	/// <summary>
	/// 进入马尾藻区域后，船减速。1秒后才可让船重启，可以开始砍马尾藻
	/// </summary>
	/// <returns>The enter maweizao.</returns>
	private IEnumerator DetectEnterMaweizao() {
		// Polls every frame until DetectLeaveMaweizao sets enterMaweizao. Between the two triggers
		// the boat moves at speed 1, and if it drifts back behind the first trigger its original
		// speed returns.
		while(!enterMaweizao) {
			if(playerTransform.position.x > maweizaoTri.transform.position.x
				&& playerTransform.position.x < maweizao2Tri.transform.position.x) {
				player.moveSpeed = 1f;
			}
			else if(playerTransform.position.x <= maweizaoTri.transform.position.x) {
				player.moveSpeed = originSpeed;
			}

			yield return null;
		}
	}

	/// <summary>
	/// 当海盗船离开马尾藻区域，进入Boss战
	/// </summary>
	/// <returns>The leave maweizao.</returns>
	private IEnumerator DetectLeaveMaweizao() {
		player.moveSpeed = originSpeed;
		enterMaweizao = true;
		player.SetHainiaoStatus(1);
		userInput.getHorizontalInput = false;	// 禁止水平移动
		player.GetComponent<Rigidbody>().velocity = Vector3.zero;	// 把速度改为0，等砍完马尾藻才能让小海盗船重新动起来。
		App.MgrTool.YieldMethod(1f, () => {	// 1秒后小海盗船不再移动时，开始出现手指图标
			StartCoroutine(ContinueDetectTouch(fingerGuideSlide, 5));	// 隔5秒，如果没有检测到手指操作，则出现手指图标
		});
		
		userInput.fingerDown.OnFingerDown += OnFingerDown_Maweizao;	// 滤镜检测器检测到手指按下后，调用该方法
		userInput.fingerUp.OnFingerUp += OnFingerUp_Maweizao;	// 滤镜检测器检测到手指抬起后，调用该方法
		userInput.dragRecognizer.OnGesture += DragRecognizer_FingerGuide;	// 检测到拖拽，说明一定是手指操作，不是鼠标操作。

		// Each counted cut lowers maweizaoNumber; at zero or below the loop ends, the handlers are
		// removed and horizontal movement is given back.
		while(maweizaoNumber > 0)
			yield return null;
		
		canShowGuideFlag = false;	// 引导手指出来之后就不让它不听话的一点一点出来。
		userInput.dragRecognizer.OnGesture -= DragRecognizer_FingerGuide;
		userInput.fingerDown.OnFingerDown -= OnFingerDown_Maweizao;
		userInput.fingerUp.OnFingerUp -= OnFingerUp_Maweizao;
		userInput.getHorizontalInput = true;
		PlayerStatus._instance.PlayKaixin2Animator();	// 小船开心一点
	}

	/// <summary>
	/// 当拖拽事件发生时，引导手指不显示了。
	/// </summary>
	/// <param name="gesture">Gesture.</param>
	private void DragRecognizer_FingerGuide(DragGesture gesture) {
		canShowGuide = false;
		time = 0;
	}

	/// <summary>
	/// 检测是否小蚊章鱼Boss已死。
	/// </summary>
	/// <returns>The SE witch IS dead.</returns>
	private IEnumerator DetectZhangyuHP() {
		while(ZhangyuInstance._instance.maxHitNum > 0) {	// 小蚊受击存在一个间隔，因此不能用每一帧来进行检测是否击中。需要一个时间来记录。

			// While the boss lives, this also meters taps: OnTapGesture_Zhangyu acts only after
			// touchInterval, such as 0.3 s, has passed and then resets it.
			touchTime += Time.deltaTime;
			
			yield return null;
		}

		JianlongStatus._instance.PlayGanxieAnimator();
		PlayerStatus._instance.PlayKaixin2Animator();
		
		userInput.tapRecognizer.OnGesture -= OnTapGesture_Zhangyu;	// 击中任务已不能执行，取消方法
		userInput.fingerDown.OnFingerDown -= OnFingerDown_FingerGuideClick;
		canShowGuideFlag = false;

		yield return new WaitForSeconds(2);
		ShowEndMovie();
	}

	/// <summary>
	/// 画划线动画
	/// </summary>
	private IEnumerator DrawLine(Vector3 pos1, Vector3 pos2, int times) {
		if(!isDrawLine)	// 如果正在划线，则不允许在划线了。
			isDrawLine = true;
		else
			yield break;
		
		LineRenderer lr = GetComponent<LineRenderer>();
		lr.sortingOrder = 125;
		Vector3 tmpPos = pos1;
		// The segment is split into times-1 equal steps, with one point added per frame. With
		// times 15, pos1.x 0 and pos2.x 7, each step is 0.5 and the last point lands on 7.
		float offsetX = (pos2.x - pos1.x) / (times - 1);
		float offsetY = (pos2.y - pos1.y) / (times - 1);
		lr.SetPosition(0, pos1);
		for(int i = 1; i < times; i++) {
			lr.positionCount = i + 1;
			tmpPos = new Vector3(tmpPos.x + offsetX, tmpPos.y + offsetY, tmpPos.z);
			lr.SetPosition(i, tmpPos);
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(0.2f);
		isDrawLine = false;
		// After 0.2 s the line shrinks to two points at the origin.
		lr.positionCount = 2;
		lr.SetPositions(new Vector3[2]);
	}

	/// <summary>
	/// 进入Boss模式。Open Boss Mode.
	/// 1.关掉跟踪玩家镜头。
	/// 2.把玩家置位。
	/// 3.拉近镜头。
	/// 4.开始Boss动画。
	/// </summary>
	private void EnterBossMode() {
		userInput.getHorizontalInput = false;
		Camera cam = Camera.main;
		cam.GetComponent<CameraController>().enabled = false;	// 停止跟踪镜头。

		StartCoroutine(ZoomCameraFieldOfView(40));
		// The boat is tweened to a fixed spot and its X is frozen; the tap handler is attached
		// only by StartBossMission 4 s later.
		playerTransform.DOMove(new Vector3(302.6f, -1f, 0f), 0.5f);	// 位置钉死
		playerTransform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX;
		player.exploreForce = 1;
		JianlongStatus._instance.PlayHujiuAnimator();
		Invoke("StartBossMission", 4);
	}

	/// <summary>
	/// 点击章鱼Boss时开炮并产生点击特效，点击其他位置则向该位置开炮。
	/// </summary>
	private void OnTapGesture_Zhangyu(TapGesture gesture) {
		if(touchTime > touchInterval) {
			// A tap on the boss shows the touch effect and fires at it, and any other tap fires
			// only if it lies right of the cannon on screen. The cooldown resets in both cases,
			// even when nothing fires.
			if(null != gesture.Selection && gesture.Selection.name == "BossZhangyu") {
				Vector3 mainfirePos = Camera.main.ScreenToWorldPoint(new Vector3(gesture.Position.x, gesture.Position.y, 10));
				CreateTouchedFX(mainfirePos);
				player.FireWithPaodan(true);
			}
			else if(gesture.Position.x > Camera.main.WorldToScreenPoint(player.paotai.position).x) {
				player.FireWithPaodan(gesture.Position);
			}
			touchTime = 0;
		}
	}

	/// <summary>
	/// BOSS任务算是正式开始。
	/// Start Boss Mission.1.可以用炮射击Boss.
	/// 2.Boss动画开始。
	/// 3.开始Boss音效。
	/// </summary>
	private void StartBossMission() {
		JianlongStatus._instance.PlayHuxiAnimator();
		userInput.tapRecognizer.OnGesture += OnTapGesture_Zhangyu;
	}

	/// <summary>
	/// 靠近小蚊，镜头变化。先拉近，再拉远
	/// </summary>
	/// <returns>The camera field of view.</returns>
	/// <param name="rate">Rate.</param>
	private IEnumerator ZoomCameraFieldOfView(float rate) {
		// LookAtEnd runs alongside: it pans for 2 s and then narrows the field of view toward 50
		// over rate frames, while this coroutine waits 4 s before widening it.
		StartCoroutine(LookAtEnd(40));
		yield return new WaitForSeconds(4);
		Camera cam = Camera.main;
		cam.transform.DOMove(new Vector3(313.42f, 1, -10), 1);
		
		if(isWideScreen) {
			// Widens toward 75 on wide screens, otherwise 90, in rate fixed steps; from 50 with
			// rate 40, a wide screen adds 0.625 per step.
			float interval = (75 - cam.fieldOfView) / rate;
			for(int i = 0; i < rate; i++) {
				cam.fieldOfView += interval;
				yield return new WaitForFixedUpdate();
			}
		}
		else {
			float interval = (90 - cam.fieldOfView) / rate;
			for(int i = 0; i < rate; i++) {
				cam.fieldOfView += interval;
				yield return new WaitForFixedUpdate();
			}
		}

		userInput.fingerDown.OnFingerDown += OnFingerDown_FingerGuideClick;
		yield return new WaitForSeconds(2);

		StartCoroutine(ContinueDetectTouch(fingerGuideClick, 5));	// 隔5秒检测是否有点击，如果没有的话则出现手指引导
	}

	private void OnFingerDown_FingerGuideClick(FingerDownEvent eventData) {
		// Any press restarts the guide timer and hides the hint.
		time = 0;
		canShowGuide = false;
	}

	/// <summary>
	/// 镜头先缓慢拉近，再放远
	/// </summary>
	/// <returns>The at end.</returns>
	private IEnumerator LookAtEnd(float rate) {
		Camera cam = Camera.main;
		cam.transform.DOMove(new Vector3(321, 1, -10), 2);
		yield return new WaitForSeconds(2);
		// The step size is taken from the current field of view, so rate steps land on 50, one per
		// frame.
		float interval = (50 - cam.fieldOfView) / rate;

		for(int i = 0; i < rate; i++) {
			cam.fieldOfView += interval;
			yield return null;
		}
	}
}
