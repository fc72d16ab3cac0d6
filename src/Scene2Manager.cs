/*
 * Scripts scene 2. Awake subscribes delegates to the scene's TriggerControllers for flying-fish
 * groups, turtles, rail sorting and the boss fight. Update switches the boat between water and
 * rail handling while canOnTheRailway holds. Flying-fish triggers only act after their reset
 * trigger was passed, and at most once per 10 s. The boss trigger runs EnterBossMode once, which
 * freezes the boat, reframes the camera and four seconds later hands input to water spraying.
 * DetectFire waits until fires has no children, then unhooks input and calls ShowEndMovie.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// 场景2管理脚本
/// </summary>
public class Scene2Manager : BaseSceneManager
{
    /// <summary>
    /// 飞鱼Animation数组
    /// </summary>
    public FeiyuAnimation[] ani_feiyu;
    /// <summary>
    /// 飞鱼Animation数组
    /// </summary>
    public FeiyuAnimation[] ani_feiyu2;
    /// <summary>
    /// 飞鱼Animation数组
    /// </summary>
    public FeiyuAnimation[] ani_feiyu3;
    public Transform bossTransform;

    /// <summary>
    /// 到达该位置，飞鱼开始运动
    /// </summary>
    [Tooltip("到达该位置，飞鱼开始运动")]
    public TriggerController feiyuTri1;
    /// <summary>
    /// Starts false and only feiyuResetTri1 sets it, so entering feiyuTri1 does nothing until the
    /// reset trigger has been passed.
    /// </summary>
    private bool feiyu1CanAct;
    /// <summary>
    /// 到达该位置，飞鱼开始运动
    /// </summary>
    [Tooltip("到达该位置，飞鱼开始运动")]
    public TriggerController feiyuTri2;
    private bool feiyu2CanAct;
    /// <summary>
    /// 到达该位置，飞鱼开始运动
    /// </summary>
    [Tooltip("到达该位置，飞鱼开始运动")]
    public TriggerController feiyuResetTri1;
    /// <summary>
    /// 到达该位置，飞鱼开始运动
    /// </summary>
    [Tooltip("到达该位置，飞鱼开始运动")]
    public TriggerController feiyuResetTri2;

    /// <summary>
    /// 海龟
    /// </summary>
    [Tooltip("海龟")]
    public BaseAnimalAnimation[] haigui;

    /// <summary>
    /// 到达该位置，海龟开始运动
    /// </summary>
    [Tooltip("到达该位置，海龟开始运动")]
    public TriggerController haiguiTri;

    /// <summary>
    /// 铁轨开始和结束为止
    /// </summary>
    [Tooltip("铁轨开始和结束为止")]
    public Transform[] RailwayPos;
    /// <summary>
    /// 到达此位置，将第一段导轨较少层级
    /// </summary>
    [Tooltip("到达此位置，将第一段导轨较少层级")]
    public TriggerController railwayTri;
    /// <summary>
    /// 第一段铁轨
    /// </summary>
    [Tooltip("第一段铁轨")]
    public MeshRenderer railwayMR;
    /// <summary>
    /// 到达该位置，第二条飞鱼飞上船
    /// </summary>
    [Tooltip("到达该位置，第二条飞鱼飞上船")]
    public TriggerController feiyu2Tri;
    /// <summary>
    /// 到达该位置，开始Boss画面
    /// </summary>
    [Tooltip("到达该位置，开始Boss画面")]
    public TriggerController bossTri;

    public TriggerController m_railwayStart;
    public TriggerController m_railwayEnd;
    public Ferr2DT_PathTerrain[] m_railwayFerr;
    /// <summary>
    /// 火
    /// </summary>
    [Tooltip("火")]
    public GameObject fires;

    public GameObject fingerGuide;

    public MeshRenderer liquidWater;

    public LPParticleSpawner spawner3;

    bool onRailway = false;

    bool isBossActed = false;

    /// <summary>
    /// Starting at −10 lets the first check pass: Time.time − (−10) exceeds 10 for any Time.time
    /// above 0.
    /// </summary>
    float feiyu1Time = -10;

    float feiyu2Time = -10; 

    // 是否可以上铁路
    bool canOnTheRailway = false;

    Scene2Boat player;

    void Awake()
    {
        // 81 matches the order set at railway start; EnterBossMode raises it to 95, and the
        // railway end drops it to 60.
        if (liquidWater)
            liquidWater.sortingOrder = 81;
        

        // Spawning stops one second in and only restarts when the boss trigger is entered.
        App.MgrTool.YieldMethod(1f, delegate ()
        {
            spawner3.StopSpawning();
        });


        // playerTransform comes from the base class and must carry a Scene2Boat; UserInput must
        // sit on this GameObject.
        player = playerTransform.GetComponent<Scene2Boat>();
        userInput = GetComponent<UserInput>();

        // Example: after passing feiyuResetTri1, entering feiyuTri1 at 20 s shows and starts every
        // fish in ani_feiyu, puts a fish on the boat and makes the player happy after 1 s; another
        // entry before 30 s is ignored even after a new reset.
        feiyuTri1.onTriggerEnter += delegate ()
        {
            if (feiyu1CanAct)
            {
                if (Time.time - feiyu1Time > 10f)
                {
                    App.MgrTool.YieldMethod(1.0f, delegate ()
                    {
                        PlayerStatus._instance.PlayKaixinAnimator();
                    });
                    foreach (var item in ani_feiyu)
                    {
                        item.gameObject.SetActive(true);
                        item.StartAnimation();
                    }
                    player.SetFeiyuStatus(0);
                    feiyu1Time = Time.time;
                }
            }
            // Cleared even when the cooldown blocked the run, so the reset trigger must be crossed
            // again.
            feiyu1CanAct = false;
        };
        feiyuTri2.onTriggerEnter += delegate ()
        {
            if (feiyu2CanAct)
            {
                if (Time.time - feiyu2Time > 10f)
                {
                    App.MgrTool.YieldMethod(1.0f, delegate ()
                    {
                        PlayerStatus._instance.PlayKaixinAnimator();
                    });
                    foreach (var item in ani_feiyu2)
                    {
                        item.gameObject.SetActive(true);
                        item.StartAnimation();
                    }
                    // The third group follows the second by 0.75 s.
                    App.MgrTool.YieldMethod(0.75f, delegate ()
                    {
                        foreach (var item in ani_feiyu3)
                        {
                            item.gameObject.SetActive(true);
                            item.StartAnimation();
                        }
                    });
                    feiyu2Time = Time.time;
                }
            }
           
            feiyu2CanAct = false;

        };
        feiyuResetTri1.onTriggerEnter += delegate ()
        {
            feiyu1CanAct = true;
        };
        feiyuResetTri2.onTriggerEnter += delegate ()
        {
            feiyu2CanAct = true;
        };

        // Type 1 sends the boat's fish away.
        feiyu2Tri.onTriggerEnter += delegate () { player.SetFeiyuStatus(1); };

        haiguiTri.onTriggerEnter += delegate ()
        {
            foreach (var item in haigui)
            {
                item.StartAnimation();
            }
        };

        // Each entry starts another 30-frame push coroutine.
        railwayTri.onTriggerEnter += delegate () { StartCoroutine(BoatMoveToSecondRailway()); };

        bossTri.onTriggerEnter += delegate ()
        {
            // Steering input is turned off on every entry and is not restored in this class.
            userInput.getHorizontalInput = false;

            // The fires are watched from the first entry only, so the end runs once.
            bool bossStarted = isBossActed;
            // isBossActed must be read before this call, because EnterBossMode sets it; only its
            // sorting change repeats on later entries.
            EnterBossMode();
            if (!bossStarted)
                StartCoroutine(DetectFire());

            // The spawner is restarted on every entry.
            spawner3.StartSpawning();
        };

        m_railwayStart.onTriggerEnter += delegate ()
        {
            // canOnTheRailway alternates between the start and end triggers, so a repeated entry
            // of the same trigger does nothing.
            if (!canOnTheRailway)
            {
                canOnTheRailway = true;
                SetTheRailwayCollider(true);
                liquidWater.sortingOrder = 81;
            }
        };
        m_railwayEnd.onTriggerEnter += delegate ()
        {
            if (canOnTheRailway)
            {
                canOnTheRailway = false;
                SetTheRailwayCollider(false);
                liquidWater.sortingOrder = 60;
            }
        };
    }
    void Update()
    {
        // Rail tracking only runs between the railway start and end triggers.
        if (!canOnTheRailway)
            return;

        // 判定是否在轨道上
        if (playerTransform.position.x > RailwayPos[0].position.x &&       // 左侧
            playerTransform.position.x < RailwayPos[1].position.x && !onRailway)      // 右侧
        {
            // Inside the strict bounds RailwayPos[0] to RailwayPos[1], rail handling applies: more
            // acceleration, lower top speed, no automatic levelling, no explore force and no wave
            // spray. onRailway makes this branch run once per crossing.
            player.acceleration = 1.5f ;
            player.moveSpeed = 7.8f;
            player.autoFixBoatRotate = false;
            player.exploreForce = 0;
            player.SetWaveFX(false);

            onRailway = true;

            // The camera tweens to y 1.4 over 1.5 s with absoluteY set; on exit, absoluteY is only
            // cleared when the return tween completes.
            Camera.main.GetComponent<CameraController>().absoluteY = true;
            Camera.main.transform.DOMoveY(1.4f, 1.5f);

            // The looping waterfall starts 0.967 s after the intro clip; on exit, the same delay
            // comes before the outro.
            App.MgrAudio.Play("waterfall_in");

            App.MgrTool.YieldMethod(0.967f, delegate ()
            {
                App.MgrAudio.Play("waterfall", true);
            });
        }
        else if ((playerTransform.position.x < RailwayPos[0].position.x ||       // 左侧
            playerTransform.position.x > RailwayPos[1].position.x) && onRailway)      // 右侧
        {
            // 添加油门速度变化
            App.MgrTool.YieldMethod(1.0f, delegate ()
            {
                player.acceleration = 0.6f;
            });
            
            // Top speed returns to 8 at once, acceleration to 0.6 a second later, and
            // SetBoatOnWater clears onSky after 0.5 s.
            player.moveSpeed = 8f;
            Invoke("SetBoatOnWater", 0.5f);
            player.MakeBoatHorizontal();
            player.exploreForce = 3f;
            // Zeroes the static throttle that Scene2Boat reads each physics step.
            UserInput.horizontalFactor = 0f;
            player.SetWaveFX(true);

            onRailway = false;

            Camera.main.transform.DOMoveY(-1f, 1.5f).OnComplete(delegate ()
            {
                Camera.main.GetComponent<CameraController>().absoluteY = false;
            });

            App.MgrTool.YieldMethod(0.967f, delegate ()
            {
                App.MgrAudio.DestroyAudio("waterfall");
                App.MgrAudio.Play("waterfall_out");
            });
        }
    }

    /// <summary>
    /// Enabled means colliders on and order 90, above the water's 81; disabled means colliders off
    /// and order 61, just above the water's 60.
    /// </summary>
    void SetTheRailwayCollider(bool isCollider)
    {
        if (isCollider)
        {
            for (int i = 0; i < m_railwayFerr.Length; i++)
            {
                m_railwayFerr[i].GetComponent<MeshCollider>().enabled = true;
                m_railwayFerr[i].GetComponent<MeshRenderer>().sortingOrder = 90;
            }
        }
        else
        {
            for (int i = 0; i < m_railwayFerr.Length; i++)
            {
                m_railwayFerr[i].GetComponent<MeshCollider>().enabled = false;
                m_railwayFerr[i].GetComponent<MeshRenderer>().sortingOrder = 61;
            }
        }
    }
    
    /// <summary>
    /// Logs the name of the object hit by a drag's raycast.
    /// </summary>
    void OnTouchDrag(DragGesture e)
    {
        ScreenRaycastData tapRaycastData = e.Raycast;
        Debug.Log(tapRaycastData.Hit3D.transform.gameObject.name);
    }

    void SetBoatOnWater()
    {
        player.onSky = false;
    }

    /// <summary>
    /// Only the sorting change repeats; isBossActed lets the remaining steps run once.
    /// </summary>
    void EnterBossMode()
    {
        if (liquidWater)
            liquidWater.sortingOrder = 95;

        if (isBossActed)
            return;
        isBossActed = true;

        App.MgrAudio.Play("fire_in");

        // The looping fire sound starts 0.787 s after the intro clip.
        App.MgrTool.YieldMethod(0.787f, delegate ()
        {
            App.MgrAudio.Play("fire", true);
        });

        // 摄像机移动到精灵前方
        var camera = Camera.main;

        // 关闭摄像机跟随
        camera.GetComponent<CameraController>().enabled = false;

        // 镜头拉远
        StartCoroutine(ZoomCameraFieldOfView(40));

        // 船体移动到敌人前方
        playerTransform.DOMove(new Vector3(124.35f, -3f, 0f), 0.5f);

        // 禁止船体运动
        playerTransform.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX;

        // 取消浪花特效
        player.SetWaveFX(false);
        //推出力 = ？
        player.exploreForce = 1;

        FujielongStatus._instance.PlayHujiuAnimator();

        // 设置Boss时间管理下海面(海面揭开,变为岩浆)
        liquidWater.material.SetFloat("_botmcut", 0.374f);

        // 4秒后开始Boss关游戏
        Invoke("StartBossMission", 4);
    }

    /// <summary>
    /// Invoked 4 s after EnterBossMode, when ZoomCameraFieldOfView also begins its main zoom;
    /// DetectFire removes the handlers subscribed here.
    /// </summary>
    private void StartBossMission()
    {
        userInput.fingerDown.OnFingerDown += OnFingerDown_SpawnWater;
        userInput.dragRecognizer.OnGesture += OnGesture_SpawnWater;

        // 船体可以射击
        player.SetBoatCanSpawnWater(true);

        App.MgrTool.YieldMethod(1f, delegate ()
        {
            // The finger-guide check starts one second after input is hooked.
            StartCoroutine(ContinueDetectTouch(fingerGuide, 5f));
        });

        // 怪物开始吐火
        FujielongStatus._instance.PlayHuxiAnimator();
    }

    /// <summary>
    /// Any drag hides the guide and resets the inherited time counter.
    /// </summary>
    private void OnGesture_SpawnWater(DragGesture gesture)
    {
        // 用户操作,引导手指图片消失
        canShowGuide = false;
        time = 0;
    }

    /// <summary>
    /// A finger-down has the same effect as a drag.
    /// </summary>
    private void OnFingerDown_SpawnWater(FingerDownEvent eventData)
    {
        // 用户操作,引导手指图片消失
        canShowGuide = false;
        time = 0;
    }

    /// <summary>
    /// LookAtEnd runs alongside, moving the camera to (135, −1) over 2 s and then stepping the
    /// field of view to 50 over 40 frames.
    /// </summary>
    private IEnumerator ZoomCameraFieldOfView(float rate)
    {
        StartCoroutine(LookAtEnd(40));
        yield return new WaitForSeconds(4);

        var cam = Camera.main;
        var cam2 = cam.transform.GetChild(0).GetComponent<Camera>();
        cam.transform.DOMove(new Vector3(130,1,-10), 1f);
        cam2.transform.DOMove(new Vector3(130, 1, -10), 1f);
        // After 4 s both cameras move to (130, 1), and the field of view steps to 75 on wide
        // screens or 90 otherwise over rate fixed steps. The child camera copies each value; from
        // 50 with rate 40 on a narrow screen, each step adds 1.
        if (isWideScreen)
        {
            liquidWater.transform.localScale = new Vector3(80f, 38f, 1f);

            float interval = (75 - cam.fieldOfView) / rate;
            for (int i = 0; i < rate; ++i)
            {
                cam.fieldOfView += interval;
                cam2.fieldOfView = cam.fieldOfView;
                yield return new WaitForFixedUpdate();
            }
        }
        else
        {
            liquidWater.transform.localScale = new Vector3(100f, 50f, 1f);

            float interval = (90 - cam.fieldOfView) / rate;
            for (int i = 0; i < rate; ++i)
            {
                cam.fieldOfView += interval;
                cam2.fieldOfView = cam.fieldOfView;
                yield return new WaitForFixedUpdate();
            }
        }
    }

    private IEnumerator LookAtEnd(float rate)
    {
        var cam = Camera.main;
        cam.transform.DOMove(new Vector3(135, -1, -10), 2f);

        yield return new WaitForSeconds(2);
        float interval = (50 - cam.fieldOfView) / rate;
        for (int i = 0; i < rate; ++i)
        {
            cam.fieldOfView += interval;
            yield return null;
        }
    }

    /// <summary>
    /// Polls every 0.5 s until fires has no children; an empty fires object ends the fight at once.
    /// </summary>
    private IEnumerator DetectFire()
    {
        while (fires.transform.childCount > 0)
        {
            yield return new WaitForSeconds(0.5f);
        }

        App.MgrAudio.DestroyAudio("fire");
        App.MgrAudio.Play("fire_out");
        App.MgrAudio.DestroyAudio("spray_water_start");
        App.MgrAudio.DestroyAudio("spray_water");
        App.MgrAudio.Play("spray_water_stop");

        FujielongStatus._instance.PlayGanxieAnimator();

        // Hides the guide and removes the handlers from StartBossMission before spraying stops.
        canShowGuideFlag = false;
        userInput.fingerDown.OnFingerDown -= OnFingerDown_SpawnWater;
        userInput.dragRecognizer.OnGesture -= OnGesture_SpawnWater;

        player.SetBoatCanSpawnWater(false);
        // ShowEndMovie comes 2 s after the thanks animation starts.
        yield return new WaitForSeconds(2.0f);

        ShowEndMovie();
    }

    /// <summary>
    ///  切换铁轨图层,第二段铁轨需要在底层
    /// </summary>
    /// <returns></returns>
    IEnumerator BoatMoveToSecondRailway()
    {
        // For 30 frames the boat gets a unit force along its right axis while the throttle is held
        // at 0.
        for (int i = 0; i < 30; i++)
        {
            playerTransform.GetComponent<Rigidbody>().AddForce(playerTransform.right);
            UserInput.horizontalFactor = 0;
            yield return null;
        }



        // A further second passes before the first rail is moved behind the water.
        yield return new WaitForSeconds(1.0f);
        ChangeRailwaySortingOrder();
    }

    /// <summary>
    /// 更改第二段铁轨的Order
    /// </summary>
    void ChangeRailwaySortingOrder()
    {
        // 更改排序Tag
        railwayMR.sortingOrder = 79;

        // 更改铁轨子节点Layer
        string layerName = "Water";

        // Order 79 draws the first rail under water at 81. GetComponentsInChildren includes
        // railwayMR's own transform, so it and every descendant move to the "Water" layer.
        Transform[] pointList = railwayMR.GetComponentsInChildren<Transform>();
        for (int i = 0; i < pointList.Length; i++)
        {
            pointList[i].gameObject.layer = LayerMask.NameToLayer(layerName);
        }
    }
}
