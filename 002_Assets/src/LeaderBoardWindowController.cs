using System;
using System.Collections.Generic;
using Assets.Code.Core;
using Assets.Code.Core.LeaderBoardManager;
using Assets.Code.Utils;
using Assets.Code.Views.FloatingWindow;
using Assets.Code.Views.Weapon;
using Code.Settings;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Leaderboard window: pages rankings in by scrolling, shows the player's own rank and edits the
/// nickname.
/// </summary>
public class LeaderBoardWindowController : MonoBehaviour
{
    public Transform Parent;
    public GameObject ItemPrefab;
    public LeaderBoardItemController SelfItem;
    public GameObject Prompt;
    public GameObject SelfPrompt;
    public GameObject SelfPanel;
    public DropDownList DateList;
    public InputField InputNameField;
    public Toggle ClassicToggle;
    public Toggle TimingToggle;
    public Toggle SkeetToggle;
    public ScrollRect ScrollController;
    public GameObject WaitingPanel;
    public GameObject GunInfoPanel;
    private GunSimpleInfoPanelController _weaponInfoController;
    private string _selfData;
    private string _selfname;
    private bool _isRequesting;
    private LeaderBoardType _currentLeaderBoardType;
    private LeaderBoardDateType _currentLeaderDateType = LeaderBoardDateType.Unknown;
    private bool _isScrolling;
    /// <summary>
    /// Incremented by every load; callbacks compare their captured version so replies for an older
    /// board are dropped.
    /// </summary>
    private int _boardVersion;

    /// <summary>
    /// Values match DateList indices; Unknown makes the first date selection always trigger a load.
    /// </summary>
    enum LeaderBoardDateType
    {
        Unknown = -1,
        Today  = 0,
        History = 1,
    }
    /// <summary>
    /// Responses are queued here and applied in Update, one page per frame.
    /// </summary>
    private Queue<RankItemResponseData> _totalData = new Queue<RankItemResponseData>();
    /// <summary>
    /// Rows keyed by absolute rank position, so a refresh reuses existing rows.
    /// </summary>
    private Dictionary<int, LeaderBoardItemController> _viewRankList = new Dictionary<int, LeaderBoardItemController>();

    // Use this for initialization
    void Start () {
	    ClassicToggle.onValueChanged.AddListener((arg0) =>
	    {
	        if (arg0)
	        {
                LoadLeaderboard(LeaderBoardType.Classic);
            }
	    });
        TimingToggle.onValueChanged.AddListener((arg0) =>
        {
            if (arg0)
            {
                LoadLeaderboard(LeaderBoardType.Timing);
            }
        });
        SkeetToggle.onValueChanged.AddListener((arg0) =>
        {
            if (arg0)
            {
                LoadLeaderboard(LeaderBoardType.Skeet);
            }
        });
        ScrollController.onValueChanged.AddListener((arg0) =>
        {
            // Pulling past the bottom (y below -0.01) asks for the next 10 rows, up to 100.
            // _isScrolling latches until the view returns, so one pull sends one request.
            if (arg0.y < -0.01f && !_isScrolling && !_isRequesting && _viewRankList.Count < 100)
            {
                _isRequesting = true;
                _isScrolling = true;
                ShowWaiting(true);
                var type = _currentLeaderBoardType;
                // Today's variant of each board sits 3 values after it in LeaderBoardType.
                if (_currentLeaderDateType == LeaderBoardDateType.Today)
                    type += 3;
                var version = _boardVersion;
                if (
                    !LeaderBoardManager.Instance.RequestScoresBy(type, _viewRankList.Count, 10, (arg) => {
                                _isRequesting = false;
                                ShowWaiting(false);
                                // startPos is read when the reply arrives, not when it was
                                // requested.
                                var data = new RankItemResponseData {Data =  arg, startPos = _viewRankList.Count};
                                if (version == _boardVersion)
                                    _totalData.Enqueue(data);
                         }))
                {
                    // A refused request clears the flag so a later pull can retry; the waiting
                    // panel then hides on its timer.
                    _isRequesting = false;
                }
            }

            if (arg0.y > -0.01f && _isScrolling)
            {
                _isScrolling = false;
            }
        });
        InputNameField.onEndEdit.AddListener((arg0) =>
        {
            InputNameField.text = FormatName(arg0);
            OnEditEnd(InputNameField.text);

        });
        InputNameField.onValueChanged.AddListener((arg0) =>
        {
            // Names are capped at 12 characters.
            if (arg0.Length > 12)
            {
                arg0 = arg0.Substring(0, 12);
                FloatingWindowController.SimpleFloatPrompt(LanguageManager.Instance.GetTextValue("Error_InputLength"), FloatingWindowType.Red);
            }
            InputNameField.text = arg0;
        });

        _selfname = LeaderBoardManager.Instance.GetPlayerName();
        InputNameField.text = LeaderBoardManager.Instance.GetNickName(_selfname);
        DateList.OnSelectionChanged = OnDateChanged;
        // Starts on History (index 1).
        DateList.UpdateSelectedItem(1);
        
        _weaponInfoController = GunInfoPanel.GetComponentInChildren<GunSimpleInfoPanelController>(true);
    }

    void OnDateChanged(int idx)
    {
        // Choosing the date already shown does not reload.
        if (idx != (int)_currentLeaderDateType)
        {
            _currentLeaderDateType = (LeaderBoardDateType) idx;
            LoadLeaderboard(_currentLeaderBoardType);
        }
    }

    private string FormatName(string name)
    {
        name = LeaderBoardManager.Instance.Clean(name);
        return name;
    }

    private void OnEditEnd(string name)
    {
        // Null, empty or whitespace-only names are rejected and the stored nickname is restored.
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(name.Trim()))
        {
            
            FloatingWindowController.SimpleFloatPrompt(LanguageManager.Instance.GetTextValue("Error_InputEmpty"), FloatingWindowType.Red);
            
            InputNameField.text = LeaderBoardManager.Instance.GetNickName(_selfname);
            return;
        }
        // An unchanged name sends no update.
        if (name == LeaderBoardManager.Instance.GetNickName(_selfname))
        {
            return;
        }
        LeaderBoardManager.Instance.UpdateUserName(name, () => {
                                       LoadLeaderboard(_currentLeaderBoardType);
                                   });
        _selfname = LeaderBoardManager.Instance.GetPlayerName();
    }

    void LoadLeaderboard(LeaderBoardType type)
    {
        _viewRankList.Clear();
        _totalData.Clear();
        var version = ++_boardVersion;
        _currentLeaderBoardType = type;
        if (_currentLeaderDateType == LeaderBoardDateType.Today)
            type += 3;
        // Prompt check
        Prompt.SetActive(true);
        SelfPrompt.SetActive(true);
        SelfPanel.SetActive(false);
        // Clean 
        var length = Parent.childCount;
        // Goes backwards because DestroyImmediate removes each child at once and shifts later
        // indices.
        for (int i = length - 1; i >= 0; i--)
        {
            var ts = Parent.transform.GetChild(i);
            GameObject.DestroyImmediate(ts.gameObject);
        }

        ShowWaiting(true);
        // Request data
        LeaderBoardManager.Instance.RequestScoresBy(type, 0, 10, (arg) =>
        {
            ShowWaiting(false);
            var data = new RankItemResponseData { Data = arg, startPos = 0};
            if (version == _boardVersion)
                _totalData.Enqueue(data);
        });

        LeaderBoardManager.Instance.RequestMyScoreBy(type, (arg) =>
        {
            if (version == _boardVersion)
                _selfData = arg;
        });
    }

	// Update is called once per frame
	void Update ()
	{
	    // Any arriving page ends the pending request, whichever call sent it.
	    if (_totalData.Count > 0)
	    {
	        _isRequesting = false;
	        Prompt.SetActive(false);
            var data = _totalData.Dequeue();
            UpdateData(data);
	    }

        // Cleared after use so the self row is drawn once per reply.
        if (!string.IsNullOrEmpty(_selfData))
	    {
            SelfPrompt.SetActive(false);
            SelfPanel.SetActive(true);
	        UpdateSelfData(_selfData);
	        _selfData = null;
	    }

    }

    void UpdateData(RankItemResponseData data)
    {
        var results = LeaderBoardManager.Instance.ToListLowToHigh(data.Data);
        int pos = data.startPos;
        if (results != null)
        {
            foreach (var score in results)
            {
                LeaderBoardItemController dataItem = null;
                if (!_viewRankList.TryGetValue(score.rank + pos, out dataItem))
                {
                    var go = Instantiate(ItemPrefab);
                    go.transform.SetParent(Parent);
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector3.zero;
                    dataItem = go.GetComponent<LeaderBoardItemController>();
                    dataItem.OnGunIconClick = OnGunIconClick;
                    _viewRankList.Add(score.rank + pos, dataItem);
                }
                
                // Ordinal comparison: case and culture differences count as different players.
                var isSelf = string.Compare(score.playerName, _selfname, StringComparison.Ordinal) == 0;
                dataItem.UpdateBy(new LeaderBoardItemContext(score, pos), isSelf);
            }
        }
    }

    void OnGunIconClick(LeaderBoardItemContext context)
    {
        GunInfoPanel.SetActive(true);
        var info = WeaponSimpleInfoContext.GetInfoFromGunId(context.Extra.GunId);
        var infoSelf =
            WeaponSimpleInfoContext.GetInfoFromGunId(GameSettings.Instance.PlayerSaveData.EquipmentData.Weapon1.ItemId);
        if (info != null)
        {
            SetGunContextCallback(info);
            // infoSelf may be null; SetGunContextCallback ignores null.
            SetGunContextCallback(infoSelf);
            _weaponInfoController.ShowWeapons(info, infoSelf);
        }
        else
        {
            Logger.LogErrorFormat("gun id not found, id={0}", context.Extra.GunId);
        }
    }

    private void SetGunContextCallback(WeaponSimpleInfoContext context)
    {
        if (context == null)
            return;
        // Owned guns are equipped and the game model reloaded; others open the Weapon window on
        // that gun.
        if (GameSettings.Instance.PlayerSaveData.ProductData.IsOwned(context.GunId))
        {
            context.GoButtonText = LanguageManager.Instance.GetTextValue("UI_StartGame");
            context.OnGoButtonClick = () =>
            {
                var equipment = GameSettings.Instance.PlayerSaveData.EquipmentData;
                equipment.EquipSlot(equipment.Weapon1, context.GunId);
                GameController.Instance.ViewWrapper.MyGameModel.Load();
                OnBack();
            };
        }
        else
        {
            context.GoButtonText = LanguageManager.Instance.GetTextValue("UI_GoGetWeapon");
            context.OnGoButtonClick = () =>
            {
                OnBack();
                WeaponViewContext weaponContext = new WeaponViewContext()
                {
                    TargetId = context.GunId
                };
                WindowManager.Instance.OpenWindow("Weapon", null, null, weaponContext, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            };
        }
    }

    void UpdateSelfData(string data)
    {
        var results = LeaderBoardManager.Instance.ToScoreArray(data);
        if (results != null)
        {
            // Only the first entry is used; an empty array throws here.
            var score = results[0];
            SelfItem.UpdateBy(new LeaderBoardItemContext(score, 0), false);
        }
    }

    void OnEnable()
    {
        GameController.Instance.RegisterBackButton(OnBack);
    }

    void OnDisable()
    {
        GameController.Instance.UnRegisterBackButton(OnBack);
    }

    public void OnBack()
    {
        WindowManager.Instance.CloseWindow("RankWindow");
    }

    /// <summary>
    /// Show waiting panel
    /// </summary>
    public void ShowWaiting(bool needShow)
    {
        // Each show starts its own 10-second timer that hides the panel, whether or not a reply
        // has come.
        WaitingPanel.SetActive(needShow);
        if (needShow)
        {
            StartCoroutine(MyUtils.DelayTask(10f, () =>
            {
                ShowWaiting(false);
            }));
        }
    }

}
