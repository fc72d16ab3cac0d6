using UnityEngine;

/// <summary>
/// A scene part that is locked until the unlock is bought.
/// </summary>
public class MgrScene : MonoBehaviour
{
    protected bool isLocked = true;

    protected void Awake()
    {
        if (App.MgrUnlock.CheckUnlock(Unlock))
            Unlock();
        else
            Lock();
    }

    public virtual void Lock()
    {
        isLocked = true;
    }

    public virtual void Unlock()
    {
        isLocked = false;
    }
}
