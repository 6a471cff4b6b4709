/*
 * Closes the window named after this object's scene whenever the global notifier raises
 * UIBackAction. The handler is attached in Awake and detached in OnDestroy, so a destroyed object
 * is not called.
 */
using Assets.Code.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackActionController : MonoBehaviour
{
    private void Awake()
    {
        GlobalNofitier.Instance.OnEvent += OnGlobalEvent;
    }

    private void OnDestroy()
    {
        GlobalNofitier.Instance.OnEvent -= OnGlobalEvent;
    }

    private void OnGlobalEvent(GlobalEvent arg1, GlobalEventArgs arg2)
    {
        switch (arg1)
        {
            case GlobalEvent.UIBackAction:
                Logger.LogFormat("On back {0}",gameObject.scene.name);
                WindowManager.Instance.CloseWindow(gameObject.scene.name);
                break;
            default:
                break;
        }
    }
}
