/*
 * Handles the result of an in-app purchase and keeps the no-ads flag and the list of owned suit
 * products. A failed purchase shows a red prompt and stops. A successful one shows a green prompt,
 * looks up the shop entry by product id, and branches on the entry type and on substrings of the
 * id. Non-consumables either set the no-ads flag and grant gold, unlock one item parsed from the
 * id, or unlock every item of a suit. Ids containing "coin" grant gold. ItemReturnGoldUtil sums
 * the prices of suit items the player already owns and pays that sum back in gold after the suit
 * is unlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Code.Settings.PlayerData;
using Assets.Code.Views.FloatingWindow;
using Code.TemplateData;
using Newtonsoft.Json;

namespace Assets.Code.Settings
{
    /// <summary>
    /// Accumulates a gold refund across several AddItem calls, then pays it once through
    /// ReturnMoney.
    /// </summary>
    public class ItemReturnGoldUtil
    {
        /// <summary>
        /// 返回金币数
        /// </summary>
        public int ReturnNumber { get; private set; }

        /// <summary>
        /// Adds the template Price only when the player already owns itemId; unowned ids and ids
        /// with no template add nothing, e.g. owned items priced 300 and 500 leave ReturnNumber at
        /// 800.
        /// </summary>
        public void AddItem(int itemId)
        {
            var dataManager = global::Code.Settings.GameSettings.Instance.PlayerSaveData.ProductData;
            var owned = dataManager.IsOwned(itemId);
            if (owned)
            {
                var item = TemplateDataManager.ItemTemplateManager.Get(itemId);
                if (item == null)
                {
                    return;
                }
                ReturnNumber += item.Price;
            }
        }

        /// <summary>
        /// 给玩家的钱
        /// </summary>
        public void ReturnMoney()
        {
            // With nothing accumulated, no coins are spawned and no prompt is shown.
            if (ReturnNumber > 0)
            {
                // Coins spawn at screen centre with the source tag "pay_return", and the localized
                // prompt is formatted with the refunded amount.
                CoinController.AddObject(new UnityEngine.Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2),
                    CoinController.Type.Gold, ReturnNumber, "pay_return", true);
                FloatingWindowController.SimpleFloatPrompt(string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Game_coinreturn"),ReturnNumber), FloatingWindowType.Green);
            }
        }
    }

    /// <summary>
    /// iap内购
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StoreData : BaseDataSave
    {
        /// <summary>
        /// 关闭广告
        /// </summary>
        [JsonProperty]
        public bool NoAds;

        /// <summary>
        /// Ids of bought suit products, appended in the gunsuit branch.
        /// </summary>
        [JsonProperty]
        public List<string> OwnedProductList = new List<string>();

        public void OnPurchaseCallback(Core.IAPState state, string productId)
        {
            if (state != Core.IAPState.Success)
            {
                FloatingWindowController.SimpleFloatPrompt(
                    SmartLocalization.LanguageManager.Instance.GetTextValue("Purchase_failed"),
                    FloatingWindowType.Red);
                return;
            }
            FloatingWindowController.SimpleFloatPrompt(SmartLocalization.LanguageManager.Instance.GetTextValue(
                "Purchase_succeed"), FloatingWindowType.Green);
            // The shop entry supplies the price, type, gold value and suit contents used in every
            // branch below.
            var data = TemplateDataManager.ShopDataManager.Get(productId);
            // TaptapPrice is turned into a string and parsed back as a double for the analytics
            // Pay calls.
            string priceWithCurrencySymbol = data.TaptapPrice.ToString();
            if (data.Type == ShopDataType.Nonconsumable)
            {
                Umeng.GA.Pay(double.Parse(priceWithCurrencySymbol), Umeng.GA.PaySource.AppStore, productId, 1, double.Parse(priceWithCurrencySymbol));
                // The event label is the id from its last dot onward, dot included, so "a.b.noads"
                // gives ".noads"; with no dot the whole id is used.
                var usDot = productId.LastIndexOf('.');
                if (usDot == -1)
                {
                    usDot = 0;
                }
                Umeng.Analytics.Event("ShopBuy", productId.Substring(usDot));
                // Substring checks run in this order, so an id containing both "noads" and
                // "weapon" takes only the no-ads branch.
                if (productId.Contains("noads"))
                {
                    NoAds = true;
                    Code.Core.AdsManager.Instance.HideBanner();
                    InvokeDataChange();
                    // Gold appears at a random point within 100 units of screen centre, worth the
                    // shop entry's Value.
                    CoinController.AddObject(new UnityEngine.Vector3(UnityEngine.Screen.width/2, UnityEngine.Screen.height/2) + (UnityEngine.Vector3)UnityEngine.Random.insideUnitCircle * 100,
                        CoinController.Type.Gold, data.Value, "pay", true);
                }
                else if (productId.Contains("weapon"))
                {
                    // The item id is the last dot-separated segment with "weapon" removed, e.g.
                    // "x.weapon12" gives 12; Int32.Parse throws if what remains is not an integer.
                    string[] sArray = productId.Split('.');
                    string itemIdString = sArray[sArray.Length - 1];
                    int itemId = Int32.Parse(itemIdString.Replace("weapon",string.Empty));
                    global::Code.Settings.GameSettings.Instance.PlayerSaveData.ProductData.UnlockItem(itemId);
                }
                else if (productId.Contains("gunsuit"))
                {
                    OwnedProductList.Add(productId);
                    var contexts = new Views.NewWeaponContext()
                    {
                        Type = Views.NewWeaponContext.ContentType.Weapon
                    };
                    var productData = global::Code.Settings.GameSettings.Instance.PlayerSaveData.ProductData;
                    // Collects refunds for suit pieces the player owned before this purchase.
                    var returnUtil = new ItemReturnGoldUtil();
                    foreach (var suit in
                        data.SuitSet)
                    {
                        // AddItem must run before UnlockItem for each piece, because the reverse
                        // order would find every piece owned and refund all of them; saveTheData
                        // is false here, and InvokeDataChange runs once after the whole suit.
                        returnUtil.AddItem(suit.ItemId);
                        productData.UnlockItem(suit.ItemId, saveTheData:false);
                        contexts.WeaponId.Enqueue(suit.ItemId);
                    }
                    // Ids already waiting in GameController's NewWeaponId queue are skipped, so no
                    // weapon is shown twice.
                    foreach (var itemId in contexts.WeaponId)
                    {
                        if (!GameController.Instance.NewWeaponId.Contains(itemId))
                        {
                            GameController.Instance.NewWeaponId.Enqueue(itemId);
                        }
                    }

                    // The window opens only when none is open; otherwise the new ids stay queued.
                    // Its first callback sends the top-canvas hide event and its second the show
                    // event.
                    if (WindowManager.Instance.GetWindowBy("NewWeapon") == null)
                    {
                        WindowManager.Instance.OpenWindow("NewWeapon", arg =>
                        {
                            Core.GlobalNofitier.Instance.Send(Core.GlobalEvent.UITopCanvasHideEvent,Core.GlobalEventArgs.DefaultNothing);
                        }, (arg1, arg2) =>
                        {
                            Core.GlobalNofitier.Instance.Send(Core.GlobalEvent.UITopCanvasShowEvent, Core.GlobalEventArgs.DefaultNothing);
                        }, contexts,
                            UnityEngine.SceneManagement.LoadSceneMode.Additive);
                    }
                    // Paid after the unlock loop so that the refund covers only pieces owned
                    // beforehand.
                    returnUtil.ReturnMoney();
                    InvokeDataChange();
                }
            }
            else if (productId.Contains("coin"))
            {
                // This branch is for ids that are not non-consumable and contain "coin"; it grants
                // data.Value gold with the same scatter as the no-ads branch.
                Umeng.GA.Pay(double.Parse(priceWithCurrencySymbol), Umeng.GA.PaySource.AppStore, data.Value);
                int usDot = productId.LastIndexOf('.');
                if (usDot == -1)
                {
                    usDot = 0;
                }
                Umeng.Analytics.Event("ShopBuy", productId.Substring(usDot));
                CoinController.AddObject(new UnityEngine.Vector3(UnityEngine.Screen.width/2, UnityEngine.Screen.height/2) + (UnityEngine.Vector3)UnityEngine.Random.insideUnitCircle*100,
                    CoinController.Type.Gold, data.Value, "pay", true);
            }
            else
            {
                // Any other id gets no reward and is only logged.
                Logger.LogErrorFormat("what do you buy? unable to finish. >> {0}", productId);
            }
        }
    }
}
