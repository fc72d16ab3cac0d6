/*
 * Drives a shark that patrols back and forth, lunges at nearby fish and eats them, then leaves
 * after its HP runs out. StartAction and StopAction switch the looping patrol tween and its timed
 * facing flips on and off. MoveToFish and OnTriggerEnter both stop that patrol and later restart
 * it, through a delayed call. The patrol tween t and the lunge tween m are shared, so each path
 * kills the one it replaces.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 挂载在沙鱼【景深后】的脚本
/// </summary>
public class ShayuAnimation : MonoBehaviour
{

    /// <summary>
    /// Patrol leg duration and distance are each drawn once per StartAction from these min/max
    /// pairs.
    /// </summary>
    public float loopTimeMax;
    public float loopTimeMin;
    public float loopDistanceMax;
    public float loopDistanceMin;
    public ParticleSystem eatFX;

    private Animator shayu;
    private Tweener t;
    private Tweener m;

    /// <summary>
    /// Facing sign, 1 or -1, read from and written back to localScale.x.
    /// </summary>
    public int direction = 1;
    [HideInInspector]
    public int HP = 3;

	void Start () {
        shayu = GetComponentInChildren<Animator>();
	}
	
	public void MoveToFish (Vector3 fishPos) {
        StopAction();
        float distance = Vector3.Distance(fishPos, transform.position);
        // Lunge time grows with distance at 2 s per 5 units, clamped to 0.5–2.5 s; e.g. 5 units
        // takes 2 s, 1 unit 0.5 s.
        float duration = Mathf.Clamp(distance / 5f * 2f, 0.5f, 2.5f);
        m = transform.DOMove(fishPos, duration).SetEase(Ease.InQuad);
        // The lunge is cut 0.2 s before it ends and patrol resumes, so a fish that has moved on
        // does not leave the shark stuck at the old spot. A shark that has eaten meanwhile killed
        // the lunge and goes on with eating or leaving instead.
        App.MgrTool.YieldMethod(duration - 0.2f, () =>
        {
            if (!m.IsActive()) return;
            m.Kill();
            StartAction();
        });
    }

    /// <summary>
    /// Every 0.5 s, scans a 5-unit sphere for fish clones within 1 unit of height. Each match
    /// restarts the lunge, so the last match in the array wins.
    /// </summary>
    IEnumerator FindFish () {
        while (true)
        {
            Collider[] m_cCollider = Physics.OverlapSphere(this.transform.position, 5f);
            for (int i = 0; i < m_cCollider.Length; ++i)
            {
                if (m_cCollider[i].gameObject.name == "fishPrefab(Clone)")
                {
                    if (Mathf.Abs(m_cCollider[i].transform.position.y - this.transform.position.y) < 1f)
                    {
                        Debug.Log(this.transform.name + "检测到鱼");
                        MoveToFish(m_cCollider[i].transform.position);
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void StartAction () {
        GetComponent<BoxCollider>().enabled = true;
        direction = (int)transform.localScale.x;
        float timer = Random.Range(loopTimeMin, loopTimeMax);
        float distance = Random.Range(loopDistanceMin, loopDistanceMax);
        // The relative yoyo tween sweeps away from the facing side and back forever. The repeat
        // below flips facing every leg, using the same timer, so the sprite turns at each end.
        t = transform.DOLocalMoveX((distance * direction * -1), timer).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        InvokeRepeating("ChangeDirection", timer, timer);
    }

    public void StopAction()
    {
        GetComponent<BoxCollider>().enabled = false;
        t.Kill();
        CancelInvoke("ChangeDirection");
    }

    void ChangeDirection()
    {
        StartCoroutine(ChangeDir());
    }

    IEnumerator ChangeDir()
    {
        // For 0.1 s the child object is hidden and the plain sprite shown with the collider off,
        // then facing and scale flip.
        GetComponent<BoxCollider>().enabled = false;
        GetComponent<SpriteRenderer>().enabled = true;
        transform.GetChild(0).gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        GetComponent<BoxCollider>().enabled = true;
        GetComponent<SpriteRenderer>().enabled = false;
        transform.GetChild(0).gameObject.SetActive(true);
        direction *= -1;
        transform.localScale = new Vector3(direction, 1, 1);
    }


    void OnTriggerEnter(Collider other) {
        if (other.name == "fishPrefab(Clone)")
        {
            // Eating kills both lunge and patrol before the fish is hidden 0.12 s later, together
            // with the effect.
            m.Kill();
            StopAction();
            // Integer Random.Range excludes its max, so eat sounds are 1–3 and laughs 1–4.
            App.MgrAudio.MultPlay("eat_" + Random.Range(1, 4), 1f, 1f);
            App.MgrTool.YieldMethod(0.12f, () =>
            {
                other.gameObject.SetActive(false);
                eatFX.Play();
            } );
            // With the default HP of 3, the first two fish resume patrol after 2 s. The third
            // sends the shark away after 1.7 s.
            HP--;
            if (HP > 0)
            {
                shayu.SetTrigger("Chi");
                Invoke("StartAction", 2f);
                App.MgrTool.YieldMethod(1f, () =>
                {
                    App.MgrAudio.MultPlay("shark_laugh_" + Random.Range(1, 5), 1f, 1f);
                });
            }
            else
            {
                shayu.SetTrigger("Chi");
                Invoke("LeaveAwayFromBoat", 1.7f);
                int num = Random.Range(1, 5);
                App.MgrTool.YieldMethod(1f, () =>
                {
                    App.MgrAudio.MultPlay("shark_laugh_" + num, 1f, 1f);
                });
            }
            PlayerStatus._instance.PlayKaixinAnimator();
            SanjiaolongStatus._instance.PlayKaixinAnimator();
        }
    }

    void LeaveAwayFromBoat () {
        SanjiaolongStatus._instance.PlayKaixinAnimator ();
        SanjiaolongStatus._instance.ReduceShayuNum();
        // The exit point is read once from child 1 when the call starts, and the shark tilts
        // toward its facing.
        transform.DOMove(transform.GetChild(1).position, 10f);
        transform.DOLocalRotate(new Vector3(0, 0, 15f * direction), 1f);
    }
}
