/*
 * Runs the boat scene from its wave and night stretches to the two-dinosaur rescue at the end.
 * Trigger callbacks wired in Awake switch night lighting and wave spawning on and off, and the end
 * trigger starts boss mode. Boss mode runs the camera zoom, which arms the tap handler. Tapping
 * the boss shoots the ring to it and hands control to WheelController, which raises wheelNumber.
 * DetectWheelNumber turns wheelNumber into boss movement and, after two rescues, plays the end
 * movie. isNight and isCreateWave make each paired trigger act only when it would change the
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Scene4Manager : BaseSceneManager
{
    public Transform rope;
    public Transform ropeStartPos;
    public Transform ropeEndPos;

    public SpriteRenderer BG1;
    public SpriteRenderer BG2;

    public SpriteRenderer waterSR;

    public MeshRenderer waterMR1;
    public MeshRenderer waterMR2;

    /// <summary>
    /// Index 0 returns to day and index 1 switches to night; each acts only if isNight differs, so
    /// driving through a trigger twice does nothing.
    /// </summary>
    public TriggerController[] nightTri;
    /// <summary>
    /// Indices 1 and 2 turn wave spawning on (particle emission 100), while 0, 3 and 4 turn it off
    /// (emission 40).
    /// </summary>
    public TriggerController[] waveTri;

    public TriggerController _waveTri;

    public TriggerController _waveTri2;

    public WaterTester waterPlane;

    [Tooltip("End触发")]public TriggerController endTri;

    public TriggerController yulongTri;
    public YulongAnimation yulong;

    //恐龙续命圈相关
    public Transform jiushengquan;

    Transform jiushengquanTarget;

    [Tooltip("齿轮")]public WheelController wheel;

    /// <summary>
    /// Set only through WheelController and reset here between rescues; DetectWheelNumber moves the
    /// boss left by this many units and counts a rescue once it passes 8.5.
    /// </summary>
    [HideInInspector]public float wheelNumber;

    public GameObject fingerGuideRotate;
    public GameObject fingerGuideClick;

    Transform bossTransform;

    public Transform waveMaker;

    public XunmenglongStatus m_xunmenglong;

    public XunmenglongStatus m_xunmenglong2Th;

    /// <summary>
    /// Counts finished rescues: 0 re-arms the tap for a second dino, and reaching 2 ends the scene.
    /// </summary>
    private int saveDinoNumber = 0;

    Scene4Boat player;

    bool isNight;

    bool isCreateWave;

    void Awake()
    {
        userInput = GetComponent<UserInput>();

        player = playerTransform.GetComponent<Scene4Boat>();

        _lineRenderer = GetComponent<LineRenderer>();
        // The rope line has one point per rope child plus the end anchor, matching what DrawLine
        // fills.
        _lineRenderer.sortingOrder = 90;
        _lineRenderer.positionCount = rope.childCount + 1;

        // Reading .material gives each renderer its own material instance, so the colour fades
        // below do not touch the shared asset.
        waterBG1 = waterMR1.material;
        waterBG2 = waterMR2.material;

        yulongTri.onTriggerEnter += () =>
        {
            yulong.StartMove();
        };

        nightTri[0].onTriggerEnter += () =>
        {
            if (isNight)
            {
                TurnToNight(false);
                isNight = false;
            }
        };             
        nightTri[1].onTriggerEnter += () =>
        {
            if (!isNight)
            {
                TurnToNight(true);
                isNight = true;
            }
        };

        waveTri[0].onTriggerEnter += () =>
        {
            if (isCreateWave)
            {
                waterPlane.needDetectWave = false;
                waterPlane.createWater = false;
                isCreateWave = false;
                player.particleEmissionAmount = 40;
            }
        };
        waveTri[1].onTriggerEnter += () =>
        {
            if (!isCreateWave)
            {
                waterPlane.needDetectWave = true;
                waterPlane.createWater = true;
                isCreateWave = true;
                player.particleEmissionAmount = 100;
            }
        };
        // Both big-wave triggers start from the same world point; MakeWave ignores a call while a
        // wave is still running.
        _waveTri.onTriggerEnter += () => { StartCoroutine(MakeWave(new Vector3(257.5f, -1.2f, 0))); };

        _waveTri2.onTriggerEnter += () => { StartCoroutine(MakeWave(new Vector3(257.5f, -1.2f, 0))); };

        waveTri[2].onTriggerEnter += () =>
        {
            if (!isCreateWave)
            {
                waterPlane.needDetectWave = true;
                waterPlane.createWater = true;
                isCreateWave = true;
                player.particleEmissionAmount = 100;
            }
        };
        waveTri[3].onTriggerEnter += () =>
        {
            if (isCreateWave)
            {
                waterPlane.needDetectWave = false;
                waterPlane.createWater = false;
                isCreateWave = false;
                player.particleEmissionAmount = 40;
            }
        };

        waveTri[4].onTriggerEnter += () =>
        {
            if (isCreateWave)
            {
                StopCoroutine("CreateWaves");
                waterPlane.needDetectWave = false;
                waterPlane.createWater = false;
                isCreateWave = false;
                player.particleEmissionAmount = 40;
            }
        };

        // The dinosaurs start calling before the camera and boat move into boss mode; horizontal
        // steering is switched off for the rest of the scene.
        endTri.onTriggerEnter += () =>
        {
            XunmenglongActive();
            EnterBossMode();
            userInput.getHorizontalInput = false;
        };
    }

    bool isMakingWave = false;

    /// <summary>
    /// Reacts only to taps on an object named "Boss", whose child 1 is the ring's landing point and
    /// child 0 carries the dino's XunmenglongStatus. It disables the boss collider and unsubscribes
    /// itself, so each boss can be tapped once. The ring is reparented to the target before it
    /// flies, so ShootJiushengquan's local tweens land it on that point.
    /// </summary>
    void TapRecognizer_Jiushengquan(TapGesture gesture)
    {
        if(gesture.Selection != null && gesture.Selection.name == "Boss")
        {
            App.MgrAudio.Play("press_sth", false, 1.0f, 1.0f);
            bossTransform = gesture.Selection.transform;
            jiushengquanTarget = bossTransform.GetChild(1);
            m_xunmenglong = bossTransform.GetChild(0).GetComponent<XunmenglongStatus>();

            gesture.Selection.GetComponent<BoxCollider>().enabled = false;
            jiushengquan.GetComponent<SpriteRenderer>().enabled = false;
            jiushengquan.GetChild(0).gameObject.SetActive(true);
            jiushengquan.GetComponent<Floating>().enabled = false;

            jiushengquan.SetParent(jiushengquanTarget);

            CreateTouchedFX(Camera.main.ScreenToWorldPoint(new Vector3(gesture.Position.x, gesture.Position.y, 10.0f)));

            StartCoroutine(ShootJiushengquan(1));
            userInput.tapRecognizer.OnGesture -= TapRecognizer_Jiushengquan;
            canShowGuideFlag = false;
            // After 2 s the rotate hint is shown only during the first rescue, and drag input
            // starts resetting the hint timer.
            App.MgrTool.YieldMethod(2.0f, () =>
            {
                if(saveDinoNumber < 1)
                    StartCoroutine(ContinueDetectTouch(fingerGuideRotate, 3.0f));
                
                userInput.dragRecognizer.OnGesture += DragRecognizer_FingerGuide;
            });
        }
    }

 

    void DragRecognizer_FingerGuide(DragGesture gesture)
    {
        canShowGuide = false;
        time = 0;
    }

    /// <summary>
    /// isMakingWave stays set for 4.5 + 1 + 6 = 11.5 s, so a second trigger inside that window is
    /// dropped. The wave maker rises to local Y 5.5 over 2 s while sliding 50 units left over 5.5
    /// s. At 4.5 s it sinks to -0.5 over 1 s, and at 5.5 s the water plane stops making the big
    /// wave.
    /// </summary>
    IEnumerator MakeWave(Vector3 startPos)
    {
        if (isMakingWave) yield break;
        App.MgrAudio.Play("big_wave", false, 1.0f, 1.0f);
        waterPlane.canMakeBigWave = true;
        isMakingWave = true;
        waterPlane.isMakingWave = true;
        waveMaker.position = startPos;
        waveMaker.DOLocalMoveY(5.5f, 2.0f).SetEase(Ease.Linear);
        waveMaker.DOLocalMoveX(-50, 5.5f).SetRelative();
        yield return new WaitForSeconds(4.5f);
        waveMaker.DOLocalMoveY(-0.5f, 1f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(1f);
        waterPlane.isMakingWave = false;
        waterPlane.canMakeBigWave = false;
        yield return new WaitForSeconds(6f);
        isMakingWave = false;
    }

    /// <summary>
    /// With collectTime 1 the ring rises to local Y 6 in 0.5 s (ease out), then falls to 0 in about
    /// 0.67 s (ease in). Meanwhile X runs linearly to 0 over 1 s, which gives an arc into the
    /// target. Only after the fall completes are wheel input and DetectWheelNumber switched on.
    /// </summary>
    IEnumerator ShootJiushengquan(float collectTime)
    {
        App.MgrAudio.Play("tip_out_hook_3", false, 1.0f, 1.0f);
        jiushengquan.DOLocalRotate(Vector3.zero, collectTime);
        jiushengquan.DOLocalMoveY(6, collectTime / 2).SetEase(Ease.OutQuad);
        jiushengquan.DOLocalMoveX(0, collectTime).SetEase(Ease.Linear);
        

        yield return new WaitForSeconds(collectTime / 2);

        jiushengquan.DOLocalMoveY(0, collectTime / 3 * 2).SetEase(Ease.InQuad).OnComplete(() =>
        {
            wheel.EnableFinger();
            StartCoroutine(DetectWheelNumber());
            m_xunmenglong.PlayKaixinAnimator();
            PlayerStatus._instance.PlayKaixinAnimator();
        });
    }
    
    bool saveSuccess = false;
    /// <summary>
    /// Pins the boss X to its value at start minus wheelNumber every frame. A wheelNumber of 3
    /// holds the boss 3 units left of where it began, and the boss drifts back as the wheel drains.
    /// Passing 8.5 takes about 122 leftward drag steps at 0.07 or about 284 rotate steps at 0.03.
    /// </summary>
    IEnumerator DetectWheelNumber()
    {
        float oldPosX = bossTransform.position.x;
        while (!saveSuccess)
        {
            if(wheelNumber > 8.5f)
            {
                saveSuccess = true;
                wheel.DisableFinger();
                m_xunmenglong.radius /= 2;
                // This coroutine runs up to its first yield before saveDinoNumber++ below, so the
                // landing spot is chosen from the pre-increment count.
                StartCoroutine(StartXunmenglongAnimation(1.4f));
            }
            bossTransform.transform.position = new Vector3(oldPosX - wheelNumber, bossTransform.position.y, bossTransform.position.z);            
            yield return null;
        }
        saveDinoNumber++;
        if(saveDinoNumber < 2)
        {
            App.MgrAudio.DestroyAudio("haul_back");
            canShowGuideFlag = false;
            // Resets state for the second boss and swaps the drag hint handler back for the tap
            // handler.
            saveSuccess = false;
            wheelNumber = 0;
            userInput.dragRecognizer.OnGesture -= DragRecognizer_FingerGuide;
            userInput.tapRecognizer.OnGesture += TapRecognizer_Jiushengquan;
        }
        else
        {
            App.MgrAudio.DestroyAudio("haul_back"); 
            yield return new WaitForSeconds(1.5f);
            canShowGuideFlag = false;
            userInput.dragRecognizer.OnGesture -= DragRecognizer_FingerGuide;
            App.MgrTool.YieldMethod(1, () =>
            {
                ShowEndMovie();
            });
            PlayerStatus._instance.detectTouch = false;
        }
    }

    /// <summary>
    /// Reparents the dino to the boat, jumps it to local Y 6 and lands it at Y 2.15. The first dino
    /// lands at local X -0.39 and the second at 0.86. A small downward force on landing gives the
    /// boat a dip.
    /// </summary>
    IEnumerator StartXunmenglongAnimation(float collectTime)
    {
        m_xunmenglong.PlayTiaoAnimator();
        Transform xunmenglong = m_xunmenglong.transform;
        xunmenglong.SetParent(playerTransform);
        xunmenglong.DOLocalMoveY(6, collectTime / 2).SetEase(Ease.OutQuad);
        xunmenglong.DOLocalMoveX(saveDinoNumber == 0 ? -0.39f : 0.86f, collectTime).SetEase(Ease.Linear);
        yield return new WaitForSeconds(collectTime / 2);
        xunmenglong.DOLocalMoveY(2.15f, collectTime / 2).SetEase(Ease.InQuad);
        yield return new WaitForSeconds(collectTime / 2);
        playerTransform.GetComponent<Rigidbody>().AddForce(Vector3.down * 5);
        App.MgrAudio.Play("into_boat");
    }

    //true night， false normal
    public void TurnToNight(bool isNight)
    {
        // Crossfades the day background (BG1) and night background (BG2) over 1 s while the water
        // colours change.
        if(isNight)
        {
            BG1.DOColor(new Color(1, 1, 1, 0), 1);
            BG2.DOColor(new Color(1, 1, 1, 1), 1);
            StartCoroutine(ChangeWaterToNight(true));
            waterSR.DOColor(new Color(46.0f / 255, 136.0f / 255, 183.0f / 255, 1), 1);
        }
        else
        {
            BG1.DOColor(new Color(1, 1, 1, 1), 1);
            BG2.DOColor(new Color(1, 1, 1, 0), 1);
            StartCoroutine(ChangeWaterToNight(false));
            waterSR.DOColor(new Color(130.0f / 255, 149.0f / 255, 245.0f / 255, 1), 1);
        }
    }

    #region 水面效果实现相关

    Vector3 water1Normal = new Vector3(113.0f / 255, 133.0f / 255, 239.0f / 255);
    Vector3 water1Night = new Vector3(41.0f / 255, 121.0f / 255, 167.0f / 255); 

    Vector3 water2Normal = new Vector3(122.0f / 255, 141.0f / 255, 242.0f / 255);
    Vector3 water2Night = new Vector3(43.0f / 255, 128.0f / 255, 175.0f / 255);

    LineRenderer _lineRenderer;
    
    private Material waterBG1;
    private Material waterBG2;

    /// <summary>
    /// Each step moves the colour a tenth of the remaining way toward its goal. After 20 steps of
    /// 0.05 s (about 1 s), roughly 0.9^20 ≈ 12% of the gap is still left, so the colour ends close
    /// to its target rather than on it.
    /// </summary>
    IEnumerator ChangeWaterToNight(bool isNight)
    {
        if (isNight)
        {
            while (true)
            {
                Vector3 tmp1 = water1Normal;
                Vector3 tmp2 = water2Normal;
                for (int i = 0; i < 20; i++)
                {
                    tmp1 = Vector3.Slerp(tmp1, water1Night, 0.1f);
                    tmp2 = Vector3.Slerp(tmp2, water2Night, 0.1f);
                    waterBG1.SetColor("_Color", new Color(tmp1.x, tmp1.y, tmp1.z,0.5f));
                    waterBG2.SetColor("_Color", new Color(tmp2.x, tmp2.y, tmp2.z,0.5f));
                    
                    yield return new WaitForSeconds(0.05f);
                }
                break;
            }
        }
        else
        {
            while (true)
            {
                Vector3 tmp1 = water1Night;
                Vector3 tmp2 = water2Night;
                for(int i = 0; i < 20; i++)
                {
                    tmp1 = Vector3.Slerp(tmp1, water1Normal, 0.1f);
                    tmp2 = Vector3.Slerp(tmp2, water2Normal, 0.1f);
                    waterBG1.SetColor("_Color", new Color(tmp1.x, tmp1.y, tmp1.z,0.5f));
                    waterBG2.SetColor("_Color", new Color(tmp2.x, tmp2.y, tmp2.z,0.5f));
                    yield return new WaitForSeconds(0.05f);
                }
                break;
            }
        }
    }

   
    

    // 单帧绘制整条水面上的绳索
    public void DrawLine()
    {
        // The rope children are placed first and the end anchor goes in the slot right after them.
        Vector3[] ropePos = new Vector3[24];
        for (int i = 0; i < rope.childCount; ++i)
        {
            ropePos[i] = rope.GetChild(i).position;
        }
        ropePos[rope.childCount] = ropeEndPos.position;

        _lineRenderer.SetPositions(ropePos);
    }

    #endregion

    /// <summary>
    /// Drawn in LateUpdate so the line uses the rope positions after this frame's movement.
    /// </summary>
    void LateUpdate()
    {
        DrawLine();
    }

    #region 物体触碰水面之后创建波浪的效果

    void CreateWave()
    {
        // Starts a ripple 14 units ahead (to the right) of the boat.
        waterPlane.ObjectEnteredWater(playerTransform.position + Vector3.right * 14, 3, 10);
    }


    #endregion


    void InitalColor()
    {
        waterBG1.SetColor("_Color", new Color(water1Normal.x, water1Normal.y,water1Normal.z,0.5f));

        waterBG2.SetColor("_Color", new Color(water2Normal.x, water2Normal.y, water2Normal.z,0.5f));
    }

    void EnterBossMode()
    {
        StartCoroutine(ZoomCameraFieldOfView(40f));
        App.MgrAudio.Play("eddy_come_near");
        App.MgrTool.YieldMethod(2.429f, () =>
        {
            App.MgrAudio.Play("eddy", true);
        });
        // The boat is tweened to the boss arena while physics X movement is frozen, and its push
        // force is lowered to 1. The ring moves beside the boat and only starts floating once it
        // is in place.
        playerTransform.DOMove(new Vector3(310.4f, -1.6f, 0), 0.5f);
        playerTransform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX;
        player.exploreForce = 1;
        jiushengquan.DOLocalMove(new Vector3(3.48f, -0.9f, 0), 0.5f).SetEase(Ease.Linear).OnComplete(()=>{
            jiushengquan.GetComponent<Floating>().enabled = true;
        });
    }

    void XunmenglongActive()
    {
        m_xunmenglong.StartAction();
        m_xunmenglong.PlayHujiuAnimator();

        App.MgrTool.YieldMethod(0.7f, () =>
        {
            m_xunmenglong2Th.StartAction();
            m_xunmenglong2Th.PlayHujiuAnimator();
        });
    }

    #region 感兴趣的代码段
    IEnumerator CreateWaves()
    {
        while (true)
        {
            // Spawns a ripple 30 units to a randomly chosen side of the boat every 1.6 to 2.5 s
            // until stopped.
            waterPlane.ObjectEnteredWater(playerTransform.position + Vector3.right * 30 * (UnityEngine.Random.value > 0.5f ? 1 : -1), 4, 70);
            yield return new WaitForSeconds(UnityEngine.Random.Range(1.6f, 2.5f));
        }
    }
    #endregion

    /// <summary>
    /// LookAtEnd pulls the field of view toward 50 over 40 frames during the 4 s wait. From 50, a
    /// wide screen then steps to 75 in 40 fixed updates of 0.625, and other screens step to 90 in
    /// steps of 1. The camera controller is disabled first so it does not fight these moves. The
    /// tap handler is armed 2 s after the zoom.
    /// </summary>
    IEnumerator ZoomCameraFieldOfView(float rate)
    {
        Camera cam = Camera.main;
        cam.GetComponent<CameraController>().enabled = false;
        StartCoroutine(LookAtEnd(40f));
        yield return new WaitForSeconds(4f);
        player.canMove = false;
        cam.transform.DOMove(new Vector3(320.2f, 1, -10), 1);
        if (isWideScreen)
        {
            float interval = (75 - cam.fieldOfView) / rate;
            for (int i = 0; i < rate; i++)
            {
                cam.fieldOfView += interval;
                yield return new WaitForFixedUpdate();
            }
        }
        else
        {
            float interval = (90 - cam.fieldOfView) / rate;
            for (int i = 0; i < rate; i++)
            {
                cam.fieldOfView += interval;
                yield return new WaitForFixedUpdate();
            }
        }
        yield return new WaitForSeconds(2.0f);

        userInput.tapRecognizer.OnGesture += TapRecognizer_Jiushengquan;
        StartCoroutine(ContinueDetectTouch(fingerGuideClick, 5.0f));
    }

    /// <summary>
    /// Spreads the field-of-view change over rate frames, for example from 60 to 50 in 40 steps of
    /// -0.25.
    /// </summary>
    IEnumerator LookAtEnd(float rate)
    {
        Camera cam = Camera.main;
        cam.transform.DOMove(new Vector3(325.0f, -2.59f, -10.0f), 2);
        float interval = (50 - cam.fieldOfView) / rate;
        for (int i = 0; i < rate; i++)
        {
            cam.fieldOfView += interval;
            yield return null;
        }
    }
}
