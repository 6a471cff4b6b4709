using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A special skill's prompt in the battle: its text and, when asked, the seconds it still lasts.
/// </summary>
public class SpecialSkillItemController : MonoBehaviour
{
    public Text PromptText;
    public Text CountDownText;

    private float _leftTime;
    private bool _needCountDown;

    /// <summary>
    /// An empty text keeps the current one; a time of 0 or less lasts until the prompt is removed.
    /// </summary>
    public void UpdateBy(string text, float despareTime, bool needCountDown)
    {
        if (!string.IsNullOrEmpty(text))
        {
            PromptText.text = text;
        }
        _leftTime = despareTime;
        _needCountDown = needCountDown && despareTime > 0;
        CountDownText.gameObject.SetActive(_needCountDown);
        UpdateCountDown();
    }

    void Update()
    {
        if (!_needCountDown)
        {
            return;
        }
        _leftTime -= Time.deltaTime;
        if (_leftTime <= 0)
        {
            _leftTime = 0;
            _needCountDown = false;
        }
        UpdateCountDown();
    }

    private void UpdateCountDown()
    {
        CountDownText.text = Mathf.CeilToInt(_leftTime).ToString();
    }
}
