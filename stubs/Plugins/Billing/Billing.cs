// Stand-in for the store's in-app billing service: nothing is ever paid for here. A purchase is answered
// "not paid" unless a test's own call has marked the product bought.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Billing
{
    static HashSet<string> _bought = new HashSet<string>();

    public static void MarkBoughtForTest(string productId) { _bought.Add(productId); }

    public static bool IsBought(string productId) { return _bought.Contains(productId); }

    public static void Purchase(string productId, Action<string, bool> done)
    {
        bool paid = IsBought(productId);
        Debug.Log("[Billing] purchase " + productId + ": " + (paid ? "bought" : "not paid"));
        done(productId, paid);
    }
}
