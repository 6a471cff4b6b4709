/*
 * Drives a main-screen rewarded-ad button: a hit plays a shake and requests a reward video, and a
 * completed view grants gold. The ad callback only sets flags, and a repeating half-second
 * UpdateRoutine turns them into a coin grant, increments the watch count, saves, refreshes the
 * label and resets the MainScreenReward condition. The same routine rechecks visibility and hides
 * the parent object when the condition fails, the daily cap is reached or no video is loaded.
 * Amounts come from web config: the first watch pays DailyFirstWatchVideoReward, later ones
 * WatchVideoReward.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.Code.Core;
using Assets.Code.Conditions;
using Assets.Code.Settings;
using Assets.Code.Utils;
using Code.Core;
using Code.Settings;
using DG.Tweening;
using TMPro;

public class WatchAdButtonController : HitButtonController {
	public DOTweenAnimation ShakeAnimate;

	public TextMeshPro CoinText;

	public ObscuredInt WatchVideoReward = 200;
	public ObscuredInt DailyFirstWatchVideoReward = 500;

	private bool _showReward;
	private bool _isStartShow;

	private bool _needGainCoin;
	private bool _isVisible = true;

	public override void Awake()
	{
		base.Awake();
		InvokeRepeating("UpdateRoutine",0f,0.5f);
	}

    public override void Start()
    {
        base.Start();
        CoinText.text = string.Format("+{0}", GetReward());

		CheckAdsVisibility();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void HandleHitEvent()
    {
		ShakeAnimate.DORestart();
        SetCanHit(true);
	    // _isStartShow blocks repeat requests while a video is pending; it clears only when
	    // CheckAdsVisibility finds the button eligible again.
	    if (_isStartShow)
	    {
		    return;
	    }
		Umeng.Analytics.Event("clk_Ads", "WatchAdButton");
		_isStartShow = true;
		AdsManager.Instance.ShowReward(AdsManager.HomePageId,RewardSourceType.MainScene,OnRewardChanged);
    }

	void OnRewardChanged(RewardVideoState state, RewardSourceType sourceType)
	{
		if (sourceType != RewardSourceType.MainScene)
		{
			return;
		}

		// A reward sets _showReward, and the later close turns it into _needGainCoin, so closing a
		// video without a reward grants nothing.
		if (state == RewardVideoState.AdRewarded)
		{
			Logger.LogFormat("main ads rewarded");
			_showReward = true;
		}

		else if (state == RewardVideoState.AdClosed && _showReward)
		{
			Logger.LogFormat("main ads closed");
			_showReward = false;
			_needGainCoin = true;
		}
	}

    private void UpdateRoutine()
    {
	    if (_needGainCoin)
	    {
			Logger.LogFormat("main ads send coins");
		    _needGainCoin = false;
		    Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
		    var num = GetReward();
		    CoinController.AddObject(pos, CoinController.Type.Gold, num, "ads", true);

		    GameSettings.Instance.PlayerSaveData.MyRefreshDateData.MainscreenAdsWatchedCount++;
		    GameSettings.ScheduleSave();

		    CoinText.text = string.Format("+{0}", GetReward());

		    // With a cap of 3, the third watch raises the count to 3, the check 3 > 3 fails, and
		    // the button hides.
		    if (!HasRewardCount())
		    {
			    Logger.LogFormat("disable main ads for no count");
				transform.parent.gameObject.SetActive(false);
		    }

			//刷新条件
			ConditionManager.Instance.ResetCondition(ConditionType.MainScreenReward);
	    }

	    CheckAdsVisibility();
    }

	private int GetReward()
	{
		var webOther = WebConfigManager.Instance.Config.OtherConfig;
		var reward = webOther.WatchVideoReward;

		// A count of 0 means no watch yet, so the first reward pays the daily-first amount; the
		// label refresh after a watch then shows the regular amount.
		if (GameSettings.Instance.PlayerSaveData.MyRefreshDateData.MainscreenAdsWatchedCount == 0)
		{
			reward = webOther.DailyFirstWatchVideoReward;
		}
		return reward;
	}

	private bool HasRewardCount()
	{
		return WebConfigManager.Instance.Config.OtherConfig.MaxMainScreenAdsOneDay >
		       GameSettings.Instance.PlayerSaveData.MyRefreshDateData.MainscreenAdsWatchedCount;
	}

	private void CheckAdsVisibility()
	{
		//检验条件
		if (!ConditionManager.Instance.CheckCondition(ConditionType.MainScreenReward)
			|| !HasRewardCount()
		    || !AdsManager.Instance.IsRewardLoaded(AdsManager.HomePageId))
		{
			if (_isVisible)
			{
				transform.parent.gameObject.SetActive(false);
			}
			_isVisible = false;
			return;
		}
		else
		{
			if (!_isVisible)
			{
				transform.parent.gameObject.SetActive(true);
			}
			_isVisible = true;
			_isStartShow = false;
		}
	}
}
