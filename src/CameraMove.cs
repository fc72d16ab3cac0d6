/*
 * Pins this object at offSet from target each LateUpdate, after the target has moved that frame.
 */
using UnityEngine;

/// <summary>
/// 场景一的Camera移动特效
/// </summary>
public class CameraMove : MonoBehaviour {

	public Transform target;
	public Vector3 offSet;
	private void Start () {
		
	}

	void LateUpdate () {
		transform.position = target.position + offSet;
	}
}
