using UnityEngine;

/// <summary>
/// The water surface of a level. Bodies that fall into it splash, with a sound once
/// canMakeSounds is on; while createWater is on the surface keeps rolling waves, and a big wave
/// raises them while canMakeBigWave and isMakingWave are both on.
/// </summary>
public class WaterTester : MonoBehaviour
{
    public bool canMakeSounds;
    public bool makeMoveWave = true;
    public bool needDetectWave;
    public bool createWater;
    public bool canMakeBigWave;
    public bool isMakingWave;

    /// <summary>Height of the rolling waves above the still surface.</summary>
    public float waveHeight;
    private float radian;

    void Update()
    {
        float amplitude = 0f;
        if (createWater)
            amplitude = canMakeBigWave && isMakingWave ? 1.5f : 0.5f;
        else if (makeMoveWave)
            amplitude = 0.1f;
        radian += Time.deltaTime * 2f;
        waveHeight = Mathf.Sin(radian) * amplitude;
    }

    /// <summary>The y of the water surface.</summary>
    public float SurfaceY
    {
        get { return transform.position.y + waveHeight; }
    }

    void OnTriggerEnter(Collider other)
    {
        Rigidbody body = other.attachedRigidbody;
        if (body != null && body.velocity.y < -1f)
            ObjectEnteredWater(other.transform.position, 1f, Mathf.Abs(body.velocity.y));
    }

    /// <summary>
    /// A splash of the given width and force at position, with its sound unless makeSound is off.
    /// </summary>
    public void ObjectEnteredWater(Vector3 position, float width, float force, bool makeSound = true)
    {
        if (makeSound && canMakeSounds)
            App.MgrAudio.MultPlay("water_splash");
    }
}
