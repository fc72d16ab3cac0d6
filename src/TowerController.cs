/*
 * Spins each fengche transform endlessly about Z with linear, incremental DOTween loops;
 * fengche_fast, when set, turns at double speed.
 */
using DG.Tweening;
using UnityEngine;

public class TowerController : MonoBehaviour
{
    public Transform[] fengche;
    public Transform fengche_fast;
    [Tooltip("旋转一圈的时间")]
    public float loopTime = 2;

    void Start()
    {
        foreach (Transform t in fengche)
        {
            t.DORotate(new Vector3(0, 0, 90), loopTime).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }

        if (fengche_fast != null)
        {
            // Optional, and uses half of loopTime per loop.
            fengche_fast.DORotate(new Vector3(0, 0, 90), loopTime / 2).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }
    }
}
