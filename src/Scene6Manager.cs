/*
 * Runs one level's scripted sequence. A player-steered boat passes trigger volumes that fade the
 * background material between two color pairs, start a snow burst, and raise zhangyu, which must
 * be tapped three times before the boat may move on. At endTri a boss phase begins: the camera
 * pans and widens, and the player taps kaochachuan until a hook succeeds, then drags leftwards to
 * haul it in, after which ShowEndMovie runs. Input handlers on userInput are subscribed when each
 * stage begins and removed when it ends. A LineRenderer redrawn every LateUpdate draws the rope
 * through rope's children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class Scene6Manager : BaseSceneManager 
{
    /// <summary>
    /// Background material whose _Color1 and _Color2 are set in Awake and faded by
    /// ChangeBackgroundToNight.
    /// </summary>
    public Material bgMaterial;
    public Transform kaochachuan;
    public Transform rope;
    /// <summary>
    /// First and last points of the drawn rope; rope's children supply the points between them.
    /// </summary>
    public Transform ropeStartPos, ropeEndPos;
    /// <summary>
    /// Indices 0 and 3 switch to day colors, and 1 and 2 switch to night colors; Awake reads
    /// exactly these four, so the array needs at least four entries.
    /// </summary>
    [Tooltip("负责背景切换的4个位置")]
    public TriggerController[] NightTri;//负责背景切换的4个位置

    public TriggerController zhangyuTri;
    public TriggerController snowTri;
    public TriggerController endTri;
    public GameObject snow;
    public ZhongtoulongStatus zhongtoulong;
    public GameObject fingerGuideSlide;
    public GameObject fingerGuideClick;
    public GameObject fingerGuideClick_Zhangyu;
    public Animator zhangyu;
    public ParticleSystem iceParticle1, iceParticle2, iceParticle3,iceParticle;
    Tweener t;//小船自动回中tween
    Tweener h;//考察船自动回中tween
    /// <summary>
    /// Counts hook taps on kaochachuan, failed or successful; TapRecognizer_Hook chooses the
    /// outcome from its value.
    /// </summary>
    int hookTimes;//考察船回收次数
    bool hookSuccessed;
    bool isHooking;
    Scene6Boat player;
    /// <summary>
    /// Taps left before zhangyu leaves; each tap on it decrements this, and reaching 0 ends the
    /// encounter.
    /// </summary>
    int ZhangyuHitNum = 3; // 掌鱼被触碰3次
    LineRenderer _lineRenderer;
    /// <summary>
    /// RGB values given in 0–255 and scaled to 0–1, kept as Vector3 so ChangeBackgroundToNight can
    /// Slerp them before building a Color.
    /// </summary>
    Vector3 normal1 = new Vector3(161f, 229f, 254f) / 255f;
    Vector3 normal2 = new Vector3(201f, 238f, 254f) / 255f;
    Vector3 night1 = new Vector3(127f, 184f, 221f) / 255f;
    Vector3 night2 = new Vector3(151f, 190f, 223f) / 255f;
    /// <summary>
    /// World offset per pixel of leftward drag: a drag across the full screen width moves
    /// kaochachuan by (-5.72, 0.8). Screen.width is read once, when the component is created; for
    /// example, 1920 px gives about -0.003 in x per pixel.
    /// </summary>
    Vector3 moveInterval = new Vector3(-5.72f, 0.8f, 0)/Screen.width;//考察船移动过渡
    /// <summary>
    /// Guards each NightTri handler, so entering a trigger while already in its target state starts
    /// no second fade.
    /// </summary>
    private bool isNightWeather;//true 表示是晚上，false表示是正常天气
    private bool gameoverFlag;//游歌完标记

    private void Awake()
    {
        player = playerTransform.GetComponent<Scene6Boat>();
        userInput = GetComponent<UserInput>();
        //各个颜色
        bgMaterial.SetColor("_Color1", new Color(normal1.x, normal1.y, normal1.z));
        bgMaterial.SetColor("_Color2", new Color(normal2.x, normal2.y, normal2.z));

        _lineRenderer = GetComponent<LineRenderer>();
        _lineRenderer.sortingOrder = 79;
        // One point for ropeStartPos, one per rope child and one for ropeEndPos; DrawLine fills
        // them in that order.
        _lineRenderer.positionCount = rope.childCount + 2;

        // Entering zhangyuTri stops the boat and subscribes tap and finger handlers;
        // TapRecognizer_Zhangyu removes them on the third hit and restores canMove.
        zhangyuTri.onTriggerEnter += () =>
        {
            PlayerStatus._instance.PlayShengqiAnimator();
            player.canMove = false;
            player.enterWater = true;
            playerTransform.DOLocalRotate(Vector3.zero, 1f);
            userInput.tapRecognizer.OnGesture += TapRecognizer_Zhangyu;
            userInput.fingerDown.OnFingerDown += OnFingerDown_Zhangyu;
            userInput.fingerUp.OnFingerUp += OnFingerUp_Zhangyu;
            App.MgrAudio.Play("octopus_appear");
            zhangyu.SetTrigger("Shangfu");
            App.MgrTool.YieldMethod(1.5f,()=>
            {
                zhangyu.transform.GetChild(1).gameObject.SetActive(true);
            });
            // The collider is enabled at 2.5 s, after the 2-s rise below has finished, so zhangyu
            // can't be tapped while it is still coming up.
            App.MgrTool.YieldMethod(2.5f, () =>
            {
                zhangyu.GetComponent<BoxCollider>().enabled = true;
                StartCoroutine(ContinueDetectTouch(fingerGuideClick_Zhangyu, 5));
            });
            zhangyu.transform.DOLocalMoveY(0, 2f).SetEase(Ease.InOutSine);
            // The target X is computed once, from the boat's position at trigger time plus 2.5 and
            // player.Speed.
            zhangyu.transform.DOMoveX(playerTransform.position.x + 2.5f+player.Speed,2f);
            // Set back to 20 when zhangyu is driven off.
            Camera.main.GetComponent<CameraController>().HorizontalOffsetRate = 60;
        };
        snowTri.onTriggerEnter += () =>
        {
            // Re-entering while snow is still active, within its 3-s lifetime, does nothing, so
            // the ice burst isn't restarted.
            if (!snow.activeInHierarchy)
            {
                App.MgrAudio.Play("snow drop");
                snow.gameObject.SetActive(true);
                StartCoroutine(IceActionStart());
                App.MgrTool.YieldMethod(3, () => { snow.SetActive(false); });
            }
        };
        NightTri[0].onTriggerEnter += () =>
        {
            if (isNightWeather) { StartCoroutine(ChangeBackgroundToNight(false)); isNightWeather = false; }
        };
        NightTri[1].onTriggerEnter += () =>
        {
            if (!isNightWeather) { StartCoroutine(ChangeBackgroundToNight(true)); isNightWeather = true; }
        };
        NightTri[2].onTriggerEnter += () =>
        {
            if (!isNightWeather) { StartCoroutine(ChangeBackgroundToNight(true)); isNightWeather = true; }
        };
        NightTri[3].onTriggerEnter += () =>
        {
            if (isNightWeather) { StartCoroutine(ChangeBackgroundToNight(false)); isNightWeather = false; }
        };
        endTri.onTriggerEnter += () =>
        {
            EnterBossMode();
            // Horizontal input is turned off once the boss phase starts; from here on the scene is
            // driven by taps and drags.
            userInput.getHorizontalInput = false;
        };
    }

    private void OnFingerUp_Zhangyu(FingerUpEvent eventData)
    {
        player.enterWater = false;
    }

    /// <summary>
    /// While zhangyu is active, enterWater follows the finger: true while pressed, false after
    /// release.
    /// </summary>
    private void OnFingerDown_Zhangyu(FingerDownEvent eventData)
    {
        player.enterWater = true;
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so the line uses the rope children's latest
    /// positions.
    /// </summary>
    void LateUpdate()
    {
        DrawLine();
    }
    public void DrawLine()
    {
        Vector3[] posArr = new Vector3[24];
        posArr[0] = ropeStartPos.position;
        // Rope children fill indices 1..childCount in sibling order; for example, 5 children put
        // the start at 0, the children at 1–5 and the end at 6.
        for (int i = 0; i < rope.childCount; i++)
        {
            posArr[i+1] = rope.GetChild(i).position;
        }
        posArr[rope.childCount + 1] = ropeEndPos.position;
        _lineRenderer.SetPositions(posArr);
    }

    void TapRecognizer_Zhangyu(TapGesture gesture)
    {
        if (gesture.Selection != null)
        {
            // Only taps whose selected object is named exactly Zhangyu count.
            if (gesture.Selection.name == "Zhangyu")
            {
                PlayerStatus._instance.PlayKaixin2Animator();
                // Range on ints excludes the upper bound, so this picks hit_octopus_1, _2 or _3.
                App.MgrAudio.MultPlay("hit_octopus_" + Random.Range(1, 4));
                CreateTouchedFX(Camera.main.ScreenToWorldPoint(new Vector3(gesture.Position.x, gesture.Position.y, 10)));
                ZhangyuHitNum--;
                // Each hit clears canShowGuide and time, the same pair that
                // DragRecognizer_FingerGuide resets on every drag.
                canShowGuide = false;
                time = 0;
                if (ZhangyuHitNum == 2)
                {
                    zhangyu.SetTrigger("Hit1");
                    // The collider is off for 0.5 s, so a quick follow-up tap can't select zhangyu
                    // during the Hit1 reaction.
                    zhangyu.GetComponent<BoxCollider>().enabled = false;
                    App.MgrTool.YieldMethod(0.5f, () =>
                    {
                        zhangyu.GetComponent<BoxCollider>().enabled = true;
                    });
                }
                else if(ZhangyuHitNum == 1)
                {
                    zhangyu.SetTrigger("Hit2");
                    zhangyu.GetComponent<BoxCollider>().enabled = false;
                    App.MgrTool.YieldMethod(0.5f, () =>
                    {
                        zhangyu.GetComponent<BoxCollider>().enabled = true;
                    });
                }
                else if (ZhangyuHitNum == 0)
                {
                    PlayerStatus._instance.PlayKaixin2Animator();
                    canShowGuideFlag = false;
                    // Replaces all of the boat's constraints with this set, freezing Z movement
                    // and X/Y rotation.
                    player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
                    gesture.Selection.gameObject.GetComponent<Animator>().SetTrigger("Hit3");
                    PlayerStatus._instance.PlayKaixin2Animator();
                    App.MgrAudio.Play("escape");
                    zhangyu.transform.GetChild(1).gameObject.SetActive(false);
                    // The object is destroyed 4 s after the Hit3 trigger.
                    Destroy(zhangyu.gameObject,4);
                    Camera.main.GetComponent<CameraController>().HorizontalOffsetRate = 20;
                    // After these removals, later taps never reach this handler, so ZhangyuHitNum
                    // stops at 0.
                    userInput.tapRecognizer.OnGesture -= TapRecognizer_Zhangyu;
                    userInput.fingerDown.OnFingerDown -= OnFingerDown_Zhangyu;
                    userInput.fingerUp.OnFingerUp -= OnFingerUp_Zhangyu;
                    player.canMove = true;
                }
            }
        }
    }

    /// <summary>
    /// Ramps emission up over ten 0.05-s steps (the large systems from 0 to 90, the small ones from
    /// 0 to 4.5), then down over eleven steps, for about 1.05 s in total.
    /// </summary>
    private IEnumerator IceActionStart()
    {
        for (int i = 0; i < 10; i++)
        {
            iceParticle.emissionRate = 10 * i;
            iceParticle1.emissionRate = 10 * i;
            iceParticle2.emissionRate = 0.5f * i;
            iceParticle3.emissionRate = 0.5f * i;
            yield return new WaitForSeconds(0.05f);
        }

        for (int i = 10; i >= 0; i--)
        {
            // The fall-off mirrors the ramp: 10*i from 100 down to 10, then 0.
            iceParticle.emissionRate = 10 * i>2 ? 10 * i:0;
            iceParticle1.emissionRate = 10 * i > 2 ? 10 * i : 0;
            iceParticle2.emissionRate = 0.5f * i;
            iceParticle3.emissionRate = 0.5f * i;
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Each of the 25 steps, 0.05 s apart, Slerps 15% of the remaining way toward the target pair.
    /// After 1.25 s about 0.85^25 ≈ 1.7% of the difference is left, so the target is not exactly
    /// reached. Each fade starts from the fixed opposite pair, not from the material's current
    /// colors.
    /// </summary>
    private IEnumerator ChangeBackgroundToNight(bool isNight)
    {
        if (isNight)
        {
            Vector3 tmp1 = normal1, tmp2 = normal2;
            for (int i = 0; i < 25; i++)
            {
                tmp1 = Vector3.Slerp(tmp1, night1, 0.15f);
                tmp2 = Vector3.Slerp(tmp2, night2, 0.15f);
                bgMaterial.SetColor("_Color1", new Color(tmp1.x, tmp1.y, tmp1.z));
                bgMaterial.SetColor("_Color2", new Color(tmp2.x, tmp2.y, tmp2.z));
                yield return new WaitForSeconds(0.05f);
            }
        }
        else
        {
            Vector3 tmp1 = night1, tmp2 = night2;
            for (int i = 0; i < 25; i++)
            {
                tmp1 = Vector3.Slerp(tmp1, normal1, 0.15f);
                tmp2 = Vector3.Slerp(tmp2, normal2, 0.15f);
                bgMaterial.SetColor("_Color1", new Color(tmp1.x, tmp1.y, tmp1.z));
                bgMaterial.SetColor("_Color2", new Color(tmp2.x, tmp2.y, tmp2.z));
                yield return new WaitForSeconds(0.05f);
            }
        }
    }

    /// <summary>
    /// 进入Boss模式，拉远镜头
    /// </summary>
    private void EnterBossMode()
    {
        zhongtoulong.StartAction();
        zhongtoulong.PlayHujiuAnimator();
        // ZoomCameraFieldOfView first starts LookAtEnd's pan and waits 4 s before its own zoom.
        StartCoroutine(ZoomCameraFieldOfView(40));
        playerTransform.DOMove(new Vector3(310.4f, -0.8f, 0), 0.5f);
        // Replaces the constraints set when zhangyu left; only X position stays frozen.
        playerTransform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX;
        player.exploreForce = 1;
    }
    /// <summary>
    /// Boss到来时，拉远镜头
    /// </summary>
    private IEnumerator ZoomCameraFieldOfView( float rate)
    {
        Camera cam = Camera.main;
        // The follow controller is disabled so the tweens below control the camera; nothing in
        // this class enables it again.
        cam.GetComponent<CameraController>().enabled = false;
        StartCoroutine(LookAtEnd(40));
        yield return new WaitForSeconds(4f);
        cam.transform.DOMove(new Vector3(320.2f, 0, -10), 1);
        if (isWideScreen)
        {
            // The step size comes from the field of view when the loop starts, and rate doubles as
            // the step count. For example, 60° with rate 40 gives 0.375° per fixed step and
            // reaches 75 after 40 steps.
            float interval = (75 - cam.fieldOfView) / rate;
            for (int i = 0; i < rate; i++)
            {
                cam.fieldOfView += interval;
                yield return new WaitForFixedUpdate();
            }
        }
        else
        {
            // Other screens widen further, to 90; for example, 50° gives 1° per step.
            float interval = (90 - cam.fieldOfView) / rate;
            for (int i = 0; i < rate; i++)
            {
                cam.fieldOfView += interval;
                yield return new WaitForFixedUpdate();
            }
        }
        yield return new WaitForSeconds(1);
        // Hook taps are accepted only after kaochachuan's first child has rotated level, and the
        // tap guide starts 1 s after that.
        kaochachuan.GetChild(0).DOLocalRotate(Vector3.zero, 2f).OnComplete(() => 
        {
            App.MgrTool.YieldMethod(1f, () =>
            {
                StartCoroutine(ContinueDetectTouch(fingerGuideClick, 5));
            });
            userInput.tapRecognizer.OnGesture += TapRecognizer_Hook;
        });   
        zhongtoulong.PlayHuxiAnimator();
    }
    /// <summary>
    /// Pans to x 325.9 over 2 s, then moves the field of view toward 50 in rate per-frame steps.
    /// </summary>
    private IEnumerator LookAtEnd(float rate)
    {
        Camera cam = Camera.main;
        cam.transform.DOMove(new Vector3(325.9f, 0, -10), 2);
        yield return new WaitForSeconds(2);
        float interval = (50 - cam.fieldOfView) / rate;
        for (int i = 0; i < rate; i++)
        {
            cam.fieldOfView += interval;
            yield return null;
        }
    }
    private IEnumerator LookAtGameover(float rate)
    {
        if (gameoverFlag) yield break;
        // The flag is set before the wait, so a second call made during the 2 s also exits at
        // once.
        gameoverFlag = true;
        yield return new WaitForSeconds(2);
        Camera cam = Camera.main;
        cam.transform.DOMove(new Vector3(322.25f, 0, -10), 2);
        float interval = (50 - cam.fieldOfView) / rate;
        for (int i = 0; i < rate; i++)
        {
            cam.fieldOfView += interval;
            yield return null;
        }
    }
    /// <summary>
    /// 勾中考察船
    /// </summary>
    /// <param name="gesture"></param>
    void TapRecognizer_Hook(TapGesture gesture)
    {
        // Only taps that select the object with exactly this name count.
        if (gesture.Selection != null && gesture.Selection.name== "考察船3")
        {
            // Taps made while a hook is in flight are ignored and don't advance hookTimes.
            if (player.isHooking)
            {
               return;
            } 
            CreateTouchedFX(Camera.main.ScreenToWorldPoint(new Vector3(gesture.Position.x, gesture.Position.y, 10)));
            // The first tap always fails, the second succeeds with a 50% chance, and any later tap
            // always succeeds, so the hook lands by the third counted tap at most.
            if (hookTimes == 0)
            {
                canShowGuide = false;
                time = 0;
                player.HookTheBoatFail(2);
                App.MgrAudio.Play("tip_out_hook_1");
            }
            else if (hookTimes == 1)
            {
                if (Random.value > 0.5f)
                {
                    player.HookTheBoatFail(2);
                    canShowGuide = false;
                    time = 0;
                    App.MgrAudio.Play("tip_out_hook_2");
                }
                else
                {
                    // Invoke finds the method by its name string, so renaming AddTouchAction
                    // breaks this without a compile error.
                    Invoke("AddTouchAction", 2);
                    player.HookTheBoatSuccess();
                    canShowGuideFlag = false;
                    App.MgrAudio.Play("tip_out_hook_3");
                }
            }
            else
            {
                player.HookTheBoatSuccess();
                Invoke("AddTouchAction", 2);
                canShowGuideFlag = false;
                App.MgrAudio.Play("tip_out_hook_3");
            }
            hookTimes++;
        }
    }
    /// <summary>
    /// Switches from tapping to dragging: the hook tap handler is removed, and drag and finger
    /// handlers are added.
    /// </summary>
    void AddTouchAction()
    {
        userInput.tapRecognizer.OnGesture -= TapRecognizer_Hook;
        StartCoroutine(ContinueDetectTouch(fingerGuideSlide, 5));
        userInput.dragRecognizer.OnGesture += DragRecognizer_Hook;
        userInput.fingerDown.OnFingerDown += OnFingerDown_Hook;
        userInput.fingerUp.OnFingerUp += OnFingerUp_Hook;
        userInput.dragRecognizer.OnGesture += DragRecognizer_FingerGuide;
    }

    /// <summary>
    /// Releasing clears the tilt build-up, eases kaochachuan back to -8°, the base angle
    /// DragRecognizer_Hook tilts from, and stops the haul sound.
    /// </summary>
    private void OnFingerUp_Hook(FingerUpEvent eventData)
    {
        rightOffset = 0;
        kaochachuan.DOLocalRotateQuaternion(Quaternion.Euler(new Vector3(0, 0, -8)), 0.5f);
        Camera.main.transform.DOLocalMoveX(320.2f, 1);
        App.MgrAudio.DestroyAudio("haul_back");
    }
    float tmpX;
    private void OnFingerDown_Hook(FingerDownEvent eventData)
    {
        // Seeds tmpX so the first drag event is compared against the touch-down point.
        tmpX = eventData.Position.x;
    }

    private void DragRecognizer_FingerGuide(DragGesture gesture)
    {
        canShowGuide = false;
        time = 0;
    }

    float rightOffset;
    /// <summary>
    /// Each drag event compares the finger X with the previous event's X in tmpX. Leftward motion
    /// pulls kaochachuan by moveInterval times the pixel distance, and once its local X drops below
    /// -4.08 the haul ends.
    /// </summary>
    void DragRecognizer_Hook(DragGesture gesture)
    {
        if (kaochachuan.localPosition.x < -4.08f)
        {
            userInput.dragRecognizer.OnGesture -= DragRecognizer_Hook;
            userInput.fingerDown.OnFingerDown -= OnFingerDown_Hook;
            userInput.fingerUp.OnFingerUp -= OnFingerUp_Hook;
            // Hands kaochachuan to physics: the collider is enabled and the body made
            // non-kinematic.
            kaochachuan.GetComponent<CapsuleCollider>().enabled = true;
            kaochachuan.GetComponent<Rigidbody>().isKinematic = false;
            kaochachuan.DOLocalRotate(Vector3.zero, 0.5f);
            zhongtoulong.PlayGanxieAnimator();
            PlayerStatus._instance.PlayKaixinAnimator();
            player.TurnHookBack();
            App.MgrAudio.DestroyAudio("haul_back");
            App.MgrTool.YieldMethod(2, () =>
            {
                canShowGuideFlag = false;
                ShowEndMovie();
            });
        }
        else
        {
            if (gesture.Position.x < tmpX)
            {
                rightOffset--;
                // For example, a 100-px leftward move on a 1920-px screen shifts it by about
                // (-0.30, 0.04).
                kaochachuan.localPosition += moveInterval * (tmpX - gesture.Position.x);

                UserInput.horizontalFactor = -1;
                Camera.main.transform.DOLocalMoveX(318.2f, 1);
                App.MgrAudio.Play("haul_back", true);
            }
            else if (gesture.Position.x > tmpX)
            {
                rightOffset++;
                Camera.main.transform.DOLocalMoveX(320.2f, 1);
                App.MgrAudio.DestroyAudio("haul_back");
            }
            // The clamp keeps the tilt between -8° and -12°. Three rightward events give
            // rightOffset 3 and -11°; a leftward event then lowers it to 2, and a leftward event
            // at 0 stays at 0.
            rightOffset = Mathf.Clamp(rightOffset, 0, 4);
            kaochachuan.localRotation = Quaternion.Euler(new Vector3(0, 0, -8 - rightOffset));
            // Updating tmpX makes every comparison relative to the last event rather than the
            // touch-down point.
            tmpX = gesture.Position.x;
        }
    }
}
