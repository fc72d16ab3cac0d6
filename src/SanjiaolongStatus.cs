/*
 * Drives a dinosaur's Animator triggers and the matching "baby_dino4" sounds in scene 3.
 * StartAction launches ActionUpdate, which adds frame time to the inherited time and kaixinTime
 * counters until StopAction clears acting. Each time time passes actInterval, it fires either
 * "Zhayan" or the Jinghuang reaction. Jinghuang and Kaixin share kaixinTime as a 2.5 s cooldown,
 * and Jinghuang also waits 2.5 s since its own last run. ReduceShayuNum counts down from three
 * and, at zero, ends the game through gameManager and plays Ganxie. Start must run first, since it
 * assigns player and _instance.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
/// <summary>
/// 场景3中三角龙的动画控制
/// </summary>
public class SanjiaolongStatus : JianlongStatus {
    /// <summary>
    /// 静态引用
    /// </summary>
    public static SanjiaolongStatus _instance;
    /// <summary>
    /// 场景3中管理脚本
    /// </summary>
    public Scene3Manager gameManager;
    /// <summary>
    /// 动画是否激活
    /// </summary>
    bool acting;
    /// <summary>
    /// 鲨鱼出现次数
    /// </summary>
    private int shayuNumber = 3;

    /// <summary>
    /// Time.time of the last Jinghuang reaction; because it starts at 0, no Jinghuang can play in
    /// the first 2.5 seconds of play.
    /// </summary>
    float jinghuangTime;

    // Use this for initialization
    void Start () {
        // Each instance overwrites this on Start, so the last one to start is the one reachable
        // through _instance.
        _instance = this;
        player = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 开始动画循环
    /// </summary>
    public void StartAction()
    {
        acting = true;
        StartCoroutine(ActionUpdate());
    }
    /// <summary>
    /// 停止动画循环
    /// </summary>
    public void StopAction()
    {
        // The loop only reads this flag at its next frame; time and kaixinTime keep their values
        // for a later StartAction.
        acting = false;
    }

    public void PlayHujiuAnimator()
    {
        player.SetTrigger("Hujiu");

        StartCoroutine("IE_PlayHujiu");
    }

    IEnumerator ActionUpdate()
    {
        while(acting)
        {
            time += Time.deltaTime;
            kaixinTime += Time.deltaTime;
            if(time > actInterval)
            {
                // For example, with rateOfZhayanAndTaitou at 0.3, about three intervals in ten
                // blink and the rest try the Jinghuang reaction.
                if(Random.value < rateOfZhayanAndTaitou)
                {
                    player.SetTrigger("Zhayan");
                    time = 0;
                }
                else
                {
                    // time is reset even when the cooldowns in PlayJinghuangAnimator block the
                    // reaction, so the next try waits a full actInterval again.
                    PlayJinghuangAnimator();
                    time = 0;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// 惊慌动作
    /// </summary>
    public void PlayJinghuangAnimator()
    {
        // Both cooldowns must pass: a Jinghuang at 12.0 s blocks the next one until after 14.5 s,
        // and any Kaixin resets kaixinTime, which must then grow past 2.5 again.
        if(Time.time - jinghuangTime > 2.5f && kaixinTime > 2.5f)
        {
            jinghuangTime = Time.time;
            if (Random.value > 0.5f)
            {
                kaixinTime = 0;
                player.SetTrigger("Jinghuang1");

                // The clip is destroyed and played again 0.02 s later, so each reaction starts it
                // from the beginning.
                App.MgrAudio.DestroyAudio("baby_dino4");
                App.MgrTool.YieldMethod(0.02f, delegate ()
                {
                    App.MgrAudio.Play("baby_dino4");
                });
            }
            else
            {
                kaixinTime = 0;
                player.SetTrigger("Jinghuang2");

                App.MgrAudio.DestroyAudio("baby_dino4");
                App.MgrTool.YieldMethod(0.02f, delegate ()
                {
                    App.MgrAudio.Play("baby_dino4");
                });
            }
        }
    }
    /// <summary>
    /// 开心动作
    /// </summary>
    public void PlayKaixinAnimator()
    {
        // Within this class kaixinTime only grows inside ActionUpdate, so after one Kaixin the
        // next stays blocked while the loop is stopped.
        if (kaixinTime > 2.5f)
        {
            player.SetTrigger("Kaixin");
            kaixinTime = 0;
            App.MgrAudio.Play("baby_dino4");
        }
    }

    /// <summary>
    /// 感谢
    /// </summary>
    public void PlayGanxieAnimator()
    {
        player.SetTrigger("Ganxie");

        StartCoroutine("IE_PlayGanxie");
    }
    /// <summary>
    /// 当前关卡杀掉的鲨鱼数量
    /// </summary>
    public void ReduceShayuNum()
    {
        // The third call ends the level; every further call still satisfies <= 0 and repeats
        // GameEndAct and Ganxie.
        shayuNumber--;
        if (shayuNumber <= 0)
        {
            gameManager.GameEndAct();
            PlayGanxieAnimator();
        }
    }

    private IEnumerator LookAtEnd(float rate)
    {
        yield return new WaitForSeconds(2);

        var cam = Camera.main;
        cam.transform.DOMove(new Vector3(327, -1.1f, -10), 2f);
        // Steps the field of view linearly to 65 over rate frames; for example, from 45 with rate
        // 20 it adds 1 per frame.
        float interval = (65 - cam.fieldOfView) / rate;
        for (int i = 0; i < rate; ++i)
        {
            cam.fieldOfView += interval;
            yield return null;
        }
    }

    IEnumerator IE_PlayGanxie()
    {

        App.MgrAudio.DestroyAudio("baby_dino4");
        App.MgrAudio.MultPlay("baby_dino4");
        
        yield return new WaitForSeconds(2.267f);
    }

    IEnumerator IE_PlayHujiu()
    {
        // The sound follows the Hujiu trigger by 0.2 s, and 2 s later the same clip is played once
        // more through Play.
        yield return new WaitForSeconds(0.2f);

        App.MgrAudio.MultPlay("baby_dino4");

        yield return new WaitForSeconds(2f);

        App.MgrAudio.Play("baby_dino4");
    }
}
