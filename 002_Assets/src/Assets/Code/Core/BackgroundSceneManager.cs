using Code.Settings;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.Code.Core;
using Assets.Code.Core.Window;

namespace Assets.Code.Core
{
    public class BackgroundSceneItem
    {
        public string SceneName;
    }

    public class BackgroundSceneManager : MonoBehaviour
    {
        private BackgroundSceneItem _currentScene;
        private List<BackgroundSceneItem> _sceneList = new List<BackgroundSceneItem>();
        public static BackgroundSceneManager Instance { get; private set; }
        public event Action OnBackgroundLoadedEvent;
        private void Awake()
        {
            // The last instance to run Awake becomes Instance.
            Instance = this;
        }

        private void OnDestroy()
        {
            GameController.Instance.OnGameStateChanged -= OnGameStateChanged;
        }

        /// <summary>
        /// Must run after GameController.Instance exists. Each call appends the three entries again
        /// and subscribes once more.
        /// </summary>
        public void Init()
        {
            GameController.Instance.OnGameStateChanged += OnGameStateChanged;
            // Index 0 is the default on first start, when no scene is current.
            _sceneList.Add(new BackgroundSceneItem { SceneName = "Background1" });
            _sceneList.Add(new BackgroundSceneItem { SceneName = "Background2" });
            _sceneList.Add(new BackgroundSceneItem { SceneName = "Background4" });
            Logger.Log("scene name:" + GameSettings.Instance.PlayerSaveData.MyRecordData.CurrentSceneMapName);
            ChangeBackground(GameSettings.Instance.PlayerSaveData.MyRecordData.CurrentSceneMapName);
        }

        public void ChangeBackground(string nextSceneName = null)
        {
            //加载下一个场景
            string prev = string.Empty;
            if (_currentScene != null)
            {
                prev = _currentScene.SceneName;
                // The random pick can repeat the current scene. Then nothing is loaded and prev is
                // not unloaded.
                _currentScene = _sceneList[UnityEngine.Random.Range(0, _sceneList.Count)];
            }
            else
            {
                // the first start, no map saved yet: the map owned from the start
                _currentScene = _sceneList[0];
            }
            // A requested name that matches an entry overrides the pick. An unknown name keeps it.
            if (!string.IsNullOrEmpty(nextSceneName))
            {
                foreach (var sceneItem in _sceneList)
                {
                    if (string.Compare(sceneItem.SceneName, nextSceneName) == 0)
                    {
                        _currentScene = sceneItem;
                        break;
                    }
                }
            }

            // The saved name is always an entry of _sceneList, even when the requested name
            // matched none.
            GameSettings.Instance.PlayerSaveData.MyRecordData.CurrentSceneMapName = _currentScene.SceneName;
            GameSettings.ScheduleSave();

            // Loads only when the scene is neither open as a window nor already loaded.
            if (WindowManager.Instance.GetWindowBy(_currentScene.SceneName) == null
                && !SceneManager.GetSceneByName(_currentScene.SceneName).IsValid())
            {
                WindowManager.Instance.OpenWindow("Waiting");
                // The callback uses this copy because _currentScene may change again before
                // loading ends.
                var loadingScene = _currentScene;
                WindowManager.Instance.OpenWindow(loadingScene.SceneName, (obj) =>
                    {

                        SceneManager.SetActiveScene(SceneManager.GetSceneByName(loadingScene.SceneName));
                        WindowManager.Instance.CloseWindow("Waiting");
                        // prev is empty on the first call, so there is nothing to unload.
                        if (!string.IsNullOrEmpty(prev))
                        {
                            // If closing it as a window returns false, the scene is unloaded
                            // directly.
                            if (!WindowManager.Instance.CloseWindow(prev))
                            {
                                SceneManager.UnloadSceneAsync(prev);
                            }
                        }

                        if (OnBackgroundLoadedEvent != null)
                        {
                            OnBackgroundLoadedEvent();
                        }
                    });
            }
            else
            {
                // Already loaded, so the event fires at once rather than after a load.
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(_currentScene.SceneName));
                if (OnBackgroundLoadedEvent != null)
                {
                    OnBackgroundLoadedEvent();
                }
            }


        }

        private void OnGameStateChanged(GameState state)
        {
        }


    }
}
