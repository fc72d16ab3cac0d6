/*
 * Plays the "welcome" sound and schedules loading "title" 4.3 s later; a click before then loads
 * it immediately and destroys the "welcome" audio.
 */
using UnityEngine;

public class StartMovieController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        App.MgrTool.YieldMethod(4.3f, () =>
        {
            App.MgrLevel.Load("title", 0.0f, LoadType.StreamFadeAsync);
        });
        App.MgrAudio.Play("welcome");
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            App.MgrLevel.Load("title", 0.0f, LoadType.StreamFadeAsync);
            App.MgrAudio.DestroyAudio("welcome");
        }
    }
}
