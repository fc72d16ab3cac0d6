/*
 * Animates a fish that swims toward the boat, sticks to it, slows it down and later drops off.
 * StartMove starts a linear swim that OnTriggerEnter kills when the fish touches the collider
 * named like targetPos. SuckTheBoat then attaches the fish and starts both DetectDirection and a
 * 15–18 s timer for PlayDiaoluoAnimation. A tap on the fish can trigger that drop sooner.
 * PlayDiaoluoAnimation undoes the speed penalty and destroys the object.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class XipanyuAnimation : MonoBehaviour
{
    public UserInput userInput;
    [Tooltip("吸盘鱼吸的目标")]
    public Transform targetPos;
    public Scene5Boat boat;

    private XipanyuStatus xipanyuStatus = XipanyuStatus.Idle;

    private XipanyuStatus oldStatus;
    private bool isDiaoluo;

    private Animator ani;
    /// <summary>
    /// Kept so OnTriggerEnter can stop the swim before the fish is reparented.
    /// </summary>
    private Tweener t;//移动的动画

    private static Action aht;
    #region 非协程
    void Awake()
    {
        ani = GetComponent<Animator>();
    }

    void Start()
    {
        InvokeRepeating("PlayZhayanAnimation", 1, 3);
    }
    void Update()
    {
    }
    //开始移动
    public void StartMove()
    {
        // The fish moves to local x -30 over 20 s at constant speed.
        t = transform.DOLocalMoveX(-30, 20).SetEase(Ease.Linear);
    }

    //播放扎眼动画
    public void PlayZhayanAnimation()
    {
        ani.SetTrigger("Zhayan");
    }

    //吸到船上时
    public void SuckTheBoat()
    {
        transform.SetParent(targetPos);
        transform.localRotation = Quaternion.identity;

        transform.DOLocalMoveX(0, 0.1f).SetEase(Ease.Linear).OnComplete(delegate
        {
            transform.DOLocalMoveY(0, 0.5f).SetEase(Ease.Linear).OnComplete(delegate
            {
                // The slowdown is applied only after both snap tweens finish. PlayDiaoluoAnimation
                // adds the same 0.5 and 0.05 back.
                boat.moveSpeed -= 0.5f;
                boat.acceleration -= 0.05f;
            });
        });
        ani.SetTrigger("Xi");

        App.MgrTool.YieldMethod(0.5f, () => {
            // Random.Range with ints excludes the upper bound, so this picks kiss_1 to kiss_3.
            App.MgrAudio.MultPlay("kiss_" + UnityEngine.Random.Range(1,4), 1, 1);
            PlayerStatus._instance.PlayShengqiAnimator();
        });
        //播放吸住的动画
        StartCoroutine(DetectDirection());

        //无法射击吸盘鱼
        GetComponent<BoxCollider>().enabled = false;

        //15~18s后松开船
        Invoke("PlayDiaoluoAnimation", UnityEngine.Random.Range(15f, 18f));
    }

    /// <summary>
    /// Runs once per frame until the fish drops. It maps boat motion plus an active touch to a
    /// facing state, and fires an animator trigger only when that state changes.
    /// </summary>
    IEnumerator DetectDirection()
    {
        yield return new WaitForSeconds(1);
        StartCoroutine(AddTapRecognizer());
        oldStatus = xipanyuStatus;
        while (true)
        {
            if (isDiaoluo)
                break;
            // Forward needs speed above 1, a touch and positive input, and Back is the mirror
            // case. Otherwise the fish returns to Idle once no touches remain, and while a touch
            // remains the previous state holds.
            if (boat.Speed > 1 && FingerGestures.Touches.Count > 0 && UserInput.horizontalFactor > 0)
            {
                xipanyuStatus = XipanyuStatus.Forward;
            }
            else if (boat.Speed < -1 && FingerGestures.Touches.Count > 0 && UserInput.horizontalFactor < 0)
            {
                xipanyuStatus = XipanyuStatus.Back;
            }
            else if (boat.Speed < 2 || boat.Speed > -2)
            {
                if (FingerGestures.Touches.Count == 0)
                {
                    xipanyuStatus = XipanyuStatus.Idle;
                }
            }

            if (xipanyuStatus != oldStatus)
            {
                switch (xipanyuStatus)
                {
                    case XipanyuStatus.Forward:
                        {
                            // Forward maps to the Zuo trigger and Back to the You trigger.
                            PlayZuoAnimation();
                        }
                        break;
                    case XipanyuStatus.Back:
                        {
                            PlayYouAnimation();
                        }
                        break;
                    default:
                        {
                            PlayStopAnimation();
                        }
                        break;
                }
            }

            oldStatus = xipanyuStatus;
            yield return null;
        }
    }

    //播放脱落动画
    public void PlayDiaoluoAnimation()
    {
        // The timer and a tap can both call this, and the flag makes only the first call act.
        if (isDiaoluo)
            return;
        PlayerStatus._instance.PlayKaixin2Animator();
        App.MgrAudio.MultPlay("press_fish_" +UnityEngine.Random.Range(1,5), 1, 1);
        boat.moveSpeed += 0.5f;
        boat.acceleration += 0.05f;
        isDiaoluo = true;
        //无法射击吸盘鱼
        Destroy(GetComponent<SphereCollider>());
        ani.SetTrigger("Diaoluo");
        transform.SetParent(null);
        // The fish is detached and drifts 10 units left and down over 5 s. The object is destroyed
        // after 6 s, so the drift finishes first.
        transform.DOLocalMove(new Vector3(-10, -10, 0), 5).SetRelative().SetEase(Ease.Linear);
        Destroy(gameObject, 6);
    }
    #endregion

    #region 触发器
    void OnTriggerEnter(Collider other)
    {
        if (other.name == targetPos.name)
        {
            t.Kill();
            SuckTheBoat();
        }
    }

    #endregion

    #region 动画
    //停止
    public void PlayStopAnimation()
    {
        ani.SetTrigger("Stop");
    }
    //右
    private void PlayYouAnimation()
    {
        ani.SetTrigger("You");
    }
    //左
    private void PlayZuoAnimation()
    {
        ani.SetTrigger("Zuo");
    }
    #endregion

    #region 点击吸盘鱼
    IEnumerator AddTapRecognizer()
    {
        yield return new WaitForSeconds(2);
        // Tapping becomes possible 3 s after the fish sticks: 1 s in DetectDirection plus 2 s
        // here.
        userInput.tapRecognizer.OnGesture += TapRecognizer_Xipanyu;
    }
    void TapRecognizer_Xipanyu(TapGesture gesture)
    {
        // Only the tapped fish itself drops off.
        if (gesture.Selection != null && gesture.Selection == gameObject)
        {
            PlayDiaoluoAnimation();
        }
    }
    void OnDestroy()
    {
        // Removing a handler that was never added does nothing, so this is harmless if the fish is
        // destroyed before the tap delay ends.
        userInput.tapRecognizer.OnGesture -= TapRecognizer_Xipanyu;
    }
    #endregion
}

public enum XipanyuStatus
{
    Idle,
    Forward,
    Back
}
