/*
 * Drives a character Animator from elapsed time and mouse input: an idle trigger after a long
 * stretch without touch, random small actions at intervals, and a "Kaiche" flag while the button
 * is held with horizontal input. Four timers grow every frame and are reset by the action they
 * gate; the public Play methods add cooldown-limited reactions with sounds.
 */
using UnityEngine;

public class PlayerStatus : MonoBehaviour
{
    public static PlayerStatus _instance;
    protected Animator player;

    protected float time;
    [Tooltip("长时间待机时间")]
    public float longActInterval = 10;
    protected float longTimeNoTouch;

    [Range(0, 1)]
    [Tooltip("眨眼和抬头之间的比例")]
    public float rateOfZhayanAndTaitou = 0.7f;
    [Tooltip("是否有待机状态（睡觉）")]
    public bool detectTouch=true;

    [Tooltip("小互动检测时间")]
    public float actInterval = 4f;

    protected float kaixinTime;
    protected float shengqiTime;

    // Use this for initialization
    void Start()
    {
        // Set in Start, so the last instance to start is the one held.
        _instance = this;
        player = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        longTimeNoTouch += Time.deltaTime;
        kaixinTime += Time.deltaTime;
        shengqiTime += Time.deltaTime;
        //长时间待机检测
        if (Input.GetMouseButtonDown(0)&& detectTouch)
        {
            longTimeNoTouch = 0;
        }
        // With the default 10 s, ten seconds with no press fires "Daiji"; returning skips the
        // small-action checks this frame. While the button is held, the reset below keeps this
        // from being reached.
        if (longTimeNoTouch > longActInterval&& detectTouch)
        {
            player.SetTrigger("Daiji");
            longTimeNoTouch = 0;
            return;
        }
        if (Input.GetMouseButton(0)&& detectTouch)
        {
            longTimeNoTouch = 0;
        }
        //小动作检测
        if (!Input.GetMouseButton(0))
        {
            if (player.GetBool("Kaiche"))
                player.SetBool("Kaiche", false);
            // Every actInterval seconds (4 by default) one action fires: "Zhayan" with probability
            // rateOfZhayanAndTaitou (0.7), otherwise "Taitou".
            if (time > actInterval)
            {
                if (Random.value < rateOfZhayanAndTaitou)
                {
                    player.SetTrigger("Zhayan");
                    time = 0;
                }
                else
                {
                    player.SetTrigger("Taitou");
                    time = 0;
                }
            }
        }
        else
        {
            // Held with horizontal input beyond 0.05 either way sets "Kaiche"; each interval
            // "Zhayan" fires only half the time, but the timer resets regardless.
            if (Mathf.Abs(UserInput.horizontalFactor) > 0.05f)
            {
                if (!player.GetBool("Kaiche"))
                    player.SetBool("Kaiche", true);
                if (time > actInterval)
                {
                    if (Random.value > 0.5f)
                    {
                        player.SetTrigger("Zhayan");
                    }
                    time = 0;
                }
            }
            else if (player.GetBool("Kaiche"))
                player.SetBool("Kaiche", false);
        }
    }

    public void PlayKaixin2Animator()
    {
        // Calls within 2.167 s of the last "Kaixin" do nothing.
        if (kaixinTime > 2.167f)
        {
            player.SetTrigger("Kaixin");
            kaixinTime = 0;
            App.MgrTool.YieldMethod(0.8f, () =>
            {
                App.MgrAudio.Play("heng");
            });
        }
    }

    public void PlayKaixinAnimator()
    {
        if (kaixinTime > 2.167f)
        {
            player.SetTrigger("Kaixin");
            kaixinTime = 0;
            // Integer Random.Range excludes the upper bound, so num is 1, 2 or 3; the first two
            // sounds start after 0.5 s, the third at once.
            var num = Random.Range(1, 4);
            if (num == 1)
            {
                App.MgrTool.YieldMethod(0.5f, () =>
                {
                    App.MgrAudio.Play("dino_player_1");
                });
            }
            else if (num == 2)
            {
                App.MgrTool.YieldMethod(0.5f, () =>
                {
                    App.MgrAudio.Play("dino_player_2");
                });
            }
            else if(num==3)
            {
                App.MgrAudio.Play("dino_player_3");
            }
        }
    }

    public void PlayShengqiAnimator()
    {
        if (shengqiTime > 2)
        {
            shengqiTime = 0;
            player.SetTrigger("Shengqi");
            App.MgrAudio.MultPlay("amazing");
        }
    }
}
