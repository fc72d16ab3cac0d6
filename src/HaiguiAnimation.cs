/*
 * Swims a turtle along the positions of the path transforms with a linear DOPath of 35 to 45
 * seconds and destroys it at the end. Meanwhile, every 2 s it plays a Zhayan blink at even odds.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 海上狩猎中海龟的动作
/// </summary>
public class HaiguiAnimation : BaseAnimalAnimation {
	
	private void Start() {
		base.Start();
		InvokeRepeating("PlayZhayanAni", Random.Range(0, 2f), 2);
	}

	public override void MoveAwayFromBoat() {
		
	}

	public override void MoveToBoat() {
		
	}

	/// <summary>
	/// 海龟沿路径游动，游完后销毁
	/// </summary>
	public override void StartAnimation() {
		Vector3[] paths = new Vector3[path.Length];
		for(int i = 0; i < path.Length; i++) {
			paths[i] = path[i].position;
		}
		float offsetY = Random.Range(-5f, 5f);
		transform.DOPath(paths, 40 + offsetY, PathType.Linear, PathMode.Full3D, 10).SetEase(Ease.Linear).OnComplete(() => {
			Destroy(gameObject);
		});
	}

	private void PlayZhayanAni() {
		if(Random.value > 0.5f)
			ani.SetTrigger("Zhayan");
	}
}
