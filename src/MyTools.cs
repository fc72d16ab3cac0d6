/*
 * Helper component, created on demand, that survives scene loads and runs delayed callbacks and
 * short tweens on itself. Reading Tools or MgrConfig creates a GameObject named "MyTools" with
 * this component when none is held; Awake keeps the first instance in the static field.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class MyTools : MonoBehaviour
{
	private static MyTools m_Tools;
	private float time;
	private float waitTime;
	private float waitTime2;
	private bool guideTouched;
	private bool guideTouched2;

	public static MyTools Tools
	{
		get
		{
			CheckPreExist();
			return m_Tools;
		}
	}

	/// <summary>
	/// 检测是否已经存在管理组件
	/// </summary>
	public static bool CheckPreExist()
	{
		// Reading MgrConfig creates the object when absent, so this check also creates it.
		if (MgrConfig)
			return true;
		else
			return false;
	}

	/// <summary>
	/// 游戏管理组件
	/// </summary>
	public static MyTools MgrConfig
	{
		get
		{
			if (m_Tools)
				return m_Tools;

			GameObject obj = new GameObject("MyTools");

			m_Tools = obj.AddComponent<MyTools>();

			return m_Tools;
		}
	}

	void Awake()
	{
		// AddComponent runs Awake before MgrConfig assigns m_Tools, so a new component is stored
		// here first.
		if (!m_Tools)
		{
			m_Tools = this;
		}
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		time += Time.deltaTime;
	}

	public void ShowGuide(GameObject target, float waitTime, System.Action hideAction)
	{
	}

	public void ShowGuide(GameObject target, float waitTime, float waitTime2, System.Action hideAction, System.Action hideAction2)
	{
	}


	/// <summary>
	/// Runs method after yieldTime seconds, on this object that survives scene loads.
	/// </summary>
	public void YieldMethod(float yieldTime, System.Action method)
	{
		StartCoroutine(IE_YieldMethod(yieldTime, method));
	}

	/// <summary>
	/// A short shake of the touched object, after delay seconds.
	/// </summary>
	public void TweenShake(GameObject target, float delay = 0)
	{
		// Rotates 10° on z from the current angle over 0.05 s; four Yoyo loops go out and back
		// twice, ending at the start angle after 0.2 s.
		target.transform.DOLocalRotate(new Vector3(0, 0, 10), 0.05f).SetRelative().SetLoops(4, LoopType.Yoyo).SetDelay(delay);
	}

	IEnumerator IE_ShowGuide(GameObject target, float waitTime, System.Action hideAction)
	{
		yield return new WaitForSeconds(waitTime);
		if (!guideTouched)
		{
			target.SetActive(true);
		}
	}

	IEnumerator IE_YieldMethod(float yieldTime, System.Action method)
	{
		yield return new WaitForSeconds(yieldTime);
		method?.Invoke();
	}

	IEnumerator IE_YieldMethod(System.Action method)
	{
		yield return new WaitForEndOfFrame();
		method?.Invoke();
	}
}
