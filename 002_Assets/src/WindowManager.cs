using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Core.Window;
using Code.Settings;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps track of all currently open windows.
/// </summary>
public class WindowManager : MonoBehaviour {

    public string NextWindowId;

    public Transform UIRoot;

    private List<Window> _preloadWindows = new List<Window>();
    private List<Window> _windows = new List<Window>();

    /// <summary>
    /// Opening a window from the switch below closes every other open window in this list.
    /// "DailyTask" is only ever closed this way, because opening it closes nothing.
    /// </summary>
    private List<string> ExclusiveWindowList = new List<string>()
    {
        "Weapon",
        "Shop",
        "Property",
        "Collection",
        "7DaysReward",
        "Setting",
        "Achievement",
        "RankWindow",
        "NewWeapon",
        "SkillCollection",
        "DailyTask"
    };

    public static WindowManager Instance { get; private set; }

    public event Action<Window> WindowOpened;
    public event Action<Window> WindowClosed;

    void Awake() {
        // The first instance wins. Later instances only log and do not replace Instance.
        if (WindowManager.Instance == null) {
            WindowManager.Instance = this;
        } else {
            Logger.LogWarning("WindowManager is created");
        }
    }

    bool CheckSingleWindow(string windowId) {
        var singleWindow = false;
        switch (windowId) {
            case "Weapon":
            case "Shop":
            case "Property":
            case "Collection":
            case "7DaysReward":
            case "BattleUI":
            case "Setting":
            case "Waiting":
            case "GunCollections":
            case "RankWindow":
            case "Achievement":
            case "SkillCollection":
                singleWindow = true;
                // Exclusive windows are closed here even when OpenWindow then returns early
                // because this id is already open.
                CheckExclusiveWindow(windowId);
                break;
            case "BattleMode1":
            case "BattleMode2":
                singleWindow = true;
                break;
        }

        return singleWindow;
    }

    private void CheckExclusiveWindow(string windowId) {
        if (ExclusiveWindowList.Contains(windowId)) {
            for (var i = 0; i < ExclusiveWindowList.Count; i++) {
                if (ExclusiveWindowList[i] != windowId) {
                    if (this.GetWindowBy(ExclusiveWindowList[i]) != null) {
                        this.CloseWindow(ExclusiveWindowList[i]);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Opens a Window by ID.
    /// </summary>
    public void OpenWindow(string windowId, Action<Window> openAction = null, Action<Window, object> closeAction = null,
        object rawContext = null, LoadSceneMode loadMode = LoadSceneMode.Additive) {
        Logger.Log("Open window " + windowId);
        // A single-instance id is refused while any window with that id is listed, including one
        // still loading.
        if (this.CheckSingleWindow(windowId) && this.GetWindowBy(windowId) != null) return;

        var window = new Window {WindowId = windowId};
        window.OnOpenedAction = openAction;
        window.OnClosedAction = closeAction;
        window.RawContext = rawContext;
        window.LoadMode = loadMode;
        if (window.LoadMode == LoadSceneMode.Single) {
            Resources.UnloadUnusedAssets();
            // Single mode replaces all scenes, so tracked windows are closed first. Windows still
            // loading are only flagged NeedClean.
            CloseAllWindow();
        }

        window.WindowStatus = WindowStatus.Loading;
        // The window is listed before loading, so a second open of the same single id during the
        // load is refused.
        _windows.Add(window);
        StartCoroutine(DoOpenWindow(window));
    }
    
    
    public Window GetWindowBy(string windowId) {
        foreach (var window in _windows) {
            if (window == null) {
                continue;
            }
            if (window.WindowId == windowId) {
                return window;
            }
        }

        return null;
    }

    /// <summary>The first open window of the id that no scene has taken yet (WindowContextInitializer).</summary>
    public Window GetUntakenWindowBy(string windowId) {
        return _windows.FirstOrDefault(window => window != null && window.WindowId == windowId && !window.Scene.IsValid());
    }

    public void CloseAllWindow() {
        // Iterates over a copy, because CloseWindow removes entries from _windows.
        var windowsCopy = _windows.GetRange(0, _windows.Count);
        for(var i=0;i<windowsCopy.Count;++i) {
            CloseWindow(windowsCopy[i]);
        }
        windowsCopy.Clear();

    }
    
    /// <summary> Closes the window.</summary>
    public bool CloseWindow(string windowId, object returnValue = null) {
        // Close the window.
        var window = this.GetOpenWindow(windowId);
        if (window == null) {
            Logger.LogWarning("Can't close window with id '" + windowId + "', not found in open windows.",
                this);
            return false;
        }

        return this.CloseWindow(window, returnValue);
    }
    public bool CloseWindow(Window window, object returnValue = null) {
        if (!_windows.Contains(window)) {
            Logger.LogError("Can't close window '" + window + "', not found in open windows.", this);
            return false;
        }

        // Closing a loading window is deferred. NeedClean makes DoLoadWindow close it right after
        // loading, and false is returned now.
        if (window.WindowStatus == WindowStatus.Loading)
        {
            window.NeedClean = true;
            Logger.LogError("Window is loading");
            return false;
        }

        window.WindowStatus = WindowStatus.Closing;
        // The window is removed before the close hooks run. OnClosedAction can fire before the
        // delayed cleanup has unloaded anything, and it is cleared so it runs once.
        _windows.Remove(window);
        Logger.Log(
            "Closed window '" + window + "' with id '" + window.WindowId + "'.");

        this.OnWindowClosed(window, () =>
        {
            this.DoUnloadWindow(window);
        });

        if ((window.OnClosedAction != null)) {
            window.OnClosedAction(window, returnValue);
            window.OnClosedAction = null;
        }

        return true;
    }

    private void OnWindowOpen(Window window) {
        if (WindowOpened != null) {
            this.WindowOpened.Invoke(window);
        }
    }

    /// <summary> Actually performs opening the window.</summary>
    private IEnumerator DoOpenWindow(Window window) {
        // Relies on the enum order: Loading or earlier loads the scene, and later states only
        // Show.
        if (window.WindowStatus <= WindowStatus.Loading) {
            yield return StartCoroutine(this.DoLoadWindow(window));
        }
        else
        {
            window.Show();
        }

        // A load that found no valid scene leaves the status at Loading, so the window is dropped
        // without open callbacks.
        if (window.WindowStatus == WindowStatus.Loaded) {
            this.OnWindowOpen(window);
            window.OnOpenedAction?.Invoke(window);
        }
        else
        {
            this._windows.Remove(window);
        }
    }

    private IEnumerator DoLoadWindow(Window window) {
        // Waits for the frame end plus 0.1 s of unscaled time, so it also proceeds when timeScale
        // is 0.
        yield return new WaitForEndOfFrame();
        yield return new WaitForSecondsRealtime(0.1f);
        var loadSceneAsync = SceneManager.LoadSceneAsync(window.WindowId, window.LoadMode);
        yield return loadSceneAsync;
        if (!window.Scene.IsValid()) {
            window.Scene = SceneManager.GetSceneByName(window.WindowId);
        }
        if (!window.Scene.IsValid()) {
            yield break;
        }

        // Only active parentless transforms in the window's scene become Roots. Inactive roots are
        // not included, so they are neither anchored nor destroyed here.
        var allTransforms = FindObjectsOfType<Transform>();
        var roots = new List<Transform>();
        foreach (var item in allTransforms) {
            if (item != null && item.parent == null && item.gameObject.scene == window.Scene) {
                roots.Add(item);
            }
        }

        window.Roots = roots.ToArray();
        window.WindowStatus = WindowStatus.Loaded;
        Logger.Log("Loaded window '" + window + "' with id '" + window.WindowId + "'.");

        this.AnchorWindow(window);
        if (window.NeedClean)
        {
            this.CloseWindow(window);
        }
    }

    /// <summary>
    /// Only root RectTransforms that carry a Canvas are moved under UIRoot, without keeping world
    /// position. They are stretched to fill it, and overrideSorting lets each keep its own sort
    /// order.
    /// </summary>
    private void AnchorWindow(Window window) {
        if (this.UIRoot == null) {
            return;
        }
        if (window.Roots == null) {
            Logger.LogError("Anchoring window failed: roots is null");
            return;
        }
        foreach (var root in window.Roots)
        {
            var rectTransform = root as RectTransform;
            if (rectTransform == null) {
                continue;
            }
            var canvas = root.GetComponent<Canvas>();
            if (canvas == null) {
                continue;
            }
            root.SetParent(this.UIRoot, false);
            canvas.overrideSorting = true;

            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.sizeDelta = Vector2.zero;
            rectTransform.localScale = Vector3.one;
            rectTransform.anchoredPosition = Vector2.zero;
        }
    }

    Window GetOpenWindow(string windowId)
    {
        foreach (var window in this._windows)
        {
            if (window == null) {
                continue;
            }
            if (window.WindowId == windowId) {
                return window;
            }
        }

        return null;
    }


    /// <summary>
    /// WindowClosed is raised first. The first IWindowClosingHandler found under the roots decides
    /// when cleanup runs; without one, cleanup runs at once. If the search or handler throws,
    /// cleanup still runs.
    /// </summary>
    private void OnWindowClosed(Window window, Action cleanupWindowAction) {
        if (this.WindowClosed != null) {
            this.WindowClosed.Invoke(window);
        }

        try
        {
            IWindowClosingHandler handler = null;
            if (window.Roots != null)
            {
                for (int i = 0; i < window.Roots.Length; i++)
                {
                    var root = window.Roots[i];
                    if (root == null) continue;
                    var windowHandler = root.GetComponentInChildren<IWindowClosingHandler>();
                    if (windowHandler == null) continue;
                    handler = windowHandler;
                    break;
                }
            }

            if (handler != null)
            {
                handler.OnWindowClosed(cleanupWindowAction);
                
            }
            else
            {
                cleanupWindowAction();
            }

            
        }
        catch (Exception e)
        {
            Logger.LogErrorFormat("caught expection when closing window, {0}", e.ToString());
            cleanupWindowAction();
        }
    }

    private void DoUnloadWindow(Window window)
    {
        try
        {
            if (window.Roots != null)
            {
                foreach (var t in window.Roots)
                {
                    if (t != null && t.gameObject != null)
                    {
                        Destroy(t.gameObject);
                    }
                }
            }
            
        }
        catch (Exception e)
        {
            Logger.LogErrorFormat("caught expection when unload window, {0}", e.ToString());
        }

        // Roots are destroyed first, then the scene unloads after the same delay as loading.
        // Closed is set once the unload has started, not when it has finished.
        StartCoroutine(UnloadScene(window));
    }

    public IEnumerator UnloadScene(Window window)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSecondsRealtime(0.1f);
        Debug.Log(window.WindowId);
        SceneManager.UnloadSceneAsync(window.WindowId);
        Debug.Log(window.WindowId);
        window.WindowStatus = WindowStatus.Closed;
    }
}
