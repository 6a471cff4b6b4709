/*
 * Fills a label made of a number and an icon, used for rewards and prices. The (number, id)
 * overload picks a format by item id: money shows a shop price, score a suffixed number, and other
 * items their count with an icon from the item template. The other overloads set the text alone,
 * or the text with an optional icon.
 */
using Assets.Code.Core;
using Code.Settings;
using Code.TemplateData;
using UnityEngine;
using UnityEngine.UI;
using PlayerData = Code.Settings.PlayerData;

public class NumberLabelController : MonoBehaviour
{
    public Text Number;
    public Image Icon;
    /// <summary>
    /// Put in front of every icon resource path loaded here.
    /// </summary>
    public string PathPrefix = "Prefabs/UIPrefabs/Common/";

    void Awake()
    {

    }

    public void UpdateBy(int number, int id)
    {
        var itemInfo = TemplateDataManager.ItemTemplateManager.Get(id);
        var resId = string.Empty;
        if (itemInfo != null)
        {
            resId = itemInfo.Icon;
        }
        switch ((PlayerData.ItemId)id)
        {
            case PlayerData.ItemId.Money:
                ShopTemplateData shopData;
                // The product key is a fixed prefix followed by the number, so 5 looks up the
                // entry ending in "weapon5"; when that entry is found, the shop's local price
                // replaces the number.
                TemplateDataManager.ShopDataManager.DataDict.TryGetValue("com.milaren.shootemup.weapon" + number, out shopData);
                var price = number.ToString();
                if (shopData != null)
                {
                    price = shopData.LocalPrice;
                }
                Number.text = price;
                Icon.gameObject.SetActive(false);
                break;

            case PlayerData.ItemId.Score:
                Number.text = number + " Score";
                Icon.gameObject.SetActive(false);
                break;

            default:
                Number.text = number.ToString();
                // Piece items show owned against required: 3 held with number 10 gives "3/10".
                if (resId.Contains("Piece"))
                {
                    var current = GameSettings.Instance.PlayerSaveData.Inventory.GetNum(id);
                    Number.text = $"{current}/{number}";
                }
                Icon.sprite = Resources.Load<Image>(PathPrefix + resId).sprite;
                break;
        }
    }

    /// <summary>
    /// Shows the number beside the icon the label already has (the coin of a price, the video of a video unlock).
    /// </summary>
    public void UpdateBy(int number)
    {
        Number.text = number.ToString();
    }

    public void UpdateBy(string label, string icon = null)
    {
        Number.text = label;
        // A null icon hides the image; any other value is loaded under PathPrefix and shown.
        if (icon == null)
        {
            Icon.gameObject.SetActive(false);
        }
        else
        {
            Logger.LogFormat("icon path = {0}",PathPrefix + icon);
            Icon.sprite = Resources.Load<Image>(PathPrefix + icon).sprite;
            Icon.gameObject.SetActive(true);
        }
    }
}
