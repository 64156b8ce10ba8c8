/*
 * Describes one payment option: provider selects the store used by Purchase, and marketId is sent
 * to the server with the purchase.
 */
using System;

[Serializable]
public class PurchaseProviderData
{
    public PurchaseProvider provider;
    public int marketId;
    public string name = string.Empty;
    public string url = string.Empty;
}
