/*
 * Plain data holder that pairs display text and a quantity with a commodity key and an optional
 * image URL.
 */
using UnityEngine;

public class CommodityText
{
    public string text;
    public int quantity;
    public string commodityKey;
    public string url;

    public CommodityText(string text, int quantity, string commodityKey, string url = null)
    {
        this.text = text;
        this.quantity = quantity;
        this.commodityKey = commodityKey;
        this.url = url;
    }
}
