/*
 * Plain data for one shop entry, with the price held as text.
 */
using UnityEngine;

public class ShopItemContext {
    public string ProductId;
    public string Price;
    public string Name;
    public string Description;
    public string Icon;
    public int SaleDiscount;
    public bool IsOwned = false;
}
