/*
 * Turns a floating box into a tappable chest that bursts into coins. A tap on an object with this
 * object's name opens it once, through isCollected, and hides the finger hint. Opening hides the
 * box sprite, shows its children and spawns coins one by one at set intervals, each sent off
 * toward the box's collection target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Creates the coins.
/// </summary>
public class TreasureboxCollection : BaseFloatingCollection
{

    public GameObject coinPrefab;
    public GameObject fingerGuideClick;

    [Tooltip("生产金币的数量")]
    public int createCoinsNumber = 7;
    [Tooltip("生成金币的间隔时间")]
    public float createInterval = 0.1f;


    protected void Start()
    {
        // Tap handling is wired only when touchToCollect is set.
        tapRecognizer = GetComponent<TapRecognizer>();
        if (this.touchToCollect)
        {
            tapRecognizer.OnGesture += OnHandTap;
        }
    }



    protected void OnHandTap(TapGesture e)
    {
        GameObject tmp_touchedObj = e.Selection;
        // The match is by name, so any selected object named like this box opens it.
        if (null != tmp_touchedObj && (e.Selection.gameObject.name).Equals(this.gameObject.name) && !isCollected)
        {
            OnHandTouch();
            isCollected = true;
            fingerGuideClick.SetActive(false);
        }
    }

    public void ShowFingerGuideClick () {
        // The hint only shows while the box is still unopened.
        if (!isCollected) {
            fingerGuideClick.SetActive (true);
        }
    }

    public override void OnHandTouch()
    {
        App.MgrAudio.Play("open_wood_box");
        GetComponent<SpriteRenderer>().enabled = false;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
        StartCoroutine(CreateCoins(createInterval));
    }

    /// <summary>
    /// 创建列举
    /// </summary>
    /// <param name="interval">间隔．</param>
    IEnumerator CreateCoins(float interval)
    {
        // With defaults, 7 coins spawn 0.1 s apart, the last after 0.6 s. Each is drawn at order
        // 48, set not to auto-collect and started toward the target at once.
        for (int i = 0; i < createCoinsNumber; i++)
        {
            GameObject tmp = Instantiate(coinPrefab, this.transform.position, Quaternion.identity);
            var coin = tmp.GetComponent<CoinCollection>();
            tmp.GetComponent<SpriteRenderer>().sortingOrder = 48;
            coin.isAutoCollect = false;
            coin.collectionTarget = this.collectionTarget;
            coin.OnTargetArrived();
            yield return new WaitForSeconds(interval);
        }
    }

    /// <summary>
    /// The box itself ignores arrival events.
    /// </summary>
    public override void OnItemArrived()
    {
    }

    public override void OnTargetArrived()
    {
    }

    public override void OnItemArrived(Collider coll)
    {
    }


}
