using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum LoadType
{
    LoadingCacheStreamFadeAsync,
    StreamFadeAsync
}

/// <summary>
/// Loads scenes behind the full-screen fade.
/// </summary>
public class MgrLevel : MonoBehaviour
{
    /// <summary>
    /// Fades out over fadeTime, loads the scene, and fades back in; a fade time of 0 loads at
    /// once. Both load types load asynchronously here.
    /// </summary>
    public void Load(string sceneName, float fadeTime, LoadType loadType)
    {
        StartCoroutine(IE_Load(sceneName, fadeTime));
    }

    private IEnumerator IE_Load(string sceneName, float fadeTime)
    {
        if (fadeTime > 0)
        {
            FadeScene.Fade.Init(0, fadeTime);
            yield return new WaitForSeconds(fadeTime);
        }
        yield return SceneManager.LoadSceneAsync(sceneName);
        if (fadeTime > 0)
            FadeScene.Fade.Init(1, -fadeTime);
    }
}
