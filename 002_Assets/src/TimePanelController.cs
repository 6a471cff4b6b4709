/*
 * Shows the remaining time of a timed level as mm:ss, and turns it red with a scale punch in the
 * last seconds. RegisterProgress runs in Awake and UnregisterProgress runs in Start, after the
 * handler has subscribed to the level controller's data-change event.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Code.Controllers;
using Code.TemplateData;

public class TimePanelController : ProgressItemBase
{
    public Text TimeText;

    void Awake()
    {
        RegisterProgress();
    }

    void Start()
    {
        LevelController.Instance.OnLevelDataChanged += OnLevelDataChanged;
        
        UnregisterProgress();
    }

    void OnDestroy()
    {
        if (LevelController.Instance)
        {
            LevelController.Instance.OnLevelDataChanged -= OnLevelDataChanged;
        }
    }

    private void OnLevelDataChanged(LevelController controller)
    {

        // This handler expects a TimeModeLevelController; for any other type the as-cast gives
        // null and reading LeftTime throws.
        var c = (controller as TimeModeLevelController);
        var sec = c.LeftTime;
        if (sec < 0)
        {
            sec = 0;
        }

        // For example, 125.7 seconds is cast to 125, giving 2 minutes and 5 seconds and the text
        // "02:05".
        int min = (int)sec / 60;
        int second = (int) sec % 60;
        TimeText.text = string.Format("{0:D2}:{1:D2}", min, second);

        // Any value below 11 counts, so 10.5 seconds already triggers it. DOComplete first
        // finishes any running punch so that repeated updates do not stack, and SetUpdate(true)
        // runs the tween on unscaled time so it still plays while the game is paused.
        if (sec < 11)
        {
            TimeText.color = Color.red;
            TimeText.transform.DOComplete();

            TimeText.transform.DOPunchScale(Vector3.one * 0.2f, 0.2f, 1, 1f).SetUpdate(true);
        }
        else
        {
            TimeText.color = Color.white;
        }
    }
}
