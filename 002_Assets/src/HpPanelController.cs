using System.Collections.Generic;
using Code.Controllers;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Core;

/// <summary>
/// Keeps one heart image per point of max hp, full up to current hp and empty after.
/// </summary>
public class HpPanelController : ProgressItemBase
{
    public GameObject HeartPanel;
    private Image _fullHeart;
    private Image _emptyHeart;

    public List<Image> HeartList = new List<Image>();

    void Start()
    {
        GameController.Instance.MyGameViewer.OnMaxHpChanged += OnMaxHpChanged;

        GameController.Instance.MyGameViewer.OnHpChanged += OnHpChanged;

        UiPosition.Instance.HpIndicator = this.gameObject;
        
        UnregisterProgress();
            
    }
    void Awake()
    {
        HeartPanel = gameObject;

        if (_fullHeart == null)
        {
            _fullHeart = Resources.Load<Image>("Prefabs/UIPrefabs/Battle/FullHeart");
        }

        if (_emptyHeart == null)
        {
            _emptyHeart = Resources.Load<Image>("Prefabs/UIPrefabs/Battle/EmptyHeart");
        }
        
        RegisterProgress();
    }

    void OnDestroy()
    {

        if (GameController.Instance.MyGameViewer == null)
            return;

        GameController.Instance.MyGameViewer.OnMaxHpChanged -= OnMaxHpChanged;

        GameController.Instance.MyGameViewer.OnHpChanged -= OnHpChanged;
    }

    public void OnHpChanged(int currentHp, int maxHp)
    {
        int index = 0;
        // Hearts fill only when the list holds at least currentHp entries. With 5 hearts and hp 3:
        // 3 full, 2 empty. With 2 hearts and hp 3: both empty.
        for (index = 0; index < currentHp && HeartList.Count >= currentHp; index++)
        {
            HeartList[index].sprite = _fullHeart.sprite;
        }


        for (; index < HeartList.Count; index++)
        {
            HeartList[index].sprite = _emptyHeart.sprite;
        }
    }

    public void OnMaxHpChanged(int changedHp)
    {
        if (HeartList.Count < changedHp)
        {
            // New hearts are full-heart copies until the next OnHpChanged sets their sprites.
            for (int i = changedHp - HeartList.Count; i > 0; i--)
            {
                var copy = Instantiate(_fullHeart);
                copy.transform.SetParent(HeartPanel.transform);
                copy.transform.localPosition = Vector2.zero;
                copy.transform.localScale = Vector3.one;
                copy.transform.localRotation = Quaternion.identity;

                HeartList.Add(copy);
            }
        }
        else if (HeartList.Count > changedHp)
        {
            for (int i = HeartList.Count - changedHp; i > 0; i--)
            {
                // Removes from the end; the list entry goes at once, while Destroy takes effect
                // later in the frame.
                Destroy(HeartList[HeartList.Count - 1].gameObject);
                HeartList.RemoveAt(HeartList.Count - 1);
            }
        }
    }
}
