/*
 * Runs a level's intro, the start of play and the ending. Start measures the screen aspect, places
 * and hides cubeWall, turns off horizontal input and waits 6.5 s for StartGame while an intro
 * sound sequence plays; a finger down skips both and calls StartGame at once. StartGame fades the
 * screen and drives the boat forward by writing UserInput factors for 2.5 s before handing control
 * to the player. It also fades out the right button once the player has made enough progress.
 * Subclasses use ContinueDetectTouch for a repeating finger hint and ShowEndMovie to play the
 * ending and load the title scene.
 */
using UnityEngine;
using DG.Tweening;

public class BaseSceneManager : MonoBehaviour
{
    public Transform playerTransform;
    public int sceneNumber; //判断开始的音效
    public int expSceneNumber;  //判断fabric事件
    protected float time;


    public Sprite collectionFXSprite;
    
    protected UserInput userInput;
    public Transform end;
    public Transform start;
    public Transform cubeWall;
    protected bool isWideScreen; //20=17/12 infinite 16=16/9 18=18/9
    public SpriteRenderer rightBtn;
    public WaterTester m_water;

    private float startPosX;
    protected bool canShowGuideFlag = true;
    protected bool canShowGuide = true;
    private bool isLoadingTitle;
    
    protected void Start()
    {
        userInput = transform.GetComponent<UserInput>();
        startPosX = playerTransform.position.x;

        float currentBound = (float)Screen.width / Screen.height;
        // Example: 16:9 gives about 1.78, so isWideScreen is true, while 4:3 gives 1.33, so it is
        // false.
        isWideScreen = currentBound >= 1.7f ? true : false;

        // The wall moves left by (aspect - 1.33333) * 6.25, which is no shift at 4:3 and about
        // 2.78 at 16:9.
        cubeWall.localPosition = new Vector3(cubeWall.localPosition.x - (currentBound - 1.33333f) * 6.25f, 0, 0);

        cubeWall.gameObject.SetActive(false);
        userInput.getHorizontalInput = false;

        userInput.fingerDown.OnFingerDown += OnFingerDown_StartMovie;
       
        // Both the delay and the coroutine are started by name, so OnFingerDown_StartMovie can
        // cancel them with CancelInvoke and StopCoroutine using the same names.
        Invoke("StartGame", 6.5f);
        StartCoroutine("PlaySounds");
    }

    System.Collections.IEnumerator PlaySounds()
    {
        App.MgrAudio.Play("background_command", false, 1, 1);
        App.MgrAudio.Play("alarm", false, 1, 1);
        yield return new WaitForSeconds(0.45f);

        App.MgrAudio.Play("footstep_3", false, 1, 1);
        yield return new WaitForSeconds(0.4f);

        App.MgrAudio.Play("footstep_3", false, 1, 1);
        yield return new WaitForSeconds(0.4f);

        App.MgrAudio.Play("footstep_3", false, 1, 1);
        yield return new WaitForSeconds(0.4f);

        App.MgrAudio.Play("button_red", false, 1, 1);
        yield return new WaitForSeconds(0.3f);

        App.MgrAudio.Play("button_red", false, 1, 1);
        yield return new WaitForSeconds(0.3f);

        App.MgrAudio.Play("ui", false, 1, 1);
        yield return new WaitForSeconds(1.0f);

        App.MgrAudio.Play("baby_dino_radio"+ sceneNumber, false, 1f, 1);
        yield return new WaitForSeconds(1.3f);

        //stay tuned for instructions. Then say
        App.MgrAudio.Play("player_dino", false, 1, 1);
    }

    //点击屏幕直接开始
    void OnFingerDown_StartMovie(FingerDownEvent eventData)
    {
        CancelInvoke("StartGame");
        StopCoroutine("PlaySounds");
        // Sounds that PlaySounds has already started are destroyed so they do not play over the
        // game.
        App.MgrAudio.DestroyAudio("background_command", 0, false);
        App.MgrAudio.DestroyAudio("alarm", 0, false);
        App.MgrAudio.DestroyAudio("footstep_3", 0, false);
        App.MgrAudio.DestroyAudio("button_red", 0, false);
        App.MgrAudio.DestroyAudio("ui", 0, false);
        App.MgrAudio.DestroyAudio("baby_dino_radio"+sceneNumber, 0, false);
        App.MgrAudio.DestroyAudio("player_dino", 0, false);

        StartGame();
    }

    void StartGame()
    {
        //播放背景音乐
        m_water.canMakeSounds = true;

        App.MgrAudio.Play("background", true, 1, 1);

        // Unsubscribing stops a later finger down from calling StartGame a second time.
        userInput.fingerDown.OnFingerDown -= OnFingerDown_StartMovie;

        FadeScene.Fade.Init(0, 0.3f);
        App.MgrTool.YieldMethod(1, () =>
        {
            start.gameObject.SetActive(false);
            FadeScene.Fade.Init(1, -0.3f);


            App.MgrTool.YieldMethod(0.5f, () =>
           {
               rightBtn.DOColor(new Color(1, 1, 1, 1), 0.5f);

               StartCoroutine(DetectPlayerRightMove());
           });
        });

        // startPosX was read before this shift, so DetectPlayerRightMove waits until the player is
        // 35 units to the right of the new position.
        playerTransform.position = playerTransform.position + Vector3.left * 20;

        // BoatKeepMove sets horizontalFactor to 1 and clampFactor to 4 on every frame, so the boat
        // runs right at full tilt until the 2.5 s callback stops it and turns on player input.
        StartCoroutine("BoatKeepMove");

        GetComponent<MgrExp>().enabled = true;

        App.MgrTool.YieldMethod(2.5f, () =>
         {
             StopCoroutine("BoatKeepMove");
             cubeWall.gameObject.SetActive(true);
             userInput.getHorizontalInput = true;
         });
    }

    System.Collections.IEnumerator BoatKeepMove()
    {
        while(true)
        {
            UserInput.horizontalFactor = 1;
            UserInput.clampFactor = 4;
            yield return null;
        }
    }

    System.Collections.IEnumerator DetectPlayerRightMove()
    {
        while(playerTransform.position.x - startPosX < 15)
        {
            // The position is checked every 0.1 s and not every frame.
            yield return new WaitForSeconds(0.1f);
        }
        //右侧按键渐变消失
        rightBtn.DOColor(new Color(1, 1, 1, 0), 1.5f);
    }

    protected System.Collections.IEnumerator ContinueDetectTouch(GameObject fingerGuide, float hintInterval = 5)
    {
        // Each 0.1 s step adds to the shared time field, so with the default hintInterval of 5,
        // canShowGuide turns back on after 50 steps unless time is reset. The guide object follows
        // canShowGuide until canShowGuideFlag turns false; then it is hidden and all three fields
        // are reset for the next call.
        while (canShowGuideFlag)
        {
            if (canShowGuide && fingerGuide.activeInHierarchy == false)
            {
                fingerGuide.SetActive(true);
            }
            else if (!canShowGuide && fingerGuide.activeInHierarchy == true)
            {
                fingerGuide.SetActive(false);
            }

            time += 0.1f;

            if (time > hintInterval)
            {
                canShowGuide = true;
            }

            yield return new WaitForSeconds(0.1f);
        }

        if (fingerGuide.activeInHierarchy)
        {
            fingerGuide.SetActive(false);
        }

        time = 0;
        canShowGuideFlag = true;
        canShowGuide = true;
    }

    //收集到道具后产生收集特效图片反馈动画
    public void CreateTouchedFX(Vector3 pos)
    {
        GameObject fx = new GameObject("FX");

        fx.transform.localScale = Vector3.zero;
        fx.transform.position = pos;
        fx.AddComponent<SpriteRenderer>().sprite = collectionFXSprite;
        fx.GetComponent<SpriteRenderer>().sortingOrder = 130;

        fx.GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 0), 0.5f);

        fx.transform.DOScale(0.6f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            Destroy(fx);
        });
    }

    public void ShowEndMovie()
    {
        StartCoroutine("IE_ShowEndMovie");
    }

    System.Collections.IEnumerator IE_ShowEndMovie()
    {
        // Timeline from the call: yeah plays at 1.5 s, when the overlay starts darkening and the
        // second child starts growing to 50 times its size. Its Animator resumes at 2.5 s, taps
        // are accepted from 3.5 s, hehehe plays at 4 s, and the title loads by itself at 5.5 s.
        yield return new WaitForSeconds(1.5f);
        App.MgrAudio.Play("yeah");

        App.MgrTool.YieldMethod(2.5f, () =>
        {
            App.MgrAudio.Play("hehehe");
        });

        end.gameObject.SetActive(true);
        end.GetChild(0).GetComponent<SpriteRenderer>().DOColor(new Color(27 / 255f, 27 / 255f, 27 / 255f, 176 / 255f), 1);
        end.GetChild(1).DOScale(Vector3.one * 50, 1.5f);
        // Speed 0 holds the animation still while the scale tween starts.
        end.GetChild(1).GetComponent<Animator>().speed = 0;

        App.MgrTool.YieldMethod(1f, () =>
        {
            end.GetChild(1).GetComponent<Animator>().speed = 1;

        });

        App.MgrTool.YieldMethod(2f, () =>
        {
            userInput.fingerDown.OnFingerDown += OnFingerDown_End;
        });

        App.MgrTool.YieldMethod(4f, () =>
        {
            // A tap has already loaded the title.
            if (isLoadingTitle) return;
            isLoadingTitle = true;
            userInput.fingerDown.OnFingerDown -= OnFingerDown_End;
            FireBaseAnalytic.LogEvent("End_Exp" + expSceneNumber);
            App.MgrLevel.Load("title", 0.3f, LoadType.LoadingCacheStreamFadeAsync);
        });
    }

    void OnFingerDown_End(FingerDownEvent eventData)
    {
        // One tap loads the title; the load at 4 s and later taps are left out.
        isLoadingTitle = true;
        userInput.fingerDown.OnFingerDown -= OnFingerDown_End;
        FireBaseAnalytic.LogEvent("End_Exp" + expSceneNumber);
        App.MgrLevel.Load("title", 0.3f, LoadType.LoadingCacheStreamFadeAsync);
        App.MgrAudio.DestroyAudio("yeah", 0.5f, false);
        App.MgrAudio.DestroyAudio("hehehe", 0.5f, false);
    }
}
