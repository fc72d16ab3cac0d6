/*
 * Drives the Animator on this object by setting named triggers, and plays matching sounds through
 * App.MgrAudio; Scene6Manager calls StartAction, PlayHujiuAnimator, PlayHuxiAnimator and
 * PlayGanxieAnimator during its boss phase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZhongtoulongStatus : MonoBehaviour
{
    /// <summary>
    /// The Animator on this object, fetched in Start; every Play method uses it.
    /// </summary>
    Animator player;

	void Start ()
	{
	    player = GetComponent<Animator>();
	}

    public void StartAction()
    {
        // The first call comes after 1 s, then one every 3 s; each call sets Zhayan with about a
        // 70% chance, since Random.value must exceed 0.3.
        InvokeRepeating("PlayZhayanAnimator", 1, 3);
    }

    public void PlayZhayanAnimator()
    {
        if (Random.value > 0.3f)
        {
            player.SetTrigger("Zhayan");

        }
    }

    public void PlayKaixinAnimator()
    {
        player.SetTrigger("Kaixin");
        App.MgrAudio.Play("baby_dino3");
    }

    public void PlayJinghuangAnimator()
    {
        if (Random.value > 0.5f)
        {
            player.SetTrigger("Jinghuang1");
        }
        else
        {
            player.SetTrigger("Jinghuang2");
        }
        App.MgrAudio.Play("baby_dino3");
    }

    public void PlayHujiuAnimator()
    {
        player.SetTrigger("Hujiu");
        // The coroutine is started by name, so renaming IE_PlayHujiu breaks this silently; it
        // plays baby_dino3 five times, 1.4 s apart, over 5.6 s.
        StartCoroutine("IE_PlayHujiu");
    }
    public void PlayHuxiAnimator()
    {
        player.SetTrigger("Huxi");
    }
    public void PlayGanxieAnimator()
    {
        StartCoroutine(PlayGanxieAni());
    }

    IEnumerator PlayGanxieAni()
    {
        // The Ganxie trigger fires 0.5 s after PlayGanxieAnimator is called.
        yield return new WaitForSeconds(0.5f);
        player.SetTrigger("Ganxie");
        StartCoroutine("IE_PlayGanxie");
    }

    IEnumerator IE_PlayHujiu()
    {
        App.MgrAudio.MultPlay("baby_dino3");
        yield return new WaitForSeconds(1.4f);
        App.MgrAudio.MultPlay("baby_dino3");
        yield return new WaitForSeconds(1.4f);
        App.MgrAudio.MultPlay("baby_dino3");
        yield return new WaitForSeconds(1.4f);
        App.MgrAudio.MultPlay("baby_dino3");
        yield return new WaitForSeconds(1.4f);
        App.MgrAudio.MultPlay("baby_dino3");
    }
    IEnumerator IE_PlayGanxie()
    {
        // Stops any baby_dino3 still playing, such as the Hujiu sounds, then plays it twice, 2.3 s
        // apart.
        App.MgrAudio.DestroyAudio("baby_dino3");
        App.MgrAudio.MultPlay("baby_dino3");
        yield return new WaitForSeconds(2.3f);
        App.MgrAudio.MultPlay("baby_dino3");
    }
}
