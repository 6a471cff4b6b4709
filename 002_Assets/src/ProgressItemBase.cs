using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A part of a window that takes its time to get ready (the battle view and its panels): it registers when it
/// wakes and unregisters when its Start is done; the loading is over when no part is left.
/// </summary>
public class ProgressItemBase : MonoBehaviour
{
    private static readonly List<ProgressItemBase> LoadingItems = new List<ProgressItemBase>();
    private static int _totalCount;

    protected void RegisterProgress()
    {
        if (LoadingItems.Contains(this))
        {
            return;
        }
        if (LoadingItems.Count == 0)
        {
            _totalCount = 0;
        }
        LoadingItems.Add(this);
        _totalCount++;
    }

    protected void UnregisterProgress()
    {
        if (!LoadingItems.Remove(this))
        {
            return;
        }
        Logger.LogFormat("loading progress {0}/{1}, {2} ready", _totalCount - LoadingItems.Count, _totalCount, name);
        if (LoadingItems.Count == 0)
        {
            Logger.Log("loading done");
        }
    }
}
