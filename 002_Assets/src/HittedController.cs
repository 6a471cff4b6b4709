using System;
using System.Collections.Generic;
using Assets.Code.Core;
using Assets.Code.Models;
using Assets.Code.Utils;
using Code.Settings;
using Code.TemplateData;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

/// <summary>
/// A shootable item (root object, tag "Item"). Hits come first to OnHitEvent, then take hp; at no hp an item that
/// may explode breaks. A battle item (thrown by the ItemGenerator, TemplateData set) that breaks counts, scores,
/// gives its coins and supply; one that falls below the screen is lost. A start-screen target only bursts.
/// </summary>
public class HittedController : MonoBehaviour
{
    /// <summary>
    /// What a supply item gives when it breaks; SupplyValue is the amount, the gun id (0: a random gun) or the seconds.
    /// </summary>
    public enum SupplyType
    {
        None,
        Ammo,
        Hp,
        Gun,
        SkillPack,
        Ice,
        DoubleScore,
        Furious,
    }

    private const float IceTimeScale = 0.3f;

    public int Hp = 10;
    public int Score = 10;
    public int Coin;
    public int PenetrationCost = 1;
    public SupplyType Supply;
    public int SupplyValue;
    public int DropItemId;
    public int DropCount;
    public GameObject BreakEffectPrefab;
    public AudioClip BreakClip;

    [HideInInspector]
    public bool CanExplosive = true;
    [HideInInspector]
    public bool Invincible;

    public event Action<Vector3> OnHitEvent;

    public HitItemTemplate TemplateData { get; private set; }
    public Rigidbody Body { get; private set; }
    public int HitCount { get; private set; }
    public bool IsDestroy { get; private set; }

    private int _extraHp;
    private int _hp;
    private readonly GlobalEventArgs _args = new GlobalEventArgs();

    public int MaxHp
    {
        get { return Hp + _extraHp; }
    }

    public int GetHp()
    {
        return _hp;
    }

    protected virtual void Awake()
    {
        Body = GetComponent<Rigidbody>();
        _hp = MaxHp;
    }

    /// <summary>
    /// Makes this a battle item of the template, with the level's extra hp.
    /// </summary>
    public void Init(HitItemTemplate template, int extraHp)
    {
        TemplateData = template;
        _extraHp = extraHp;
        _hp = MaxHp;
    }

    public void Damage(int damage, Vector3 hitPoint)
    {
        if (IsDestroy)
        {
            return;
        }
        HitCount++;
        if (OnHitEvent != null)
        {
            OnHitEvent(hitPoint);
        }
        if (Invincible)
        {
            return;
        }
        _hp -= damage;
        if (_hp > 0 || !CanExplosive)
        {
            return;
        }
        if (TemplateData == null)
        {
            PlayBreakEffect();
            _hp = MaxHp;
            return;
        }
        Break(hitPoint);
    }

    public void Shake()
    {
        transform.DOComplete();
        transform.DOPunchScale(Vector3.one * 0.15f, 0.2f, 8, 1f);
    }

    protected virtual void Break(Vector3 hitPoint)
    {
        IsDestroy = true;
        var viewer = GameController.Instance.MyGameViewer;
        if (viewer != null)
        {
            ItemGenerator.Instance.LastDestroyItemPos += transform.position;
            _args.Arg0 = TemplateData.Id;
            _args.Arg1 = DestroyKind;
            GlobalNofitier.Instance.Send(GlobalEvent.DestroyCountEvent, _args);
            GameSettings.Instance.PlayerSaveData.ItemCollectionData.AddItem(TemplateData.Id);
            Reward(viewer);
        }
        OnBreak(hitPoint);
        PlayBreakEffect();
        Remove();
    }

    /// <summary>
    /// DestroyCountEvent's Arg1: 0 for an item broken by the player, 2 for one that hurt the player.
    /// </summary>
    protected virtual int DestroyKind
    {
        get { return 0; }
    }

    protected virtual void OnBreak(Vector3 hitPoint)
    {
    }

    /// <summary>
    /// Score (with the player's bonuses), coins (fever and double-gold multiply them), the dropped items (they fly to
    /// the inventory) and the supply.
    /// </summary>
    protected virtual void Reward(GameViewController viewer)
    {
        var player = viewer.MyGameModel.PlayerModel;
        player.HitCount++;
        if (Score > 0)
        {
            var score = player.AddScore(Score);
            viewer.OnAddScore(transform.position, "+" + score);
        }
        if (Coin > 0)
        {
            var coin = (int)(Coin * LevelController.Instance.FeverModel.GetCoinBonusMultiple());
            var gun = GameController.Instance.ViewWrapper.CurrentGun;
            if (gun != null && gun.SkillManager.SpecialAttribute[PlayerAttribute.GoldGainDouble] > 0)
            {
                coin *= 2;
            }
            viewer.OnGenerateCoin(transform.position, coin);
        }
        if (DropCount > 0)
        {
            viewer.OnGenerateItem(transform.position, DropItemId, DropCount);
        }
        GiveSupply(viewer);
    }

    private void GiveSupply(GameViewController viewer)
    {
        var player = viewer.MyGameModel.PlayerModel;
        var level = LevelController.Instance.CurrentLevel;
        switch (Supply)
        {
            case SupplyType.Ammo:
                player.AddAttributeBy(PlayerAttribute.AmmunitionCount, SupplyValue);
                break;
            case SupplyType.Hp:
                var hp = Mathf.Min(SupplyValue, player.MaxHp - player.CurrentHp);
                if (hp > 0)
                {
                    player.AddAttributeBy(PlayerAttribute.Hp, hp);
                }
                break;
            case SupplyType.Gun:
                viewer.OnGunGained(SupplyValue > 0 ? SupplyValue : RandomGunId(viewer));
                break;
            case SupplyType.SkillPack:
                var screenPos = Camera.main.WorldToScreenPoint(transform.position);
                WindowManager.Instance.OpenWindow("SkillSelectUI", null, null, MyUtils.ClampPointInScreen(screenPos), LoadSceneMode.Additive);
                player.HasSkillPack = false;
                GlobalNofitier.Instance.Send(GlobalEvent.GameSkillPackEvent, new GlobalEventArgs {Arg0 = 0});
                break;
            case SupplyType.Ice:
                level.SetIce(true, SupplyValue);
                GameController.Instance.ChangeTimeScale(IceTimeScale, SupplyValue, TimeScaleType.All);
                break;
            case SupplyType.DoubleScore:
                level.SetDoubleScore(true, SupplyValue);
                break;
            case SupplyType.Furious:
                level.SetFurious(true, SupplyValue);
                break;
        }
    }

    /// <summary>
    /// A gun other than the one in hand, for this game.
    /// </summary>
    private static int RandomGunId(GameViewController viewer)
    {
        var guns = new List<int>();
        foreach (var item in TemplateDataManager.ItemTemplateManager.ItemDictionary.Values)
        {
            if (item.Type == ItemType.Weapon && item.ItemId != viewer.CurrentGun.ItemId)
            {
                guns.Add(item.ItemId);
            }
        }
        return guns.Count == 0 ? 0 : guns[Random.Range(0, guns.Count)];
    }

    void Update()
    {
        if (TemplateData == null || IsDestroy || Body == null)
        {
            return;
        }
        if (Body.velocity.y < 0 && transform.position.y < ItemGenerator.Instance.GroundHeight)
        {
            DropGround();
        }
    }

    /// <summary>
    /// A missed item: counted, and in the classic mode a missed normal item costs the player one hp.
    /// </summary>
    private void DropGround()
    {
        IsDestroy = true;
        var viewer = GameController.Instance.MyGameViewer;
        if (viewer != null)
        {
            _args.Arg0 = TemplateData.Id;
            _args.Arg1 = 0;
            GlobalNofitier.Instance.Send(GlobalEvent.DropGroundCountEvent, _args);
            if (GameController.Instance.LevelType == PlayLevelType.ClassicLevel
                && TemplateData.Type == HitItemTemplate.HitItemType.Normal
                && GameController.Instance.State == GameState.Running)
            {
                viewer.MyGameModel.PlayerModel.Damage(1);
            }
        }
        Remove();
    }

    private void Remove()
    {
        if (ItemGenerator.Instance != null)
        {
            ItemGenerator.Instance.RemoveItem(this);
        }
        Destroy(gameObject);
    }

    protected void PlayBreakEffect()
    {
        if (BreakEffectPrefab != null)
        {
            var pool = PoolManager.Pools["Particles"];
            var effect = pool.Spawn(BreakEffectPrefab, transform.position, Quaternion.identity);
            pool.Despawn(effect, 2f);
        }
        if (BreakClip != null)
        {
            SoundManager.Instance.PlaySingleSfxOneShot(BreakClip);
        }
    }
}
