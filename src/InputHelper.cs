using UnityEngine;

/// <summary>
/// this is universally used as a neat way to get touch input (independent of device type User and Simulator)
/// 这个是个为通用手势输入（Android IOS PC等）提供的API 现在还是半成品
/// </summary>
[RequireComponent (typeof (TapRecognizer))]
public class InputHelper : MonoBehaviour 
{
	void Start() 
	{
		TapRecognizer recognizer = GetComponent <TapRecognizer>();
		recognizer.OnGesture += Tap_Gesture;

		DragRecognizer drag = GetComponent <DragRecognizer>();
		drag.OnGesture += Drag_Gesture;
	}


	void Tap_Gesture(TapGesture e)
	{
		GameObject selected = e.Selection;
		if (null != selected)
		{
			Vector3 worldPos;
			var raycast = e.Raycast;
			worldPos = raycast.Hit3D.point;
			Debug.Log (selected.name + " pos:" + worldPos);

		}
		else
		{

		}
	}

	void Drag_Gesture(DragGesture e)
	{
		GameObject selected = e.Selection;
		if (null != selected)
		{
			Vector3 worldPos;
			var raycast = e.Raycast;
			worldPos = raycast.Hit3D.point;

			Debug.Log ("drag:" + selected.name + " pos:" + worldPos);
		}
		else
		{

		}
	}
}
