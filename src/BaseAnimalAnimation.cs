/*
 * Gives an animal sprite a tap reaction on top of the movement that subclasses supply through
 * StartAnimation, MoveToBoat and MoveAwayFromBoat. Start caches the Animator and subscribes
 * OnHandTap to the TapRecognizer only when canInteractive is set, and OnDestroy unsubscribes under
 * the same flag. A tap on this object plays a sound, shows a short sprite burst at the touch point
 * and calls MoveAwayFromBoat half a second later.
 */
using DG.Tweening;
using UnityEngine;

public abstract class BaseAnimalAnimation : MonoBehaviour
{
    [Tooltip("飞行方向 或飞向船的路径")]
    public Transform[] path;
    [Tooltip("从船飞走的目的地")]
    public Transform flyAwayFromPaotaiDest;
    [Tooltip("是否可以点击触发")]
    public bool canInteractive;

    protected Animator ani;
    public Sprite collectionFXSprite;
    public abstract void StartAnimation();

    //飞向船
    public abstract void MoveToBoat();

    //从船飞走
    public abstract void MoveAwayFromBoat();

    // Use this for initialization
    protected void Start()
    {
        ani = GetComponent<Animator>();

        if (canInteractive)
        {
            GetComponent<TapRecognizer>().OnGesture += OnHandTap;
        }
    }

    //收集时产生收集物动画
    public void CreateTouchedFX(Vector3 pos)
    {
        // The burst grows from zero to 0.6 scale with an overshoot while its alpha fades to 0 over
        // the same 0.5 s, and it is destroyed when the scale tween completes.
        GameObject fx = new GameObject("FX");

        fx.transform.localScale = Vector3.zero;
        fx.transform.position = pos;
        fx.AddComponent<SpriteRenderer>().sprite = collectionFXSprite;
        fx.GetComponent<SpriteRenderer>().sortingOrder = 130;

        fx.GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 0), 0.5f);

        fx.transform.DOScale(0.6f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            Destroy(fx);
        });
    }

    void OnDestroy()
    {
        if(canInteractive)
        {
            GetComponent<TapRecognizer>().OnGesture -= OnHandTap;
        }
    }

    void OnHandTap(TapGesture e)
    {
        GameObject hitGO = e.Selection;

        // The tapped object counts only if its name equals this object's name.
        if (null != hitGO && e.Selection.name == gameObject.name)
        {
            // 播放收集音效
            App.MgrAudio.Play("press_sth");

            // Unsubscribing before anything else means each animal reacts to one tap only.
            GetComponent<TapRecognizer>().OnGesture -= OnHandTap;
            
            // A depth of 10 places the burst 10 units in front of the camera.
            CreateTouchedFX(Camera.main.ScreenToWorldPoint(new Vector3(e.Position.x, e.Position.y, 10)));

            App.MgrTool.YieldMethod(0.5f, () =>
            {
                MoveAwayFromBoat();
            });
        }
    }
}
