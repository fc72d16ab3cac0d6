/*
 * Drives the scene's boat each physics step and animates a hook that either grabs the boat or
 * swings back empty. FixedUpdate pushes the boat from player input, sets the emission rates of
 * three particle systems, sets the propeller speed and switches between looping and one-shot
 * engine sounds. The hook methods share the isHooking flag, so a new hook run is ignored while an
 * earlier one is still tweening. After a successful grab, TurnHookBack reparents the hook to the
 * boat and unfreezes its body.
 */
using System.Reflection;
using DG.Tweening;
using UnityEngine;

public class Scene6Boat : BaseBoatController {
	public Transform hook;
	public ParticleSystem waveFX2;
	public Luoxuanjiang luoxuanjiang;
    public ZhongtoulongStatus zhongtoulong;
    public Transform hookTarget;
	public bool isHooking;
    bool hookSuccessed;
	public float turnBackTime = 2;
	/// <summary>
	/// Force is added only while the horizontal velocity is below moveSpeed in magnitude, so input
	/// can never push the boat past that cap.
	/// </summary>
	void FixedUpdate(){
		if(Mathf.Abs(iv.velocity.x) < moveSpeed && canMove){
			iv.AddForceAtPosition(transform.right * UserInput.horizontalFactor * acceleration, enginePos.position);
		}

		// One PropertyInfo for rateOverTime is looked up here and reused for all three particle
		// systems below.
		System.Type type = typeof(ParticleSystem.EmissionModule);
		PropertyInfo piRateOverTime =
			type.GetProperty("rateOverTime");
		if(waveFX != null){
			// Example: a clampFactor of 0.8 gives a rate of 8, which the below-10 check then drops
			// to 0. Entering water forces 40 regardless of input.
			float effect = accelerationDirection == 1 ? Mathf.Abs(UserInput.clampFactor) * 10 : 0;
			if(!canMove || effect < 1){
				effect = 0;
			}

			if (enterWater) {
				effect = 40;
			}

			if (effect < 10) {
				effect = 0;
			}
            
			ParticleSystem.MinMaxCurve particleCurve = new ParticleSystem.MinMaxCurve(effect);
			piRateOverTime.SetValue(waveFX.emission, particleCurve, null);
		}

		if(waveFX2 != null){
			// Unlike the first wave, this rate scales with horizontalFactor and has no floor. For
			// example, 0.5 gives 20 per second.
			float effect = accelerationDirection == 1 ? Mathf.Abs(UserInput.horizontalFactor ) * 40 : 0;
			if (!canMove) {
				effect = 0;
			}
			if (enterWater) {
				effect = 40;
			}
			ParticleSystem.MinMaxCurve particleCurve = new ParticleSystem.MinMaxCurve(effect);
			piRateOverTime.SetValue(waveFX2.emission, particleCurve, null);
		}

		if(smokeFX != null){
			// Smoke keeps a base of 3 while driving forward, so full input gives 6.
			float effect = accelerationDirection == 1 ? Mathf.Abs(UserInput.horizontalFactor ) * 3 +3 : 0;
			if (!canMove) {
				effect = 0;
			}
			ParticleSystem.MinMaxCurve particleCurve = new ParticleSystem.MinMaxCurve(effect);
			piRateOverTime.SetValue(smokeFX.emission, particleCurve, null);
		}

		if (canMove) {
			ClampBoatRotation ();
		}		


		// Example: input 0.5 at Speed 3.5 gives 0.5 + 0.5 = 1. Input 0 at Speed 0.3 gives about
		// 0.04, below the threshold, so the propeller stops.
		if (Mathf.Abs(UserInput.horizontalFactor) + Mathf.Abs(Speed)/7 > 0.1f) {
			luoxuanjiang.rotateSpeedRate = Mathf.Clamp(UserInput.horizontalFactor + Speed/7,-1,1);
		} else {
			luoxuanjiang.rotateSpeedRate = 0;
		}

		// Partial throttle plays power-up or power-down by comparing with oldHorizontalFactor.
		// Below 0.1 the idle loop plays, and at exactly 1 the high-speed loop plays. A magnitude
		// of exactly 0.1 matches no branch and leaves the audio as it was.
		if (Mathf.Abs(UserInput.horizontalFactor) > 0.1f && Mathf.Abs(UserInput.horizontalFactor) < 1f) {
			App.MgrAudio.DestroyAudio("player_boat_high_speed");
			App.MgrAudio.DestroyAudio("player_boat_idle");
			if (Mathf.Abs(UserInput.horizontalFactor) > Mathf.Abs(oldHorizontalFactor)) {
				App.MgrAudio.Play("player_boat_power_up", false);
			} else if (Mathf.Abs(UserInput.horizontalFactor) < Mathf.Abs(oldHorizontalFactor)) {
				App.MgrAudio.Play("player_boat_power_down", false);
			}
		} else if (Mathf.Abs(UserInput.horizontalFactor) < 0.1f) {
			App.MgrAudio.DestroyAudio("player_boat_high_speed");
			App.MgrAudio.DestroyAudio("player_boat_power_up");
			App.MgrAudio.DestroyAudio("player_boat_power_down");
			App.MgrAudio.Play("player_boat_idle", true);
		}
			else if (Mathf.Abs(UserInput.horizontalFactor) == 1)
		{
			App.MgrAudio.DestroyAudio("player_boat_idle");
			App.MgrAudio.DestroyAudio("player_boat_power_up");
			App.MgrAudio.DestroyAudio("player_boat_power_down");
			App.MgrAudio.Play("player_boat_high_speed", true);
		}
	}

	public void ShakeBoatBody(){
		iv.AddForce(Vector3.down * UnityEngine.Random.Range(1f,3f) * 5);
	}

	/// <summary>
	/// The hook is frozen in place, rises 1 unit and shoots 8 to 10 units out over one second. It
	/// then travels to local x 3.5, dipping to -1.8 and returning to 0.5, with each half of the dip
	/// taking turnBackTime / 2. Only after that does it unfreeze and clear isHooking.
	/// </summary>
	public void HookTheBoatFail(float turnBackTime){
		if(isHooking){
			return;
		}
		isHooking = true;
		hook.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition;
		hook.DOLocalMoveY(1,1).SetRelative();
		hook.DOLocalMoveX(UnityEngine.Random.Range(8f,10f),1).SetRelative().SetEase(Ease.Linear).OnComplete(delegate {
            zhongtoulong.PlayJinghuangAnimator();
            hook.DOLocalMoveX(3.5f, turnBackTime);
			hook.DOLocalMoveY(-1.8f,turnBackTime / 2).SetEase(Ease.OutQuad).OnComplete(delegate {
				hook.DOLocalMoveY(0.5f,turnBackTime / 2).SetEase(Ease.InQuad).OnComplete(delegate {
					hook.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
					isHooking = false;
				});
			});
		});
	}

	/// <summary>
	/// hookSuccessed is never cleared in this class, so a grab runs at most once per instance. The
	/// hook is reparented to hookTarget and drawn at sorting order 125. It then arcs up 2 units and
	/// back down while sliding to local x 0, and finally freezes completely.
	/// </summary>
	public void HookTheBoatSuccess(){
		if(isHooking || hookSuccessed){
			return;
		}
		isHooking = true;
		hookSuccessed = true;
		hook.SetParent(hookTarget);
		hook.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = 125;
		hook.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition;
		hook.DOLocalMoveY(2,0.9f).SetRelative().OnComplete(delegate {
			hook.DOLocalMoveY(0,0.9f);
		});
		hook.DOLocalMoveX(0,1.8f).SetEase(Ease.OutSine).OnComplete(delegate {
            App.MgrAudio.Play("get_boat", false);
            zhongtoulong.PlayKaixinAnimator();
			hook.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
		});
	}

	/// <summary>
	/// Called after a grab: the hook returns under the boat and its physics is released.
	/// </summary>
	public void TurnHookBack(){
		hook.SetParent(transform);
		hook.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
	}
}
