/*
 * Drives the mother dinosaur's Animator triggers and matching sound cues. Start caches the
 * Animator, so every other method needs Start to have run first. StartAction begins a blink
 * attempt every 3 s after a 1 s delay, plus a coroutine that adds each frame's time to kaixinTime.
 * The happy and jump reactions share kaixinTime, tiaoyueTime and gameOver as gates. The thank-you
 * sequence sets gameOver, which blocks both reactions from then on.
 */
using UnityEngine;
using System.Collections;

// 角色：小侏罗纪母龙
public class JialongAnimation : MonoBehaviour  //母龙
{
    /// <summary>
    /// Minimum seconds kaixinTime must reach before a happy or jump reaction may fire.
    /// </summary>
    public float kaixinInterval = 3.5f;

    /// <summary>
    /// Seconds accumulated by AddKaixinTime since the last happy reaction; PlayKaixinAnimator
    /// resets it to 0.
    /// </summary>
    float kaixinTime;

    Animator player;
    bool gameOver;
    /// <summary>
    /// Time.time of the last jump; both reaction methods wait 2.5 s after it.
    /// </summary>
    float tiaoyueTime;




    void Start () 
    {
        player = GetComponent<Animator>();
    }



    public void StartAction()   //播放动画
    {
        // Each call adds another repeating invoke and another timer coroutine, so this is meant to
        // be called once.
        InvokeRepeating("PlayZhayanAnimator", 1, 3);
        StartCoroutine(AddKaixinTime());
    }

    IEnumerator AddKaixinTime()
    {
        while (true)
        {
            kaixinTime += Time.deltaTime;
            yield return null;
        }
    }


	//控制暂眼
    public void PlayZhayanAnimator()
    {
        // Random.value lies in 0..1, so roughly 70% of calls blink; at one call every 3 s that
        // averages one blink per about 4.3 s.
        if (Random.value > 0.3f)
        {
            player.SetTrigger("Zhayan");
        }
    }

	//控制开心
	public void PlayKaixinAnimator()
	{
        // All three gates must pass: enough accumulated time (e.g. 4.0 against 3.5), no game over,
        // and at least 2.5 s since the last jump.
        if (kaixinTime < kaixinInterval || gameOver || Time.time - tiaoyueTime < 2.5f)
        {
            return;
        }

		// About 40% of calls play the happy trigger with sound; the rest try a jump, which repeats
		// its own gate checks.
		if (Random.value > 0.6f)
		{
            player.SetTrigger("Kaixin");
            App.MgrAudio.MultPlay("baby_dino2", 1.0f, 1.0f);
		}
		else
		{
            PlayTiaoyueAni();
		}

        // The timer resets on both branches, even when the jump gates refuse, so the next attempt
        // waits a full interval again.
        kaixinTime = 0;
	}

	//控制呼吸
    public void PlayHuxiAnimation()
    {
        player.SetTrigger("Huxi");
    }

	//控制呼救
    public void PlayHujiuAnimator()
    {
        player.SetTrigger("Hujiu");

        // Started by name, so it can only be stopped by the same string.
        StartCoroutine("IE_PlayHujiu");
    }

    /// <summary>
    /// Four cries 2 s apart, about 6 s in total.
    /// </summary>
    IEnumerator IE_PlayHujiu()
    {
        App.MgrAudio.MultPlay("baby_dino2", 1.0f, 1.0f);
        yield return new WaitForSeconds(2f);
        App.MgrAudio.MultPlay("baby_dino2", 1.0f, 1.0f);
        yield return new WaitForSeconds(2f);
        App.MgrAudio.MultPlay("baby_dino2", 1.0f, 1.0f);
        yield return new WaitForSeconds(2f);
        App.MgrAudio.MultPlay("baby_dino2", 1.0f, 1.0f);
    }

    IEnumerator IE_PlayGanxie()
    {
        // Set first so happy and jump reactions stop before the thank-you sounds begin.
        gameOver = true;
        App.MgrAudio.DestroyAudio("baby_dino2", 0.0f);
        App.MgrAudio.MultPlay("baby_dino2", 1.0f, 1.0f);
        yield return new WaitForSeconds(2.267f);
        App.MgrAudio.MultPlay("baby_dino2", 1.0f, 1.0f);
        yield return new WaitForSeconds(2.267f);
        App.MgrAudio.MultPlay("baby_dino2", 1.0f, 1.0f);
    }

	//控制感谢
    public void PlayGanxieAnimator()
    {
		// PlayGanxieAni waits 0.5 s, then fires the trigger and starts the sound coroutine.
		StartCoroutine(PlayGanxieAni());
    }


	//控制跳跃
    public void PlayTiaoyueAni()
    {
        if (!gameOver &&
            Time.time - tiaoyueTime > 2.5f &&
            kaixinTime > kaixinInterval)
        {
            tiaoyueTime = Time.time;
            player.SetTrigger("Tiaoyue");
            App.MgrAudio.Play("baby_dino2",false,1.0f,1.0f);
        }
    }

    IEnumerator PlayGanxieAni()
	{
        yield return new WaitForSeconds(0.5f);
        player.SetTrigger("Ganxie");

        StartCoroutine("IE_PlayGanxie");
	}
}
