/*
 * Moves one fish through three jumps with DOTween: a leap across open water, a hop onto the boat,
 * and a leap off the boat into the sea. Start records the local and world starting positions, and
 * JumpToBoat and FeiyuAction reset to these before each run. While the fish sits on the boat, a
 * repeating invoke plays sounds until MoveAwayFromBoat cancels it. Both leaps into the water end
 * in MakeWaterSplash.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// 飞鱼动画
/// </summary>
public class FeiyuAnimation : BaseAnimalAnimation {

	public Transform boatTarget;
	public Transform leaveTarget;
	private Vector3 originPos;
	private Vector3 oldPos;
	public GameObject waterSplashFX;
	/// <summary>
	/// Once MoveAwayFromBoat sets this, later calls return at once, so the leap off the boat runs a
	/// single time.
	/// </summary>
	[HideInInspector]public bool isFirstFeiyuLeaveBoat;
	
	private int feiyuNumber;

	private void Start() {
		base.Start();
		originPos = transform.localPosition;
		oldPos = transform.position;
	}

	/// <summary>
	/// 飞鱼跳离小船的动作
	/// </summary>
	public override void MoveAwayFromBoat() {
		if(isFirstFeiyuLeaveBoat) return;
		
		CancelInvoke("PlayFeiyuOnboatSound");

		transform.SetParent(leaveTarget);
		transform.DOLocalMoveX(-30f, 4).SetRelative().SetEase(Ease.Linear);
		float height = Random.Range(3f, 4.5f);
		// The rise takes 0.4 s and the fall drops 1.2 times the rise, so the fish ends below its
		// start. With height 4 it rises 4 and falls 4.8, a net drop of 0.8.
		transform.DOLocalMoveY(height, 0.4f).SetRelative().SetEase(Ease.OutCubic).OnComplete(() => {
			transform.DOLocalMoveY(-height * 1.2f, 0.47f).SetRelative().SetEase(Ease.InSine).OnComplete(() => {
				MakeWaterSplash();
				App.MgrAudio.MultPlay("fish_drop_" + Random.Range(1, 4));
				Destroy(gameObject, 2);
			});
		});
		ani.SetTrigger("Tiao");
		ani.SetBool("OnBoat", false);

		this.isFirstFeiyuLeaveBoat = true;
	}

	/// <summary>
	/// 每条飞鱼从鸟笼跳回起始点
	/// </summary>
	public override void MoveToBoat() {
		StartCoroutine(JumpToBoat(2f));

		this.feiyuNumber++;
	}

	/// <summary>
	/// 飞鱼跳出水面
	/// </summary>
	/// <returns>The flying animation.</returns>
	public override void StartAnimation() {
		StartCoroutine(FeiyuAction());
	}
	
	private IEnumerator JumpToBoat(float totalTime) {
		// Parenting to the boat's parent puts originPos and boatTarget.localPosition in the same
		// space. With totalTime 2 the wait is 1.05 s, and the two 0.47 s hops end 0.01 s before
		// the 2 s X move.
		transform.SetParent(boatTarget.parent);
		transform.localPosition = originPos;
		transform.DOLocalMoveX(boatTarget.localPosition.x, totalTime).SetEase(Ease.Linear);
		yield return new WaitForSeconds(totalTime - 0.95f);
		transform.DOLocalMoveY(boatTarget.localPosition.y + 2.5f, 0.47f).SetEase(Ease.OutCubic).OnComplete(() => {
			transform.DOLocalMoveY(boatTarget.localPosition.y, 0.47f).SetEase(Ease.InSine);
		});
		transform.GetComponent<BoxCollider>().enabled = true;
		ani.SetTrigger("Tiao");
		yield return new WaitForEndOfFrame();
		ani.SetBool("OnBoat", true);
		InvokeRepeating("PlayFeiyuOnboatSound", 0f, 0.667f);
	}

	private void PlayFeiyuOnboatSound() {
		App.MgrAudio.Play("fish_jumpinto_" + Random.Range(1, 6));
	}

	private IEnumerator FeiyuAction() {
		transform.position = oldPos;
		transform.DOMoveX(-160f, 10f).SetRelative().SetEase(Ease.Linear);
		// Float arguments give a delay anywhere from 0.5 to 2 s, and the fish keeps gliding left
		// meanwhile.
		yield return new WaitForSeconds(Random.Range(0.5f, 2));
		float height = Random.Range(3f, 4f);
		App.MgrAudio.MultPlay("fish_jump_" + Random.Range(1, 4));
		transform.DOMoveY(height, 0.4f).SetRelative().SetEase(Ease.OutCubic).OnComplete(() => {
			transform.DOMoveY(-height, 0.4f).SetRelative().SetEase(Ease.InSine).OnComplete(() => {
				MakeWaterSplash();
				App.MgrAudio.MultPlay("fish_drop_" + Random.Range(1, 4));
			});
			// Counted from the top of the jump, the fish is hidden 6 s later.
			App.MgrTool.YieldMethod(6f, () => {
				gameObject.SetActive(false);
			});
		});
		ani.SetTrigger("Tiao");
	}
	
	private void MakeWaterSplash() {
		GameObject waterSplash = Instantiate(waterSplashFX, transform);
		waterSplash.transform.localPosition = new Vector3(0.7f, 1, 0);
		Destroy(waterSplash, 1.2f);
	}
}
