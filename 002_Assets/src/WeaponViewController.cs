using System.Collections.Generic;
using Assets.Code.Core;
using Assets.Code.Core.Window;
using Assets.Code.Gun;
using Assets.Code.Models.Grenade;
using Assets.Code.Utils;
using Assets.Code.Views.FloatingWindow;
using Code.Gun.Bullet;
using Code.Settings;
using Code.Settings.Equipment;
using Code.Settings.PlayerData;
using Code.TemplateData;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Weapon window: lists guns or grenades, shows the selected item's stats and unlock state, and
/// equips it into the current slot.
/// </summary>
public class WeaponViewController : MonoBehaviour
{
    public static string WeaponProductIdPrefix = "com.milaren.shootemup.weapon";

    /// <summary>
    /// Full-scale values for the stat bars in UpdateUI. They are static, so all instances share
    /// them, and every list rebuild overwrites them.
    /// </summary>
    public static float MaxAtk = 162;
    public static float MaxSpd = 1800;
    public static float MaxStable = 1400;
    public static float MaxReloadTime = 2000;

    public GameObject GunModelParent;
    public VerticalScrollSnap ScrollSnap;
    public Toggle MainToggle;
    public Toggle GrenadeToggle;
    public Transform GunListParent;
    public Text WeaponName;
    public Text WeaponDescription;
    public GameObject ClipPanel;
    public Text ClipText;
    public Text PenetrationText;


    public ToggleGroup Group;

    public GameObject Canvas;
    public GameObject Panel;

    public Sprite OwnedSprite;
    public Sprite NotOwnedSprite;

    public GameObject GunPanel;
    public Text SpecialSkill;

    public GameObject GrenadePanel;
    public Text Description;

    public NumberLabelController NumberController;

    public Scrollbar AtkScrollbar;

    public Scrollbar SpeedScrollbar;

    public Scrollbar StableBar;
    public Scrollbar ReloadTimeBar;

    public Button CanUseButton;

    public List<Image> SlotIcons = new List<Image>();

    public List<GameObject> NeedToHideFirst = new List<GameObject>();

    
    private List<WeaponItemController> WeaponControllerList = new List<WeaponItemController>();

    private List<ItemInfoTemplate> _gunWeaponList = new List<ItemInfoTemplate>();
    private List<ItemInfoTemplate> _grenadeWeaponList = new List<ItemInfoTemplate>();

    WindowContextInitializer _windowIniter;
    WeaponViewContext _context;

    WeaponItemController _currentItemController;

    private EquipmentSlot _currentSlot;
    private WeaponShownType _weaponShownType;

    private static GameObject _weaponSelectedItemPrefab;

    bool _isInfoShown;
    // Use this for initialization

    private void Awake()
    {
        _windowIniter =  GetComponent<WindowContextInitializer>();
        _windowIniter.OnWindowInit += OnWindowInited;

        // The list item prefab is loaded once and shared by all instances.
        if (_weaponSelectedItemPrefab == null)
        {
            _weaponSelectedItemPrefab = Resources.Load<GameObject>("Prefabs/UIPrefabs/Weapon/GunSelectedItem");
        }

       // Unsubscribed in OnDestroy, so refreshes follow the whole lifetime of the window.
       GameSettings.Instance.PlayerSaveData.ProductData.OnDataChangeEvent += OnDataChange;

        MainToggle.onValueChanged.AddListener((arg0) =>
        {
            OnMainWeaponSlot(arg0);
        });

        GrenadeToggle.onValueChanged.AddListener((arg0) =>
        {
            OnGrenadeWeaponSlot(arg0);
        });

    }

    /// <summary>
    /// Without a passed context an empty one is used, so Start can read TargetId.
    /// </summary>
    private void OnWindowInited(object obj)
    {
        _context = obj as WeaponViewContext;
        if (_context == null)
        {
            _context = new WeaponViewContext();
        }
    }


    // Use this for initialization
    private void Start()
    {
        foreach (var pair in TemplateDataManager.ItemTemplateManager.ItemDictionary)
        {
            
            if (pair.Value.Type == ItemType.Weapon)
            {
                _gunWeaponList.Add(pair.Value);
            }

            if (pair.Value.Type == ItemType.Grenade)
            {
                _grenadeWeaponList.Add(pair.Value);
                
            }
        }

        EquipmentData data = GameSettings.Instance.PlayerSaveData.EquipmentData;

        // Only the main weapon and grenade slot icons are set at start.
        UpdateSlotUIBy(data.Weapon1.SlotId, data.Weapon1.ItemId);
        UpdateSlotUIBy(data.WeaponGrenade.SlotId, data.WeaponGrenade.ItemId);
        // Builds the gun list and selects the main slot's item. A non-zero target then replaces
        // that selection.
        OnMainWeaponSlot(true);

        if (_context.TargetId != 0)
        {
            ShowCurrentWeaponSlot(_context.TargetId);
        }

        
    }

    /// <summary>
    /// The back button is handled only while this window is enabled.
    /// </summary>
    private void OnEnable()
    {
        GameController.Instance.RegisterBackButton(OnBack);
    }

    private void OnDisable()
    {
        GameController.Instance.UnRegisterBackButton(OnBack);
    }

    private void OnDestroy()
    {
        GameSettings.Instance.PlayerSaveData.ProductData.OnDataChangeEvent -= OnDataChange;
    }

    void OnDataChange(IDataSave inv)
    {
        foreach (var controller in WeaponControllerList)
        {
            // Marks the selected entry as Using before every entry refreshes, then redraws the
            // detail panel.
            if (_currentItemController == controller)
            {
                controller.Context.Status = WeaponStatus.Using;
            }

            controller.UpdateBy(controller.Context);
        }
            
        UpdateUI(_currentItemController);
    }

    void UpdateWeaponSelectView(WeaponShownType type)
    {
        // The list is rebuilt only when the shown type changes. Switching between main and sub
        // slot keeps the existing gun entries.
        if (_weaponShownType != type)
        {
            _weaponShownType = type;

            int count = GunListParent.transform.childCount;

            // Children are destroyed from the last index down, because DestroyImmediate removes
            // each one at once and shifts the indices of the ones after it.
            for (int i = count - 1; i >= 0; i--)
            {
                DestroyImmediate(GunListParent.transform.GetChild(i).gameObject);
            }
                
            

            WeaponControllerList.Clear();


            List<ItemInfoTemplate> list = _gunWeaponList;

            if (_weaponShownType == WeaponShownType.Grenade)
            {
                list = _grenadeWeaponList;
            }

            int gunIndex = 0;

            int gunAllIndex = 0;
            int grenadeIndex = 0;

            // Sorts the cached list in place by ascending Position. List.Sort gives equal
            // Positions no guaranteed order.
            list.Sort((ItemInfoTemplate a, ItemInfoTemplate b) =>
            {
                return a.Position - b.Position;
            });

            // The maxima are zeroed while the list is rebuilt and recomputed from the gun
            // statistics after the loop. They are recomputed for grenades too.
            MaxStable = MaxSpd = MaxReloadTime = MaxAtk = 0;


            foreach (var entity in list)
            {
                // Templates without a product entry get no list entry and do not advance the index
                // counters. PosId therefore equals the entry's index in WeaponControllerList.
                ProductTemplateData item = TemplateDataManager.ProductTemplateDataManager.IdDictionary.GetOrDefault(entity.ItemId);
                if (item == null)
                {
                    Logger.LogWarningFormat( "cannot find product, id={0}, id may changed.", entity.ItemId );
                    continue;
                }
                
                GameObject go = Instantiate(_weaponSelectedItemPrefab);
                go.transform.SetParent(GunListParent);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;

                bool isOwned = GameSettings.Instance.PlayerSaveData.ProductData.IsStored(entity.ItemId);

                WeaponStatus status = WeaponStatus.NotUsed;

                UnlockType unlockType = UnlockType.AutoStored;
                int leftCount = -1;
                int unlockValue =0;

                // An item that is not stored takes its unlock condition from the product template.
                // A stored but still locked item takes its progress from the save data.
                if (!isOwned)
                {
                    status = WeaponStatus.NotOwnedByCondition;
                    unlockType = item.UnlockConditionType;
                    // leftCount goes into the context's UnlockValue and unlockValue into
                    // UnlockValue2. Owned, unlocked items keep -1 and 0.
                    leftCount = (int) item.UnlockConditionValue;
                    unlockValue = (int) item.UnlockConditionValue2;
                }
                else
                {
                    var ownedData = GameSettings.Instance.PlayerSaveData.ProductData.StoredItems[entity.ItemId];
                    if (!ownedData.IsUnlock)
                    {
                        status = WeaponStatus.NotOwnedByCondition;
                        unlockType = ownedData.UnlockType;
                        leftCount = ownedData.LeftCount;
                        unlockValue = ownedData.UnlockValue;

                    }
                }

                double attack = 0;
                double speed = 0;
                double stable = 0;
                double reloadTime = 0;

                int clipSize = 0;

                int peneration = 0;

                string modelPath = string.Empty;

                string specialSkill = string.Empty;


                string modelPathLocked = string.Empty;
                string iconPathLocked = string.Empty;

                if (_weaponShownType == WeaponShownType.Grenade)
                {
                    GrenadeTemplateData gData =  TemplateDataManager.GrenadeDataManager.Get(entity.ItemId);
                    attack =  gData.Attribute[GrenadeAttribute.Attr1];
                    speed = gData.Attribute[GrenadeAttribute.Attr2];

                    modelPath = entity.Model;

                    // Only one type is built per rebuild, so each counter runs from 0 over the
                    // entries actually created.
                    gunIndex = grenadeIndex;
                    grenadeIndex++;

                }
                else
                {
                    GunTemplateData gData =  TemplateDataManager.GunDataManager.Get(entity.ItemId);
                    BulletTemplateData bData = TemplateDataManager.BulletDataManager.Get(gData.BulletId);
                    // Shown attack is damage per shot times ammunition cost, e.g. damage 20 with
                    // cost 3 shows 60.
                    attack = bData.Attribute[BulletAttribute.Damage] *  bData.Attribute[BulletAttribute.AmmunitionCost];
                    speed = (int) gData.Attribute[GunAttribute.RoundPerMin];

                    stable = gData.GetStableValue();

                    reloadTime = (int) gData.Attribute[GunAttribute.ReloadTime];

                    clipSize = (int) gData.Attribute[GunAttribute.ClipSize];

                    peneration = bData.Attribute[BulletAttribute.Penetration];

                    modelPath = gData.ItemModel;

                    gunIndex = gunAllIndex;
                    gunAllIndex ++;
                    // Items without a positive skill id show no skill text.
                    if (gData.SpecialSkillId > 0)
                    {
                        specialSkill = LanguageManager.Instance.GetTextValue("SpecialSkill" + gData.SpecialSkillId + "_Description");
                    }
                }

                 
                // Locked model and icon fall back to the unlocked ones when no separate asset is
                // set.
                modelPathLocked = string.IsNullOrEmpty(item.LockedModel)? modelPath : item.LockedModel;
                iconPathLocked = string.IsNullOrEmpty(item.LockedIcon) ? entity.Icon : item.LockedIcon;

                 
                WeaponItemContext context = new WeaponItemContext()
                {
                    ShownType = _weaponShownType,
                    PosId = gunIndex,
                    ItemId = entity.ItemId,
                    Name = entity.Name,
                    Status = status,


                    UnlockType = unlockType,
                    UnlockValue = leftCount,
                    UnlockValue2 = unlockValue,
                    UnlockedIconPath = entity.Icon,
                    UnlockedModelPath = modelPath,

                    LockedIconPath = iconPathLocked,
                    LockedModelPath = modelPathLocked,

                    Attack = (int) attack,
                    Speed = (int)speed,
                    Stable = (int) stable,
                    ReloadTime = (int) reloadTime,
                    ClipSize = clipSize,
                    Penetration = peneration,

                    SpecialSkill = specialSkill

                };

                var controller = go.GetComponent<WeaponItemController>();
                controller.CheckToggle.group = Group;
                controller.UpdateBy(context);
                controller.OnCheck = OnCheckCallback;

                controller.OnEquipUpdate = OnEquipUpdate;


                

                WeaponControllerList.Add(controller);

               

            }

            // These become the denominators for the bars. UpdateUI clamps the ratio to 1, so stats
            // above these values show a full bar.
            double maxNormalizedX = 1.28;

            GunStatistics stats = TemplateDataManager.GunDataManager.GunStatistics;

            MaxReloadTime = (float)stats.ReloadTimeStatis.GetByNormalizedX(maxNormalizedX);
            MaxAtk = (float)stats.AtkStatis.GetByNormalizedX(0.1f);
            MaxSpd = (float)stats.SpdStatis.GetByNormalizedX(maxNormalizedX);
            MaxStable = (float)stats.StableStatis.GetByNormalizedX(maxNormalizedX);

        }
    }

    private void OnEquipUpdate(int itemId)
    {

        //如果是主武器   则需要删除 副武器的 这个装备。
        if (_currentSlot.SlotId < 3)
        {
            // Maps slot 1 to 2 and slot 2 to 1, e.g. (1 % 2) + 1 = 2 and (2 % 2) + 1 = 1. Main and
            // sub weapon may not hold the same item.
            int otherIndex = (_currentSlot.SlotId%2) + 1;
            EquipmentSlot otherSlot = GameSettings.Instance.PlayerSaveData.EquipmentData.GetSlotBy(otherIndex);
            // 的确是一样的 主副武器不能一样.
            if (otherSlot.IsUnlock && otherSlot.ItemId == itemId)
            {
                // The other slot takes this slot's old item, so the two are swapped. This must run
                // before EquipSlot below, while _currentSlot.ItemId still holds the old value.
                otherSlot.ItemId = _currentSlot.ItemId;
                UpdateSlotUIBy(otherSlot.SlotId, otherSlot.ItemId);
            }
        }
        
        GameSettings.Instance.PlayerSaveData.EquipmentData.EquipSlot(_currentSlot, itemId);
        UpdateSlotUIBy(_currentSlot.SlotId, _currentSlot.ItemId);
        GameSettings.ScheduleSave();

        // Every owned, unlocked entry except the newly equipped item and the slot's item is put
        // back to NotUsed.
        foreach (var weaponItemController in WeaponControllerList)
        {
            //检查所有武器中   是否 有跟到装备的武器  相同的.

            bool isOwned = GameSettings.Instance.PlayerSaveData.ProductData.IsStored(weaponItemController.Context.ItemId);

            if (isOwned)
            {
                var ownedData = GameSettings.Instance.PlayerSaveData.ProductData.StoredItems[weaponItemController.Context.ItemId];
                if (ownedData.IsUnlock && (weaponItemController.Context.ItemId != itemId) && (_currentSlot.ItemId != weaponItemController.Context.ItemId))
                {
                    weaponItemController.Status = WeaponStatus.NotUsed;
                }
            }
            
        }
    }

    /// <summary>
    /// slotId is 1-based and indexes SlotIcons. Only slots below 4 have icons, and unknown item ids
    /// are ignored.
    /// </summary>
    void UpdateSlotUIBy(int slotId, int itemId)
    {
        var data = TemplateDataManager.ItemTemplateManager.Get(itemId);
        if (data != null && slotId < 4)
        {
            // Loads a prefab holding an Image and copies its sprite.
            var icon =   Resources.Load<Image>("Prefabs/UIPrefabs/Common/" + data.Icon);
            SlotIcons[slotId -1].sprite = icon.sprite;
            SlotIcons[slotId - 1].SetNativeSize();
        }
    }

    void OnCheckCallback(WeaponItemController itemController, bool needSound)
    {
        if (needSound)
        {
            SoundManager.Instance.PlaySingleSfxOneShot(SoundType.NormalSound);
        }
        
        string modelPath = itemController.Context.ModelPath;

        // Only one model is shown at a time. DestroyImmediate keeps childCount right before the
        // new model is added.
        if (GunModelParent.transform.childCount > 0)
        {
            var tf = GunModelParent.transform.GetChild(0);
            DestroyImmediate(tf.gameObject);
        }

        GameObject prefab = Resources.Load<GameObject>("Prefabs/ItemPrefabs/" + modelPath);
        GameObject go =  Instantiate(prefab);
        go.transform.SetParent(GunModelParent.transform);
        // SetParent keeps the world transform by default, so local rotation and scale are restored
        // from the prefab.
        go.transform.localRotation = prefab.transform.localRotation;
        go.transform.localScale = prefab.transform.localScale;

        GunItemViewModeController viewController = go.transform.GetComponentInChildren<GunItemViewModeController>();
        if (viewController != null)
        {
            viewController.ShowSubItem("WeaponUI");
        }

        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        // Only the root object gets the layer. Its children keep their own.
        go.layer = LayerMask.NameToLayer("WeaponUI");

        WeaponName.text = itemController.Context.Name;
        WeaponDescription.text =   LanguageManager.Instance.GetTextValue("itemdes" + itemController.Context.ItemId);

        // The ad callback is moved to the new selection, so only the selected item updates the
        // button.
        if (_currentItemController != null)
        {
            _currentItemController.OnAdsStateChange = null;
        }

        _currentItemController = itemController;
        _currentItemController.OnAdsStateChange = OnAdsStateChange;

        UpdateUI(itemController);
    }

    private void OnAdsStateChange(WeaponItemController itemController)
    {
        WeaponItemController.UpdateButton(NumberController, CanUseButton,  null, itemController);
    }

    void UpdateUI(WeaponItemController itemController)
    {
        // Setting true and then toggling leaves the description hidden each time the detail panel
        // is refreshed.
        _isInfoShown = true;
        OnShowInfo();

        foreach (GameObject hideGo in NeedToHideFirst)
        {
            hideGo.SetActive(true);
        }


        WeaponItemContext context = itemController.Context;

        if (context.ShownType == WeaponShownType.Gun)
        {
            ClipPanel.SetActive(true);
            GunPanel.SetActive(true);
            GrenadePanel.SetActive(false);

            AtkScrollbar.size = Mathf.Clamp01(context.Attack / MaxAtk);

            SpeedScrollbar.size = Mathf.Clamp01( context.Speed / MaxSpd );

            StableBar.size = Mathf.Clamp01(context.Stable / MaxStable);

            ReloadTimeBar.size = Mathf.Clamp01(context.ReloadTime / MaxReloadTime);

            ClipText.text = context.ClipSize.ToString();
            PenetrationText.text = context.Penetration.ToString();

            SpecialSkill.text = context.SpecialSkill;
        }
        else
        {
            ClipPanel.SetActive(false);
            GrenadePanel.SetActive(true);
            GunPanel.SetActive(false);

            GrenadeTemplateData gData =  TemplateDataManager.GrenadeDataManager.Get(context.ItemId);

            float attackDivisor = 1;
            float speedDivisor = 1;

            // Ice bomb values are divided by 1000 before formatting, e.g. 2500 is shown as 2.5.
            if (gData.FunctionId == GrenadeFunctionType.IceBomb)
            {//绝对
                attackDivisor = 1000;
                speedDivisor = 1000;
            }

            // The description key uses the integer value of the function type.
            string key = string.Format("GrenadeDes{0}",(int)gData.FunctionId);

            Description.text   =  string.Format( LanguageManager.Instance.GetTextValue(key), context.Attack / attackDivisor, context.Speed / speedDivisor );
        }


        GameObject prefab = WeaponItemController.NumberPrefab;

        // Items unlocked by pieces get the piece label, all others the number label. Both prefabs
        // are loaded once and kept in static fields.
        if (context.Status == WeaponStatus.NotOwnedByCondition && context.UnlockType == UnlockType.UnlockByPiece)
        {
            if (WeaponItemController.PiecePrefab == null)
            {
                WeaponItemController.PiecePrefab = Resources.Load<GameObject>("Prefabs/UIPrefabs/PieceNumberLabel");
            }

            prefab = WeaponItemController.PiecePrefab;

        }
        else
        {
            if (WeaponItemController.NumberPrefab == null)
            {
                WeaponItemController.NumberPrefab = Resources.Load<GameObject>("Prefabs/UIPrefabs/NumberLabel");
            }

            prefab = WeaponItemController.NumberPrefab;
        }

        // The previous label is removed so the button holds exactly one.
        CanUseButton.transform.DestroyChild();
        GameObject go = Instantiate(prefab);
        go.transform.SetParent(CanUseButton.transform);


        go.transform.localScale = Vector3.one * 1.4f;

        go.transform.localPosition = Vector3.zero;

        NumberController = go.GetComponent<NumberLabelController>();


        // Listeners are cleared so repeated refreshes do not stack equip handlers.
        CanUseButton.onClick.RemoveAllListeners();
        CanUseButton.onClick.AddListener(() =>
        {
            OnItemEquip();
        });

        // UpdateButton sets the default state. The branches below replace the click action for
        // locked items.
        WeaponItemController.UpdateButton(NumberController, CanUseButton, null, itemController);

        if (itemController.Status == WeaponStatus.NotOwnedByCondition)
        {
            if (itemController.Context.UnlockType == UnlockType.UnlockByGold)
            {
                int gold = GameSettings.Instance.PlayerSaveData.Inventory.GetNum(ItemId.Gold);

                // Without enough gold, the button opens the shop instead of equipping. With enough
                // gold, the equip handler stays.
                if (gold < itemController.Context.UnlockValue)
                {

                    CanUseButton.interactable = true;
                    CanUseButton.onClick.RemoveAllListeners();
                    CanUseButton.onClick.AddListener(() =>
                    {
                        ShowShop();
                    });

                    NumberController.UpdateBy(LanguageManager.Instance.GetTextValue("WI_insufficientgold"));
                }


            }
            else if (itemController.Context.UnlockType == UnlockType.UnlockBy7DayLogin)
            {

                CanUseButton.interactable = true;
                CanUseButton.onClick.RemoveAllListeners();
                CanUseButton.onClick.AddListener(() =>
                {
                    ShowDailyReward();
                });

            }
            else if (itemController.Context.UnlockType == UnlockType.UnlockBySingleGameScore)
            {

                var formatStr = LanguageManager.Instance.GetTextValue("UnlockCondition_BySingleGameScore");

                string desc = string.Empty;

                // If the format string is missing, the prompt stays empty. desc is fixed when the
                // listener is added.
                if (formatStr != null)
                {
                    desc = string.Format(formatStr, LanguageManager.Instance.GetTextValue("Game_mode" + itemController.Context.UnlockValue), itemController.Context.UnlockValue2);
                }

                CanUseButton.interactable = true;
                CanUseButton.onClick.RemoveAllListeners();
                CanUseButton.onClick.AddListener(() =>
                {
                    FloatingWindowController.SimpleFloatPrompt(desc, FloatingWindowType.Green);
                });

            }
            
        }

        if (itemController.Status == WeaponStatus.NotOwnedByCondition && itemController.Context.UnlockType == UnlockType.UnlockByVideo)
        {
            
            if (AdsManager.Instance.IsRewardLoaded(AdsManager.BuyWeaponId))
            {
                NumberController.UpdateBy(itemController.Context.UnlockValue);
            }
            else
            {
                // The count is shown either way. Only the icon changes while the reward ad is not
                // loaded.
                NumberController.UpdateBy(itemController.Context.UnlockValue);
                NumberController.Icon.sprite = ResourceCache.Load<Sprite>("Image/AdsLoading");
            }
        }
    }


    public void OnItemEquip()
    {
        // The window closes only when equipping succeeds.
        if (_currentItemController.OnEquip(true))
        {
            OnBack();
        }
    }

    /// <summary>
    /// Hides the bottom canvas while the reward window is open and shows it again on close.
    /// </summary>
    public void ShowDailyReward()
    {
        WindowManager.Instance.OpenWindow("7DaysReward", (obj) =>
        {
            GlobalNofitier.Instance.Send(GlobalEvent.UIBottomCanvasHideEvent);

        }, (arg1, arg2) =>
        {
            GlobalNofitier.Instance.Send(GlobalEvent.UIBottomCanvasShowEvent);
        }, null, LoadSceneMode.Additive);
    }

    public void ShowShop()
    {
        WindowManager.Instance.OpenWindow("Shop", (obj) =>
        {
            GlobalNofitier.Instance.Send(GlobalEvent.UIBottomCanvasHideEvent);
        }, (arg1, arg2) =>
        {
            GlobalNofitier.Instance.Send(GlobalEvent.UIBottomCanvasShowEvent);
        }, null, LoadSceneMode.Additive);
    }

    public void OnShowInfo()
    {
        _isInfoShown = !_isInfoShown;
        WeaponDescription.gameObject.SetActive(_isInfoShown);
    }

    public void OnBack()
    {
        // Reloads the game model before the window closes.
        GameController.Instance.ViewWrapper.MyGameModel.Load();

        WindowManager.Instance.CloseWindow("Weapon");

    }

    public void OnMainWeaponSlot(bool isOn)
    {
        if (isOn)
        {
            UpdateWeaponSelectView(WeaponShownType.Gun);
            _currentSlot = GameSettings.Instance.PlayerSaveData.EquipmentData.Weapon1;
            ShowCurrentWeaponSlot();
            MyUtils.UpdateTextFont();
        }
    }

    public void OnSubWeaponSlot(bool isOn)
    {
        if (isOn)
        {
            UpdateWeaponSelectView(WeaponShownType.Gun);

            _currentSlot = GameSettings.Instance.PlayerSaveData.EquipmentData.Weapon2;
            ShowCurrentWeaponSlot();
        }
    }

    public void OnGrenadeWeaponSlot(bool isOn)
    {
        if (isOn)
        {

            UpdateWeaponSelectView(WeaponShownType.Grenade);
            _currentSlot = GameSettings.Instance.PlayerSaveData.EquipmentData.WeaponGrenade;
            ShowCurrentWeaponSlot();
            MyUtils.UpdateTextFont();
        }
    }

    private void ShowCurrentWeaponSlot(int targetId = 0)
    {

        // Same trick as in UpdateUI: the toggle flips true to false, so the description starts
        // hidden.
        _isInfoShown = true;
        OnShowInfo();

        foreach (GameObject go in NeedToHideFirst)
        {
            go.SetActive(false);
        }


        ClipPanel.SetActive(false);
        GunPanel.SetActive(false);
        GrenadePanel.SetActive(false);

        WeaponName.text =string.Empty;
        WeaponDescription.text = string.Empty;
        
        if (GunModelParent.transform.childCount > 0)
        {
            var tf = GunModelParent.transform.GetChild(0);
            DestroyImmediate(tf.gameObject);
        }
        int index = 0;

        // A target of 0 means show the slot's equipped item. An empty slot selects the first
        // entry, so the list must hold at least one.
        if (targetId == 0)
        {
            if (_currentSlot.ItemId == 0)
            { //默认为空 就 直接选中最上面的一个.
                WeaponControllerList[0].CheckToggle.isOn = true;
                WeaponControllerList[0].OnCheck(WeaponControllerList[0],false);
            }
            else
            {//展示之前已经运用中的装备.

                foreach (var weaponItemController in WeaponControllerList)
                {
                    bool isOwned = GameSettings.Instance.PlayerSaveData.ProductData.IsStored(weaponItemController.Context.ItemId);

                    if (isOwned)
                    {
                        var ownedData = GameSettings.Instance.PlayerSaveData.ProductData.StoredItems[weaponItemController.Context.ItemId];
                        if (ownedData.IsUnlock)
                        {
                            if (weaponItemController.Context.ItemId != _currentSlot.ItemId)
                            {
                                weaponItemController.Status = WeaponStatus.NotUsed;
                            }
                            else
                            {
                                weaponItemController.OnCheck(weaponItemController, false);
                                weaponItemController.OnEquip(false);
                            }
                        }
                    }

                    // The scroll index follows the equipped item even if that entry is still
                    // locked.
                    if (weaponItemController.Context.ItemId == _currentSlot.ItemId)
                    {
                        Debug.Log("Reset scrollView" + weaponItemController.Context.PosId);
                        index = weaponItemController.Context.PosId;
                    }

                }


            }
        }
        else
        {
            foreach (var weaponItemController in WeaponControllerList)
            {
                if (weaponItemController.Context.ItemId == targetId)
                {
                    // The list index equals PosId, because both count only created entries.
                    index = WeaponControllerList.IndexOf(weaponItemController);
                    weaponItemController.CheckToggle.isOn = true;
                    weaponItemController.OnCheck(weaponItemController, false);
                    break;
                }
            }
        }


        var pos = GunListParent.localPosition;

        // Integer division groups the list into rows of four, 150 units per row. For example,
        // index 9 gives row 2, so y = 300.
        pos.y = (index/4) * 150;

        GunListParent.localPosition = pos;

        Debug.Log("Pos" + GunListParent.localPosition);
    }

    /// <summary>
    /// Clears new-weapon hints, then hides this window's canvas and panel and the top canvas until
    /// the opened window closes.
    /// </summary>
    public void ShowWareHouse()
    {

        GameSettings.Instance.PlayerSaveData.MyHintManager.CleanUpNewWeapon();
        WindowManager.Instance.OpenWindow("WeaponShare", (arg) =>
        {
            Canvas.SetActive(false);
            Panel.SetActive(false);
            GlobalNofitier.Instance.Send(GlobalEvent.UITopCanvasHideEvent);
        }, (arg1, arg2) =>
        {
            Canvas.SetActive(true);
            Panel.SetActive(true);
            GlobalNofitier.Instance.Send(GlobalEvent.UITopCanvasShowEvent);
        },null, LoadSceneMode.Additive);
    }
}
