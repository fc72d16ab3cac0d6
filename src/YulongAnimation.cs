/*
 * Runs the ichthyosaur encounter. It blinks every 3 s and swims left after StartMove. Its first
 * collision with "Boat" stops that swim and plays Tuoqi, which lifts the boat. The same collision
 * turns off input and exploreForce and schedules release after 5 s. After 2 s a tap handler and a
 * finger guide start. Either a tap on the creature or the 5 s timer calls PlayFangxiaAnimation,
 * which fangxiaFlag limits to one run. That run removes the tap handler, ends the guide loop and
 * starts LeaveAway, which restores input and exploreForce.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

// 角色：鱼龙
public class YulongAnimation : MonoBehaviour   //鱼龙的脚本
{
	public UserInput userInput;
	public WaterTester waterPlane;
	public Scene4Boat boat;
	public GameObject fingerGuideClick;
	public Sprite collectionFXSprite;

	bool fangxiaFlag;
	Animator ani;
	CapsuleCollider coll;
	bool tuoqiFlag=false;
	Tweener t;

	void Awake()  //初始化状态
	{
		ani = GetComponent<Animator>();
		coll = GetComponent<CapsuleCollider>();
	}

	void Start () 
	{
		InvokeRepeating("PlayZhayanAnimation", 1, 3);
	}
	void Update () 
	{
		
	}


	/// <summary>
	/// canShowGuideFlag keeps the guide loop alive; canShowGuide chooses whether the finger is
	/// shown.
	/// </summary>
	protected bool canShowGuideFlag = true;  //显示教学动画
	protected bool canShowGuide = true;     //显示教学动画

	/// <summary>
	/// Counts up in 0.1 s ticks inside the guide loop.
	/// </summary>
	protected float time;
	//show the click guide 
	protected IEnumerator ContinueDetectTouch(GameObject fingerGuide)
    {
        while (canShowGuideFlag)
        {
            // Changes the finger's active state only when it differs from the wanted state.
            if (canShowGuide && !fingerGuide.activeInHierarchy)
            {
                fingerGuide.SetActive(true);
            }
            else if (!canShowGuide && fingerGuide.activeInHierarchy)
            {
                fingerGuide.SetActive(false);
            }
            time += 0.1f;
            // After about 5 s of ticks, the guide is forced visible.
            if (time > 5)
            {
                canShowGuide = true;
            }     

            yield return new WaitForSeconds(.1f);
        }
        // Once the loop ends, this hides the finger and resets all three fields so a later run
        // starts fresh.
        if (fingerGuide.activeInHierarchy)
        {
            fingerGuide.SetActive(false);
        }
        time = 0;
        canShowGuideFlag = true;
        canShowGuide = true;
    }

    //点击之后动画形状，一层层变大
    public void CreateTouchedFX(Vector3 pos)
    {
        GameObject fx = new GameObject("FX");
        // The effect starts at zero scale, grows to 0.6 with an overshoot while fading over 0.5 s,
        // and is destroyed when the scale tween completes.
        fx.transform.localScale = Vector3.zero;
        fx.transform.position = pos;
        fx.AddComponent<SpriteRenderer>().sprite = collectionFXSprite;
        fx.GetComponent<SpriteRenderer>().sortingOrder = 130;
        fx.GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 0), 0.5f);
        fx.transform.DOScale(0.6f, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate ()
        {
            Destroy(fx);
        });
    }


	public void PlayZhayanAnimation()
	{
		ani.SetTrigger("Zhayan");
	}

	public void PlayTuoqiAnimation()   //脱气
	{
		ani.SetTrigger("Tuoqi");

		StartCoroutine(RaiseCollider());
		transform.DOLocalMoveY(-0.5f, 1);
		// Applies an upward force of 35 to the boat's Rigidbody in a single call.
		boat.GetComponent<Rigidbody>().AddForce(Vector3.up * 35);
		PlayerStatus._instance.PlayShengqiAnimator();
	}

	IEnumerator RaiseCollider()   //提高碰撞大小
	{
		while(true)
		{
			// Runs 20 steps 0.1 s apart, about 2 s in all, each moving the center 10% toward the
			// target. The yield break ends the outer loop after one pass.
			for(int i=0;i<20;i++)
			{
				coll.center = Vector3.Slerp(coll.center, new Vector3(2.72f,2.05f,0), 0.1f);
				yield return new WaitForSeconds(0.1f);
			}
			yield break;
		}
	}

	IEnumerator LeaveAway()    //离开
	{
		PlayerStatus._instance.PlayKaixin2Animator();
		transform.DOLocalMoveY(-1.12f, 1).SetEase(Ease.Linear);
		yield return new WaitForSeconds(1);
		// After the 1 s descent, this restores boat force and input and stops water creation.
		boat.exploreForce = 3;
		userInput.getHorizontalInput = true;
		waterPlane.createWater = false;
		transform.DOLocalMove(new Vector3(-30,-10,0), 5).SetRelative().SetEase(Ease.Linear);
	}

	public void StartMove()   //开始行走
	{
		// Moves linearly over 20 s to an absolute local x of −30, then turns off the box collider
		// and drifts down-left.
		t = transform.DOLocalMoveX(-30, 20).SetEase(Ease.Linear).OnComplete(delegate() {
			GetComponent<BoxCollider>().enabled = false;
			transform.DOLocalMove(new Vector3(-10,-10,0), 5).SetRelative().SetEase(Ease.Linear);
		});
	}

	public void PlayFangxiaAnimation()
	{
		// Both the tap handler and the 5 s Invoke reach here; the flag keeps the body to one run.
		if (!fangxiaFlag)
		{
            userInput.tapRecognizer.OnGesture -= TapRecognizer_Yulong;
            canShowGuideFlag = false;
			waterPlane.createWater = true;
			ani.SetTrigger("Fangxia");
			transform.GetChild(0).gameObject.SetActive(false);
			coll.enabled = false;
			GetComponent<BoxCollider>().enabled = false;
			StartCoroutine(LeaveAway());
			fangxiaFlag = true;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		// tuoqiFlag limits this encounter to the first boat contact.
		if (collision.gameObject.name == "Boat" && !tuoqiFlag)
		{
			// t comes from StartMove, so that must have run first.
			t.Kill();
			App.MgrAudio.Play("fish_yell_1",false,1.0f,1.0f);
			// Relative this time: a further 30 units left over 20 s.
			transform.DOLocalMoveX(-30, 20).SetRelative().SetEase(Ease.Linear);
			Invoke("PlayFangxiaAnimation", 5.0f);   
			PlayTuoqiAnimation();
			transform.GetChild(0).gameObject.SetActive(true);
			userInput.getHorizontalInput=false;
			boat.exploreForce=0;
			tuoqiFlag=true;
            StartCoroutine(AddTapRecognizer());
        }
	}

    IEnumerator AddTapRecognizer()
    {
        // Taps are ignored for the first 2 s of the encounter.
        yield return new WaitForSeconds(2f);
        userInput.tapRecognizer.OnGesture += TapRecognizer_Yulong;
        StartCoroutine(ContinueDetectTouch(fingerGuideClick));
    }

    //获取点击手势之后的操作，在鱼龙的身上点击一下即回到水中
    void TapRecognizer_Yulong(TapGesture gesture)
    {
        //gesture.Selection 获取当前选中的游戏物体
        if (gesture.Selection != null && gesture.Selection.name == gameObject.name)
        {
            // Reacts only when the tapped object's name matches this object's name.
            App.MgrAudio.Play("fish_yell_2", false, 1.0f, 1.0f); 
            PlayFangxiaAnimation();
            // The screen tap is converted to a world point 10 units in front of the camera.
            CreateTouchedFX(Camera.main.ScreenToWorldPoint(new Vector3(gesture.Position.x, gesture.Position.y, 10)));   
        }
    }
}
