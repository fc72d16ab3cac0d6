/*
 * Plays Animator triggers and baby_dino6 sounds for one character. Update fires Zhayan at random
 * once actInterval has passed, and public methods fire Kaixin, Hujiu, Ganxie and Huxi, with
 * coroutines that time the sounds after each trigger. The static _instance lets other classes
 * reach it.
 */
using UnityEngine;

//剑龙按钮触发
public class JianlongStatus : PlayerStatus
{
    public static JianlongStatus _instance;

    protected bool gameover = false;

    private void Start()
    {
        // Assigned in Start, so _instance stays null until an instance has started, and the last
        // one to start wins.
        _instance = this;
        player = GetComponent<Animator>();
    }

    private void Update()
    {
        time += Time.deltaTime;
        kaixinTime += Time.deltaTime;
        // Both the interval and the random draw must pass; after a failed draw, time keeps growing
        // and the draw repeats every frame.
        if (time > actInterval && Random.value < rateOfZhayanAndTaitou)
        {
            player.SetTrigger("Zhayan");
            time = 0f;
        }
    }

    public void PlayKaixinAnimator()
    {
        // At most one Kaixin per 1.5 s; calls inside that window do nothing.
        if (kaixinTime > 1.5f)
        {
            player.SetTrigger("Kaixin");
            kaixinTime = 0;
            App.MgrAudio.Play("baby_dino6",false,1f,1f);
        }
    }
    public void PlayHujiuAnimator()
    {
        player.SetTrigger("Hujiu");
        // Started by name so that StopHujiuSounds and PlayHuxiAnimator can stop it by the same
        // name.
        StartCoroutine("IE_PlayHujiu");
    }

    public void PlayHujiuSounds()
    {
        StartCoroutine("IE_PlayHujiu");
    }
    public void StopHujiuSounds()
    {
        StopCoroutine("IE_PlayHujiu");
    }

    private System.Collections.IEnumerator IE_PlayHujiu()
    {
        yield return new WaitForSeconds(0.586f);
        App.MgrAudio.Play("baby_dino6", false, 1f, 1f);
        yield return new WaitForSeconds(1.586f);
        App.MgrAudio.Play("baby_dino6",false,1f,1f);
    }

    private System.Collections.IEnumerator IE_PlayGanxie()
    {
        // Stops any playing baby_dino6 and waits one fixed step before playing it again.
        App.MgrAudio.DestroyAudio("baby_dino6", 0f, false);
        yield return new WaitForFixedUpdate();
        App.MgrAudio.Play("baby_dino6",false,1f,1f);
        yield return new WaitForSeconds(2.267f);
        App.MgrAudio.Play("baby_dino6", false, 1f, 1f);
    }
    public void PlayGanxieAnimator()
    {
        StartCoroutine(PlayGanxieAni());
    }

    private System.Collections.IEnumerator PlayGanxieAni()
    {
        yield return new WaitForSeconds(0.5f);
        player.SetTrigger("Ganxie");
        StartCoroutine("IE_PlayGanxie");
    }

    public void PlayHuxiAnimator()
    {
        player.SetTrigger("Huxi");
        StopCoroutine("IE_PlayHujiu");
    }
}
