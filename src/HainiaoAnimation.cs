/*
 * Drives one sea bird's animator triggers, DOTween paths and sounds: a repeating HainiaoCry
 * invoke, a fly-out along the inherited path, a flight back onto the boat and a final departure
 * from it. StartCry starts the cry repeat, and so does the landing callback of MoveToBoat. Each
 * flight cancels it, and so does disabling the object. isAnimating blocks ResetHainiaoPos while
 * the fly-out tween runs, and leaveBoatFlag lets LeaveFromBoat run once.
 */
using UnityEngine;
using DG.Tweening;

//海鸟动画与声音播放
public class HainiaoAnimation : BaseAnimalAnimation
{
    private Vector3 oldPos;
    private bool isAnimating;
    private bool leaveBoatFlag;

    private int singlefly_sound;

    private void Start()
    {
        base.Start();
        singlefly_sound = Random.Range(1, 4);
        // World position captured once, which ResetHainiaoPos restores.
        oldPos = transform.position;
    }
    public void ResetHainiaoPos()
    {
        // Skipped mid-flight so the reset does not fight the running path tween.
        if (isAnimating) { return; }
        transform.position = oldPos;
    }

    public void StartCry()
    {
        // The random first delay of 0–2 s keeps birds started together from crying in step;
        // CancelInvoke by name clears every repeat of this method.
        InvokeRepeating("HainiaoCry", Random.Range(0f, 2f), 2f);
    }
    private void OnDisable()
    {
        CancelInvoke("HainiaoCry");
    }
    private void HainiaoCry()
    {
        // Roughly half of the two-second ticks produce a cry; integer Random.Range excludes 4, so
        // the clip is bird_1, bird_2 or bird_3.
        if(Random.value > 0.5f){
            ani.SetTrigger("Cry");
            App.MgrAudio.MultPlay("bird_" + Random.Range(1, 4),1f,1f);
        }
    }

    //飞出画幅
    public override void StartAnimation()
    {
        //暂停漂浮
        isAnimating = true;
        // Floating is turned off so it does not move the transform against the tween; nothing here
        // turns it back on.
        GetComponent<Floating>().enabled = false;
        ani.SetTrigger("Fly");
        CancelInvoke("HainiaoCry");

        App.MgrAudio.MultPlay("bird_fly",1f,1f);
        App.MgrTool.YieldMethod(0.5f, ()=>
        {

        Vector3[] v3path = new Vector3[path.Length];

        for (int i = 0; i < path.Length; i++)
        {
            v3path[i] = path[i].position;
        }
        // Five-second linear path through the path points' world positions as read 0.5 s after the
        // Fly trigger; deactivating on arrival also runs OnDisable.
        transform.DOPath(v3path, 5f, PathType.Linear,PathMode.Full3D,10).OnComplete(() =>
                {
                    gameObject.SetActive(false);
                    isAnimating = false;
                });
        });
    }

    //飞回来
    public override void MoveToBoat()
    {
        // Needs at least three path points; their local positions are used as the bird's own local
        // positions.
        Vector3[] curvePath = new Vector3[3] {
        path[0].localPosition,
        path[1].localPosition,
        path[2].localPosition,
    };
        ani.SetTrigger("Flying");

        // A random 1.2–2 s duration staggers the birds; crying resumes 1 s after landing.
        transform.DOLocalPath(curvePath, Random.Range(1.2f, 2f), PathType.Linear, PathMode.Full3D, 10).OnComplete(() =>
        {
            ani.SetTrigger("Land");
            ani.SetTrigger("Cry");
            InvokeRepeating("HainiaoCry", 1f, 2f);
        });

    }

    //飞离小船
    public override void MoveAwayFromBoat()
    {
        PlayerStatus._instance.PlayKaixin2Animator();
        leaveBoatFlag = true;
        // With no parent, the relative move below adds (-30, 10, 0) to the world position.
        transform.SetParent(null);
        ani.SetTrigger("Fly");
        CancelInvoke("HainiaoCry");
        App.MgrAudio.MultPlay("single_fly"+Random.Range(1,4),1f,1f);
        transform.DOLocalMove(new Vector3(-30f, 10f, 0f), 6f, false).SetRelative().OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    //一只海鸟独自飞走会随机播放音效
    private void SingleBirdFlySounds()
    {
        App.MgrAudio.MultPlay("single_fly"+Random.Range(1,4),1f,1f);
    }
    private System.Collections.IEnumerator IE_BirdFlySound()
    {
        // Trace: n=1 plays single_fly1 then waits 2 s, n=2 plays single_fly2 then waits 1 s, n=3
        // plays single_fly0 then waits 1.88 s, and the cycle repeats.
        int n = 1;
        while(true)
        {
            App.MgrAudio.MultPlay("single_fly" + n % 3,1f,1f);
            n++;
            float timeWait = 1f;
            if (n % 3 == 1) { timeWait = 1.88f; }
            else if(n % 3 == 2){timeWait = 2f;}
            else if (n % 3 == 0) { timeWait = 1f; }
            yield return new WaitForSeconds(timeWait);
        }
    }

    public void LeaveFromBoat()
    {
        PlayerStatus._instance.PlayKaixin2Animator();
        // PlayKaixin2Animator runs on every call, but the flight runs once; after MoveAwayFromBoat
        // has set the flag, this returns at once.
        if (!leaveBoatFlag) { leaveBoatFlag = true; } else { return; }
        transform.SetParent(null);
        ani.SetTrigger("Fly");
        CancelInvoke("HainiaoCry");
        App.MgrAudio.MultPlay("single_fly" + Random.Range(1, 4),1f,1f);
        transform.DOLocalMove(new Vector3(-30f, 10f, 0f), 6f, false).SetRelative().OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
