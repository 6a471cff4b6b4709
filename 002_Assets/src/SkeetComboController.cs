/*
 * Displays a row of ten skeet indicators that record hits and misses in order. Start loads the
 * indicator prefab from Resources, creates the ten images under Parent, subscribes to the global
 * notifier and clears the row. Destroy-count events mark the next slot as a success, drop-ground
 * events mark it as a failure, and game-start or reborn events clear the row again.
 */
using System.Collections.Generic;
using Assets.Code.Core;
using Code.Settings;
using UnityEngine;
using UnityEngine.UI;

public class SkeetComboController : MonoBehaviour
{
    public Transform Parent;
    public Sprite SkeetEmptySprite;
    public Sprite SkeetSuccSprite;
    public Sprite SkeetFailSprite;

    /// <summary>
    /// Index of the next slot to fill, from 0 up to the slot count.
    /// </summary>
    private int _currentStatusPos;
    private List<Image> _skeetStatusList = new List<Image>();

    void Start()
    {
        var prefab = Resources.Load<GameObject>("Prefabs/UIPrefabs/Battle/SkeetStatusImage");
        for (var i = 0; i < 10; i++)
        {
            var image = Instantiate(prefab, Vector3.zero, Quaternion.identity);
            image.transform.SetParent(Parent);
            image.transform.localScale = Vector3.one;
            _skeetStatusList.Add(image.GetComponent<Image>());
        }

        GlobalNofitier.Instance.OnEvent += OnGlobalEvent;
        // Reset runs after the images exist, so every slot starts with the empty sprite and
        // filling starts at slot 0.
        Reset();
    }

    void OnDestroy()
    {
        GlobalNofitier.Instance.OnEvent -= OnGlobalEvent;
    }

    public void Reset()
    {
        foreach (var image in _skeetStatusList)
        {
            image.sprite = SkeetEmptySprite;
        }

        _currentStatusPos = 0;
    }

    public void UpdateStatus(bool isSucceed)
    {
        // Once all ten slots are filled, further results are ignored until the next Reset; an
        // eleventh hit changes nothing.
        if (_currentStatusPos < _skeetStatusList.Count)
        {
            // The post-increment writes the current slot and then moves to the next one.
            _skeetStatusList[_currentStatusPos++].sprite = isSucceed ? SkeetSuccSprite : SkeetFailSprite;
        }
    }

    private void OnGlobalEvent(GlobalEvent e, GlobalEventArgs args)
    {
        switch (e)
        {
            case GlobalEvent.GameStartEvent:
            case GlobalEvent.GameRebornEvent:
                Reset();
                break;
            case GlobalEvent.DestroyCountEvent:
                UpdateStatus(true);
                break;
            case GlobalEvent.DropGroundCountEvent:
                UpdateStatus(false);
                break;
        }
    }
}
