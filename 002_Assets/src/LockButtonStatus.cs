using UnityEngine;
using UnityEngine.UI;

public class LockButtonStatus : MonoBehaviour
{
    public Image StateImage;
    public bool IsGrenade = true;

    /// <summary>
    /// Static, so all instances share the prefabs, each loaded once on first need.
    /// </summary>
    private static Image _lockPrefab;
    private static Image _reloadPrefab;

    private void CheckPrefabs()
    {
        if (_lockPrefab == null)
        {
            _lockPrefab = Resources.Load<Image>("Prefabs/UIPrefabs/Common/LockImage");
        }

        // Only non-grenade buttons show the reload image, so only they load it.
        if (!IsGrenade)
        {
            if (_reloadPrefab == null)
            {
                _reloadPrefab = Resources.Load<Image>("Prefabs/UIPrefabs/Common/ReloadImage");
            }
        }
    }

    void Awake()
    {
        CheckPrefabs();
    }

    public void HandleLock(bool isLock)
    {
        CheckPrefabs();
        if (isLock)
        {
            StateImage.sprite = _lockPrefab.sprite;
            StateImage.enabled = true;
        }
        else
        {
            // Unlocking a grenade hides the image; other buttons switch to the reload sprite and
            // stay visible.
            if (IsGrenade)
            {
                StateImage.enabled = false;
            }
            else
            {
                StateImage.sprite = _reloadPrefab.sprite;
            }
        }
    }
}
