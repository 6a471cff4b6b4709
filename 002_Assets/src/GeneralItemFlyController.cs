using Assets.Code.Core;
using Code.Settings;
using Code.TemplateData;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An item won in the battle (spawned from the UI pool with AddItemId and AddCount): its icon flies to the
/// top bar, then the items go to the inventory.
/// </summary>
public class GeneralItemFlyController : MonoBehaviour
{
    private const float FlyTime = 0.8f;

    public Image Icon;

    [HideInInspector]
    public int AddItemId;
    [HideInInspector]
    public int AddCount;

    private bool _flying;

    void OnEnable()
    {
        _flying = false;
    }

    void Update()
    {
        if (_flying)
        {
            return;
        }
        _flying = true;
        var template = TemplateDataManager.ItemTemplateManager.Get(AddItemId);
        if (template != null)
        {
            Icon.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Common/" + template.Icon).sprite;
        }
        var target = UiPosition.Instance.CoinIndicator;
        transform.DOMove(target.transform.position, FlyTime).SetEase(Ease.InSine).SetUpdate(true).OnComplete(OnArrive);
    }

    private void OnArrive()
    {
        GameSettings.Instance.PlayerSaveData.Inventory.Add(AddItemId, AddCount, "play_game");
        CoinController.UiPrefabPool.Despawn(transform, 0);
    }
}
