/*
 * Drives an animated title screen with four visual stages: one stage is picked at random on load,
 * and later stages are entered when the boat reaches trigger zones under part1 and part2, which
 * scroll left every frame and wrap around. Every stage change goes through ChangeSceneTo, which
 * fades the backgrounds, tints the water, switches weather particles and sounds, and swaps the
 * stage's sprites in for the previous stage's. Stages 1 and 3 then start timed flights. Scenery in
 * moveableObject and the fog groups is tweened across the screen with DOTween as stages begin. A
 * tap is accepted only after the button's entry tween ends, and it loads the "choose" level once.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using LitJson;
using UnityEngine.UI;
using System;

public class TitleUIManager : MonoBehaviour
{
    /// <summary>
    /// Backgrounds indexed by stage minus one; ChangeBackgroundColor makes the matching one opaque
    /// and fades the rest to transparent.
    /// </summary>
    public SpriteRenderer[] sceneBGs;
    /// <summary>
    /// Scenery for stage n is index n-1, started when the stage begins, plus index n+3, started
    /// through YieldMethod with 5f, so eight entries are needed.
    /// </summary>
    public Transform[] moveableObject;
    public SpriteRenderer water;
    public SpriteRenderer waterFront;

    public Transform part1;
    public Transform part2;

    public Transform boat;
    public Transform hainiao;
    /// <summary>
    /// Parallel with paths: E_HainiaoMove sends hainiaos[i] along the children of paths[i], so
    /// paths needs at least as many entries as hainiaos.
    /// </summary>
    public Transform[] hainiaos;
    public Transform[] paths;

    public ParticleSystem rain;
    public ParticleSystem star;
    public ParticleSystem snow;

    public Transform button;

    public Transform title;

    public Transform fogs;
    public Transform fogs2;

    /// <summary>
    /// E_LiuxingMove reads fixed indices 0 through 7, so eight entries are needed.
    /// </summary>
    public Transform[] liuxings;

    /// <summary>
    /// Stage counter kept in 0–3; ChangeToNextScene passes num + 1.
    /// </summary>
    int num = 0;
    Tweener t;
    /// <summary>
    /// Length in seconds of every colour fade in this class.
    /// </summary>
    float fadeInterval = 0.5f;

    private TapRecognizer tapRecognizer;

    /// <summary>
    /// RGBA water tints for stages 1–4; ChangeWaterColor gives water the full tint and waterFront
    /// the same RGB at half alpha.
    /// </summary>
    Vector4 waterColor1 = new Vector4(76f / 255f, 219 / 255f, 217 / 255f, 1);
    Vector4 waterColor2 = new Vector4(88 / 255f, 146 / 255f, 175 / 255f, 1);
    Vector4 waterColor3 = new Vector4(130 / 255f, 149 / 255f, 245 / 255f, 1);
    Vector4 waterColor4 = new Vector4(94 / 255f, 163 / 255f, 235 / 255f, 1);

    /// <summary>
    /// Runs before Start, so the starting stage is set up before any trigger handler is subscribed;
    /// the int overload of Random.Range(1, 5) excludes 5 and yields 1 to 4.
    /// </summary>
    void Awake()
    {
        // 随机游戏场景
        RandomScene(UnityEngine.Random.Range(1, 5));

        App.MgrAudio.Play("bgm", true, 1, 1);
    }

    void Start()
    {
        // Bobs the boat 0.1 down and back over 1 s each way, forever.
        boat.DOLocalMoveY(-0.1f, 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
        // The interval is drawn once here, so every repeat uses the same 15–20 s gap; the first
        // flight comes after 2 s.
        InvokeRepeating("HainiaoMove", 2f, UnityEngine.Random.Range(15f, 20f));

        // 触发进下一场景的方法
        part1.GetChild(0).GetComponentInChildren<TriggerController>().onTriggerEnter += () =>
        {
            // Stage 1 begins when the boat enters the trigger under part1's first child; the
            // handlers below map part1's second child and part2's two children to stages 2–4. Each
            // of those children must hold a TriggerController, or the subscription fails on null.
            ChangeSceneTo(1);
            // Scenery is placed at x 21 and moved linearly to local x -21 over 14 s.
            moveableObject[0].position = new Vector3(21f, -5f, 0);
            moveableObject[0].DOLocalMoveX(-21f, 14).SetEase(Ease.Linear);
            App.MgrTool.YieldMethod(5f, () =>
            {
                moveableObject[4].position = new Vector3(21f, -5f, 0);
                moveableObject[4].DOLocalMoveX(-21f, 14).SetEase(Ease.Linear);
            });
        };

        part1.GetChild(1).GetComponentInChildren<TriggerController>().onTriggerEnter += () =>
        {
            ChangeSceneTo(2);
            moveableObject[1].position = new Vector3(21f, -5f, 0);
            moveableObject[1].DOLocalMoveX(-21f, 14).SetEase(Ease.Linear);
            App.MgrTool.YieldMethod(2f, () =>
            {
                // Stage 2 fog is started with 2f, ahead of the 5f scenery.
                MoveTheFogs(1);
            });
            App.MgrTool.YieldMethod(5f, () =>
            {
                moveableObject[5].position = new Vector3(21f, -5f, 0);
                moveableObject[5].DOLocalMoveX(-21f, 14).SetEase(Ease.Linear);
            });
        };

        part2.GetChild(0).GetComponentInChildren<TriggerController>().onTriggerEnter += () =>
        {
            ChangeSceneTo(3);
            // Stage 3 scenery uses its own heights, -5.47 and -4.84, instead of -5.
            moveableObject[2].position = new Vector3(21f, -5.47f, 0);
            moveableObject[2].DOLocalMoveX(-21f, 14).SetEase(Ease.Linear);
            App.MgrTool.YieldMethod(5f, () =>
            {
                moveableObject[6].position = new Vector3(21f, -4.84f, 0);
                moveableObject[6].DOLocalMoveX(-21f, 14).SetEase(Ease.Linear);
            });
        };

        part2.GetChild(1).GetComponentInChildren<TriggerController>().onTriggerEnter += () =>
        {
            ChangeSceneTo(4);
            moveableObject[3].position = new Vector3(21f, -5f, 0);
            moveableObject[3].DOLocalMoveX(-21f, 14).SetEase(Ease.Linear);
            App.MgrTool.YieldMethod(2f, () =>
            {
                MoveTheFogs(2);
            });
            App.MgrTool.YieldMethod(5f, () =>
            {
                moveableObject[7].position = new Vector3(21f, -5f, 0);
                moveableObject[7].DOLocalMoveX(-21f, 14).SetEase(Ease.Linear);
            });
        };

        tapRecognizer = GetComponent<TapRecognizer>();

        // OnTapRecognizerTouch is attached only when the button's 2 s slide to local y 0
        // completes, so taps during the intro are ignored.
        button.DOLocalMoveY(0, 2).OnComplete(delegate ()
        {
            tapRecognizer.OnGesture += OnTapRecognizerTouch;
        });

        // 非中文系统切换标题
        if (Application.systemLanguage != SystemLanguage.Chinese
            && Application.systemLanguage != SystemLanguage.ChineseSimplified)
        {
            // Any system language other than Chinese and ChineseSimplified, ChineseTraditional
            // included, shows the title's second child instead of its first.
            title.GetChild(0).gameObject.SetActive(false);
            title.GetChild(1).gameObject.SetActive(true);
        }

        title.DOLocalMoveY(4, 1);
    }


    /// <summary>
    /// Resets hainiao to its start point before reading its children's world positions, so the
    /// waypoints are measured from that start. The positions are copied into an array because the
    /// children move with the parent during DOPath. The local array shadows the paths field, which
    /// is left untouched.
    /// </summary>
    private void HainiaoMove()
    {
        hainiao.position = new Vector3(-21.83f, 8.59f, 0f);
        Vector3[] paths = new Vector3[hainiao.childCount];
        for (int i = 0; i < hainiao.childCount; i++)
        {
            paths[i] = hainiao.GetChild(i).position;
        }
        // A flight lasts 10–15 s, at most the shortest 15 s repeat interval, so it ends by the
        // time the next call resets the position.
        hainiao.DOPath(paths, UnityEngine.Random.Range(10f, 15f));
    }

    /// <summary>
    /// Sets up the starting stage directly rather than through a trigger. Its scenery enters from x
    /// 27 to local x -20 over 12 s, and both parts are shifted left by about 33.5 per stage past
    /// the first (stage 3: -67.1) before the stage is applied.
    /// </summary>
    private void RandomScene(int number)
    {
        moveableObject[number - 1].position = new Vector3(27f, -5f, 0);
        moveableObject[number - 1].DOLocalMoveX(-20f, 12).SetEase(Ease.Linear);

        if (number == 1)
        {
            ChangeSceneTo(1);
        }
        else if (number == 2)
        {
            part1.position += new Vector3(-33.4f, 0f, 0f);
            part2.position += new Vector3(-33.4f, 0f, 0f);
            ChangeSceneTo(2);
            MoveTheFogs(1);
        }
        else if (number == 3)
        {
            part1.position += new Vector3(-67.1f, 0f, 0f);
            part2.position += new Vector3(-67.1f, 0f, 0f);
            ChangeSceneTo(3);
        }
        else if (number == 4)
        {
            part1.position += new Vector3(-100.5f, 0f, 0f);
            part2.position += new Vector3(-100.5f, 0f, 0f);
            ChangeSceneTo(4);
            MoveTheFogs(2);
        }

        // MakeObjectsFadeIn hides part1's first-child sprites only when entering stage 2, so this
        // fade also hides them when the start is stage 3 or 4.
        if (number != 1)
        {
            SpriteRenderer[] doorObjects = part1.GetChild(0).GetComponentsInChildren<SpriteRenderer>();
            foreach (var door in doorObjects)
            {
                door.DOColor(new Color(1f, 1f, 1f, 0f), fadeInterval);
            }
        }
    }

    /// <summary>
    /// Puts the first four children of fogs (1) or fogs2 (2) at fixed local start points, then
    /// slides every child 70 units left from there: child 0 over 13 s, the rest over 8–9 s each. At
    /// least four children are required, and any other number does nothing.
    /// </summary>
    private void MoveTheFogs(int number)
    {
        if (number == 1)
        {
            fogs.GetChild(0).transform.localPosition = new Vector3(41f, 8f, 0f);
            fogs.GetChild(1).transform.localPosition = new Vector3(38f, -1.5f, 0f);
            fogs.GetChild(2).transform.localPosition = new Vector3(28.5f, -3.3f, 0f);
            fogs.GetChild(3).transform.localPosition = new Vector3(49.3f, -3.3f, 0f);

            fogs.GetChild(0).transform.DOLocalMoveX(-70f, 13).SetRelative();
            for (int i = 1; i < fogs.childCount; i++)
            {
                fogs.GetChild(i).transform.DOLocalMoveX(-70f, UnityEngine.Random.Range(8f, 9f)).SetRelative();
            }
        }
        else if (number == 2)
        {
            fogs2.GetChild(0).transform.localPosition = new Vector3(41f, 8f, 0f);
            fogs2.GetChild(1).transform.localPosition = new Vector3(38f, -1.5f, 0f);
            fogs2.GetChild(2).transform.localPosition = new Vector3(28.5f, -3.3f, 0f);
            fogs2.GetChild(3).transform.localPosition = new Vector3(49.3f, -3.3f, 0f);

            fogs2.GetChild(0).transform.DOLocalMoveX(-70f, 13).SetRelative();
            for (int i = 1; i < fogs2.childCount; i++)
            {
                // Only the fogs2 group uses linear easing; the fogs group keeps the default ease.
                fogs2.GetChild(i).transform.DOLocalMoveX(-70f, UnityEngine.Random.Range(8f, 9f)).SetRelative().SetEase(Ease.Linear);
            }
        }
    }

    /// <summary>
    /// Scrolls both parts left at 2 units per second and moves a part to x 35 once x drops below
    /// -100, so the trigger zones come round again and can change the stage repeatedly. Example:
    /// from x 35, a part takes (35 + 100) / 2 = 67.5 s to wrap.
    /// </summary>
    void Update()
    {
        part1.Translate(Vector3.left * Time.deltaTime * 2);
        part2.Translate(Vector3.left * Time.deltaTime * 2);
        if (part1.position.x < -100f)
        {
            part1.position = new Vector3(35f, 0f, 0f);
        }
        if (part2.position.x < -100f)
        {
            part2.position = new Vector3(35f, 0f, 0f);
        }
    }

    /// <summary>
    /// 切换到指定场景
    /// </summary>
    /// <param name="number">场景序号1-4</param>
    private void ChangeSceneTo(int number)
    {
        // The stage must be 1–4. Any other value fades every background out and changes nothing
        // else.
        ChangeBackgroundColor(number);
        ChangeWaterColor(number);
        ChangeWeather(number);
        MakeObjectsFadeIn(number);

        if (number == 1)
        {
            // Started by name, and only for stage 1. This runs on every route into stage 1, the
            // random start in Awake included.
            StartCoroutine("E_HainiaoMove");
            App.MgrTool.YieldMethod(5f, () =>
            {
                moveableObject[4].position = new Vector3(21f, -5f, 0);
                moveableObject[4].DOLocalMoveX(-21f, 14).SetEase(Ease.Linear);
            });
        }
        else if (number == 3)
        {
            // The liuxings sequence is the only follow-up for stage 3.
            StartCoroutine(E_LiuxingMove());
        }
    }

    /// <summary>
    /// After 2 s, places every liuxing at one point and releases them in waves: 0, then 1–3 spaced
    /// 0.25–0.75 s apart, then 4–5, then 6–7, with 2 s pauses between waves. Each fires its
    /// Animator trigger "Start" and moves relatively, about 5 to 10 left (7.5 to 10 for all but
    /// index 0) and 4 to 5 down, over 1.1–1.4 s.
    /// </summary>
    IEnumerator E_LiuxingMove()
    {
        yield return new WaitForSeconds(2f);
        foreach (var item in liuxings)
        {
            // The moves are relative, so without this reset each new run would start from where
            // the last one ended.
            item.position = new Vector3(8.96f, 8.06f, 0);
        }
        liuxings[0].GetComponent<Animator>().SetTrigger("Start");
        liuxings[0].DOMove(new Vector3(UnityEngine.Random.Range(-5f, -10f), UnityEngine.Random.Range(-4f, -5f), 0f), UnityEngine.Random.Range(1.1f, 1.4f)).SetRelative();
        yield return new WaitForSeconds(2f);
        for (int i = 1; i < 4; i++)
        {
            liuxings[i].GetComponent<Animator>().SetTrigger("Start");
            liuxings[i].DOMove(new Vector3(UnityEngine.Random.Range(-7.5f, -10f), UnityEngine.Random.Range(-4f, -5f), 0f), UnityEngine.Random.Range(1.1f, 1.4f)).SetRelative();
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.25f, 0.75f));
        }
        yield return new WaitForSeconds(2f);
        liuxings[4].GetComponent<Animator>().SetTrigger("Start");
        liuxings[4].DOMove(new Vector3(UnityEngine.Random.Range(-7.5f, -10f), UnityEngine.Random.Range(-4f, -5f), 0f), UnityEngine.Random.Range(1.1f, 1.4f)).SetRelative();
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.25f, 0.75f));
        liuxings[5].GetComponent<Animator>().SetTrigger("Start");
        liuxings[5].DOMove(new Vector3(UnityEngine.Random.Range(-7.5f, -10f), UnityEngine.Random.Range(-4f, -5f), 0f), UnityEngine.Random.Range(1.1f, 1.4f)).SetRelative();
        yield return new WaitForSeconds(2f);
        liuxings[6].GetComponent<Animator>().SetTrigger("Start");
        liuxings[6].DOMove(new Vector3(UnityEngine.Random.Range(-7.5f, -10f), UnityEngine.Random.Range(-4f, -5f), 0f), UnityEngine.Random.Range(1.1f, 1.4f)).SetRelative();
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.25f, 0.75f));
        liuxings[7].GetComponent<Animator>().SetTrigger("Start");
        liuxings[7].DOMove(new Vector3(UnityEngine.Random.Range(-7.5f, -10f), UnityEngine.Random.Range(-4f, -5f), 0f), UnityEngine.Random.Range(1.1f, 1.4f)).SetRelative();
    }

    /// <summary>
    /// Five seconds in, each hainiaos entry in turn, 0.5 s apart, is put at local (47.4, 19.5) and
    /// flies the local positions of paths[i]'s children over 3–6 s. It then lands, cries, and flies
    /// off 30 left and 10 up.
    /// </summary>
    IEnumerator E_HainiaoMove()
    {
        yield return new WaitForSeconds(5f);
        for (int i = 0; i < hainiaos.Length; i++)
        {
            // A per-iteration local keeps each nested callback on its own bird, whereas the shared
            // loop counter i would have moved on by the time the callbacks run.
            Transform tmp_hainiao = hainiaos[i];
            tmp_hainiao.GetComponent<Animator>().SetTrigger("Fly");
            tmp_hainiao.localPosition = new Vector3(47.4f, 19.5f, 0f);
            Vector3[] path = new Vector3[paths[i].childCount];
            for (int j = 0; j < paths[i].childCount; j++)
            {
                path[j] = paths[i].GetChild(j).localPosition;
            }
            tmp_hainiao.DOLocalPath(path, UnityEngine.Random.Range(3f, 6f)).OnComplete(() =>
            {
                tmp_hainiao.GetComponent<Animator>().SetTrigger("Land");
                // Cry (2.5f) and takeoff (4.5f) are both scheduled from the landing callback.
                App.MgrTool.YieldMethod(2.5f, () =>
                {
                    tmp_hainiao.GetComponent<Animator>().SetTrigger("Cry");
                });
                App.MgrTool.YieldMethod(4.5f, () =>
                {
                    tmp_hainiao.GetComponent<Animator>().SetTrigger("Fly");
                    tmp_hainiao.DOMove(new Vector3(-30f, 10f, 0), 5f).SetRelative().OnComplete(() =>
                    {
                        tmp_hainiao.GetComponent<Animator>().SetTrigger("Land");
                        // Parks the bird back at its start point once the exit flight ends.
                        tmp_hainiao.localPosition = new Vector3(47.4f, 19.5f, 0f);
                    });
                });
            });
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Acts only on a tap that hit something (Selection not null) while UICamera.isOverUI is false.
    /// It unsubscribes first, so later taps during loading do nothing, then shakes the tapped
    /// object, starts loading "choose" and plays or ends the audio.
    /// </summary>
    public void OnTapRecognizerTouch(TapGesture gesture)
    {
        if (gesture.Selection != null && !UICamera.isOverUI)
        {
            tapRecognizer.OnGesture -= OnTapRecognizerTouch;

            t.Kill();
            App.MgrTool.TweenShake(gesture.Selection.gameObject, 0f);
            App.MgrLevel.Load("choose", 0.3f, LoadType.LoadingCacheStreamFadeAsync);
            App.MgrAudio.Play("press");
            App.MgrAudio.DestroyAudio("bgm", 0.5f);
            App.MgrAudio.DestroyAudio("rain");
        }
    }

    /// <summary>
    /// Steps num through 0–3 and recolours only the background and water for stage num + 1. From
    /// the initial 0 the first call gives stage 2, and from num 3 it wraps to 0, stage 1.
    /// </summary>
    private void ChangeToNextScene()
    {
        num++;
        num = num % 4;
        ChangeBackgroundColor(num + 1);
        ChangeWaterColor(num + 1);
    }

    /// <summary>
    /// 场景背景颜色转渐
    /// </summary>
    private void ChangeBackgroundColor(int number)
    {
        // sceneBGs[i] belongs to stage i + 1; the match fades to opaque white and every other
        // entry to transparent.
        for (int i = 0; i < sceneBGs.Length; i++)
        {
            if (number != i + 1)
            {
                sceneBGs[i].DOColor(new Color(1f, 1f, 1f, 0f), fadeInterval);
            }
            else if (number == i + 1)
            {
                sceneBGs[i].DOColor(new Color(1f, 1f, 1f, 1f), fadeInterval);
            }
        }
    }

    /// <summary>
    /// 场景物体渐显
    /// </summary>
    private void MakeObjectsFadeIn(int number)
    {
        // 喜色场景
        if (number == 1)
        {
            // 记忆物体消失
            SpriteRenderer[] doorObjects = part2.GetChild(1).GetComponentsInChildren<SpriteRenderer>();
            // Each stage shows its own sprites and hides only those of the stage before it in the
            // cycle 1→2→3→4→1. The children are part1[0] for stage 1, part1[1] for 2, part2[0] for
            // 3 and part2[1] for 4, the same ones whose triggers start those stages.
            foreach (var door in doorObjects)
            {
                door.DOColor(new Color(1f, 1f, 1f, 0f), fadeInterval);
            }

            // 喜色物体复现
            SpriteRenderer[] firstObjects = part1.GetChild(0).GetComponentsInChildren<SpriteRenderer>();
            foreach (var first in firstObjects)
            {
                first.DOColor(new Color(1f, 1f, 1f, 1f), fadeInterval);
            }
        }
        // 泪色场景
        else if (number == 2)
        {
            // 喜色物体消失
            SpriteRenderer[] firstObjects = part1.GetChild(0).GetComponentsInChildren<SpriteRenderer>();
            foreach (var first in firstObjects)
            {
                first.DOColor(new Color(1f, 1f, 1f, 0f), fadeInterval);
            }

            // 泪色物体复现
            SpriteRenderer[] sencondObjects = part1.GetChild(1).GetComponentsInChildren<SpriteRenderer>();
            foreach (var second in sencondObjects)
            {
                second.DOColor(new Color(1f, 1f, 1f, 1f), fadeInterval);
            }
        }
        // 爱色场景
        else if (number == 3)
        {
            // 泪色物体消失
            SpriteRenderer[] sencondObjects = part1.GetChild(1).GetComponentsInChildren<SpriteRenderer>();
            foreach (var second in sencondObjects)
            {
                second.DOColor(new Color(1f, 1f, 1f, 0f), fadeInterval);
            }

            // 爱色物体复现
            SpriteRenderer[] thirdObjects = part2.GetChild(0).GetComponentsInChildren<SpriteRenderer>();
            foreach (var third in thirdObjects)
            {
                third.DOColor(new Color(1f, 1f, 1f, 1f), fadeInterval);
            }
        }
        // 记忆场景
        else if (number == 4)
        {
            // 爱色物体消失
            SpriteRenderer[] thirdObjects = part2.GetChild(0).GetComponentsInChildren<SpriteRenderer>();
            foreach (var third in thirdObjects)
            {
                third.DOColor(new Color(1f, 1f, 1f, 0f), fadeInterval);
            }

            // 记忆物体复现
            SpriteRenderer[] fourthObjects = part2.GetChild(1).GetComponentsInChildren<SpriteRenderer>();
            foreach (var fourth in fourthObjects)
            {
                fourth.DOColor(new Color(1f, 1f, 1f, 1f), fadeInterval);
            }
        }
    }

    /// <summary>
    /// 场景水体颜色渐变
    /// </summary>
    private void ChangeWaterColor(int number)
    {
        if (number == 1)
        {
            water.DOColor(waterColor1, fadeInterval);
            // waterFront keeps alpha at 0.5 whatever the stage, so it stays half transparent.
            waterFront.DOColor(new Color(waterColor1.x, waterColor1.y, waterColor1.z, 0.5f), fadeInterval);
        }
        else if (number == 2)
        {
            water.DOColor(waterColor2, fadeInterval);
            waterFront.DOColor(new Color(waterColor2.x, waterColor2.y, waterColor2.z, 0.5f), fadeInterval);
        }
        else if (number == 3)
        {
            water.DOColor(waterColor3, fadeInterval);
            waterFront.DOColor(new Color(waterColor3.x, waterColor3.y, waterColor3.z, 0.5f), fadeInterval);
        }
        else if (number == 4)
        {
            water.DOColor(waterColor4, fadeInterval);
            waterFront.DOColor(new Color(waterColor4.x, waterColor4.y, waterColor4.z, 0.5f), fadeInterval);
        }
    }

    private void ChangeWeather(int number)
    {
        if (number == 1)
        {
            // Weather changes through particle start colours, which apply only to newly emitted
            // particles, so existing drops and flakes live out their lifetime. Stage 1 hides snow,
            // 2 shows rain, 3 hides rain and enables star, and 4 shows snow and disables star.
            snow.startColor = new Color(1f, 1f, 1f, 0);
        }
        else if (number == 2)
        {
            rain.startColor = new Color(1f, 1f, 1f, 1f);

            // 播放雨前声音
            App.MgrAudio.Play("rain_start", false);
            // The looping rain sound is scheduled through YieldMethod with 0.847f, after the
            // one-shot rain_start.
            App.MgrTool.YieldMethod(0.847f, () =>
            {
                App.MgrAudio.Play("rain", true);
            });
        }
        else if (number == 3)
        {
            rain.startColor = new Color(1f, 1f, 1f, 0f);
            star.gameObject.SetActive(true);

            // 结束雨
            if (App.MgrAudio.IsPlaying("rain"))
            {
                // rain_stop plays only if the rain loop was playing, so a random start at stage 3
                // stays silent.
                App.MgrAudio.DestroyAudio("rain");
                App.MgrAudio.Play("rain_stop");
            }
        }
        else if (number == 4)
        {
            snow.startColor = new Color(1f, 1f, 1f, 1f);
            star.gameObject.SetActive(false);
        }
    }
}
