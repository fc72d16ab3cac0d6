/*
 * Drives the creature's Animator from timers. Update picks idle reactions, while PlayFennuAnimator
 * and PlayKaixinAnimator answer outside events only when both cooldowns have passed and the game
 * is not over. Each of these reactions first clears the previous baby_dino1 sound, then plays it
 * again 0.2 s later. PlayGanxieAnimator ends them.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 海上狩猎伏击龙的状态机
/// </summary>
public class FujielongStatus : JianlongStatus {

	public static FujielongStatus _instance;
	public float playFennuAniInterval = 5;
	
	private float fennuTime;
	private float jinghuangTime;
	private bool gameOver;
	
	private void Start() {
		_instance = this;
		player = GetComponent<Animator>();
	}

	private void Update() {
		time += Time.deltaTime;
		fennuTime += Time.deltaTime;
		kaixinTime += Time.deltaTime;

		// When the random check picks neither branch because a cooldown is still running, time
		// stays above actInterval, so the check repeats every frame until one branch fires.
		if(time > actInterval) {
			if(Random.value < rateOfZhayanAndTaitou) {
				player.SetTrigger("Zhayan");
				time = 0;
			}
			else if(kaixinTime > 2.5f && fennuTime > playFennuAniInterval)
				{
					player.SetTrigger("Jinghuang");
					App.MgrAudio.DestroyAudio("baby_dino1", 0, false);	// 销毁之前播放过的音乐
					App.MgrTool.YieldMethod(0.2f, () => {
						App.MgrAudio.Play("baby_dino1");
					});
					time = 0;
				}
		
			
		}
	}

	/// <summary>
	/// Hujiu.小船启动前小伏击先叫两声。
	/// </summary>
	public void PlayHujiuAnimator() {
		player.SetTrigger("Hujiu");
		PlayHujiuSounds();
	}
	
	public void PlayHujiuSounds() {
		StartCoroutine("IE_PlayHujiu");
	}
	
	private IEnumerator IE_PlayHujiu() {
		App.MgrAudio.MultPlay("baby_dino1");
		yield return new WaitForSeconds(1.3f);
		App.MgrAudio.MultPlay("baby_dino1");
		yield return new WaitForSeconds(1.3f);
		App.MgrAudio.Play("baby_dino1");
	}

	private IEnumerator IE_PlayGanxie() {
		App.MgrAudio.DestroyAudio("baby_dino1", 0, false);	// 销毁之前播放过的音乐
		yield return new WaitForEndOfFrame();
		App.MgrAudio.MultPlay("baby_dino1");
		yield return new WaitForSeconds(2.267f);
		App.MgrAudio.MultPlay("baby_dino1");
	}

	/// <summary>
	/// 如果被射电中了，则喷火。
	/// </summary>
	public void PlayFennuAnimator() {
		// fennuTime starts at zero, so no Fennu plays during the first playFennuAniInterval
		// seconds; with 5, a hit at 3 s is ignored.
		if(fennuTime > playFennuAniInterval && !gameOver && kaixinTime > 2.5f) {
			player.SetTrigger("Fennu");
			fennuTime = 0;
			App.MgrAudio.DestroyAudio("baby_dino1", 0, false);	// 销毁之前播放过的音乐
			App.MgrTool.YieldMethod(0.2f, () => {
				App.MgrAudio.Play("baby_dino1");
			});
		}
	}

	/// <summary>
	/// 游戏结束,很开心
	/// </summary>
	public void PlayGanxieAnimator() {
		// gameOver blocks Fennu and Kaixin from now on, while the lowercase gameover flag limits
		// the Gameover bool and the sound coroutine to the first call.
		gameOver = true;
		player.SetTrigger("Ganxie");
		if(!gameover) {	// only play once
			player.SetTrigger("Ganxie");
			player.SetBool("Gameover", true);
			StartCoroutine("IE_PlayGanxie");
		}
		gameover = true;
	}

	/// <summary>
	/// 如果被送回来了，那就挺开心
	/// </summary>
	public void PlayKaixinAnimator() {
		if(kaixinTime > 2.5f && !gameOver && fennuTime > playFennuAniInterval) {
			player.SetTrigger("Kaixin");
			kaixinTime = 0;
			App.MgrAudio.DestroyAudio("baby_dino1", 0, false);	// 销毁之前播放过的音乐
			App.MgrTool.YieldMethod(0.2f, () => {
				App.MgrAudio.Play("baby_dino1");
			});
		}
	}
}
