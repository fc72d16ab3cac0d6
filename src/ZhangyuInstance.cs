/*
 * Counts hits on the boss and plays a sound chosen by the count before decrementing it (3, 2 or 1,
 * where 1 also plays escape). Scene1Manager waits for the count to reach zero.
 */
using UnityEngine;

public class ZhangyuInstance : MonoBehaviour {
	
	public static ZhangyuInstance _instance;
	[Tooltip("最大可被击中数")]public int maxHitNum;
	
	private Animator ani;
	
	public void Start() {
		_instance = this;
		ani = GetComponent<Animator>();
	}
	
	public void OnHit() {
		ani.SetTrigger("OnHit");
		
		if(maxHitNum == 3)
			App.MgrAudio.Play("hit_octopus_1");
		else if(maxHitNum == 2)
			App.MgrAudio.Play("hit_octopus_2");
		else if(maxHitNum == 1) {
			App.MgrAudio.Play("hit_octopus_3");
			App.MgrAudio.Play("escape");
		}
		maxHitNum--;
	}
}
