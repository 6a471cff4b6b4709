using Assets.Code.Core;
using UnityEngine;
using UnityEngine.UI.Extensions;
using Assets.Code.Views.SceneMap;
using UnityEngine.UI;
using Assets.Code.Views.FloatingWindow;
using UnityEngine.SceneManagement;
using Assets.Code.Utils;
using Code.Settings;
using Code.TemplateData;
using SmartLocalization;
using Code.Settings.Product;
using Code.Settings.PlayerData;
using DG.Tweening;

public class SceneMapController : MonoBehaviour
{
    public GameObject ItemPrefab;
    public GameObject SelectPrefab;
    public Transform Parent;
    public Transform SelectParent;

    public NumberLabelController NumberController;
    public Image ButtonBg;

    public Text Title;
    public HorizontalScrollSnap ScrollController;
    public SceneMapPanelController PanelController;
    private ItemContext _currentContext=null;
    private void Start()
    {
        // Load must run before InitialiseChildObjectsFromScene so the scroll snap sees the
        // instantiated items. It also sets _currentContext to the first scene, which is shown
        // below.
        Load();
        ScrollController.OnSelectionChangeEndEvent.AddListener((arg0 => { OnPageChanged(arg0); }));
        ScrollController.InitialiseChildObjectsFromScene();
        ScrollController.UpdateLayout();
        ScrollController.GoToScreen(ScrollController.StartingScreen);
        OnItemSelected(_currentContext);
        // Subscribed in Start and removed in OnDestroy. The back button is paired separately in
        // OnEnable/OnDisable.
        BackgroundSceneManager.Instance.OnBackgroundLoadedEvent += OnBack;
    }

    void OnDestroy()
    {
        BackgroundSceneManager.Instance.OnBackgroundLoadedEvent -= OnBack;
    }

    void OnEnable()
    {
        GameController.Instance.RegisterBackButton(OnBack);
    }
    void OnDisable()
    {
        GameController.Instance.UnRegisterBackButton(OnBack);
    }
    private void OnPageChanged(int arg0)
    {

    }
    private void OnItemSelected(ItemContext context)
    {
        Title.text = context.Name;
        _currentContext = context;
        var prefab = WeaponItemController.NumberPrefab;
        // The piece label is used only for an unlocked item that unlocks by pieces; every other
        // case uses the number label. Both prefabs load lazily into the static fields and are
        // shared with WeaponItemController.
        if (context.State == ItemState.Unlocked &&
            context.ProductData.UnlockConditionType == UnlockType.UnlockByPiece)
        {
            //解锁方式为碎片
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

        // The previous label is removed before a new one is created, so only one label sits on the
        // button.
        MyUtils.DestroyChild(ButtonBg.gameObject.transform);
        var coin = Instantiate(prefab);
        coin.transform.SetParent(ButtonBg.gameObject.transform);
        coin.transform.localScale = Vector3.one;
        coin.transform.localPosition = Vector3.zero;
        // NumberController is rebound to the new label on every selection, so the Inspector value
        // is replaced.
        NumberController = coin.GetComponent<NumberLabelController>();
        // An unlocked item always shows the "use" text, whatever its unlock type.
        if (context.State == ItemState.Unlocked)
        {
            //解锁状态下
            NumberController.UpdateBy(LanguageManager.Instance.GetTextValue("WI_use"));      
        }
        else
        {
            switch (context.ProductData.UnlockConditionType)
            {
                case UnlockType.UnlockByGold:
                    NumberController.UpdateBy((int)context.ProductData.UnlockConditionValue);
                    var goldNum = GameSettings.Instance.PlayerSaveData.Inventory.GetNum(ItemId.Gold);
                    // The gold price is greyed when the player holds less gold than the cost,
                    // compared as int.
                    if (goldNum < (int)context.ProductData.UnlockConditionValue)
                    {
                        NumberController.Number.color = Color.grey;
                    }
                    break;
                case UnlockType.UnlockByWave:
                    NumberController.UpdateBy(context.ProductData.UnlockConditionValue + "level Unlock");
                    break;
                case UnlockType.UnlockBy7DayLogin:
                    NumberController.Number.fontSize = 26;
                    NumberController.UpdateBy(LanguageManager.Instance.GetTextValue("WI_rewardunlock"));
                    break;
                case UnlockType.UnlockBySingleGameScore:
                    NumberController.UpdateBy(context.ProductData.UnlockConditionValue + "Score Unlock");
                    break;
                case UnlockType.UnlockByAccumulatedGameScore:
                    NumberController.UpdateBy(context.ProductData.UnlockConditionValue + "Score Unlock");
                    break;
                default:
                    break;
            }
        }

        // The scene item's ItemId is used as the scene id for the panel's config lookup.
        PanelController.UpdateBy(new SceneMapPanelContext()
        {
            SceneId = _currentContext.ItemId,
            Description = _currentContext.Description
        });
    }

    /// <summary>
    /// Builds one item and one selector toggle per scene product, in the order GetByType returns.
    /// The first one becomes the default selection.
    /// </summary>
    private void Load()
    {
        var sceneList = TemplateDataManager.ProductTemplateDataManager.GetByType((int)ItemType.SceneMap);
        foreach (var data in sceneList)
        {
            var itemObj = Instantiate(ItemPrefab);
            itemObj.transform.SetParent(Parent);
            itemObj.transform.localScale=Vector3.one;
            var selectObj = Instantiate(SelectPrefab);
            selectObj.transform.SetParent(SelectParent);
            selectObj.transform.localScale = Vector3.one;
            var toggle = selectObj.GetComponent<Toggle>();
            var controller= itemObj.GetComponent<SceneMapItemController>();
            toggle.onValueChanged.AddListener(arg0 => { controller.OnSelected(arg0); });
            controller.OnSelect = OnItemSelected;
            var item = TemplateDataManager.ItemTemplateManager.Get(data.ItemId);
            ItemState state = ItemState.Locked;
            // An owned scene starts Unlocked; everything else starts Locked.
            if (GameSettings.Instance.PlayerSaveData.ProductData.IsOwned((item.ItemId)))
            {
                state = ItemState.Unlocked;
            }

            var context = new ItemContext()
            {
                ItemId = item.ItemId,
                IconPath = item.Icon,
                Name = item.Name,
                SceneName = item.Model,
                ProductData = data,
                State = state,
                OnUseCheck =controller.OnUseCheckAction
            };
            // A localized title or description replaces the default only when the lookup returns
            // non-null. Without one, Name stays the template name and Description stays unset.
            var title = LanguageManager.Instance.GetTextValue($"SceneTitle_{item.ItemId}");
            if (title!=null)
            {
                context.Name = title;
            }
            var desc = LanguageManager.Instance.GetTextValue($"SceneDesc_{item.ItemId}");
            if (desc != null)
            {
                context.Description = desc;
            }
            controller.UpdateBy(context);
            if (_currentContext==null)
            {
                _currentContext = context;
            }
        }
    }

    public void OnSceneUseCheck()
    {
        // This runs the check supplied by the selected item's controller in Load.
        var success = _currentContext.OnUseCheck.Invoke();
    }
    public void OnBack()
    {
        WindowManager.Instance.CloseWindow("SceneMap");
    }
}
