using System;
using System.Collections.Generic;
using UnityEngine;
using Store;

/// <summary>
/// The purchase check: asks the store whether the unlock is bought.
/// </summary>
public class MgrUnlock : MonoBehaviour
{
    public const string UnlockProduct = "unlock_all";

    private readonly List<Action> waiting = new List<Action>();

    void Awake()
    {
        Billing.Bought += OnBought;
    }

    void OnDestroy()
    {
        Billing.Bought -= OnBought;
    }

    /// <summary>
    /// True if the unlock is bought. Otherwise false, and onUnlocked runs once it is bought.
    /// </summary>
    public bool CheckUnlock(Action onUnlocked)
    {
        if (Billing.IsBought(UnlockProduct))
            return true;
        if (onUnlocked != null)
            waiting.Add(onUnlocked);
        return false;
    }

    private void OnBought(string product)
    {
        if (product != UnlockProduct)
            return;
        var actions = new List<Action>(waiting);
        waiting.Clear();
        foreach (var action in actions)
            action();
    }
}
