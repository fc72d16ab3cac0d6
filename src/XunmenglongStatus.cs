/*
 * Drives one rescued dinosaur's bobbing, animator triggers and cries. StartAction begins a random
 * blink and a bob applied to the parent transform. The other methods are called by Scene4Manager
 * and WheelController at each rescue stage. The fright state repeats a cry until Kaixin, Youyong
 * or Ganxie cancels it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class XunmenglongStatus : MonoBehaviour
{
    float radian;

    public float radius = 0.02f;

    float perRadian = 0.03f;

    Transform parent;

    Animator player;

    void Start()
    {
        player = transform.GetComponent<Animator>();
        parent = transform.parent;
        // A random starting phase keeps two dinos from bobbing in step.
        radian = UnityEngine.Random.Range(0.0f, 1.0f);
    }
    public void StartAction()
    {
        InvokeRepeating("PlayZhayanAnimator", 1, 3);
        StartCoroutine("MakeShake");
    }

    /// <summary>
    /// Adds cos(radian)*radius to the parent Y each fixed step. With step 0.03 the swing is about
    /// radius/0.03, roughly ±0.67 units at 0.02, over about 209 steps. Halving radius after a
    /// rescue halves the swing.
    /// </summary>
    IEnumerator MakeShake()
    {
        while (true)
        {
            radian += perRadian;
            float dy = Mathf.Cos(radian) * radius;
            parent.position = parent.position + new Vector3(0, dy, 0);
            yield return new WaitForFixedUpdate();
        }
    }

    // 播放恐龙们静止时的动作
    public void PlayZhayanAnimator()
    {
        // Blinks on about 70% of the calls, which StartAction schedules every 3 s after a 1 s
        // delay.
        if (UnityEngine.Random.value > 0.3f)
        {
            player.SetTrigger("Zhayan");
        }
    }

    public void PlayKaixinAnimator()
    {
        CancelInvoke("PlayJinghuangSound");
        player.SetTrigger("Kaixin");
        App.MgrAudio.Play("baby_dino5",false, 1.0f, 1.0f);
    }

    public void PlayJinghuangAnimator()
    {
        player.SetTrigger("Jinghuang");
        // Repeats the cry every 1.333 s from now until a cancelling animator call.
        InvokeRepeating("PlayJinghuangSound", 0, 1.333f);
    }

    void PlayJinghuangSound()
    {
        App.MgrAudio.MultPlay("baby_dino5", 1.0f, 1.0f);
    }

    public void PlayTiaoAnimator()
    {
        StartCoroutine(PlayTiaoAni());
    }

    public void PlayYouyongAnimator()
    {
        player.SetTrigger("Youyong");
        CancelInvoke("PlayJinghuangSound");
    }

    public void PlayHujiuAnimator()
    {
        player.SetTrigger("Hujiu");
        // Started by name so it can be stopped by name; the cry plays three times, 2 s apart.
        StartCoroutine("IE_PlayHujiu");
    }

    public void PlayGanxieAnimator()
    {
        CancelInvoke("PlayJinghuangSound");
        StartCoroutine(PlayGanxieAni());
    }

    IEnumerator PlayTiaoAni()
    {
        yield return new WaitForSeconds(0.3f);
        player.SetTrigger("Tiao");
        App.MgrAudio.Play("jump");
        // Starts the thanks cry 0.5 s after the jump trigger, which is 0.8 s after the call.
        App.MgrTool.YieldMethod(0.5f, () =>
        {
            StartCoroutine("IE_PlayGanxie");
        });
    }

    IEnumerator PlayGanxieAni()
    {
        App.MgrAudio.DestroyAudio("baby_dino5");
        yield return new WaitForSeconds(0.5f);
        player.SetTrigger("Ganxie");
        StartCoroutine("IE_PlayGanxie");
    }

    IEnumerator IE_PlayGanxie()
    {
        App.MgrAudio.DestroyAudio("baby_dino5");
        yield return new WaitForSeconds(0.7f);
        App.MgrAudio.MultPlay("baby_dino5", 1.0f, 1.0f);
        yield return new WaitForSeconds(2.267f);
    }

    IEnumerator IE_PlayHujiu()
    {
        App.MgrAudio.MultPlay("baby_dino5", 1.0f, 1.0f);
        yield return new WaitForSeconds(2.0f);
        App.MgrAudio.MultPlay("baby_dino5", 1.0f, 1.0f);
        yield return new WaitForSeconds(2.0f);
        App.MgrAudio.MultPlay("baby_dino5", 1.0f, 1.0f);
    }
}
