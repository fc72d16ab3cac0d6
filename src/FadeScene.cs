using UnityEngine;

/// <summary>
/// The full-screen cover used for fades, kept across scene loads.
/// </summary>
public class FadeScene : MonoBehaviour
{
    private static FadeScene m_Fade;

    /// <summary>The cover's opacity: 0 clear, 1 covered.</summary>
    public float alpha;
    private float target;
    private float speed;

    public static FadeScene Fade
    {
        get
        {
            if (!m_Fade)
            {
                GameObject obj = new GameObject("FadeScene");
                DontDestroyOnLoad(obj);
                m_Fade = obj.AddComponent<FadeScene>();
            }
            return m_Fade;
        }
    }

    /// <summary>
    /// Starts the cover at startAlpha and takes it to 1 over time seconds, or to 0 when time is
    /// negative.
    /// </summary>
    public void Init(float startAlpha, float time)
    {
        alpha = startAlpha;
        target = time < 0 ? 0f : 1f;
        speed = time == 0 ? float.PositiveInfinity : 1f / Mathf.Abs(time);
    }

    void Update()
    {
        alpha = Mathf.MoveTowards(alpha, target, speed * Time.deltaTime);
    }
}
