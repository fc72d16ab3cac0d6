/*
 * Controls the player boat in a 3D-physics scene. FixedUpdate applies thrust through iv, sets
 * particle emission rates for wave and smoke through reflection, clamps rotation, and pushes the
 * boat back toward level while onSky is set. It also swaps engine sound loops according to input
 * strength. Update scales the propeller animation from input and Speed. Collision and trigger
 * callbacks set onSky and correct tilt on "Guidao". A separate fan feature spins blades and shakes
 * the body, and turns touch into touchFactor, which fades two sprites and drives two particle
 * rates. ChuifengjiAimTo turns the fan toward a screen point.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using DG.Tweening;

public class Scene5Boat : BaseBoatController
{
	public Transform chuifengji;
	public SpriteRenderer chuan7;
	public SpriteRenderer chuan10;
	public ParticleSystem particleCircle;
	public ParticleSystem particleLine;
	public ParticleSystem line1;
	public ParticleSystem line2;
	public ParticleSystem[] lights;
	public Animator luoxuanjiang;

	public ParticleSystem waveFX2;
	public bool onSky;
	/// <summary>
	/// tmpZ is the fan's smoothed current angle in degrees; tmpZ2 is the target angle.
	/// </summary>
	float tmpZ;
	float tmpZ2;
	/// <summary>
	/// Kept so the Stop methods can Kill these infinite loops.
	/// </summary>
	Tweener bladeSpin;
	Tweener bodyShake;

	/// <summary>
	/// Touch intensity clamped to 0..1; it drives sprite alpha and particle emission.
	/// </summary>
	[HideInInspector]
	public float touchFactor;   //触摸因素
	/// <summary>
	/// Per-frame step: added twice over while touching, subtracted once otherwise.
	/// </summary>
	public float touchInterval; //触摸间隔

	void FixedUpdate()
	{
		// Thrust applies only below the x-speed cap, so force stops adding speed once moveSpeed is
		// reached.
		if (Mathf.Abs(iv.velocity.x) < moveSpeed && canMove)
		{
			iv.AddForceAtPosition(transform.right * UserInput.horizontalFactor * acceleration,
				enginePos.position);
		}

		// The rateOverTime property is looked up by name once per step and shared by all three
		// emitters below.
		System.Type emissionModule = typeof(ParticleSystem.EmissionModule);
		PropertyInfo rateOverTimeProperty = emissionModule.GetProperty("rateOverTime");

		if (waveFX!=null)
		{
			// The first wave uses clampFactor × 10 and zeroes anything under 10 below. A
			// clampFactor of 0.5 gives 5 and so no emission.
			float val2 = accelerationDirection == 1 ? Mathf.Abs(UserInput.clampFactor) * 10: 0;
			if (!canMove)
				val2 = 0;

			// Applied after the canMove check, so entering water forces 40 even when movement is
			// off.
			if (enterWater)
				val2 = 40;

			if (val2 < 10)
				val2 = 0;
            ParticleSystem.MinMaxCurve curver = new ParticleSystem.MinMaxCurve(val2);
			rateOverTimeProperty.SetValue(waveFX.emission, curver, null);
		}

        if (waveFX2 != null)
        {
            // The second wave has no floor: a horizontalFactor of 0.25 gives a rate of 10.
            float val2 = accelerationDirection == 1 ? Mathf.Abs(UserInput.horizontalFactor)*40 : 0;
            if (!canMove)
                val2 = 0;

			if (enterWater)
				val2 = 40;
			
			ParticleSystem.MinMaxCurve curver = new ParticleSystem.MinMaxCurve(val2);
			rateOverTimeProperty.SetValue(waveFX2.emission, curver, null);
        }

        if (smokeFX != null)
        {
            // Smoke keeps a base of 3 while accelerating forward: an input of 0.5 gives 6.5.
            float valSmoke = accelerationDirection == 1 ? Mathf.Abs(UserInput.horizontalFactor) * 7 + 3: 0;
            if (!canMove)
                valSmoke = 0;
			
			ParticleSystem.MinMaxCurve curver = new ParticleSystem.MinMaxCurve(valSmoke);
			rateOverTimeProperty.SetValue(smokeFX.emission, curver, null);
        }

        if (canMove)
        {
            ClampBoatRotation();
        }

        // eulerAngles.z runs 0..360. Between 180 and 335 it adds forward torque, and between 25
        // and 180 it adds back torque, leaving a free ±25° band.
        if (onSky)
        {
		    if (this.transform.rotation.eulerAngles.z < 335)
		    {
			    if (this.transform.rotation.eulerAngles.z > 180)
			    {
				    iv.AddTorque(Vector3.forward);
			    }
		    }

		    if (this.transform.rotation.eulerAngles.z < 180)
		    {
			    if (this.transform.rotation.eulerAngles.z > 25)
			    {
				    iv.AddTorque(Vector3.back);
			    }
		    }		
		}

		// Three bands of input magnitude: strictly between 0.1 and 1 plays power-up or power-down,
		// under 0.1 plays the idle loop, and exactly 1 plays the high-speed loop. A magnitude of
		// exactly 0.1 matches none.
		if (Mathf.Abs(UserInput.horizontalFactor) > 0.1f &&  Mathf.Abs(UserInput.horizontalFactor) < 1f)      //速度的几种不同状态下的不同声音
		{
        	App.MgrAudio.DestroyAudio("player_boat_high_speed", 0);
			App.MgrAudio.DestroyAudio("player_boat_idle", 0);
			// An unchanged magnitude plays neither clip.
			if(Mathf.Abs(UserInput.horizontalFactor) > Mathf.Abs(oldHorizontalFactor))
			{
				App.MgrAudio.Play("player_boat_power_up", false, 1, 1);
			} else if(Mathf.Abs(UserInput.horizontalFactor) < Mathf.Abs(oldHorizontalFactor))
			{
				App.MgrAudio.Play("player_boat_power_down", false, 1, 1);
			}
		}else if (Mathf.Abs(UserInput.horizontalFactor) < 0.1f)
		{
        	App.MgrAudio.DestroyAudio("player_boat_high_speed", 0);
			App.MgrAudio.DestroyAudio("player_boat_power_up", 0);
			App.MgrAudio.DestroyAudio("player_boat_power_down", 0);
			App.MgrAudio.Play("player_boat_idle", true, 1, 1);	
		}else if (Mathf.Abs(UserInput.horizontalFactor) == 1)
		{
        	App.MgrAudio.DestroyAudio("player_boat_idle", 0);
			App.MgrAudio.DestroyAudio("player_boat_power_up", 0);
			App.MgrAudio.DestroyAudio("player_boat_power_down", 0);
        	App.MgrAudio.Play("player_boat_high_speed", true, 1, 1);			
		}
	}

	//水面渲染层
	public void SetWaveFX(bool active)
	{
		if (active)
		{
			waveFX.gameObject.SetActive(true);
			waveFX2.gameObject.SetActive(true);
		}
		else
		{
			waveFX.gameObject.SetActive(false);
			waveFX2.gameObject.SetActive(false);		
		}
	}

	void Update()
	{
		// Example: input 0 with Speed 3.5 gives 0.5, and input 0.8 with Speed 7 gives 1.8, clamped
		// to 1. A sum at or under 0.1 stops the propeller.
		if (Mathf.Abs(UserInput.horizontalFactor) + Mathf.Abs(Speed)/7 > 0.1f)  //进行缩放，使速度的大小变化在0到1附件
		{
			luoxuanjiang.speed = Mathf.Clamp((Mathf.Abs(UserInput.horizontalFactor) + Mathf.Abs(Speed)/7), 0, 1);
		}
		else
		{
			luoxuanjiang.speed = 0;
		}
	}

	void OnCollisionStay(Collision collision)
	{
		// Any ongoing contact counts as grounded.
		onSky = false;
	}

	void OnCollisionExit(Collision collision)
	{
		// Only leaving "Guidao" while x is strictly between 206 and 260 marks the boat airborne.
		if (collision.transform.name=="Guidao")
		{
			if (this.transform.position.x < 260)
			{
				if (this.transform.position.x > 206)
				{
					onSky = true;
				}
			}
		}
	}

    void OnTriggerStay(Collider other)
    {
        if (other.transform.name == "Guidao")
        {
            // Same correction as the airborne one, but an upward tilt is allowed up to 35° instead
            // of 25°.
            if (this.transform.rotation.eulerAngles.z < 335)
		    {
			    if (this.transform.rotation.eulerAngles.z > 180)
			    {
				    iv.AddTorque(Vector3.forward);
			    }
		    }

		    if (this.transform.rotation.eulerAngles.z < 180)
		    {
			    if (this.transform.rotation.eulerAngles.z > 35)
			    {
				    iv.AddTorque(Vector3.back);
			    }
		    }
        }
    }

	public void ActiveChuifengji()
	{
		// Linear half turns from 0 to 180° every 0.3 s, restarting endlessly, give a continuous
		// spin.
		bladeSpin = chuifengji.GetChild(2).DOLocalRotate(Vector3.forward * 180, 0.3f, RotateMode.Fast).ChangeStartValue(Vector3.zero, -1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
		line1.gameObject.SetActive(true);
		line2.gameObject.SetActive(true);    
	}

	public void StopChuifengji()
	{
		line1.gameObject.SetActive(false);
		line2.gameObject.SetActive(false);
		// Expects ActiveChuifengji to have assigned bladeSpin first.
		bladeSpin.Kill();
	}

	public void DetectChuifengji()
	{
		// DetectTouch is started by name so StopDetectChuifengji can stop it.
		// ChangeAlphaAndParticleAmount keeps running and holds the last touchFactor.
		StartCoroutine("DetectTouch");
		StartCoroutine(ChangeAlphaAndParticleAmount());
		// The body shakes 3 units on local x, yoyoing every 0.1 s.
		bodyShake = chuifengji.GetChild(0).GetChild(0).DOLocalMoveX(3, 0.1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
	}

	public void StopDetectChuifengji()
	{
		StopCoroutine("DetectTouch");
		bodyShake.Kill();
	}

	IEnumerator DetectTouch()   //检测触摸
	{
		while(true)
		{
			if (FingerGestures.Touches.Count > 0)
			{
				// Steps happen per frame, so speed depends on frame rate. With touchInterval 0.05,
				// the value goes from 0 to full in 10 touching frames and drains in 20 frames.
				touchFactor += touchInterval * 2;    //检测到触摸之后数字增大两倍
			}
			else
			{
				touchFactor -= touchInterval;
			}

			touchFactor = Mathf.Clamp(touchFactor, 0, 1);

			yield return null;
		}
	}

	IEnumerator ChangeAlphaAndParticleAmount()   //触动之后粒子效果的变化
	{
		while (true)
		{
			// Alpha follows touchFactor directly; at full, each particle system emits 10 per
			// second.
			chuan7.color = new Color(1,1,1,touchFactor);
			chuan10.color = new Color(1,1,1,touchFactor);
			particleCircle.emissionRate = touchFactor * 10;
			particleLine.emissionRate = touchFactor * 10;
			
			yield return null;
		}
	}

	public void ChuifengjiAimTo(Vector2 touchPos)
    {
        // The reference point is 3 units above the boat, taken in screen space.
        Vector2 dir1 = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * 3);
        Vector2 dir2 = touchPos - dir1;

        // The length of cross(dir, right) is the sine of the angle between them, so asin gives
        // 0..90°. Left-side touches therefore mirror right-side ones. Cross z equals −dir.y, so a
        // touch below the point gets a negative angle: (1,1) gives 45 and (0,−1) gives −90.
        float angle = Mathf.Rad2Deg * Mathf.Asin(Vector3.Distance(Vector3.zero, Vector3.Cross(dir2.normalized, Vector3.right)));
        tmpZ2 = angle;
        if (Vector3.Cross(dir2.normalized, Vector3.right).z > 0)
        {
            tmpZ2 = -angle;
        }

        // Moves 10% of the remaining gap per call, smoothing the aim.
        tmpZ = Mathf.Lerp(tmpZ, tmpZ2, 0.1f);

        chuifengji.transform.rotation = Quaternion.Euler(0, 0, tmpZ);

        foreach (var item in lights)
        {
            // Particle startRotation is in radians, with the opposite sign of the fan angle.
            item.startRotation = Mathf.Deg2Rad * tmpZ * -1;
        }
	}

}
