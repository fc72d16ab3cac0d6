/*
 * Turns a floating object into a collectible that flies onto collectionTarget, either after a tap
 * or when a subclass calls DoCollectAnimation. A tap on this object calls OnHandTouch, plays a
 * sound, marks the object collected and starts the flight 0.5 s later. The flight coroutine
 * reparents the object under collectionTarget, arcs it into place and sets collectFlag halfway
 * through. Boat trigger contacts call OnTargetArrived until that flag is set, and after that call
 * OnItemArrived(Collider) once.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(TapRecognizer))]
[RequireComponent(typeof(ScreenRaycaster))]
public abstract class BaseFloatingCollection : MonoBehaviour
{
    [Tooltip("目标对象到达该物体位置时 自动收集")]
    Transform target;
    [Tooltip("漂浮物收集到该位置")]
    public Transform collectionTarget;

    [Tooltip("是否自动收集")]
    public bool isAutoCollect;
    [Tooltip("是否需要点击收集")]
    public bool touchToCollect;

    bool itemArrived;
    protected bool isCollected;
    bool collectFlag;
    protected TapRecognizer tapRecognizer;
    
    public abstract void OnTargetArrived();

    public abstract void OnHandTouch();

    public abstract void OnItemArrived();
    public abstract void OnItemArrived(Collider coll);

    protected void Start()
    {
        tapRecognizer = GetComponent<TapRecognizer>();

        if (touchToCollect)
        {
            tapRecognizer.OnGesture += OnHandTap;
        }
    }

    protected void OnHandTap(TapGesture e)
    {
        GameObject hitGO = e.Selection;

        // isCollected is set in the same call, so later taps, including those during the 0.5 s
        // delay, are ignored.
        if (null != hitGO && e.Selection.gameObject.name == gameObject.name && !isCollected)
        {
            // 播放收集音效
            OnHandTouch();
            App.MgrTool.YieldMethod(0.5f, () =>
            {
                StartCollectAnimation();
            });

            isCollected = true; //手指点击产生的收集效果，直接触发target移动到target物体上

            if (gameObject.name == "Duck")
            {
                App.MgrAudio.MultPlay("select_duck");
            }
            else
            {
                App.MgrAudio.MultPlay("press_sth");
            }
        }
    }

    //收集动画
    private void StartCollectAnimation()
    {
        // If the boat above collectionTarget moves faster than 4 in either direction, or there is
        // no boat, the flight takes 0.8 s; otherwise it takes 1.0 s.
        if ((collectionTarget.GetComponentInParent<BaseBoatController>()) == null)
        {
            StartCoroutine(CollectAnimation(0.8f));
        }
        else if (Mathf.Abs(collectionTarget.GetComponentInParent<BaseBoatController>().Speed) > 4)
        {
            StartCoroutine(CollectAnimation(0.8f));
        }
        else
        {
            StartCoroutine(CollectAnimation(1.0f));
        }
    }

    //收集物慢慢飘起 飘到收集位置
    protected void DoCollectAnimation()
    {
        StartCollectAnimation();

        isCollected = true;
    }

    System.Collections.IEnumerator CollectAnimation(float collectTime)
    {
        if (transform.GetComponent<Floating>())
        {
            // Floating is switched off so that it does not move the object while the tweens run.
            transform.GetComponent<Floating>().enabled = false;
        }

        transform.SetParent(collectionTarget);

        transform.DOScale(Vector3.one * 0.4f, collectTime).SetEase(Ease.InQuint);
        transform.DOLocalMoveY(6, collectTime / 2).SetEase(Ease.OutQuad);
        // With 0.8 s, the object rises to local Y 6 in 0.4 s and falls back to 0 in the next 0.4
        // s, while it slides to X 0 and shrinks to 0.4 scale over the whole 0.8 s.
        transform.DOLocalMoveX(0, collectTime).SetEase(Ease.Linear);

        yield return new WaitForSeconds(collectTime / 2f);

        transform.DOLocalMoveY(0, collectTime / 2).SetEase(Ease.InQuad);
        transform.GetComponent<SpriteRenderer>().sortingOrder = 60;

        collectFlag = true;
    }

    protected void OnDestroy()
    {
        tapRecognizer.OnGesture -= OnHandTap;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.name == "Boat")
        {
            if (!collectFlag)
            {
                OnTargetArrived();
            }
            else
            {
                if (itemArrived)
                {
                    return;
                }

                itemArrived = true;
                OnItemArrived(other);
            }
        }
    }
}
