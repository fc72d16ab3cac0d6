/*
 * A thrown fish that, once MakeFloating is called, stops responding to physics and bobs in place.
 * It then checks every 0.5 s for a collider named "Shayu" within 5 units. When one is found, it
 * waits until it lies on the side that ShayuAnimation faces and calls MoveToFish with a point 1
 * unit above itself. While inside "WaterPlane" it gets a small upward push.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Scene3Fish : MonoBehaviour
{
	private bool isSelected;
	private bool calledShark;
	private ShayuAnimation target;

	void Start ()
	{
	}

	void Update ()
	{
	}

	IEnumerator FindShark ()
	{
		while (!calledShark && gameObject.activeInHierarchy) {
			Collider[] m_cCollider = Physics.OverlapSphere (transform.position, 5f);
			for (int i = 0; i < m_cCollider.Length; i++) {
				if (m_cCollider [i].gameObject.name == "Shayu") { //注意：如果场景3中存在其他与shayu相同重力感应区
					target = m_cCollider [i].GetComponent<ShayuAnimation> (); //可能会报错
					StartCoroutine (LetShayuMove ());
					calledShark = true;
					yield break;
				}
			}
			yield return new WaitForSeconds (0.5f);
		}
	}

	IEnumerator LetShayuMove ()
	{
		// If the vertical gap reaches 3 units before the facing test passes, the coroutine ends
		// without calling MoveToFish.
		while (Mathf.Abs (target.transform.position.y - transform.position.y) < 3f) {
			if (((transform.position.x < target.transform.position.x) && (target.GetComponent<ShayuAnimation> ().direction == 1)) ||
				((transform.position.x > target.transform.position.x) && (target.GetComponent<ShayuAnimation> ().direction == -1))) {
				target.GetComponent<ShayuAnimation> ().MoveToFish (transform.position + new Vector3 (0f, 1f, 0f));
				yield break;
			}
			yield return null;
		}
	}

	public void MakeFloating ()
	{
		GetComponent<Rigidbody> ().isKinematic = true;
		// Rises 0.35 over 2 s and back down, endlessly.
		transform.DOLocalMoveY (0.35f, 2f).SetLoops (-1, LoopType.Yoyo).SetRelative ().SetEase (Ease.OutSine);
		StartCoroutine (FindShark ());
	}

	void OnTriggerStay (Collider other)
	{
		if (other.name == "WaterPlane") {
			GetComponent<Rigidbody> ().AddForce (new Vector3 (-0.015f, 0.57f, 0f));
		}
	}
}
