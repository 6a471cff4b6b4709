using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Core;
using Code.TemplateData;
using Assets.Code.Core.Window;
using DG.Tweening;
using Assets.Code.Utils;
using MK.Glow;
using Assets.Code.Gun;
using Code.Gun;
using Code.Settings;

/// <summary>
/// Owns the gun instances under GunPosition, routes touch input to the current gun and hands its
/// scene references to GameViewController.
/// </summary>
public class GameViewWrapper : MonoBehaviour
{
    /// <summary>
    /// Guns without DuralGunController get this rotation plus an integer jitter of -5..4 degrees
    /// per axis, e.g. (-15,35,0)+(3,-5,4) = (-12,30,4).
    /// </summary>
    public static Vector3 GunStandByRotatioin = new Vector3(-15, 35);
    public GameObject GunPosition;
    public GameObject GrenadePosition;
    
    public Canvas RootCanvas;
    public FrontSightContorller MyFrontSight;
    public MKGlowFree GlowController;
    public Camera MyCamera;
    public GameObject RealShotPosition;
    public GameViewController MyViewController;
    
    public List<GunController > GunList = new List<GunController>(); 
    public GameModel MyGameModel = new GameModel();

    private int _currentGunId = -1;
    private GunController _currentGun;
    public GunController CurrentGun
    {
        get { return _currentGun; }
    }

    private float _interval = 0f;

    private bool _shooting = false;
    private int _shootCount = 0;

	// Use this for initialization
	void Start () 
	{
	    // Each subscription here is removed in OnDestroy; keep the two lists paired.
	    GlobalNofitier.Instance.OnEvent += Instance_OnEvent;
	    MyGameModel.OnGunUpdate += GunsUpdate;
	    MyGameModel.OnGunSwitch += SwitchGunUpdate;
        MyGameModel.Load();
	}

    void OnDestroy()
    {
        GlobalNofitier.Instance.OnEvent -= Instance_OnEvent;
        MyGameModel.OnGunUpdate -= GunsUpdate;
        MyGameModel.OnGunSwitch -= SwitchGunUpdate;
    }

    public void RegisterViewController(GameViewController controller)
    {
        MyViewController = controller;
        controller.GunPosition = GunPosition;
        controller.GrenadePosition = GrenadePosition;
        controller.RootCanvas = RootCanvas;
        controller.MyFrontSight = MyFrontSight;
        controller.GlowController = GlowController;
        controller.MyCamera = MyCamera;
        controller.MyGameModel = MyGameModel;
    }

    public void UnregisterViewController()
    {
        MyViewController = null;
    }

    private void Instance_OnEvent(GlobalEvent arg1, GlobalEventArgs arg2)
    {
        // The player model sees every event before the switch below.
        MyGameModel.PlayerModel.OnGlobalEvent(arg1, arg2);
        switch (arg1)
        {
            case GlobalEvent.GameStartEvent:
            case GlobalEvent.GameFinishEvent:
                MyGameModel.Load();
                // MyViewController is used without a null check, so RegisterViewController must
                // have run before a start or finish event arrives.
                MyViewController.NextGunId = 0;
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// Rebuilds GunList and the gun objects from scratch for every gun in UsedGunList.
    /// </summary>
    private void GunsUpdate()
    {
        GunList.Clear ();

        int count = GunPosition.transform.childCount;
        if (count > 0)
        {
            // Walks backwards because DestroyImmediate shifts the remaining child indices at once.
            for (int i = count - 1; i >= 0; i--)
            {
                GameObject.DestroyImmediate(GunPosition.transform.GetChild(i).gameObject); 
            }
        }
        var grenadeCount = 0;
        foreach (var item in TemplateDataManager.ItemTemplateManager.ItemDictionary)
        {
            if (MyGameModel.UsedGunList.Contains(item.Value.ItemId))
            {
                var prefab = Resources.Load<GameObject> ("Prefabs/GunPrefabs/" + item.Value.Model);
                if (prefab == null)
                {
                    Logger.LogWarningFormat(@"model not found, {0}", 
                        "Prefabs/GunPrefabs/" + item.Value.Model);
                }
                GameObject gun = Instantiate (prefab) as GameObject;
                gun.transform.SetParent (GunPosition.transform);
                gun.transform.localScale = Vector3.one;
                gun.transform.localPosition = Vector3.zero;
                if (gun.GetComponent<DuralGunController>() == null)
                {
                    gun.transform.localRotation =
                        Quaternion.Euler (GunStandByRotatioin + new Vector3 (UnityEngine.Random.Range (-5, 5), UnityEngine.Random.Range (-5, 5), UnityEngine.Random.Range (-5, 5)));
                }

                GunController controller = gun.GetComponent<GunController>();
                controller.RealShotPosition = RealShotPosition;
                controller.GunSightController = MyFrontSight;
                controller.SetItemId (item.Value.ItemId);
                GunList.Add (controller);
            }
            if (MyGameModel.GrenadeId == item.Value.ItemId)
            {
                grenadeCount++;
            }
        }

        // The first used gun becomes current; an empty UsedGunList throws here.
        MyGameModel.CurrentGun = MyGameModel.UsedGunList[0];

    }

    /// <summary>
    /// Enables only the gun whose ItemId matches; if none matches, _currentGun keeps its previous
    /// value.
    /// </summary>
    public void SwitchGunUpdate(int id)
    {
        _currentGunId = id;

        for (int i = 0; i < GunList.Count; i++)
        {
            if (GunList[i].ItemId == _currentGunId)
            {
                _currentGun = GunList[i];
                _currentGun.gameObject.SetActive(true);
                _currentGun.OnSwitchGun();
            }
            else
            {
                // Firing is ended before the gun is hidden, so an inactive gun is not left firing.
                GunList[i].EndFire();
                GunList[i].gameObject.SetActive(false);

            }
        }
        
        if (MyViewController != null)
        {
            MyViewController.SetSpecialButton(CurrentGun);
        }
        MyGameModel.PlayerModel.PlayerSkillManager.OnGunSwitch(_currentGun);
        GlobalNofitier.Instance.Send(GlobalEvent.GunChangedEvent, GlobalEventArgs.DefaultNothing);


    }

    public void OnTouchStart()
    {
        _shooting = true; _shootCount = 0; _interval = 0f;
        // Unity's bool conversion also treats a destroyed gun as absent.
        if(CurrentGun)
        {
            CurrentGun.StartFire(Vector3.zero, null);
        }
    }
    public void OnTouchStart(Vector3 offset,Action beforeShakeCallback =null)
    {
        _shooting = true; 
        _shootCount = 0; 
        _interval = 0f;
        if (CurrentGun)
        {
            CurrentGun.StartFire(offset,beforeShakeCallback);
        }
    }
    public void OnTouchMove (Vector2 position)
    {
        if (CurrentGun)
        {
            // Aims from Input.mousePosition; the position argument is not used.
            CurrentGun.AimByMouse (Input.mousePosition);
        }
    }
    public void OnTouchEnd ()
    {
        _shooting = false;
        if (CurrentGun)
        {
            CurrentGun.EndFire();
        }
    }

    void Update()
    {

        MyGameModel.Update (Time.deltaTime);

    }
}
