using Assets.Code.Models;
using Assets.Code.TemplateData;
using Assets.Code.Utils;
using SmartLocalization;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds one toggle item per achievement template, shows the selected item's name and content, and
/// writes the owned count against the total.
/// </summary>
public class AchievementController : MonoBehaviour {

    public Transform Parent;

    public ToggleGroup Group;

    public GameObject ItemPrefab;

    public GameObject ShowCloudAchieveButton;

    public Text ItemName;
    public Text ItemContent;
    public Text Count;
    bool _isfirst = true;

    // Use this for initialization
    void Start () {
        ShowCloudAchieveButton.SetActive(false);
        LoadAchievementItems();
        MyUtils.UpdateTextFont();
    }

    private void OnEnable()
    {
        GameController.Instance.RegisterBackButton(OnBack);
    }

    private void OnDisable()
    {
        GameController.Instance.UnRegisterBackButton(OnBack);
    }

    void LoadAchievementItems()
    {
        int count = 0;
        int allcount = 0;
        // Reset so the first item created gets selected, and so OnCheck plays no sound for that
        // automatic selection.
        _isfirst = true;
        var dictValue = Code.TemplateData.TemplateDataManager.MyAchievementTemplateManager.DictData.Values;
        allcount = dictValue.Count;
        var recordData = Code.Settings.GameSettings.Instance.PlayerSaveData.MyRecordData;
        var achiemanager = Code.Settings.GameSettings.Instance.PlayerSaveData.MyAchievemntManager;
        foreach (AchievementTemplate item in dictValue)
        {
            GameObject go = Instantiate(ItemPrefab);
            go.transform.SetParent(Parent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

            AchievementItemController controller = go.GetComponent<AchievementItemController>();
            controller.CheckToggle.group = Group;

            var state = AchievementItemState.NotOwned;
            var task = achiemanager.GetTaskByAchieveId(item.AchieveId);

            int progress = 0;
            if (task != null)
            {
                // Integer percentage, truncated. For example, Counter 3 of MaxValue 4 gives 75,
                // and 199 of 200 gives 99. Only an exact 100 records the achievement here.
                progress = (int)(((float)task.Condition.Counter / (float)task.Condition.MaxValue) * 100);
                if (progress == 100)
                {
                    //刷新成就状态，自动更新成就
                    recordData.AddAchievement(item.AchieveId);
                }
            }

            // Owned covers both states. A true flag in AchievementData marks it NewOwned, meaning
            // its reward is still unclaimed; selecting the item claims it.
            if (recordData.CheckAchievement(item.AchieveId))
            {
                state = AchievementItemState.Owned;
                if (recordData.AchievementData[item.AchieveId])
                {
                    state = AchievementItemState.NewOwned;
                }
                count++;
            }

            AchievementItemContext context = new AchievementItemContext
            {
                AchievementId = item.AchieveId,
                Name = LanguageManager.Instance.GetTextValue("AchieveName" + item.AchieveId),
                Content = LanguageManager.Instance.GetTextValue("AchieveContent" + item.AchieveId),
                IconPath = item.Icon,
                Progress = progress,
                State = state
            };

            // Must be set before the item can be selected, because the item's toggle listener
            // calls it unconditionally.
            controller.OnCheck = OnCheck;

            controller.UpdateBy(context);

            if (_isfirst)
            {
                // The item's toggle listener is added in its Start, which has not run yet for this
                // new instance. Setting isOn therefore does not fire it, so OnCheck is called
                // directly and no reward is claimed here.
                controller.CheckToggle.isOn = true;

                OnCheck(context);
                _isfirst = false;
            }
        }
        // For example, "3/20". The first number counts both Owned and NewOwned items.
        Count.text = string.Format("{0}/{1}", count, allcount);
    }

    public void OnBack()
    {
        WindowManager.Instance.CloseWindow("Achievement");
    }

    void OnCheck(AchievementItemContext context)
    {
        // The sound plays only for selections after the automatic first one.
        if (!_isfirst)
        {
            SoundManager.Instance.PlaySingleSfxOneShot(SoundType.NormalSound);
        }
        ItemName.text = context.Name;
        ItemContent.text = context.Content;
    }

    //分享
    public void OnShare()
    {
        WindowManager.Instance.OpenWindow("Waiting");
        Umeng.Analytics.Event("clk_share", "Achievement");
        StartCoroutine(DoShare());
    }


    IEnumerator DoShare()
    {

        string content = string.Format(LanguageManager.Instance.GetTextValue("Share_Content_Home"), Code.Settings.GameSettings.ShortUrl);
        Logger.Log(content);
        yield return NativeShare.Instance.ShareScreenshotWithImage("Guns!Guns!", content, string.Empty);
    }



}

/// <summary>
/// Display data for one achievement item. The item controller keeps the same instance and may
/// overwrite Name, Content and State.
/// </summary>
public class AchievementItemContext
{
    public int AchievementId;

    public string Name;
    public string Content;

    public string IconPath;
    /// <summary>
    /// 进度
    /// </summary>
    public int Progress;
    /// <summary>
    /// 成就报告类型
    /// </summary>
    public AchievementReportType ReportType;

    public AchievementItemState State;
}

/// <summary>
/// One achievement entry. Selecting a NewOwned entry claims its reward once.
/// </summary>
public class AchievementItemController : MonoBehaviour
{
    public GameObject NewLabel;

    public Toggle CheckToggle;

    public Image ItemIcon;
    public Image ItemBackIcon;

    /// <summary>
    /// 当前的数据
    /// </summary>
    public AchievementItemContext Context;

    public System.Action<AchievementItemContext> OnCheck;

    public Text ProgressText;

    /// <summary>
    /// 玩家游戏数据对象
    /// </summary>
    Assets.Code.Settings.RecordData _data;

    // Use this for initialization
    void Start()
    {
        _data = Code.Settings.GameSettings.Instance.PlayerSaveData.MyRecordData;

        //获取标识
        CheckToggle.onValueChanged.AddListener
            (
            (bool isOn) =>
            {
                if (isOn)
                {
                    // Claim order matters: the record is updated, the first prize is granted, then
                    // State becomes Owned so that re-selecting grants nothing more.
                    if (Context.State == AchievementItemState.NewOwned)
                    {

                        _data.UpdateAchievement(Context.AchievementId);

                        NewLabel.SetActive(false);



                        var achieveTemplate = Code.TemplateData.TemplateDataManager.MyAchievementTemplateManager.Get(Context.AchievementId);

                        // Only Prize[0] is used. Gold goes through the coin animation from screen
                        // centre; any other item goes straight into the inventory.
                        if (achieveTemplate.Prize[0].ItemId == (int)Code.Settings.PlayerData.ItemId.Gold)
                        {
                            CoinController.AddObject(new Vector3(Screen.width / 2, Screen.height / 2), CoinController.Type.Gold, achieveTemplate.Prize[0].Num, "achieve_reward", true);
                        }
                        else
                        {
                            Code.Settings.GameSettings.Instance.PlayerSaveData.Inventory.Add(achieveTemplate.Prize[0].ItemId, achieveTemplate.Prize[0].Num, "achieve_reward");
                        }

                        Context.State = AchievementItemState.Owned;
                    }

                    OnCheck(Context);
                }
            }
            );
    }

    public void UpdateBy(AchievementItemContext item)
    {
        Context = item;

        ItemIcon.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Achievement/" + item.IconPath).sprite;
        ItemBackIcon.sprite = ItemIcon.sprite;

        // The black back icon shows as a silhouette under ItemIcon, whose fillAmount reveals
        // progress.
        ItemBackIcon.color = Color.black;

        ProgressText.text = string.Format("{0}%", item.Progress);

        // The percentage shows only for 1 to 99; it is hidden at 0 and at 100 or more.
        if (item.Progress >= 100 || item.Progress == 0)
        {
            ProgressText.gameObject.SetActive(false);
        }
        else
        {
            ProgressText.gameObject.SetActive(true);
        }

        // NewOwned leaves NewLabel as it is. Every other state hides it.
        if (Context.State == AchievementItemState.NewOwned)
        {
        }
        else
        {
            //隐藏UI
            NewLabel.SetActive(false);

            if (item.ReportType == AchievementReportType.SecrectReport)
            {
                ItemIcon.color = Color.black;

                // This changes the shared context, so OnCheck shows "???" for secret items as
                // well.
                Context.Name = Context.Content = "???";
            }
        }

        // For example, Progress 40 gives 0.4; values over 100 clamp to a full icon.
        ItemIcon.fillAmount = Mathf.Clamp01((float)item.Progress / 100);

    }


}
