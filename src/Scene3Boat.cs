/*
 * Drives the player's boat on each physics step. While it may move and its horizontal speed is
 * under moveSpeed, it is pushed along its right axis at the engine point. Up to three particle
 * systems then get emission rates derived from input and state, and the propeller spin rate is
 * set. Finally the engine sound is switched by input strength. Scene3Manager sets
 * particleEmissionAmount to 100 when the storm starts and back to 40 when it ends.
 */
using UnityEngine;
using System;
using System.Reflection;

public class Scene3Boat : BaseBoatController
{
	public Luoxuanjiang luoxuanjiang;

	public ParticleSystem waveFX2;

	//默认不开启制造波的粒子
	[HideInInspector]
	public bool alwaysCreateWave;

	[HideInInspector]
	public int particleEmissionAmount = 40;


	void FixedUpdate ()
	{
		if (Mathf.Abs (iv.velocity.x) < moveSpeed && canMove) {
			iv.AddForceAtPosition (transform.right * UserInput.horizontalFactor * acceleration, enginePos.position);
		}

		Type type = typeof (ParticleSystem.EmissionModule);
		PropertyInfo emissionPI = type.GetProperty ("rateOverTime"); 
		if(waveFX != null){
			var waveFXEmission = waveFX.emission;
			// Later checks override earlier ones: enterWater forces the peak, reduceTheWaveBubble
			// replaces that with a fade, and the threshold below wins over both. With clampFactor
			// 0.8 the rate is 0.8*40/4 = 8, which the threshold cuts to 0, but in the storm it is
			// 0.8*100/4 = 20.
			float wavFxEmissionAmount = accelerationDirection == 1 ? Mathf.Abs (UserInput.clampFactor) * particleEmissionAmount / 4f : 0f;
			if (!canMove)
				wavFxEmissionAmount = 0f;
			if (enterWater)
				wavFxEmissionAmount = particleEmissionAmount;
			if (reduceTheWaveBubble)
			{
				// Moves 5% of the way from the current rate toward zero on each step, so 40
				// becomes 38; once it drops under 10 the threshold below sets it to 0.
				wavFxEmissionAmount = Mathf.Lerp (waveFX.emission.rateOverTime.constant, 0f, 0.05f);
			}
			if (wavFxEmissionAmount < 10f)
				wavFxEmissionAmount = 0f;
			ParticleSystem.MinMaxCurve curve = new ParticleSystem.MinMaxCurve(wavFxEmissionAmount);

			emissionPI.SetValue(waveFXEmission, curve, null);
		}
		if (waveFX2 != null) {
			float wavFx2EmissionAmount = accelerationDirection == 1 ? Mathf.Abs (UserInput.horizontalFactor) * 40f : 0f;
			if (!canMove)
				wavFx2EmissionAmount = 0f;
			if (enterWater)
				wavFx2EmissionAmount = 40f;
			ParticleSystem.MinMaxCurve curve2 = new ParticleSystem.MinMaxCurve(wavFx2EmissionAmount);
			emissionPI.SetValue(waveFX2.emission, curve2, null);
		}
		if (smokeFX != null) {
			// While accelerating forward, smoke runs from 3 at no input to 10 at full input; input
			// 0.5 gives 6.5.
			float smokeEmissionAmount = accelerationDirection == 1 ? Mathf.Abs (UserInput.horizontalFactor) * 7 + 3 : 0f;
			if (!canMove)
				smokeEmissionAmount = 0f;
			ParticleSystem.MinMaxCurve curve = new ParticleSystem.MinMaxCurve(smokeEmissionAmount);
			emissionPI.SetValue(smokeFX.emission, curve, null);
		}

		if (canMove) {//撞到头碰撞，不让旋转
			ClampBoatRotation ();//限制船的旋转角度
		}
		// Speed is divided by 7 and added to input, so input 0.5 with Speed 2.1 gives 0.8; a
		// combined magnitude of 0.1 or less stops the propeller.
		if (Mathf.Abs (UserInput.horizontalFactor) + Mathf.Abs (Speed) / 7f > 0.1f) {
			luoxuanjiang.rotateSpeedRate = Mathf.Clamp (UserInput.horizontalFactor + Speed / 7f, -1f, 1f);
		} else {
			luoxuanjiang.rotateSpeedRate = 0f;
		}

		// Runs after the regular settings, so it overrides both the wave rate and the propeller
		// rate; input 0.5 gives a propeller rate of 1.25.
		if (alwaysCreateWave)
		{
			ParticleSystem.MinMaxCurve curve = new ParticleSystem.MinMaxCurve(40f);
			emissionPI.SetValue(waveFX.emission, curve, null);
			luoxuanjiang.rotateSpeedRate = 1f + UserInput.horizontalFactor * 0.5f;
		}
		// Power-up or power-down is chosen by comparing with oldHorizontalFactor, and nothing
		// plays when the two are equal. A magnitude of exactly 0.1 matches no branch, so the
		// current sounds are left as they are.
		if(Mathf.Abs(UserInput.horizontalFactor) > 0.1f && Mathf.Abs(UserInput.horizontalFactor) < 1f)
		{
			//播放升速音效
			App.MgrAudio.DestroyAudio("player_boat_high_speed");
			App.MgrAudio.DestroyAudio("player_boat_idle");
			if(Mathf.Abs(UserInput.horizontalFactor) > Mathf.Abs(oldHorizontalFactor))
			{
				App.MgrAudio.Play("player_boat_power_up");
			}
			else if(Mathf.Abs(UserInput.horizontalFactor) < Mathf.Abs(oldHorizontalFactor))
			{
				//播放减速音效
				App.MgrAudio.Play("player_boat_power_down");
			}
		}
		else if(Mathf.Abs(UserInput.horizontalFactor) < 0.1f)
		{
			//播放怠速
			App.MgrAudio.DestroyAudio("player_boat_high_speed");
			App.MgrAudio.DestroyAudio("player_boat_power_up");
			App.MgrAudio.DestroyAudio("player_boat_power_down");
			App.MgrAudio.Play("player_boat_idle",true);
		}
		else if(Mathf.Abs(UserInput.horizontalFactor) == 1)
		{
			//播放高速
			App.MgrAudio.DestroyAudio("player_boat_idle");
			App.MgrAudio.DestroyAudio("player_boat_power_up");
			App.MgrAudio.DestroyAudio("player_boat_power_down");
			App.MgrAudio.Play("player_boat_high_speed",true);
		}
	}

}
