/*
 * Only OnTargetArrived acts. Depending on itemType it plays a sound and the broken-sprite
 * animation, stops floating, swaps child 0 for child 1, and tweens child 1 along itemMoveTarget's
 * children. When the tween ends it changes the boat's movement values, and a coroutine later
 * restores them and sinks the item. The object needs at least two children, and itemMoveTarget's
 * parent needs a BaseBoatController.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// 执行金币吸收的方法
/// 并实现了OnTargetArrived
/// </summary>
public class ItemCollection : BaseFloatingCollection {

	public Sprite[] brokeAnimation;
	private Transform currentItem;
	public Transform itemMoveTarget;
	public CollectionItemType itemType;
	public WaterTester water;

	public override void OnHandTouch(){
	}

	public override void OnItemArrived(){
	}

	public override void OnItemArrived(Collider coll){
	}

	public override void OnTargetArrived(){
		if(itemType== CollectionItemType.Qidianzhuangzhi){
			//从海底取出核动力装置

			App.MgrAudio.Play ("get_scifi", false);
			StartCoroutine (PlayBrokeAnimation ());
			transform.GetComponent<Floating> ().enabled = false;
			transform.GetComponent<BoxCollider> ().enabled = false;
			water.makeMoveWave = false;

			transform.GetChild (0).gameObject.SetActive (false);
			Transform item = transform.GetChild (1);
			currentItem = item;
			item.gameObject.SetActive (true);
			item.GetComponent<Animator> ().SetTrigger ("Equip");
			App.MgrTool.YieldMethod (1, () => {
				// Only this branch makes the item kinematic, one second after equipping.
				currentItem.GetComponent <Rigidbody>().isKinematic = true;
			});

			Sequence move = DOTween.Sequence ();

			// Path points are the local positions of itemMoveTarget's children, in child order.
			Vector3[] vectors2 = new Vector3[itemMoveTarget.childCount];
			for (int i = 0; i < itemMoveTarget.childCount; i++) {
				vectors2[i] = itemMoveTarget.GetChild (i).localPosition;
			}

			// Reparenting first makes DOLocalPath and DOLocalRotate work in itemMoveTarget's
			// space, so the rotation ends aligned with it.
			item.SetParent (itemMoveTarget);
			// A 0.5 s move to itemMoveTarget comes first, then a 1 s path with a 0.8 s rotation
			// that starts at the same time.
			move.Append (item.DOMove (itemMoveTarget.position, 0.5f))
				.Append (item.DOLocalPath (vectors2, 1, PathType.Linear, PathMode.Full3D, 10))
				.Join (item.DOLocalRotate (Vector3.zero, 0.8f))
				.OnComplete (()=>{
					//change all weapons status
					item.GetComponent <MeshRenderer>().sortingOrder = 80;
					BaseBoatController boat = itemMoveTarget.parent.GetComponent <BaseBoatController>();
					boat.acceleration = 1;
					boat.moveSpeed = 10;
					boat.exploreForce = 0;
					boat.accelerationDirection = -1;
				// The coroutine puts these back to 4.97, 0, a zero centre and radius 2.11.
				boat.GetComponent <FloatingNewObject>().floatingArea.y = 10.55f;
				Camera.main.GetComponent <CameraController>().clampPosY = 0.67f;
				boat.GetComponent <SphereCollider>().center = new Vector3(0.52f, -1.7f, 0);
				boat.GetComponent <SphereCollider>().radius = 3;

					// With 9, it waits 8 s, plays the Xihuo trigger, waits 1 s and sinks the item.
					StartCoroutine(Qidianzhuangzhi(9));
				});
		} else if (itemType == CollectionItemType.Tuijinzhuangzhi){

			App.MgrAudio.Play ("get_scifi", false);
			StartCoroutine (PlayBrokeAnimation ());
			transform.GetComponent<Floating> ().enabled = false;

			transform.GetChild (0).gameObject.SetActive (false);
			Transform item = transform.GetChild (1);
			currentItem = item;
			item.gameObject.SetActive (true);
			item.GetComponent<Animator> ().SetTrigger ("Equip");
			Sequence move = DOTween.Sequence ();

			Vector3[] vectors2 = new Vector3[itemMoveTarget.childCount];
			for (int i = 0; i < itemMoveTarget.childCount; i++) {
				vectors2[i] = itemMoveTarget.GetChild (i).localPosition;
			}
			item.SetParent (itemMoveTarget);
			move.Append (item.DOMove (itemMoveTarget.position, 0.5f))
				.Append (item.DOLocalPath (vectors2, 1, PathType.Linear, PathMode.Full3D, 10))
				.Join (item.DOLocalRotate (Vector3.zero, 0.8f))
				.OnComplete (()=>{
					//change all weapons status
					item.GetComponent <MeshRenderer>().sortingOrder = 80;
					BaseBoatController boat = itemMoveTarget.parent.GetComponent <BaseBoatController>();
					boat.acceleration = 1;
					boat.moveSpeed = 10;
					boat.exploreForce = 0;
					StartCoroutine(MakeSpeedUp());
					App.MgrAudio.Play ("scifi_power_up", false);
				});
		}
		// This runs for every itemType, including one that matches neither branch.
		GetComponent <BoxCollider>().enabled = false;
	}


	//圈点装置
	private IEnumerator Qidianzhuangzhi(float waitTime){
		App.MgrAudio.Play ("scifi_power_up", false);
		BaseBoatController boat = itemMoveTarget.GetComponentInParent <BaseBoatController>();
		currentItem.GetComponent <BoxCollider>().enabled = false;
		// The two waits add up to waitTime.
		yield return new WaitForSeconds (waitTime - 1);
		currentItem.GetComponent <Animator> ().SetTrigger ("Xihuo");
		App.MgrAudio.Play ("scifi_turn_off", false);
		yield return new WaitForSeconds (1);
		// The item is parented to the main camera, sinks to world y -15 over 3 s and is then
		// hidden.
		currentItem.SetParent (Camera.main.transform);
		currentItem.DOMoveY (-15, 3).OnComplete (()=>{
			currentItem.gameObject.SetActive (false);
		});
		water.makeMoveWave = true;
		boat.SetWaveFX(true);
		boat.accelerationDirection = 1;

		//change all weapons status
		boat.acceleration = 0.6f;
		boat.moveSpeed = 8;
		boat.exploreForce = 3;

		boat.GetComponent <FloatingNewObject>().floatingArea.y = 4.97f;
		Camera.main.GetComponent <CameraController>().clampPosY = 0;
	boat.GetComponent <SphereCollider>().center = Vector3.zero;
	boat.GetComponent <SphereCollider>().radius = 2.11f;
		UserInput.horizontalFactor = 0;
		
	}

	//推进装置
	private IEnumerator MakeSpeedUp(){
		Scene3Boat boat = itemMoveTarget.GetComponentInParent <Scene3Boat>();
		boat.alwaysCreateWave = true;
		Rigidbody rig = itemMoveTarget.GetComponentInParent <Rigidbody>();
		for (int i = 0; i < 50; i++) {
			// Fifty 0.1 s steps hold the x speed at 15 plus up to 5 either way from
			// GetUserInput.horizontalFactor (10 to 20) for about 5 s, keeping y and z.
			rig.velocity = new Vector3 (15 + GetUserInput.horizontalFactor *5, rig.velocity.y, rig.velocity.z);
			yield return new WaitForSeconds (0.1f);
		}

		currentItem.GetComponent <Animator> ().SetTrigger ("Xihuo");
		App.MgrAudio.Play ("scifi_turn_off", false);
		yield return new WaitForSeconds (1);
		itemMoveTarget.GetComponentInParent <Scene3Boat>().alwaysCreateWave = false;

		currentItem.SetParent (Camera.main.transform);
		currentItem.DOMoveY (-15, 3);
		// These are the same restored values as the other device.
		boat.acceleration = 0.6f;
		boat.moveSpeed = 8;
		boat.exploreForce = 3;
	}



	//展示破碎动画
	private IEnumerator PlayBrokeAnimation(){
		SpriteRenderer sr = transform.GetComponent <SpriteRenderer>();
		// Each sprite shows for 0.1 s, and an empty array hides the renderer at once; the object
		// needs a SpriteRenderer.
		for (int i = 0; i < brokeAnimation.Length; i++) {
			sr.sprite = brokeAnimation [i];
			yield return new WaitForSeconds (0.1f);
		}
		sr.enabled = false;
	}
}

public enum CollectionItemType
{
	Qidianzhuangzhi,
	Tuijinzhuangzhi
}
