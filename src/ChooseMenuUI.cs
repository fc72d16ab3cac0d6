/*
 * On Awake it sets a 60 fps target and loops the background audio. A tap on a selectable object
 * shakes its parent, loads the level named after it, fades the music and plays a press sound.
 */
using UnityEngine;

/// <summary>
/// 选关Controller 处理选关和始末声的播放
/// </summary>
public class ChooseMenuUI : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		Application.targetFrameRate = 60;
		App.MgrAudio.Play ("background", true);
	}

	public void OnTapRecognizerTouch(TapGesture gesture){
		if (gesture.Selection != null) {
			App.MgrTool.TweenShake (gesture.Selection.transform.parent.gameObject, 0);
			App.MgrLevel.Load (gesture.Selection.name, 0.3f, LoadType.LoadingCacheStreamFadeAsync);
			App.MgrAudio.DestroyAudio ("background", 0.5f, false);
			App.MgrAudio.Play ("press");
			// After the first accepted tap, the recognizer stops sending messages.
			GetComponent<TapRecognizer> ().UseSendMessage= false;
		}
	}

}
