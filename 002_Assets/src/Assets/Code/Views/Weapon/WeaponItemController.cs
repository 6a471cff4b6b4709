using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using Assets.Code.Views.Weapon;
using Assets.Code.Core;
using Code.Settings;
using Code.Settings.Product;
using Assets.Code.Views.FloatingWindow;
using Code.TemplateData;

using Assets.Code.Views.Common;
using System.Collections.Generic;
using Code.Gun;
using Assets.Code.Utils;
using SmartLocalization;

/// <summary>
/// This is one row of the weapon list. It shows price or unlock state and handles equip and unlock
/// by gold, video, cash or pieces.
/// </summary>
public class WeaponItemController : MonoBehaviour {
    public Sprite OwnedSprite;
    public Sprite NotOwnedSprite;
    public Image SaleDiscountImage;
    public Text SaleDiscountText;
    public Text Name;
    public Image Icon;
    public NumberLabelController NumberController;
    public Image Background;
    public Sprite OwnedBackgroundSprite;
    public Sprite NotOwnedBackgroundSprite;
    public GameObject GunPanel;
    public GameObject GrenadePanel;
    public Text Description;

    public static string WeaponProductIdPrefix = "com.milaren.shootemup.weapon";
    //武器面板最大值
    public static int MaxAtk = 162;
    public static int MaxSpd = 1800;
    private WeaponStatus _status;
    public Scrollbar AtkScrollbar;
    public Scrollbar SpeedScrollbar;
    public Button CanUseButton;
    public GameObject Parent;
    public Toggle CheckToggle;
    public static GameObject NumberPrefab;
    public static GameObject PiecePrefab;
    private bool _lastRewardState;

    #region 按钮颜色
    public static Color LightYellowColor = new Color(1f, 204 / 255f, 0);
    #endregion
    private AsyncActionManager _asyncManager = new AsyncActionManager();

    private Queue<Action> _asyncActionList = new Queue<Action>();

    public WeaponStatus Status {
        get {
            return _status;
        }
        set {
            _status = value;
            Context.Status = _status;
            Logger.LogFormat("{0} - Set status{1}", Context.ItemId, _status);
            // Every assignment redraws the button, even one that repeats the current value.
            UpdateButton(NumberController, CanUseButton, CheckToggle, this);
        }
    }

    public WeaponItemContext Context;

    public Action<WeaponItemController, bool> OnCheck;

    public Action<int> OnEquipUpdate;

    public Action<WeaponItemController> OnAdsStateChange;

    // Use this for initialization
    void Start() {
        // Only checking matters here. Checking an unused weapon equips it, and any check is
        // reported through OnCheck.
        CheckToggle.onValueChanged.AddListener((isOn) => {
            if (isOn) {
                if (Status == WeaponStatus.NotUsed) {
                    SoundManager.Instance.PlaySingleSfxOneShot(SoundType.EquipSound);
                    Status = WeaponStatus.Using;
                    OnEquipUpdate(Context.ItemId);
                }
                OnCheck(this, true);
            }
        });
    }

    void OnDestroy() {
        // Unsubscribing here stops the store from calling back into a destroyed row.
        GameSettings.Instance.PlayerSaveData.MyStoreManager.OnPurchaseStateChanged -= OnCashCallback;
    }

    //弹药的视频广告按钮
    bool _needRefreshAdState = true;
    /// <summary>
    /// 检测视频广告的状态
    /// </summary>
    /// <returns></returns>
    private bool CheckAdsButtonStatus() {
        var adUnlockable = false;

        // Only unowned weapons that unlock by video show the ad label.
        if (Status != WeaponStatus.NotOwnedByCondition || Context.UnlockType != UnlockType.UnlockByVideo) {
            return adUnlockable;
        }

        bool state = AdsManager.Instance.IsRewardLoaded( AdsManager.BuyWeaponId);
        // The label is redrawn only when a refresh was requested or the ad's loaded state flipped.
        // This avoids rebuilding the label every frame.
        if (!_needRefreshAdState && _lastRewardState == state) {
            return adUnlockable;
        }

        _lastRewardState = state;
        adUnlockable = true;
        _needRefreshAdState = false;
        if (state) {
            NumberController.UpdateBy(Context.UnlockValue, 4);
            adUnlockable = false;
        }
        else {
            NumberController.UpdateBy(Context.UnlockValue, 4);
            NumberController.Icon.sprite = ResourceCache.Load<Sprite>("Image/AdsLoading");
            adUnlockable = false;
        }

        if (OnAdsStateChange != null) {
            OnAdsStateChange(this);
        }
        return adUnlockable;
    }

    void Update() {
        _asyncManager.ExecuteAsyncAction();
        CheckAdsButtonStatus();
    }

    public void UpdateBy(WeaponItemContext context) {
        // An item absent from save data, or stored but still locked, is unowned. Any other item
        // starts as NotUsed, and Using is set only by equipping.
        bool hasData = GameSettings.Instance.PlayerSaveData.ProductData.IsStored(context.ItemId);

        WeaponStatus status = WeaponStatus.NotUsed;
        if (!hasData) {
            status = WeaponStatus.NotOwnedByCondition;
        } else {
            var item = GameSettings.Instance.PlayerSaveData.ProductData.StoredItems[context.ItemId];
            if (!item.IsUnlock) {
                status = WeaponStatus.NotOwnedByCondition;
            }
        }
        context.Status = status;
        Context = context;

        Name.text = context.Name;
        // Note: Image type must be Simple to scale.
        Icon.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Common/" + context.IconPath).sprite;


        // Both label prefabs are static and loaded once, then shared by every row. Piece-unlock
        // weapons that are not yet owned get the piece label.
        var target = NumberPrefab;
        if (context.Status == WeaponStatus.NotOwnedByCondition &&
            Context.UnlockType == UnlockType.UnlockByPiece) {
            if (PiecePrefab == null) {
                // Init piece prefab
                PiecePrefab = Resources.Load<GameObject>("Prefabs/UIPrefabs/PieceNumberLabel");
            }
            target = PiecePrefab;
        }
        else {
            if (NumberPrefab == null) {
                // Init number prefab
                NumberPrefab = Resources.Load<GameObject>("Prefabs/UIPrefabs/NumberLabel");
            }
            target = NumberPrefab;
        }


        if (context.Status == WeaponStatus.NotOwnedByCondition) {
            Background.sprite = NotOwnedBackgroundSprite;
        }
        else {
            SaleDiscountImage.gameObject.SetActive(false);
            Background.sprite = OwnedBackgroundSprite;
        }

        // The old label is destroyed before a fresh one is made, so a row holds one label after
        // repeated UpdateBy calls.
        MyUtils.DestroyChild(Parent.transform);
        var go = (GameObject)Instantiate(target);
        go.transform.SetParent(Parent.transform);
        // SetParent keeps the world transform by default, so scale and position are reset to sit
        // inside Parent.
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        // NumberController must be reassigned before Status is set below, because the Status
        // setter draws into it.
        NumberController = go.GetComponent<NumberLabelController>();

        //初始化状态
        Status = context.Status;
    }
    /// <summary>
    /// 更新按钮
    /// </summary>
    /// <param name="NumberController"></param>
    /// <param name="CanUseButton"></param>
    /// <param name="CheckToggle"></param>
    /// <param name="itemController"></param>
    public static void UpdateButton(NumberLabelController NumberController, Button CanUseButton, Toggle CheckToggle, WeaponItemController itemController) {
        bool isAccessible = true;

        if (CheckToggle != null) {
            // Setting isOn raises onValueChanged when the value changes. This reset, and the Using
            // case below, can therefore re-enter the listener in Start.
            CheckToggle.isOn = false;
        }

        NumberController.Number.fontSize = 26;
        NumberController.Number.color = Color.white;
        var status = itemController.Status;
        WeaponItemContext weaponCxt = itemController.Context;

        itemController.Icon.color = Color.white;
        itemController.SaleDiscountImage.gameObject.SetActive(false);

        switch (status) {
            case WeaponStatus.NotUsed:
                if (CanUseButton != null) {
                    CanUseButton.GetComponent<Image>().sprite = itemController.OwnedSprite;
                    NumberController.UpdateBy(LanguageManager.Instance.GetTextValue("WI_use"));
                }
                else {
                    NumberController.UpdateBy("");
                }
                isAccessible = false;
                break;

            case WeaponStatus.Using:
                if (CanUseButton != null) {
                    CanUseButton.GetComponent<Image>().sprite = itemController.OwnedSprite;
                    NumberController.UpdateBy(LanguageManager.Instance.GetTextValue("WI_using"));
                }
                else {
                    NumberController.UpdateBy("");
                }
                isAccessible = false;
                if (CheckToggle != null) CheckToggle.isOn = true;
                break;
            case WeaponStatus.NotOwnedByCondition:
                var itemConfig = TemplateDataManager.ProductTemplateDataManager.IdDictionary.GetOrDefault(weaponCxt.ItemId);

                if (itemConfig != null) {
                    itemController.Context.SaleDiscount = itemConfig.SaleDiscount;
                }

                switch (weaponCxt.UnlockType) {
                    case UnlockType.UnlockByGold:
                        NumberController.UpdateBy(weaponCxt.UnlockValue, 1);
                        if (CanUseButton == null) {
                            var goldNum = GameSettings.Instance.PlayerSaveData.Inventory.GetNum(Code.Settings.PlayerData.ItemId.Gold);
                            // The grey price is used only where there is no use button, when the
                            // player's gold is below the price.
                            if (goldNum < itemController.Context.UnlockValue) {
                                NumberController.Number.color = Color.grey;
                            }
                        }
                        isAccessible = false;
                        break;
                    case UnlockType.UnlockByWave:
                        NumberController.UpdateBy(weaponCxt.UnlockValue + "level Unlock");
                        break;
                    case UnlockType.UnlockBy7DayLogin:
                        NumberController.Number.fontSize = 26;
                        NumberController.UpdateBy(LanguageManager.Instance.GetTextValue("WI_rewardunlock"));
                        break;
                    case UnlockType.UnlockBySingleGameScore:
                        NumberController.UpdateBy(itemConfig.UnlockConditionValue2.ToString(), "Bazi"+itemConfig.UnlockConditionValue);
                        break;

                    case UnlockType.UnlockByAccumulatedGameScore:
                        NumberController.UpdateBy(weaponCxt.UnlockValue + "Score Unlock");
                        break;
                    case UnlockType.UnlockByVideo:
                        NumberController.UpdateBy(weaponCxt.UnlockValue, 4);
                        isAccessible = false;

                        if (AdsManager.Instance.IsRewardLoaded(AdsManager.BuyWeaponId)) {
                        }
                        else {//没有视频更新图标和文案
                            NumberController.Icon.sprite = ResourceCache.Load<Sprite>("Image/AdsLoading");
                        }
                        break;
                    case UnlockType.UnlockByCash:
                        // For cash unlocks UnlockValue is replaced by the configured value, which
                        // is the suffix of the store product id.
                        weaponCxt.UnlockValue = (int)itemConfig.UnlockConditionValue;
                        ShopTemplateData shopData;
                        TemplateDataManager.ShopDataManager.DataDict.TryGetValue(WeaponProductIdPrefix+weaponCxt.UnlockValue, out shopData);
                        if (shopData != null) {
                            itemController.Context.SaleDiscount = shopData.SaleDiscount;
                        }

                        NumberController.UpdateBy(weaponCxt.UnlockValue, 3);
                        isAccessible = false;
                        break;
                    case UnlockType.UnlockByPiece:
                        NumberController.Number.fontSize = 26;
                        NumberController.UpdateBy((int)itemConfig.UnlockConditionValue2, weaponCxt.UnlockValue2);
                        var pieceNum = GameSettings.Instance.PlayerSaveData.Inventory.GetNum(weaponCxt.UnlockValue2);
                        // Once the owned pieces reach the required count, the button is enabled so
                        // the piece unlock can run.
                        if (pieceNum >= (int)itemConfig.UnlockConditionValue2) {
                            isAccessible = false;
                        }
                        break;
                }
                // The discount badge shows only when SaleDiscount is positive. For example, 20
                // renders as "-20%".
                itemController.SaleDiscountImage.gameObject.SetActive(itemController.Context.SaleDiscount > 0);
                if (itemController.Context.SaleDiscount > 0) {
                    Logger.LogFormat("item discount, item id={0}, disacount={1}", weaponCxt.ItemId, weaponCxt.SaleDiscount);
                    itemController.SaleDiscountText.text = string.Format("-{0}%", itemController.Context.SaleDiscount);
                }

                if (CanUseButton != null) {
                    if (isAccessible) {
                        CanUseButton.GetComponent<Image>().sprite = itemController.NotOwnedSprite;
                    }
                    else {
                        CanUseButton.GetComponent<Image>().sprite = itemController.NotOwnedSprite;
                    }
                }
                break;
        }
        if (CanUseButton != null) {
            // The button stays disabled only for wave, 7-day-login and score unlocks, and for
            // piece unlocks that lack pieces. Every other state leaves it clickable.
            CanUseButton.interactable = !isAccessible;
        }
    }
    /// <summary>
    /// 装备武器
    /// </summary>
    /// <returns>the unlockable to close the window</returns>
    public bool OnEquip(bool needSound = true) {
        bool needUpdate = true;
        bool unlockable = true;

        Logger.LogFormat("on equip weapon");
        if (Status == WeaponStatus.NotOwnedByCondition) {
            if (Context.UnlockType == UnlockType.UnlockByGold) {
                if (GameSettings.Instance.PlayerSaveData.ProductData.BuyItem(Context.ItemId)) {
                    SoundManager.Instance.PlaySingleSfxOneShot(SoundType.PurchaseSound);
                    needUpdate = true;
                    unlockable = false;
                }
                else {
                    SoundManager.Instance.PlaySingleSfxOneShot(SoundType.InsufficientSound);
                    // When the gold purchase fails, the status is left unchanged and nothing is
                    // equipped.
                    needUpdate = false;
                }
            }
            else if (Context.UnlockType == UnlockType.UnlockByVideo) {
                //播放视频成功直接 解锁并且继续

                Logger.LogFormat("on equip weapon, unlock by video reward");
                //弹出窗口等待视频播放完毕 无论成功是否
                needUpdate = false;

                SoundManager.Instance.PlaySingleSfxOneShot(SoundType.NormalSound);

                if (AdsManager.Instance.IsRewardLoaded( AdsManager.BuyWeaponId)) {//默认关闭广告，无论是否观看完毕
                    Umeng.Analytics.Event("clk_Ads", "Weapon");
                    AdsManager.Instance.ShowReward( AdsManager.BuyWeaponId, RewardSourceType.WeaponScene, OnRewardVideoCallback);
                }
                else {
                    //loading
                    FloatingWindowController.SimpleFloatPrompt(LanguageManager.Instance.GetTextValue("Ads_isloading"), FloatingWindowType.Green, 0.0f);
                    AdsManager.Instance.ShowReward(AdsManager.BuyWeaponId, RewardSourceType.WeaponScene, OnRewardVideoCallback);
                }
                // This forces the ad label to redraw after the attempt.
                _needRefreshAdState = true;
            }
            else if (Context.UnlockType == UnlockType.UnlockByCash) {
                //弹窗阻塞请求 等待回调
                needUpdate = false;
                //购买操作
                WindowManager.Instance.OpenWindow("Waiting", null, null, null, LoadSceneMode.Additive);
                // Removing before adding keeps exactly one subscription, even when the cash branch
                // runs again before the store answers. Without it, one purchase result would
                // unlock and equip more than once.
                GameSettings.Instance.PlayerSaveData.MyStoreManager.OnPurchaseStateChanged -= OnCashCallback;
                GameSettings.Instance.PlayerSaveData.MyStoreManager.OnPurchaseStateChanged += OnCashCallback;
                GameSettings.Instance.PlayerSaveData.MyStoreManager.Purchase(WeaponProductIdPrefix + Context.UnlockValue);
                SoundManager.Instance.PlaySingleSfxOneShot(SoundType.NormalSound);
            }
            else if (Context.UnlockType == UnlockType.UnlockByPiece) {
                SoundManager.Instance.PlaySingleSfxOneShot(SoundType.PurchaseSound);
                GameSettings.Instance.PlayerSaveData.ProductData.UnlockItem(Context.ItemId, true);
                needUpdate = true;
                unlockable = false;
            }

        }
        if (needUpdate) {
            if (needSound){
                SoundManager.Instance.PlaySingleSfxOneShot(SoundType.EquipSound);
            }
            Status = WeaponStatus.Using;
            OnCheck(this, needSound);
            OnEquipUpdate(Context.ItemId);
        }

        // The result is true only when an already owned weapon is equipped. A fresh gold or piece
        // unlock returns false, and so does a pending video or cash flow.
        return needUpdate && unlockable;
    }
    /// <summary>
    /// 视频播放中,下一个动作可能事销毁视频回调方法
    /// </summary>
    /// <param name="state"></param>
    /// <param name="sourceType"></param>
    public void OnRewardVideoCallback(RewardVideoState state, RewardSourceType sourceType) {
        WindowManager.Instance.CloseWindow("Waiting");
        // Only the dialog close runs inside the callback. The rest is queued and run from Update
        // through _asyncManager on a later frame, so it still runs if the ad SDK destroys its
        // callback right after calling this.
        _asyncManager.RegisterAction(() => {
            // Rewards raised from other screens reuse this handler, so only WeaponScene rewards
            // count toward this weapon.
            if (sourceType != RewardSourceType.WeaponScene) {
                return;
            }
            if (state == RewardVideoState.AdRewarded) {
                //需要继续弹窗 成功与失败都要继续
                Context.UnlockValue--;
                var productItemStored = GameSettings.Instance.PlayerSaveData.ProductData.StoredItems[Context.ItemId];
                // The stored count is written before LeftCount is read below, so both checks see
                // the count after this view.
                GameSettings.Instance.PlayerSaveData.ProductData.UpdateStoreLeftCount(Context.ItemId, Context.UnlockValue);

                if (productItemStored.LeftCount <= 0) {
                    SoundManager.Instance.PlaySingleSfxOneShot(SoundType.PurchaseSound);
                    GameSettings.Instance.PlayerSaveData.ProductData.UnlockItem(productItemStored.ItemId, true);
                    // The status is set to NotUsed before OnEquip so that OnEquip skips the unlock
                    // branch and goes straight to equipping.
                    Status = WeaponStatus.NotUsed;
                }
                UpdateButton(NumberController, CanUseButton, CheckToggle, this);

                if (productItemStored.LeftCount <= 0) {//注意Left必须减，会出现重复讲看视频算为计数
                    //需要继续点击弹窗，弹药升级更新装备状态
                    OnEquip();
                }

                GameSettings.ScheduleSave();
            } else if (state == RewardVideoState.AdClosed) {
                // When the ad is closed, this handler is detached from the ads manager's reward
                // event.
                AdsManager.Instance.OnRewardChanged -= OnRewardVideoCallback;
            }
            // Setting this flag makes CheckAdsButtonStatus redraw the ad label on the next Update,
            // even if the loaded state has not changed.
            _needRefreshAdState = true;
        });
    }

    public void OnCashCallback(IAPState state, string productId) {
        WindowManager.Instance.CloseWindow("Waiting");
        _asyncManager.RegisterAction(() => {
            // The id is rebuilt from UnlockValue to match the one passed to Purchase in OnEquip.
            // Results for other products are ignored and the subscription stays in place.
            string id = WeaponProductIdPrefix + Context.UnlockValue;
            if (productId == id) {

                GameSettings.Instance.PlayerSaveData.MyStoreManager.OnPurchaseStateChanged -= OnCashCallback;

                if (state == IAPState.Success) {
                    SoundManager.Instance.PlaySingleSfxOneShot(SoundType.PurchaseSound);
                    GameSettings.Instance.PlayerSaveData.ProductData.UnlockItem(Context.ItemId, false);
                    // NotUsed must be set before OnEquip, or OnEquip would treat the weapon as
                    // unowned and start another purchase.
                    Status = WeaponStatus.NotUsed;
                    UpdateButton(NumberController, CanUseButton, CheckToggle, this);
                    OnEquip();
                    FloatingWindowController.SimpleFloatPrompt(LanguageManager.Instance.GetTextValue("Purchase_succeed"), FloatingWindowType.Green);
                }
                else {
                    FloatingWindowController.SimpleFloatPrompt(LanguageManager.Instance.GetTextValue("Purchase_failed"), FloatingWindowType.Red);
                }
            }
        });
    }
}

namespace Assets.Code.Views.Weapon {
    public class WeaponSimpleInfoContext {
        public int GunId;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title;

        /// <summary>
        /// 图标路径
        /// </summary>
        public string IconPath;

        /// <summary>
        /// 攻击力
        /// </summary>
        public float AtkValue;

        /// <summary>
        /// 速度
        /// </summary>
        public float SpeedValue;

        /// <summary>
        /// 稳定度
        /// </summary>
        public float StableValue;

        /// <summary>
        /// 上弹速度
        /// </summary>
        public float ReloadTimeValue;

        /// <summary>
        /// 弹匣大小
        /// </summary>
        public int ClipSize;

        /// <summary>
        /// 穿透力
        /// </summary>
        public int Penetration;

        /// <summary>
        /// 特殊技能
        /// </summary>
        public string SpecialSkill;

        /// <summary>
        /// 跳转按钮的响应函数
        /// </summary>
        public Action OnGoButtonClick;

        /// <summary>
        /// 跳转按钮显示的文本
        /// </summary>
        public string GoButtonText;

        /// <summary>
        /// The method returns null if the item, gun or bullet template is missing, so callers must
        /// check the result.
        /// </summary>
        public static WeaponSimpleInfoContext GetInfoFromGunId(int gunId) {
            ItemInfoTemplate itemInfo = TemplateDataManager.ItemTemplateManager.Get(gunId);
            if (itemInfo == null) {
                return null;
            }

            GunTemplateData gunTemplateData = TemplateDataManager.GunDataManager.Get(gunId);
            if (gunTemplateData == null) {
                return null;
            }

            BulletTemplateData bullet = TemplateDataManager.BulletDataManager.Get(gunTemplateData.BulletId);
            if (bullet == null) {
                return null;
            }

            WeaponSimpleInfoContext context = new WeaponSimpleInfoContext();

            context.GunId = gunId;
            context.Title = itemInfo.Name;
            context.IconPath = itemInfo.Icon;

            var gunStatis = TemplateDataManager.GunDataManager.GunStatistics;
            // Attack is damage multiplied by ammunition cost. For example, damage 10 and cost 2
            // give 20.
            var bulletAtk = bullet.Attribute[global::Code.Gun.Bullet.BulletAttribute.Damage] * bullet.Attribute[global::Code.Gun.Bullet.BulletAttribute.AmmunitionCost];
            // Each stat is divided by a reference value from the gun statistics, and the result is
            // used as a Scrollbar size, which clamps to 0..1. For example, 20 divided by 40 gives
            // 0.5.
            context.AtkValue = (float)(bulletAtk / gunStatis.AtkStatis.GetByNormalizedX(0.1f));
            // Rounds per minute is truncated to an int before the division.
            context.SpeedValue = (float)((int)gunTemplateData.Attribute[Assets.Code.Gun.GunAttribute.RoundPerMin] / gunStatis.SpdStatis.GetByNormalizedX(1.28));
            var stableValue = gunTemplateData.GetStableValue();
            context.StableValue = (float)(stableValue / gunStatis.StableStatis.GetByNormalizedX(1.28));
            context.ReloadTimeValue = (float)((int)gunTemplateData.Attribute[Assets.Code.Gun.GunAttribute.ReloadTime] / gunStatis.ReloadTimeStatis.GetByNormalizedX(1.28));
            context.ClipSize = (int)gunTemplateData.Attribute[Assets.Code.Gun.GunAttribute.ClipSize];
            context.Penetration = bullet.Attribute[global::Code.Gun.Bullet.BulletAttribute.Penetration];
            // A skill id of zero or less leaves SpecialSkill null. Id 3 reads the key
            // "SpecialSkill3_Description".
            if (gunTemplateData.SpecialSkillId > 0) {
                context.SpecialSkill = LanguageManager.Instance.GetTextValue("SpecialSkill" + gunTemplateData.SpecialSkillId + "_Description");
            }

            return context;
        }
    }

    public class WeaponSimpleInfoController : MonoBehaviour {

        public Text Title;

        public Image GunIcon;

        public Scrollbar AtkScrollbar;

        public Scrollbar SpeedScrollbar;

        public Scrollbar StableBar;

        public Scrollbar ReloadTimeBar;

        public Button GoButton;

        public Text SpecialSkill;

        public Text Penetration;

        public Text ClipSize;

        private WeaponSimpleInfoContext _infoContext;

        public void UpdateContext(WeaponSimpleInfoContext context) {
            _infoContext = context;

            // Old listeners are cleared so repeated updates do not stack handlers. The lambda
            // reads _infoContext when clicked, so it uses the latest context.
            GoButton.onClick.RemoveAllListeners();
            GoButton.onClick.AddListener(() => {
                _infoContext.OnGoButtonClick();
            });
            GoButton.GetComponentInChildren<Text>().text = context.GoButtonText;

            Title.text = context.Title;

            var image = Resources.Load<Image>("Prefabs/UIPrefabs/Common/" + context.IconPath);
            // If the icon prefab is missing, the previous sprite is kept.
            if (image) {
                GunIcon.sprite = image.sprite;
            }

            AtkScrollbar.size = context.AtkValue;

            SpeedScrollbar.size = context.SpeedValue;

            StableBar.size = context.StableValue;

            ReloadTimeBar.size = context.ReloadTimeValue;

            SpecialSkill.text = context.SpecialSkill;

            Penetration.text = context.Penetration.ToString();

            ClipSize.text = context.ClipSize.ToString();
        }
    }
}
