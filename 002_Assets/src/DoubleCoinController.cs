/*
 * Drives an extra-coin ad button. The button shows the bonus amount, and its image shows whether
 * the double-coin ad is ready. Start reads the bonus and polls every 0.5 s. Each poll swaps
 * between the original sprite and an "AdsLoading" sprite.
 */
using Assets.Code.Core;
using Assets.Code.Utils;
using Assets.Code.Views.Battle;
using Assets.Code.Views.FloatingWindow;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DoubleCoinController : MonoBehaviour 
{
    public BattleUIController UIController;
    public ObscuredInt ExtraCoin = (ObscuredInt) 200;
    public NumberLabelController NumberController;
    public Image AdsButtonImage;
    private Sprite _origImage;
    private bool _lastRewardState;

    void Start()
    {
        ExtraCoin = GameController.Instance.GetExtraEarnedCoin();
        Logger.Log("awake in double coin:" + UIController.MyExtraVideoState);
        _origImage = AdsButtonImage.sprite;
        InvokeRepeating("CheckAdsButtonStatus", 0, 0.5f);
        NumberController.UpdateBy((int)ExtraCoin);
    }

    private bool _needRefreshAdState = true;

	private void CheckAdsButtonStatus()
	{
        bool isLoaded = AdsManager.Instance.IsRewardLoaded(AdsManager.DoubleCoinId);
        // The first poll always applies a state. After that, the button changes only when the ad's
        // loaded state flips.
        if (!_needRefreshAdState && _lastRewardState == isLoaded)
	    {
	        return;
	    }

        _lastRewardState = isLoaded;

        _needRefreshAdState = false;
	    if (isLoaded)
	    {
            NumberController.UpdateBy((int)ExtraCoin);
	        AdsButtonImage.sprite = _origImage;
	    }
        else
        {
            NumberController.UpdateBy((int)ExtraCoin);
            // While the ad is not loaded, the loading sprite from the resource cache replaces the
            // original one saved in Start.
            AdsButtonImage.sprite = ResourceCache.Load<Sprite>("Image/AdsLoading");
        }
	}
}
