/*
 * Runs the weapon share screen. Shortly after Start, it gives the scene's weapon and grenade
 * displays product ids, turns black those the player doesn't own, switches owned golden variants
 * to gold, and then takes a screenshot. OnShare opens a waiting window, sends an analytics event,
 * and shares that screenshot with localized text. While the component is enabled, the back button
 * closes the window. Pressing A runs the check again.
 */
using Assets.Code.Core;
using Code.Settings.Product;
using Code.Gun;
using Code.Settings;
using Code.TemplateData;
using Newtonsoft.Json.Linq;
using PathologicalGames;
using SmartLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Code.Utils;
using Assets.Code.Settings;

public class WeaponShareController : MonoBehaviour
{
    #region 本类使用的组件或属性
    public ScreenShotCreator ScreenShot;
    public List<WeaponTextureController> Weapons = new List<WeaponTextureController>();
    public List<WeaponTextureController> Grenades = new List<WeaponTextureController>();
    public Dictionary<int, WeaponTextureController> NormalGuns = new Dictionary<int, WeaponTextureController>();
    public Dictionary<int, WeaponTextureController> NormalGrenades = new Dictionary<int, WeaponTextureController>();
    public Dictionary<int, WeaponTextureController> GoldGuns = new Dictionary<int, WeaponTextureController>();
    #endregion
    void Start()
    {
        // Invoke finds the method by its name string, so renaming CheckOwnedWeapon breaks this
        // call without any compile error.
        Invoke("CheckOwnedWeapon", 0.08f);
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
            CheckOwnedWeapon();
    }
    private void OnEnable()
    {
        GameController.Instance.RegisterBackButton(OnBack);

    }

    private void OnDisable()
    {
        GameController.Instance.UnRegisterBackButton(OnBack);
    }

    //分享当前截屏
    public void OnShare()
    {
        WindowManager.Instance.OpenWindow("Waiting", null, null, null, LoadSceneMode.Additive);
        Umeng.Analytics.Event("clk_share", "WeaponShare");


        // The localized text must hold a {0} placeholder, which receives the short URL.
        string content = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Share_Content_WeaponShare"), Code.Settings.GameSettings.ShortUrl);
        // Shares whatever texture the screenshot image holds, normally the one TakePicture made at
        // the end of CheckOwnedWeapon; the 'as' cast yields null if it is not a Texture2D.
        StartCoroutine(NativeShare.Instance.ShareScreenshotWithImage("My weapons",
          content, ScreenShot.Image.texture as Texture2D));
    }

    //关闭窗口
    public void OnBack()
    {
        WindowManager.Instance.CloseWindow("WeaponShare", null);
    }

    private void CheckOwnedWeapon()
    {
        // The dictionaries are cleared first because Add throws on a duplicate key when the check
        // runs again.
        NormalGuns.Clear();
        GoldGuns.Clear();
        // Ids follow list order: the first weapon gets 1001, the second 1002. Its golden id adds
        // 100, so 1001 becomes 1101, and it is used only if GameSettings.GoldenGuns lists it.
        int key = 1000;
        foreach (var val in Weapons)
        {
            key++;
            NormalGuns.Add(key, val);
            int goldKey = key + 100;
            if (GameSettings.GoldenGuns.Contains(goldKey))
            {
                GoldGuns.Add(goldKey, val);
            }
        }
        NormalGrenades.Clear();
        // Grenades are numbered the same way from 2001.
        key = 2000;
        foreach (var val in Grenades)
        {
            key++;
            NormalGrenades.Add(key, val);
        }

        ProductData productData = GameSettings.Instance.PlayerSaveData.ProductData;
        foreach (var item in NormalGuns)
        {
            if (productData.IsOwned(item.Key))
            {
                Logger.LogFormat("Weapon{0} owned", item.Key);
            }
            else
            {
                Logger.LogFormat("Weapon{0} set black", item.Key);
                item.Value.SetTexture(WeaponTextureType.Black);
            }
        }
        foreach (var item in NormalGrenades)
        {
            if (productData.IsOwned(item.Key))
            {
                Logger.LogFormat("Grenade{0} owned", item.Key);
            }
            else
            {
                Logger.LogFormat("Grenade{0} set black", item.Key);
                item.Value.SetTexture(WeaponTextureType.Black);
            }
        }
        // This pass runs after the black pass and uses the same display, so an owned golden id
        // turns the weapon gold even when its normal id is not owned.
        foreach (var item in GoldGuns)
        {
            if (productData.IsOwned(item.Key))
            {
                Logger.LogFormat("Weapon{0} set gold", item.Key);
                item.Value.SetTexture(WeaponTextureType.Gold);

            }
        }
        // The screenshot comes last, so it captures the textures set above.
        StartCoroutine(ScreenShot.TakePicture(true, null));
    }
}
