/*
 * Scene manager whose Unlock switches the selection view to its unlocked look; Lock adds nothing
 * to the base behaviour.
 */
using UnityEngine;

public class MgrSelect : MgrScene
{
    public SpriteRenderer[] sprites;
    public SpriteRenderer[] spritesNeedToHide;
    public GameObject[] boatNeedToShow;
    public GameObject[] chains;

    public override void Lock()
    {
        base.Lock();
    }

    /// <summary>
    /// After the base unlock, both sprite lists are hidden by disabling their renderers, the boat
    /// objects are shown and every chain object is deactivated.
    /// </summary>
    public override void Unlock()
    {
        base.Unlock();
        foreach (var item in sprites)
        {
            item.enabled = false;
        }
        foreach (var item in spritesNeedToHide)
        {
            item.enabled = false;
        }
        foreach (var item in boatNeedToShow)
        {
            item.SetActive(true);
        }
        for (int i = 0; i < chains.Length; i++)
        {
            chains[i].SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
