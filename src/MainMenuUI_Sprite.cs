/*
 * Animates the main menu: two waves sway, a fish jumps on a timer, the boat slides in and then
 * bobs, and the title and button drop in one after another. Start is a coroutine so the title and
 * button can be staggered by half-second waits. The tap handler is attached only when the button's
 * drop finishes, in the same callback that creates the pulse tween stored in t, so t is set before
 * any tap reaches the handler.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuUI_Sprite : MonoBehaviour
{
    public Transform[] wave;
    public Transform[] wave3;
    public Transform boat;
    public Transform button;
    public Transform title;
    public Transform fish;
    private Tweener t;

    TapRecognizer tapRecognizer;

    private IEnumerator Start()
    {
        if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            Debug.Log("中文");
        }
        else
        {
            Debug.Log("其他");
        }

        tapRecognizer = GetComponent<TapRecognizer>();

        // SetRelative adds each offset to the wave's start position; with Yoyo and -1 loops it
        // swings there and back every 0.6 s forever, the two waves moving opposite ways.
        wave[0].DOLocalMove(new Vector3(0.125f, -0.25f), 0.6f).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        wave[1].DOLocalMove(new Vector3(-0.125f, 0.25f), 0.6f).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        // First jump 1 s after start, then every 3.5 s; each jump lasts 1 s, so jumps do not
        // overlap.
        InvokeRepeating("FishTiao", 1, 3.5f);
        boat.DOLocalMoveX(0, 1.5f).OnComplete(()=>
        {
            boat.DOLocalMoveY(0.125f, 0.35f).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        });
        yield return new WaitForSeconds(0.5f);
        title.DOLocalMoveY(6.23f, 1f);
        yield return new WaitForSeconds(0.5f);
        button.DOLocalMoveY(2, 2).OnComplete(() =>
        {
            t= button.DOScale(Vector3.one * 0.7f, 0.7f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            tapRecognizer.OnGesture += OnTapRecognizerTouch;
        });

    }
    /// <summary>
    /// Activates each wave3 item in turn, t seconds apart, each looping a 3t-second move to local
    /// point (7.52, -7.5) that restarts from its start; with t = 1 the items start at 0, 1 and 2 s.
    /// The parameter t hides the field t.
    /// </summary>
    private IEnumerator CreateWave(float t)
    {
        for (int i = 0; i < wave3.Length; i++)
        {
            wave3[i].gameObject.SetActive(true);
            wave3[i].DOLocalMove(new Vector3(7.52f, -7.5f, 0), t * 3).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
            yield return new WaitForSeconds(t);
        }
    }

    public void OnTapRecognizerTouch(TapGesture gesture)
    {
        // Taps that hit no object are ignored and the pulse keeps running.
        if (gesture.Selection != null)
        {
            t.Kill();
            App.MgrTool.TweenShake(gesture.Selection.gameObject);
            App.MgrLevel.Load("choose", 0.3f, LoadType.LoadingCacheStreamFadeAsync);
        }
    }

    private void FishTiao()
    {
        StartCoroutine(Yutiaoyue(1f));
    }

    /// <summary>
    /// With collectTime 1, the fish rises from y -8.42 to -2.47 in 0.5 s while drifting to x 19.9
    /// over the whole second and tilting to -45° on z; after the wait it tilts on to -90° and falls
    /// to y -9 in the last 0.5 s.
    /// </summary>
    private IEnumerator Yutiaoyue(float collectTime)
    {
        fish.localPosition = new Vector3(12.19f, -8.42f, 0);
        fish.rotation = Quaternion.identity;
        fish.DOLocalMoveY(-2.47f, collectTime / 2).SetEase(Ease.OutQuad);
        fish.DOLocalMoveX(19.9f, collectTime).SetEase(Ease.Linear);

        fish.DOLocalRotate(Vector3.back * 45, collectTime / 2, RotateMode.Fast).SetEase(Ease.OutQuad);
        yield return new WaitForSeconds(collectTime / 2);
        fish.DOLocalRotate(Vector3.back * 90, collectTime / 2, RotateMode.Fast).SetEase(Ease.OutQuad);
        fish.DOLocalMoveY(-9f, collectTime / 2).SetEase(Ease.InQuad);
    }

}
