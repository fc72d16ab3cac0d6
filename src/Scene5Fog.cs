/*
 * Moves fog sprites with DOTween. Fog marked alwaysMove drifts and pulses alpha from Start, with
 * randomized distance and period. Other fog moves only after StartMove. MakeDispear ends that
 * motion, detaches the fog, slides it off, fades it and destroys it.
 */
using UnityEngine;
using DG.Tweening;

public class Scene5Fog : MonoBehaviour  //雾
{
	public bool alwaysMove;
	
	Tweener t;
	public float distanceXDuration = 5;
	public float timeSpend = 5;

	// Use this for initialization
	void Start () 
	{
		if (alwaysMove)
		{
			distanceXDuration *= Random.Range(0.5f, 1.0f);
			timeSpend *= Random.Range(0.5f, 1.0f);
			// Deeper fog is drawn larger: local z 10 gives a scale of 1.6.
			transform.localScale = Vector3.one * (1 + transform.localPosition.z * 0.06f);
			transform.DOLocalMoveX(distanceXDuration, timeSpend).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
			transform.GetComponent<SpriteRenderer>().DOColor(new Color(1,1,1, Random.Range(0.0f, 0.5f)), timeSpend).SetLoops(-1, LoopType.Yoyo);	
		}
	}

	public void StartMove()
	{
		t = transform.DOLocalMoveX(Random.Range(-3f, 3f), Random.Range(2f, 4f)).SetRelative().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
	}

	public void MakeDispear()
	{
		// Expects StartMove to have assigned t.
		t.Kill();
		transform.SetParent(null);
		GetComponent<BoxCollider2D>().enabled = false;
		transform.DOLocalMoveX(5, 2).SetRelative().SetEase(Ease.Linear).OnComplete(delegate() {
			transform.GetComponent<SpriteRenderer>().DOColor(new Color(1,1,1, 0), 1);
			// Destroys the object 1.5 s later, after the 1 s fade has finished.
			Destroy(gameObject, 1.5f);
		});
	}
}
