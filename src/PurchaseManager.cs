using UnityEngine;
using DEBUG = UnityEngine.Debug;

/// <summary>
/// Warnning:
/// This enum contains a sequential series and order of values.
/// so changing the values may cause problem. (Prefer add new items to the end).
/// </summary>
public enum PurchaseProvider
{
    /// <summary>
    /// Null is 0, the value an unset PurchaseProvider field holds.
    /// </summary>
    Null,
    Bazaar,
    Charkhoone,
    HamrahVas
}
public enum PurchaseType
{
    Consumable,
    Subscription
}
