using Assets.Code.Core;
using Assets.Code.Utils;
using Code.Settings;
using Code.Settings.PlayerData;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// Coins won: AddObject puts them in the inventory and flies a few coin images from where they were won
/// (a screen point) to the coin counter. The flying images and the battle's popups come from the UI pool.
/// </summary>
public static class CoinController
{
    public enum Type
    {
        Gold = (int)ItemId.Gold,
    }

    private const string UiPoolName = "UIPrefabs";
    private const string CoinPrefabPath = "Prefabs/UIPrefabs/GoldFly";
    private const int MaxFlyingCoins = 10;
    private const float FlyTime = 0.8f;
    private const float FlyInterval = 0.05f;

    public static SpawnPool UiPrefabPool
    {
        get { return PoolManager.Pools[UiPoolName]; }
    }

    /// <summary>
    /// saveNow: rewards outside the battle are saved at once, the battle's when the game ends.
    /// </summary>
    public static void AddObject(Vector3 screenPos, Type type, int count, string source, bool saveNow = false)
    {
        GameSettings.Instance.PlayerSaveData.Inventory.Add((int)type, count, source);
        if (saveNow)
        {
            GameSettings.ScheduleSave();
        }

        var prefab = ResourceCache.Load<GameObject>(CoinPrefabPath);
        var target = UiPosition.Instance.CoinIndicator;
        if (prefab == null || target == null)
        {
            return;
        }
        var pool = UiPrefabPool;
        var flying = Mathf.Clamp(count, 1, MaxFlyingCoins);
        for (var i = 0; i < flying; i++)
        {
            var coin = pool.Spawn(prefab, screenPos + (Vector3)(Random.insideUnitCircle * 50), Quaternion.identity);
            var delay = i * FlyInterval;
            coin.DOMove(target.transform.position, FlyTime).SetDelay(delay).SetEase(Ease.InSine).SetUpdate(true);
            pool.Despawn(coin, FlyTime + delay);
        }
    }
}
