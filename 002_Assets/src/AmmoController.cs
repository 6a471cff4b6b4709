using Assets.Code.Core;
using Assets.Code.Gun;
using Assets.Code.Models;
using Assets.Code.TemplateData;
using Code.Settings;
using Code.TemplateData;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the current clip against the total ammo. During a reload the bar refills over the reload
/// time.
/// </summary>
public class AmmoController : ProgressItemBase
{
    public Text LeftText;

    public Scrollbar LeftScrollBar;

    public Image ScrollBarFg;

    ObscuredIntAttribute<PlayerAttribute> _attr;

    Tweener _scrollbarTweener;

    /// <summary>
    /// -1 differs from any clip count of zero or more, so the first Update with a gun always
    /// refreshes.
    /// </summary>
    int _currentClip = -1;

    private void Awake()
    {
        // Paired with UnregisterProgress at the end of Start, after all subscriptions are made.
        RegisterProgress();
    }

    // Use this for initialization
    void Start()
    {
        _attr = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.CurrentAttribute;

        GameController.Instance.ViewWrapper.MyGameModel.OnPlayerModelChanged += MyGameModel_OnPlayerModelChanged;

        GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.OnAttributeUpdate += OnAttributeUpdate;

        GlobalNofitier.Instance.OnEvent += OnGameEvent;

        GameController.Instance.ViewWrapper.MyGameModel.OnGunReplaced += MyGameModel_OnGunReplaced;

        OnAttributeUpdate(PlayerAttribute.AmmunitionCount, _attr[PlayerAttribute.AmmunitionCount]);
        UiPosition.Instance.AmmoIndicator = ScrollBarFg.gameObject;

        UnregisterProgress();
    }

    private void OnDestroy()
    {
        GlobalNofitier.Instance.OnEvent -= OnGameEvent;

        GameController.Instance.ViewWrapper.MyGameModel.OnPlayerModelChanged -= MyGameModel_OnPlayerModelChanged;

        GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.OnAttributeUpdate -= OnAttributeUpdate;

        GameController.Instance.ViewWrapper.MyGameModel.OnGunReplaced -= MyGameModel_OnGunReplaced;

        if (GameController.Instance.ViewWrapper.CurrentGun != null)
        {
            GameController.Instance.ViewWrapper.CurrentGun.OnStateChangeEvent -= CurrentGun_OnStateChangeEvent;
        }
    }

    private void MyGameModel_OnPlayerModelChanged(PlayerModel obj)
    {
        _attr = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.CurrentAttribute;

        // Removing before adding keeps a single subscription when the same model raises the change
        // again.
        GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.OnAttributeUpdate -= OnAttributeUpdate;

        GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.OnAttributeUpdate += OnAttributeUpdate;

        OnAttributeUpdate(PlayerAttribute.AmmunitionCount, _attr[PlayerAttribute.AmmunitionCount]);
    }

    private void OnGameEvent(GlobalEvent e, GlobalEventArgs args)
    {
        switch (e)
        {
            case GlobalEvent.GunChangedEvent:
                // Same remove-then-add guard, so repeated gun-change events do not stack handlers.
                GameController.Instance.ViewWrapper.CurrentGun.OnStateChangeEvent -= CurrentGun_OnStateChangeEvent;
                GameController.Instance.ViewWrapper.CurrentGun.OnStateChangeEvent += CurrentGun_OnStateChangeEvent;

                OnAttributeUpdate(PlayerAttribute.AmmunitionCount, _attr[PlayerAttribute.AmmunitionCount]);
                break;
            default:
                break;
        }


    }

    private void Update()
    {
        var currentGun = GameController.Instance.ViewWrapper.CurrentGun;
        // With UnlimitedClip the display is left as it is.
        if (currentGun != null && !GameConfig.Instance.UnlimitedClip)
        {
            int currentAmmo = currentGun.GetClipCount();
            if (_currentClip != currentAmmo)
            {
                _currentClip = currentAmmo;
                ObscuredInt max = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount];

                int currentGunMax = GameController.Instance.ViewWrapper.CurrentGun.GetMaxClipCount();

                // The text uses the player's total ammo attribute as its max, while the bar uses
                // the gun's clip size.
                UpdateText(currentAmmo, (int)max);

                ScrollBarFg.fillAmount = Mathf.Clamp01((float)currentAmmo / (float)currentGunMax);

                //根据比例修改颜色
                UpdateColor(ScrollBarFg.fillAmount);
            }
        }
    }



    void OnAttributeUpdate(PlayerAttribute attr, int v)
    {
        if (attr == PlayerAttribute.AmmunitionCount)
        {
            ObscuredInt max = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount];

            GunController currentGun = GameController.Instance.ViewWrapper.CurrentGun;

            // With no gun, v serves as both count and max, so a non-zero v fills the bar.
            int currentGunMax = v;

            if (currentGun != null)
            {
                v = currentGun.GetClipCount();

                currentGunMax = currentGun.GetMaxClipCount();
            }

            UpdateText(v, (int)max);

            ScrollBarFg.fillAmount = Mathf.Clamp01((float)v / (float)currentGunMax);
            //根据比例修改颜色
            UpdateColor(ScrollBarFg.fillAmount);
        }
    }

   

    void UpdateText(int v, int max)
    {
        var level = GameController.Instance.LevelType;

        var currentGun = GameController.Instance.ViewWrapper.CurrentGun;

        //如果是正常游戏并且是临时获得的枪，需要特殊处理，通子弹模板计算实际的最大值
        if (level == PlayLevelType.AdventureLevel || (currentGun!=null && currentGun.IsTempGun) )
        {
            max = CaclulateCurrentMax(max);

            //有限的修改
            LeftText.text = string.Format("<size=36>{0}</size>\n/{1}",v, max);
        }
        else if (level== PlayLevelType.TimeLevel||level==PlayLevelType.SkeetLevel)
        {
            LeftText.text = string.Format("<size=36>{0}</size>\n/∞", v);
        }

        // Yellow marks a gun other than the equipped Weapon1.
        LeftText.color = currentGun != null && currentGun.ItemId != GameSettings.Instance.PlayerSaveData.EquipmentData.Weapon1.ItemId ? Color.yellow : Color.white;

    }

    /// <summary>
    /// 通过比例设置颜色
    /// </summary>
    private void UpdateColor(float x)
    {
        // 1 is white, 0.5 is yellow and 0 is red. For example, 0.75 gives t = 0.5, an even
        // white-yellow mix.
        if (x >= 0.5f)
        {
            var t = (x - 0.5f) * 2;
            ScrollBarFg.color = (Color.white * t) + ((1 - t) * Color.yellow);
        }
        else
        {
            x *= 2;
            ScrollBarFg.color = (Color.yellow * x) + ((1 - x) * Color.red);
        }
    }

    /// <summary>
    /// 监听换弹的方法，做特殊处理
    /// </summary>
    private void CurrentGun_OnStateChangeEvent(GunController arg1, Stateless.StateMachine<GunController.GunState, GunController.GunTrigger>.Transition arg2)
    {
        //防止第一枪没有子弹
        if (arg2.Trigger == GunController.GunTrigger.Triggered || arg2.Trigger == GunController.GunTrigger.ClipEmpty)
        {
            var gunController = GameController.Instance.ViewWrapper.CurrentGun;

            float reloadTime = ((ObscuredInt)gunController.CurrentAttribute()[GunAttribute.ReloadTime]) / 1000.0f;

            ScrollBarFg.fillAmount = 0;

            // Killed first so that two tweens never write fillAmount at once.
            if (_scrollbarTweener != null)
            {
                _scrollbarTweener.Kill();
            }

            _scrollbarTweener = DOTween.To((float x) =>
            {
                ScrollBarFg.fillAmount = x;
                UpdateColor(x);
            },
                0, 1, reloadTime).SetUpdate(false);

            ObscuredInt max = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount];

            // The count shows 0 until Update sees a new clip count.
            UpdateText(0, (int)max);
        }
    }

    /// <summary>
    /// 临时枪计算最大值
    /// </summary>
    int CaclulateCurrentMax(int max)
    {
        var newMax = max;

        var currentGun = GameController.Instance.ViewWrapper.CurrentGun;
        if (currentGun != null && currentGun.BulletTemplateData != null)
        {
            var ammoCost = currentGun.BulletTemplateData.Attribute[Code.Gun.Bullet.BulletAttribute.AmmunitionCost];
            // Ceiling division: max 10 with cost 3 gives 3 + 1 = 4 shots.
            newMax = max / ammoCost + (max % ammoCost > 0 ? 1 : 0);
        }
        return newMax;
    }

    /// <summary>
    /// 玩家枪发生更换
    /// </summary>
    private void MyGameModel_OnGunReplaced()
    {
        GameController.Instance.ViewWrapper.CurrentGun.OnStateChangeEvent += CurrentGun_OnStateChangeEvent;
    }
}
