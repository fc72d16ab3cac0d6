/*
 * Extends the boat controller with the first scene's engine sounds, the cannon and the sea birds.
 * FixedUpdate picks engine clips from the magnitude of UserInput.horizontalFactor. One
 * FireWithPaodan overload turns the turret toward a touch and launches a physics shell. The bool
 * overload sends a tweened shell to the next of three tentacle positions and reports the hit.
 * SetHainiaoStatus walks the bird array with random gaps.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
//第一喷泉,继承BaseBoatController

public class Scene1Boat : BaseBoatController
{
    [Tooltip("炮弹的Animator")]
    public Animator paodan;
    public Sprite paodanSprite;
    public GameObject paodanFX;

    [Tooltip("章鱼触手，3个位置")]
    public Transform[] zhangyuHitPos;

    [Tooltip("海鸟Animator")]
    public HainiaoAnimation[] hainiaos;

    public Transform paotai;
    public GameObject paodanPrefab;

    private float tmpZ;
    private float tmpZ2;

    private bool hainiaoOnBoat;

    void Start()
    {
        base.Start();
        // Removed again in OnDestroy, so the event does not keep calling a destroyed boat.
        GetUserInput.OnTouchDown += FireWithPaodan;
    }


    new void FixedUpdate()
    {
        // The base update runs before the sound choice.
        base.FixedUpdate();

        //移动音效
        if (Mathf.Abs(UserInput.horizontalFactor) > 0.1f && Mathf.Abs(UserInput.horizontalFactor) < 1f)
        {
            App.MgrAudio.DestroyAudio("player_boat_high_speed", 0f, false);
            App.MgrAudio.DestroyAudio("player_boat_idle", 0f, false);
            // power_up plays while the magnitude grows from the previous value, power_down while
            // it shrinks, and neither while it holds steady.
            if (Mathf.Abs(UserInput.horizontalFactor) > Mathf.Abs(oldHorizontalFactor))
            {
                App.MgrAudio.Play("player_boat_power_up",false,1f,1f);
            }
            else if (Mathf.Abs(UserInput.horizontalFactor) < Mathf.Abs(oldHorizontalFactor))
            {
                App.MgrAudio.Play("player_boat_power_down",false,1f,1f);
            }

        }
        else if (Mathf.Abs(UserInput.horizontalFactor) < 0.1f)
        {
            App.MgrAudio.DestroyAudio("player_boat_high_speed", 0f , false);
            App.MgrAudio.DestroyAudio("player_boat_power_up", 0f , false);
            App.MgrAudio.DestroyAudio("player_boat_power_down", 0f, false);
            App.MgrAudio.Play("player_boat_idle",true,1f,1f);
        }
        else if (Mathf.Abs(UserInput.horizontalFactor) == 1f)
        {
            App.MgrAudio.DestroyAudio("player_boat_idle", 0f, false);
            App.MgrAudio.DestroyAudio("player_boat_power_up", 0f, false);
            App.MgrAudio.DestroyAudio("player_boat_power_down", 0f, false);
            App.MgrAudio.Play("player_boat_high_speed",true,1f,1f);
        }
    }

    //按照index顺序进行海鸟飞入和飞出动画， type==0，从画面外移动到小船上，type==1，从小船上移动到画面外
    public void SetHainiaoStatus(int type)
    {
        StartCoroutine(ESetHainiaoStatus(type));
    }
    IEnumerator ESetHainiaoStatus(int type)
    {
        // Null entries are skipped but still wait their gap; type 0 sends birds only before
        // hainiaoOnBoat is set, which happens after any full pass, so later type 0 calls just wait
        // through the gaps.
        foreach (var hainiao in hainiaos)
        {
            if (type == 0 && !hainiaoOnBoat)
            {
                if (null != hainiao)
                {
                    hainiao.MoveToBoat();
                }
            }
            else if (type == 1) { if (null != hainiao) hainiao.LeaveFromBoat(); }
            //自定义延时
            yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
        }
        hainiaoOnBoat = true;
    }


    void OnTriggerEnter(Collider other)
    {
        //触碰马纬藻，播放马纬藻蜷缩动画
        if (other.name == "Maweizao")
        {
            // Disabling the BoxCollider makes each such object curl once; the object also needs a
            // BoxCollider.
            if (other.GetComponent<Animator>())
            {
                other.GetComponent<Animator>().SetTrigger("Curve");
                other.GetComponent<BoxCollider>().enabled = false;
                App.MgrAudio.MultPlay("leaves",1f,1f);
            }
        }
    }
    public void FireWithPaodan(bool hitTheTarget)
    {
        //炮弹重置
        paotai.DORotate(Vector3.zero, 0.5f).OnComplete(() =>
        {
            tmpZ = 0f;

            paodan.SetTrigger("Fire");

            App.MgrAudio.Play("connon",false,1f,1f);

            GameObject newPaodan = new GameObject("paodan");
            newPaodan.AddComponent<SpriteRenderer>().sprite = paodanSprite;
            newPaodan.GetComponent<SpriteRenderer>().sortingOrder = 70;
            newPaodan.transform.position = paodan.transform.position + new Vector3(1.2f, 1.2f, 0);

            // X moves linearly while Y eases in cubically over the same 1.1 s, which bends the
            // flight into an arc; the Y tween's completion handles the hit.
            newPaodan.transform.DOMoveX(zhangyuHitPos[hitNum].position.x, 1.1f, false).SetEase(Ease.Linear);
            newPaodan.transform.DOMoveY(zhangyuHitPos[hitNum].position.y, 1.1f, false).SetEase(Ease.InCubic).OnComplete(() =>
            {
                GameObject go = Instantiate(paodanFX, newPaodan.transform.position, Quaternion.identity);
                Destroy(newPaodan.gameObject);
                Destroy(go, 1.2f);
                ZhangyuInstance._instance.OnHit();
                JianlongStatus._instance.PlayKaixinAnimator();
                PlayerStatus._instance.PlayKaixin2Animator();
            });

            // The index goes 0, 1, 2 and then stays at 2, so zhangyuHitPos needs three entries and
            // every later shot aims at the last one.
            hitNum++;
            hitNum = Mathf.Clamp(hitNum, 0, 2);
        });
    }
    IEnumerator TurnRotaton(Vector2 touchPos)
    {
        Vector2 pos = Camera.main.WorldToScreenPoint(paotai.position);
        Vector2 dir = touchPos - pos;

        // Because the cross product is measured against the right vector, asin gives only 0 to 90
        // degrees, so touches behind the turret come out mirrored.
        float rotateZ = Mathf.Rad2Deg * Mathf.Asin(Vector3.Distance(Vector3.zero, Vector3.Cross(dir.normalized, Vector3.right)));

        tmpZ2 = rotateZ;
        // cross(dir, right).z equals -dir.y, so a touch above the turret keeps the positive angle;
        // for example, dir (1, 1) gives asin(0.707) = 45°.
        if (Vector3.Cross(dir.normalized, Vector3.right).z > 0)
        {
            tmpZ2 = -rotateZ;
        }

        // Fifteen frames at 10% cover 1 − 0.9^15 ≈ 79% of the turn, so the shot leaves before the
        // turret reaches the touch angle; tmpZ carries over to the next shot.
        for (int i = 0; i < 15; i++)
        {
            tmpZ = Mathf.Lerp(tmpZ, tmpZ2, 0.1f);
            paotai.rotation = Quaternion.Euler(new Vector3(0f, 0f, tmpZ));

            yield return null;
        }

        paodan.SetTrigger("Fire");
        App.MgrAudio.Play("connon",false,1f,1f);

        GameObject newPaodan = Instantiate(paodanPrefab) as GameObject;
        // The prefab needs a SpriteRenderer and a Rigidbody; the shell fades to transparent over 2
        // s.
        newPaodan.GetComponent<SpriteRenderer>().DOColor(new Color(1f, 1f, 1f, 0f), 2f).SetEase(Ease.InQuint);

        newPaodan.transform.position = paotai.GetChild(1).transform.position;

        // The force scales with the touch's horizontal screen fraction: a touch at half width
        // gives 0.5 × 45 = 22.5 along the aim, and one at the left edge gives almost none.
        float intension = touchPos.x / Screen.width;
        newPaodan.GetComponent<Rigidbody>().AddForce(Vector3.Normalize(new Vector3(dir.x, dir.y, 0))*intension* 45f);
    }

    //用炮弹打章鱼
    public void FireWithPaodan(Vector2 touchPos)
    {
        StartCoroutine(TurnRotaton(touchPos));
    }

    void OnDestroy()
    {
        GetUserInput.OnTouchDown -= FireWithPaodan;
    }
}
