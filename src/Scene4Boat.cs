/*
 * Runs a player-driven boat: the propeller animation follows input and speed every frame, while
 * each physics step pushes the boat, sets particle emission rates and swaps engine sounds. Its
 * particle and sound rules run in one fixed order, so a later check overrides an earlier one, and
 * all of them read the inherited state flags canMove, enterWater and accelerationDirection.
 */
using UnityEngine;

/// <summary>
/// Sc4在10a关卡中遇到的船被翻转后的船
/// </summary>
public class Scene4Boat : BaseBoatController
{
    public Animator luoxuanjiang;
    public ParticleSystem waveFX2;

    [HideInInspector]
    public int particleEmissionAmount = 40;

    void Update()
    {
        // Propeller speed is input magnitude plus |Speed|/7, clamped to [0,1], and drops to 0 at
        // 0.1 or less; e.g. input 0.5 with Speed 3.5 gives 1, while input 0 with Speed 0.7 gives
        // 0.1 and stops the blades.
        if ((Mathf.Abs(UserInput.horizontalFactor) + Mathf.Abs(Speed) / 7f) > 0.1f)
        {
            luoxuanjiang.speed = Mathf.Clamp(Mathf.Abs(UserInput.horizontalFactor) + Mathf.Abs(Speed) / 7f, 0f, 1f);
        }
        else
        {
            luoxuanjiang.speed = 0f;
        }
    }

    // Applies torque to the boat based on user input, and adjusts engine wave emission rate.
    protected void FixedUpdate()
    {
        // Force is added at the engine point along transform.right only below moveSpeed on x, so
        // input tops the boat out at that speed instead of accelerating it forever.
        if (Mathf.Abs(iv.velocity.x) < moveSpeed && canMove)
        {
            iv.AddForceAtPosition(transform.right * UserInput.horizontalFactor * acceleration, enginePos.position);
        }

        // The emission property is fetched from the emission module type, so each particle system
        // may be unassigned, as the null checks below allow.
        System.Type ty = typeof(ParticleSystem.EmissionModule);
        // particle emission is non-accessble at present, use reflection
        System.Reflection.PropertyInfo mPropertyInfo = ty.GetProperty("rateOverTime");

        // break wave
        if (waveFX != null)
        {
            // Base rate is |clampFactor| times particleEmissionAmount / 4, only when accelerating
            // forward. With the default 40, a factor of 1 gives 10.
            float maxE = accelerationDirection == 1 ? Mathf.Abs(UserInput.clampFactor) * particleEmissionAmount / 4f : 0f;
            if (canMove == false)
            {
                maxE = 0f;
            }
            // The checks run in order, so entering water overrides a stopped boat and sets the
            // full amount.
            if (enterWater == true)
            {
                maxE = particleEmissionAmount;
            }
            if (reduceTheWaveBubble == true)
            {
                // Fading moves the current rate 5% toward zero each step; e.g. 40 becomes 38.
                maxE = Mathf.Lerp(waveFX.emission.rateOverTime.constant, 0, 0.05f);
            }
            // Rates under 10 are cut to zero; e.g. with the default 40, a factor of 0.8 gives 8
            // and so no emission.
            if (maxE < 10f)
            {
                maxE = 0f;
            }
            ParticleSystem.MinMaxCurve mmc = new ParticleSystem.MinMaxCurve(maxE);
            mPropertyInfo.SetValue(waveFX.emission, mmc, null);
        }
        if (waveFX2 != null)
        {
            // This wave has no floor, so its rate scales smoothly from 0 to 40 with input.
            float maxE = accelerationDirection == 1 ? Mathf.Abs(UserInput.horizontalFactor) * 40f : 0f;
            if (canMove == false)
            {
                maxE = 0f;
            }
            if (enterWater == true)
            {
                maxE = 40f;
            }
            ParticleSystem.MinMaxCurve mmc = new ParticleSystem.MinMaxCurve(maxE);
            mPropertyInfo.SetValue(waveFX2.emission, mmc, null);
        }

        // smoke
        if (smokeFX != null)
        {
            // Smoke idles at 3 and reaches 10 at full input while moving forward.
            float maxE = accelerationDirection == 1 ? Mathf.Abs(UserInput.horizontalFactor) * 7f + 3f : 0f;
            if (canMove == false)
            {
                maxE = 0f;
            }
            ParticleSystem.MinMaxCurve mmc = new ParticleSystem.MinMaxCurve(maxE);
            mPropertyInfo.SetValue(smokeFX.emission, mmc, null);
        }

        // clamp engine rotations
        if (canMove == true) ClampBoatRotation();

        // play sound
        if (Mathf.Abs(UserInput.horizontalFactor) > 0.1f && Mathf.Abs(UserInput.horizontalFactor) < 1f)
        {
            App.MgrAudio.DestroyAudio("player_boat_high_speed", 0f, false);
            App.MgrAudio.DestroyAudio("player_boat_idle", 0f, false);
            // Power up or down follows whether the magnitude rose or fell against
            // oldHorizontalFactor. An equal value plays neither.
            if (Mathf.Abs(UserInput.horizontalFactor) > Mathf.Abs(oldHorizontalFactor))
            {
                App.MgrAudio.Play("player_boat_power_up");
            }
            else if (Mathf.Abs(UserInput.horizontalFactor) < Mathf.Abs(oldHorizontalFactor))
            {
                App.MgrAudio.Play("player_boat_power_down");
            }
        }
        else if (Mathf.Abs(UserInput.horizontalFactor) < 0.1f)
        {
            App.MgrAudio.DestroyAudio("player_boat_high_speed", 0f, false);
            App.MgrAudio.DestroyAudio("player_boat_power_up", 0f, false);
            App.MgrAudio.DestroyAudio("player_boat_power_down", 0f, false);
            App.MgrAudio.Play("player_boat_idle", true);
        }
        else if (Mathf.Abs(UserInput.horizontalFactor) == 1f)
        {
            App.MgrAudio.DestroyAudio("player_boat_idle", 0f, false);
            App.MgrAudio.DestroyAudio("player_boat_power_up", 0f, false);
            App.MgrAudio.DestroyAudio("player_boat_power_down", 0f, false);
            App.MgrAudio.Play("player_boat_high_speed", true);
        }
    }
}
