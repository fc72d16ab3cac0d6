/*
 * Hides the shell when it enters a trigger on an object named BottomPlane.
 */
using UnityEngine;

/// <summary>
/// 海战场景炮弹
/// </summary>
public class Scene1Paodan : MonoBehaviour {

	private void OnTriggerEnter(Collider other) {
		if(other.name == "BottomPlane")	// 打到水中，隐藏。
			gameObject.SetActive(false);
	}
}
