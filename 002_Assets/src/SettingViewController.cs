using System.Collections;
using System.Collections.Generic;
using Code.Settings.Product;
using Code.TemplateData;
using SmartLocalization;
using Code.Settings;
using Code.Settings.PlayerData;
using Assets.Code.Views.FloatingWindow;
using Assets.Code.Views;
using Assets.Code.Core;
using Assets.Code.Settings;
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Assets.Code.Utils;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

public class SettingViewController : MonoBehaviour
{
    /// <summary>
    /// Keys are both the saved LanguageId and the language scroll page index, so page order must
    /// follow these keys. An id outside 0–6 throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<int, string> LanguageId2CodeDict = new Dictionary<int, string> {
        {0, "en" },
        {1, "zh-CN" },
        {2, "ja" },
        {3, "ko" },
        {4, "ru" },
        {5, "fr" },
        {6, "de" },
    };

    public Toggle MusicToggle;
    //=======用于存储原始音乐开关音量大小=================
    private static float _originalMusicVolumn;
    public Toggle EffectToggle;

    public Toggle AutoAimToggle;

    public Toggle ShakeScreenToggle;

    public InputField RedeemCodeInputer;

    public HorizontalScrollSnap LanguageScroll;

    /// <summary>
    /// Turning music on restores the level captured in LoadSetting, so LoadSetting must run first.
    /// -80 dB is the mixer's floor, used here as silence.
    /// </summary>
    protected static void OnMusicChanged(bool isOn)
    {
        if (isOn)
        {
            SoundManager.Instance.MasterAudioMixer.SetFloat("MusicVolume", _originalMusicVolumn);
            SoundManager.Instance.MusicAudioSource.Play();
        }
        else
        {
            SoundManager.Instance.MasterAudioMixer.SetFloat("MusicVolume", -80);
            SoundManager.Instance.MusicAudioSource.Stop();
        }
        GameSettings.Instance.PlayerSaveData.MyRecordData.IsMusicOn = isOn;
    }

    protected static void OnEffectChanged(bool isOn)
    {
        // Effects have no stored level: on is 0 dB, off is -80 dB.
        var value = isOn ? 0 : -80;
        SoundManager.Instance.MasterAudioMixer.SetFloat("SoundEffectVolume", value);
        GameSettings.Instance.PlayerSaveData.MyRecordData.IsEffectOn = isOn;
    }

    protected static void OnAutoAimChanged(bool isOn)
    {
        GameSettings.Instance.PlayerSaveData.MyRecordData.IsAutoAimOn = isOn;
        GameConfig.Instance.AutoAimAngle = isOn;
    }

    protected static void OnShakeScreenChanged(bool isOn)
    {
        GameSettings.Instance.PlayerSaveData.MyRecordData.IsShakeScreenOn = isOn;

    }
    /// <summary>
    /// The page index is saved directly as LanguageId.
    /// </summary>
    public void OnChangeLanguage(int page)
    {
        Debug.Log("Language change " + page);
        GameSettings.Instance.PlayerSaveData.MyRecordData.LanguageId = page;
        LanguageManager.Instance.ChangeLanguage(LanguageId2CodeDict[page]);
    }
    /// <summary>
    /// 购买恢复按钮点击处理
    /// </summary>
    public void Restore()
    {
        IAPManager.Instance.RestorePurchases();
    }

    public void OnTransfer()
    {
        WindowManager.Instance.OpenWindow("TransferWindow");
    }

    public void OnBack()
    {
        WindowManager.Instance.CloseWindow("Setting");
        // Settings are saved immediately on close rather than scheduled.
        GameSettings.Save();
    }
    bool _redeemClickFlag = false;
    //Reward web services URL
    string _myWebServiceURL = GameSettings.RedeemUrl;
    AsyncActionManager _asyncManager = new AsyncActionManager();
    //Exchange redemption code

    public void OnRedeem()
    {
        // The flag stops a second request while one is pending. Empty input clears it at once;
        // otherwise it clears via DelayTask(3) after the response.
        if (_redeemClickFlag)
        {
            return;
        }
        _redeemClickFlag = true;
        var redeemCode = RedeemCodeInputer.text;
        if (string.IsNullOrEmpty(redeemCode))
        {
            _redeemClickFlag = false;
            return;
        }
        StartCoroutine(DoRedeem(redeemCode, (obj) =>
        {
            // The response is queued and run from Update through _asyncManager, not directly in
            // the coroutine callback.
            _asyncManager.RegisterAction(() =>
            {
                Logger.Log("redeem :" + obj);
                RedeemResult rr = new RedeemResult();
                // A network error gives null, so rr keeps code -1 and falls into the error branch.
                if (obj != null)
                {
                    JsonConvert.PopulateObject(obj, rr);
                }
                if (rr.code == 0)
                {
                    if (string.IsNullOrEmpty(rr.items))
                    {

                    }
                    else
                    {
                        var datalist = SimpleItemNum.ParseSimpleItemList(rr.items);                       
                        var unlockItemList = new List<SimpleItemNum>();
                        var greenCount = 0;
                        foreach (var simple in datalist)
                        {
                           var item = TemplateDataManager.ItemTemplateManager.Get(simple.ItemId);
                           var directSendFlag = true;
                            // Gold goes through CoinController at screen centre. Weapons and
                            // grenades are held back for the unlock flow. Everything else,
                            // including ids with no template, goes straight to the inventory.
                            if (simple.ItemId == (int)ItemId.Gold)
                            {
                                CoinController.AddObject(new Vector3(Screen.width/2,Screen.height/2), CoinController.Type.Gold,
                                       simple.Num,"redeem_code",true);
                            } else
                            {
                                if (item != null)
                                {
                                    //若为武器类型则做特殊处理
                                    if (item.Type == ItemType.Weapon || item.Type == ItemType.Grenade)
                                    {
                                        unlockItemList.Add(simple);
                                        directSendFlag = false;
                                    }
                                    else
                                    {
                                        GameSettings.Instance.PlayerSaveData.Inventory.Add(simple.ItemId,simple.Num,"redeem_code");
                                    }
                                }
                                else
                                {
                                    GameSettings.Instance.PlayerSaveData.Inventory.Add(simple.ItemId,simple.Num,"redeem_code");
                                }
                            }
                            // A prompt appears only for items added directly that have a template.
                            // yUp counts 0, 1, 2… so stacked prompts are offset.
                            if (directSendFlag&&item!=null)
                            {
                                var message = LanguageManager.Instance.GetTextValue("Rwd_receive") + " " + item.Name +
                                      " X " + simple.Num;
                                var yUp = greenCount++;                                
                                FloatingWindowController.SimpleFloatPrompt(
                                   message, FloatingWindowType.Green, yUp);
                            }
                        }

                        if (unlockItemList.Count > 0)
                        {
                            var newWeapon = new NewWeaponContext { Type = NewWeaponContext.ContentType.Weapon };
                            var dict = GameSettings.Instance.PlayerSaveData.ProductData;
                            var backcoin = new ItemReturnGoldUtil();
                            // For each id, backcoin.AddItem is called before UnlockItem; keep that
                            // order.
                            foreach (var simple in unlockItemList)
                            {
                                backcoin.AddItem(simple.ItemId);
                                dict.UnlockItem(simple.ItemId, false);
                                newWeapon.WeaponId.Enqueue(simple.ItemId);
                            }
                            foreach (var id in newWeapon.WeaponId)
                            {
                                // Ids already waiting in NewWeaponId are not queued twice.
                                if (!GameController.Instance.NewWeaponId.Contains(id))
                                {
                                    GameController.Instance.NewWeaponId.Enqueue(id);
                                }
                            }
                            // The top canvas is hidden while the NewWeapon window is open and
                            // shown again when it closes.
                            WindowManager.Instance.OpenWindow("NewWeapon",
                                arg => { GlobalNofitier.Instance.Send(GlobalEvent.UITopCanvasHideEvent); }, 
                                (arg1, arg2) => { GlobalNofitier.Instance.Send(GlobalEvent.UITopCanvasShowEvent); },
                                newWeapon);
                            backcoin.ReturnMoney();
                        }
                    }
                    
                }
                else
                {
                    // Codes 100–102 have their own messages. Any other non-zero code, including
                    // -1, gets the default.
                    var message = "未知错误";
                    switch (rr.code)
                    {
                        case 100:
                            {
                                message = "兑换码未找到";
                                break;
                            }
                        case 101:
                            {
                                message = "兑换码已使用过";
                                break;
                            }
                        case 102:
                            {
                                message = "无法使用相同类型兑换码";
                                break;
                            }
                    }
                    FloatingWindowController.SimpleFloatPrompt(
                      message, FloatingWindowType.Red);
                }
            });

        }));
    }
    private IEnumerator DoRedeem(string redeemcode, System.Action<string> callback)
    {
        WindowManager.Instance.OpenWindow("Waiting");
        var uid = GameSettings.Instance.PlayerSaveData.MyRecordData.GetUid(GameSettings.Instance.PlayerSaveData.MyRecordData.GetPlayerName());

        // uid and code are URL-escaped before being added to the query.
        WWW www = new WWW(_myWebServiceURL + "/exchange.php?&uid=" + WWW.EscapeURL(uid) + "&code=" + WWW.EscapeURL(redeemcode));
        yield return www;
        StartCoroutine(MyUtils.DelayTask(3, () => { _redeemClickFlag = false; }));
        WindowManager.Instance.CloseWindow("Waiting");
        if (callback != null)
        {
            callback(www.error == null ? www.text : null);
        }
    }



    // Use this for initialization
    void Awake()
    {
        MusicToggle.onValueChanged.AddListener(arg0 => { OnMusicChanged(arg0);});
        EffectToggle.onValueChanged.AddListener(arg0 => { OnEffectChanged(arg0); });
        AutoAimToggle.onValueChanged.AddListener(arg0 => { OnAutoAimChanged(arg0); });
        ShakeScreenToggle.onValueChanged.AddListener(arg0 => { OnShakeScreenChanged(arg0); });
        LanguageScroll.OnSelectionChangeEndEvent.AddListener(arg0 => { OnChangeLanguage(arg0); });
        // Set in Awake so that GoToScreen in Start lands on the saved language.
        LanguageScroll.StartingScreen = GameSettings.Instance.PlayerSaveData.MyRecordData.LanguageId;
    }

    void Start()
    {
        // Setting isOn fires the listeners added in Awake when the value changes, which reapplies
        // the saved state.
        MusicToggle.isOn =
           GameSettings.Instance.PlayerSaveData.MyRecordData.IsMusicOn;
        EffectToggle.isOn =
            GameSettings.Instance.PlayerSaveData.MyRecordData.IsEffectOn;
        AutoAimToggle.isOn =
           GameSettings.Instance.PlayerSaveData.MyRecordData.IsAutoAimOn;
        ShakeScreenToggle.isOn =
           GameSettings.Instance.PlayerSaveData.MyRecordData.IsShakeScreenOn;
        LanguageScroll.GoToScreen(LanguageScroll.StartingScreen);
    }

    void OnEnable()
    {
        GameController.Instance.RegisterBackButton(OnBack);
    }
    void OnDisable()
    {
        GameController.Instance.UnRegisterBackButton(OnBack);
    }

    void Update()
    {
        _asyncManager.ExecuteAsyncAction();
    }

    /// <summary>
    /// The mixer's current music level is read before OnMusicChanged may drop it to -80. Reading
    /// afterwards would store silence as the "on" level. -9 is used when the parameter can't be
    /// read.
    /// </summary>
    public static void LoadSetting()
    {
        if(!SoundManager.Instance.MasterAudioMixer.GetFloat("MusicVolume",out _originalMusicVolumn))
        {
            _originalMusicVolumn = -9;
        }
        OnMusicChanged(GameSettings.Instance.PlayerSaveData.MyRecordData.IsMusicOn);
        OnEffectChanged(GameSettings.Instance.PlayerSaveData.MyRecordData.IsEffectOn);
        OnAutoAimChanged(GameSettings.Instance.PlayerSaveData.MyRecordData.IsAutoAimOn);
        OnShakeScreenChanged(GameSettings.Instance.PlayerSaveData.MyRecordData.IsShakeScreenOn);
        // -1 means no language chosen yet. Chinese system languages map to 1 (zh-CN) and
        // everything else to 0 (en).
        if (GameSettings.Instance.PlayerSaveData.MyRecordData.LanguageId == -1)
        {
            //获取当前手机的系统语言，如果是中文，其他语言都用不上中文就是了那么处理中文
            if (Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                Application.systemLanguage == SystemLanguage.Chinese)
            {
                GameSettings.Instance.PlayerSaveData.MyRecordData.LanguageId = 1;
            }
            else
            {
                GameSettings.Instance.PlayerSaveData.MyRecordData.LanguageId = 0;
            }
        }
        LanguageManager.Instance.ChangeLanguage(LanguageId2CodeDict[GameSettings.Instance.PlayerSaveData.MyRecordData.LanguageId]);
        MyUtils.UpdateTextFont();
    }
    // Web response coding parser object


    class RedeemResult
    {
        //解析返回的json
        public int code = -1;
        /// <summary>
        /// code starts at -1 so a reply without a code counts as a failure.
        /// </summary>
        public string items = string.Empty;
    }

}
