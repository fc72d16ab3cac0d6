/*
 * Keeps a static handle to the most recently started instance and counts hits: OnHit fires the
 * OnHit trigger and decrements maxHitNum.
 */
using UnityEngine;

/// <summary>
/// 海上狩猎灭火电脑实例
/// </summary>
public class MiehuoInstance : MonoBehaviour {
	
	public static MiehuoInstance _instance;
	[Tooltip("最大可被击中数")]public int maxHitNum;
	
	private Animator ani;
	
	public void Start() {
		_instance = this;
		ani = GetComponent<Animator>();
	}
	
	public void OnHit() {
		ani.SetTrigger("OnHit");
		maxHitNum--;
	}
}
