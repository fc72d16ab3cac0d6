/*
 * Raises onTriggerEnter when a 3D or 2D collider named "Boat" enters, either on every entry or,
 * with onlyActiveOne set, once until ResetTriggerStatus clears the flag.
 */
using System;
using UnityEngine;

public class TriggerController : MonoBehaviour
{
    public Action onTriggerEnter;
    public bool onlyActiveOne = false;
    /// <summary>
    /// Read and set only in one-shot mode.
    /// </summary>
    bool triggerFlag = false;
    private void OnTriggerEnter(Collider other)
    {
        // 固定会触发的triggerenter
        if (!onlyActiveOne)
        {
            if (onTriggerEnter != null)
            {
                if (other.name == "Boat")
                {
                    onTriggerEnter();
                }
            }
        }
        // 只触发一次的trigger
        else
        {
            // The flag is set only when a subscriber was actually called, so an entry that happens
            // before anyone subscribes does not use up the single shot.
            if (other.name == "Boat" && !triggerFlag && onTriggerEnter != null)
            {
                onTriggerEnter();
                triggerFlag = true;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!onlyActiveOne)
        {
            if (onTriggerEnter != null)
            {
                if (collision.name == "Boat")
                {
                    onTriggerEnter();
                }
            }
        }
        else
        {
            if (collision.name == "Boat" && !triggerFlag && onTriggerEnter != null)
            {
                onTriggerEnter();
                triggerFlag = true;
            }
        }
    }

    public void ResetTriggerStatus()
    {
        triggerFlag = false;
    }
}
