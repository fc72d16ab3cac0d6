/*
 * Unless isFree, after 3 s asks App.MgrUnlock.CheckUnlock; a false result turns horizontal input
 * off, and the callback given to it turns it back on.
 */
using UnityEngine;

public class MgrExp : MgrScene
{
    public bool isFree;
    // Use this for initialization
    void Start()
    {
        if (isFree)
        {
            return;
        }
        App.MgrTool.YieldMethod(3f, () =>
        {
            if (!App.MgrUnlock.CheckUnlock(() =>
            {
                GetComponent<UserInput>().getHorizontalInput = true;
            }))
            {
                GetComponent<UserInput>().getHorizontalInput = false;
            }
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
