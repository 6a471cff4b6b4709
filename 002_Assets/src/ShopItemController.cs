/*
 * Renders one shop row from a ShopItemContext: name, price, description, icon, an optional sale
 * badge and the purchase button. The button's look and enabled state depend on ownership. A click
 * calls OnPurchaseCheck with the row's current product id. ShopViewController sets OnPurchaseCheck
 * before calling UpdateBy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemController : MonoBehaviour {

    public Text Name;
    public Text Price;
    public Text Description;
    public Image Icon;
    public ShopItemContext Context;
    public Button PurchaseButton;

    public System.Action<string> OnPurchaseCheck;

    public Image SaleImage;

    public Sprite OwnedBgImage;
    public Sprite NotOwnedBgImage;

    public Text SaleDiscountText;

    void Start () {
        // Context is read at click time, so after a later UpdateBy the click sends the id of the
        // newest context.
        PurchaseButton.onClick.AddListener(() => OnPurchaseCheck(this.Context.ProductId));
    }

    public void UpdateBy(ShopItemContext context)
    {
        Context = context;

        // The badge only shows for a positive discount on an unowned item. For example,
        // SaleDiscount 30 shows "-30%".
        SaleImage.gameObject.SetActive(Context.SaleDiscount > 0 && !context.IsOwned);
        if (Context.SaleDiscount > 0 && !context.IsOwned)
        {
            SaleDiscountText.text = string.Format("-{0}%", Context.SaleDiscount);
        }

        Name.text = context.Name;
        Description.text = context.Description;
        Price.text = context.Price;
        Icon.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Shop/" + context.Icon).sprite;

        if (context.IsOwned)
        {
            PurchaseButton.image.sprite = OwnedBgImage;
            // An owned item shows the localized "received" label instead of a price, and its
            // Button component is disabled.
            Price.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Rwd_received");
            PurchaseButton.enabled = false;
        }
        else
        {
            PurchaseButton.image.sprite = NotOwnedBgImage;
            PurchaseButton.enabled = true;
        }
        Icon.SetNativeSize();

        // An effect prefab named after the icon is optional. When it exists, an instance is placed
        // under the icon at the prefab's own local position.
        var effect = Resources.Load<GameObject>("Prefabs/EffectPrefabs/Effect_" + context.Icon);
        if (effect != null)
        {
            var newEffect = Instantiate(effect);
            newEffect.transform.SetParent(this.Icon.transform);
            newEffect.transform.localPosition = effect.transform.localPosition;
            newEffect.transform.localScale = Vector3.one;
        }

        if (context.Icon.Contains("6w"))
        {
            // The shift is added to the button's current position, so it grows by 2 units on every
            // UpdateBy call for such an icon.
            this.PurchaseButton.transform.localPosition += new Vector3(0, 2, 0);
        }
    }
}
