/*
 * Turns finger input into progress on Scene4Manager.wheelNumber during a rescue. A touch on the
 * left half of the screen uses circular wheel turning, and one on the right half uses leftward
 * swipes. Both raise wheelNumber and rotate the wheel sprite. Releasing the finger starts a
 * coroutine that drains the value back toward zero until the next touch. EnableFinger and
 * DisableFinger add and remove all four handlers as a set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WheelController : MonoBehaviour
{
    public Scene4Manager manager;

    public UserInput userInput;

    public float rotateSpeed = 50.0f;

    [Tooltip("松开触摸时，恐龙后退速度比例")]public float releaseRate = 1.0f;

    Vector3 oldDir;
    float oldPosX = 0;

    /// <summary>
    /// Time of the last fright animation; starting at 0 lets the first release play it once 2 s
    /// have passed.
    /// </summary>
    float jinghuangCD;

    bool useRotateMode = false;


    public void EnableFinger()
    {
        userInput.dragRecognizer.OnGesture += DragRecognizer_Wheel;
        userInput.dragRecognizer.OnGesture += DragRecognizer_Drag;
        userInput.fingerDown.OnFingerDown += FingerDown_Wheel;
        userInput.fingerUp.OnFingerUp += FingerUp_Wheel;
    }

    void FingerUp_Wheel(FingerUpEvent eventData)
    {
        // Limits the fright animation to once every 2 s no matter how often the finger is lifted.
        if(Time.time - jinghuangCD > 2)
        {
            manager.m_xunmenglong.PlayJinghuangAnimator();
            jinghuangCD = Time.time;
        }
        // Starts by name so FingerDown and DisableFinger can stop it by name; a drain already
        // running from another finger is stopped first.
        StopCoroutine("MinusWheelNumber");
        StartCoroutine("MinusWheelNumber");
        App.MgrAudio.DestroyAudio("haul_back");
    }

    void FingerDown_Wheel(FingerDownEvent eventData)
    {
        // The mode is fixed for the whole touch by where the finger first comes down.
        if(eventData.Position.x < Screen.width / 2f)
        {
            useRotateMode = true;
        }else
        {
            useRotateMode = false;
        }
        App.MgrAudio.DestroyAudio("release");
        manager.m_xunmenglong.PlayYouyongAnimator();
        // Touching again halts the drain, so wheelNumber holds while the player acts.
        StopCoroutine("MinusWheelNumber");
        oldPosX = eventData.Position.x;
    }

    public void DisableFinger()
    {
        userInput.dragRecognizer.OnGesture -= DragRecognizer_Wheel;
        userInput.dragRecognizer.OnGesture -= DragRecognizer_Drag;
        userInput.fingerDown.OnFingerDown -= FingerDown_Wheel;
        userInput.fingerUp.OnFingerUp -= FingerUp_Wheel;
        StopCoroutine("MinusWheelNumber");
    }

    IEnumerator MinusWheelNumber()
    {
        // At releaseRate 1 each frame removes 0.01, so draining a value of 8 takes about 800
        // frames.
        while (manager.wheelNumber > 0)
        {
            transform.Rotate(Vector3.forward * Time.deltaTime * rotateSpeed * releaseRate);
            manager.wheelNumber -= 0.01f * releaseRate;
            App.MgrAudio.Play("release");
            if (manager.wheelNumber <= 0.01f)
            {
                App.MgrAudio.DestroyAudio("release");
            }
            yield return null;
        }
    }

    void DragRecognizer_Drag(DragGesture gesture)
    {
        if (useRotateMode) return;
        // Only leftward movement counts, and oldPosX is updated only then, so moving right adds
        // nothing until the finger passes its leftmost point again.
        if (gesture.Position.x < oldPosX)
        {
            transform.Rotate(Vector3.back * Time.deltaTime * rotateSpeed);
            manager.wheelNumber += 0.07f;
            oldPosX = gesture.Position.x;
            App.MgrAudio.Play("haul_back");
        }
    }

    void DragRecognizer_Wheel(DragGesture gesture)        
    {
        if (!useRotateMode) return;
        Vector3 centerPos = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 tmpVec = new Vector3(gesture.Position.x - centerPos.x, gesture.Position.y - centerPos.y, 0);
        // The z of the cross product of the previous and current finger vectors, measured from the
        // wheel centre in screen pixels, gives the turn direction. Its size grows with both radius
        // and angle, so 1000 sets the minimum movement that counts. Negative (clockwise) adds
        // 0.03, positive removes 0.01, and smaller moves bleed 0.003. oldDir starts at zero, so
        // the first drag of a touch always takes the small-move branch.
        float cross = Vector3.Cross(oldDir, tmpVec).z;
        if (Mathf.Abs(cross) > 1000)
        {
            if (cross > 0 && manager.wheelNumber > 0)
            {
                transform.Rotate(Vector3.forward * Time.deltaTime * rotateSpeed);
                manager.wheelNumber -= 0.01f;
                App.MgrAudio.Play("haul_back");
            }
            else if (cross < 0)
            {
                transform.Rotate(Vector3.back * Time.deltaTime * rotateSpeed);
                manager.wheelNumber += 0.03f;
                App.MgrAudio.Play("haul_back");
            }
            else if(cross == 0)
            {
                App.MgrAudio.DestroyAudio("haul_back");
            }
        }
        else
        {
            if (manager.wheelNumber > 0)
                manager.wheelNumber -= 0.003f;
        }
        oldDir = tmpVec;
    } 
}
