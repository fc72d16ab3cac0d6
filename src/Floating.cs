/*
 * Bobs the object on a cosine around a base point, or around targetTransform when it is set, and
 * can rock it about z on a sine of the same angle.
 */
using UnityEngine;

public class Floating : MonoBehaviour {
	[Tooltip ("浮动目标点")]
	public Transform targetTransform;
	public bool rotate = true;
	public float perRadian = 0.03f;
	public float radius = 0.8f;
	private float radian;
	private Vector3 oldPos;
	private float rotation;


	// Use this for initialization
	void Start () {
		oldPos = transform.position;
		// The random start phase and a rock amplitude of 2 to 6 degrees keep several floaters out
		// of step.
		radian = Random.Range (0, 10f);
		rotation = Random.Range (2f, 6f);
	}
	
	// Update is called once per frame
	void Update () {
		if (targetTransform) {
			oldPos = targetTransform.position;
		}
		// The angle advances per frame, not per second; at 0.03, one cycle takes about 209 frames.
		radian += perRadian;
		float dy = Mathf.Cos(radian) * radius;
		transform.position = oldPos + new Vector3(0, dy, 0);
	
		if (rotate) {
			RandomRotate (radian);
		}
	}
		
	void RandomRotate(float update){
		float dy = Mathf.Sin (update) * rotation;
		transform.rotation = Quaternion.Euler (0, 0, dy);
			
		}
}
