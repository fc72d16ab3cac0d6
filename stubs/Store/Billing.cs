// Stand-in for the app store's billing service. It answers "not bought": nothing in the game or
// the player buys. Only a test's own call to TestPurchase marks a product as bought.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Store
{
    public static class Billing
    {
        static readonly HashSet<string> bought = new HashSet<string>();
        public static event Action<string> Bought;

        static Billing() { Engine.OnReset += () => bought.Clear(); }

        public static bool IsBought(string productId) => bought.Contains(productId);

        /// <summary>For tests only: what a completed purchase would report.</summary>
        public static void TestPurchase(string productId)
        {
            if (bought.Add(productId)) Bought?.Invoke(productId);
        }
    }
}
