/*
 * Shop window. LoadProducts fills ItemParent with a prompt row, one row per shop template that
 * passes the id filter, and a trailing empty row, and it records each row by product id. A buy
 * goes through OnPurchase, which opens the "Waiting" window and calls the store manager. The store
 * manager's purchase-state event arrives in OnPurchaseCallback, which closes that window and
 * queues the row update on an AsyncActionManager that Update drains. The purchase subscription
 * lasts from Start to OnDestroy, and the back button hook lasts from OnEnable to OnDisable.
 */
using Assets.Code.Core;
using Assets.Code.Utils;
using Assets.Code.Views.FloatingWindow;
using Code.Core;
using Code.Settings;
using Code.TemplateData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Code.Views.Shope
{
    public class ShopViewController : MonoBehaviour
    {
        public Transform ItemParent;
        /// <summary>
        /// These prefabs are static, so they are loaded once and shared by every opening of the
        /// shop.
        /// </summary>
        private static GameObject _itemEmptyPrefab;
        private static GameObject _itemPromptPrefab;
        /// <summary>
        /// Keyed by ProductId. Dictionary.Add throws on a repeated key, so product ids in the shop
        /// data must be unique.
        /// </summary>
        private Dictionary<string, ShopItemController> _shopList = new Dictionary<string, ShopItemController>();

        /// <summary>
        /// Set by a successful no-ads purchase in this instance, so a rebuild hides the no-ads
        /// product even while the saved NoAds flag is false.
        /// </summary>
        private bool _noAds = false;

        private AsyncActionManager _asyncManager = new AsyncActionManager();

        // Use this for initialization
        void Start()
        {
            if (_itemEmptyPrefab == null)
            {
                _itemEmptyPrefab = Resources.Load<GameObject>("Prefabs/UIPrefabs/Shop/ShopItemEmpty");
            }
            if (_itemPromptPrefab == null)
            {
                _itemPromptPrefab = Resources.Load<GameObject>("Prefabs/UIPrefabs/Shop/ShopItemPrompt");
            }
            // Removed again in OnDestroy so the store manager does not keep calling a destroyed
            // view.
            GameSettings.Instance.PlayerSaveData.MyStoreManager.OnPurchaseStateChanged += OnPurchaseCallback;

            LoadProducts();
            MyUtils.UpdateTextFont();
        }

        void OnDestroy()
        {
            GameSettings.Instance.PlayerSaveData.MyStoreManager.OnPurchaseStateChanged -= OnPurchaseCallback;
        }

        void OnEnable()
        {
            GameController.Instance.RegisterBackButton(this.OnBack);
        }

        void OnDisable()
        {
            GameController.Instance.UnRegisterBackButton(this.OnBack);
        }

        private void LoadProducts()
        {
            // Old rows and their map entries are cleared together, so the map only holds rows from
            // this build.
            MyUtils.DestroyChild(ItemParent);
            _shopList.Clear();

            // The prompt is added as the first child, before any product row.
            GameObject prompt = Instantiate(_itemPromptPrefab);
            prompt.transform.SetParent(ItemParent);
            prompt.transform.localScale = Vector3.one;
            prompt.transform.localPosition = Vector3.zero;

            var datas = TemplateDataManager.ShopDataManager.DataDict;
            var isNoAds = GameSettings.Instance.PlayerSaveData.MyStoreData.NoAds || _noAds;

            foreach (var data in datas)
            {
                ShopTemplateData template = data.Value;
                // Ids containing "noneed" or "weapon" are always skipped. Ids containing "noads"
                // are skipped once no-ads is owned. For example, "pack_noads" with NoAds true gets
                // no row.
                if (template.ProductId.Contains("noneed") || template.ProductId.Contains("weapon") || (template.ProductId.Contains("noads") && isNoAds))
                {
                    continue;
                }
                var prefabPath = string.Format("Prefabs/UIPrefabs/Shop/{0}", template.Prefab);
                var prefab = Resources.Load<GameObject>(prefabPath);
                // A missing prefab is logged and the product is skipped, so it also gets no entry
                // in _shopList.
                if (prefab == null)
                {
                    Logger.LogErrorFormat("prefab not found, product id={0}, prefab={1}", template.ProductId, prefabPath);
                    continue;
                }
                GameObject obj = Instantiate(prefab);
                obj.transform.SetParent(ItemParent);
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                ShopItemController con = obj.GetComponent<ShopItemController>();
                // A product counts as owned when its id is in the saved OwnedProductList.
                bool isOwned = GameSettings.Instance.PlayerSaveData.MyStoreData.OwnedProductList.Contains(template.ProductId);
                ShopItemContext o = new ShopItemContext()
                {
                    ProductId = template.ProductId,
                    Name = SmartLocalization.LanguageManager.Instance.GetTextValue(template.ProductId),
                    Description = template.Description,
                    Price = template.LocalPrice,
                    Icon = template.Icon,
                    SaleDiscount = template.SaleDiscount,
                    IsOwned = isOwned,
                };
                // Each row's button reports back here with its own product id.
                con.OnPurchaseCheck = OnPurchase;
                con.UpdateBy(o);

                _shopList.Add(template.ProductId, con);
            }

            // The empty row is added last, after every product.
            var empty = Instantiate(_itemEmptyPrefab);
            empty.transform.SetParent(ItemParent);
            empty.transform.localScale = Vector3.one;
            empty.transform.localPosition = Vector3.zero;
        }

        private void OnPurchaseCallback(IAPState state, string productId)
        {
            // The waiting window is closed before the state is checked, so it closes on failure as
            // well as on success.
            WindowManager.Instance.CloseWindow("Waiting", null);
            // The UI change is queued and runs on the next Update rather than inside the store
            // callback.
            _asyncManager.RegisterAction(() =>
            {
                if (state == IAPState.Success)
                {
                    var data = TemplateDataManager.ShopDataManager.Get(productId);
                    // Only successful nonconsumable purchases change rows. A no-ads product hides
                    // its row, a "gunsuit" product is re-rendered as owned, and anything else
                    // leaves the list as it is.
                    if (data.Type == ShopDataType.Nonconsumable)
                    {
                        if (productId.Contains("noads"))
                        {
                            _noAds = true;
                            ShopItemController con;
                            // TryGetValue leaves con null when the product has no row, for example
                            // when it was filtered out or its prefab was missing.
                            this._shopList.TryGetValue(productId, out con);
                            if (con != null)
                            {
                                con.gameObject.SetActive(false);
                            }
                        }
                        else if (productId.Contains("gunsuit"))
                        {
                            ShopItemController con;
                            this._shopList.TryGetValue(productId, out con);
                            if (con != null)
                            {
                                con.Context.IsOwned = true;
                                con.UpdateBy(con.Context);
                            }
                        }
                    }
                }
            });
        }

        public void OnPurchase(string purchaseId)
        {
            // When the remote config forbids buying, only a green floating prompt is shown. No
            // waiting window opens and no purchase starts.
            if (!WebConfigManager.Instance.Config.OtherConfig.CanBuy)
            {
                FloatingWindowController.SimpleFloatPrompt("Beta测试阶段，无法购买", FloatingWindowType.Green);
                return;
            }
            Logger.Log("Purchase " + purchaseId);
            // Opened here and closed by OnPurchaseCallback when the store reports a result.
            WindowManager.Instance.OpenWindow("Waiting", null, null);
            SoundManager.Instance.PlaySingleSfxOneShot(SoundType.NormalSound);
            GameSettings.Instance.PlayerSaveData.MyStoreManager.Purchase(purchaseId);
        }

        public void OnRestorePurchase()
        {
            IAPManager.Instance.RestorePurchases();
        }

        public void OnBack()
        {
            WindowManager.Instance.CloseWindow("Shop", null);
        }

        // Update is called once per frame
        void Update()
        {
            // Runs the actions that OnPurchaseCallback queued.
            _asyncManager.ExecuteAsyncAction();
        }
    }
}
