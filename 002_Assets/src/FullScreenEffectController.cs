using Assets.Code.Core;
using Assets.Code.Gun;
using Code.Controllers;
using Code.Models;
using Code.Settings;
using Code.TemplateData;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using Stateless;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives full-screen overlays for damage, time freeze and bombs, and a reload prompt that tracks
/// the current gun's state transitions.
/// </summary>
public class FullScreenEffectController : MonoBehaviour
{
    public Image RedScreen;
    public Image FreezeScreen;
    public Image BombScreen;
    public Text ReloadingPrompt;

    private int _currentHp;
    private Color _targetColor = Color.red;

    private void Start()
    {
        GameController.Instance.MyGameViewer.OnMaxHpChanged += MyGameViewer_OnMaxHpChanged;
        GameController.Instance.MyGameViewer.OnHpChanged += OnHpChanged;
        GameController.Instance.MyGameViewer.OnTimeScaleStarted += OnFreezeBegin;
        GameController.Instance.MyGameViewer.OnTimeScaleStopped += OnFreezeEnd;
        GameController.Instance.MyGameViewer.OnBombHurted += OnBomb;
        GlobalNofitier.Instance.OnEvent += OnGameEvent;
        GameController.Instance.ViewWrapper.MyGameModel.OnGunReplaced += MyGameModel_OnGunReplaced;
        GameController.Instance.ViewWrapper.CurrentGun.OnStateChangeEvent += CurrentGun_OnStateChangeEvent;
        ReloadingPrompt.gameObject.SetActive(false);

        // Starting at max hp lets the first hp drop trigger the red flash.
        _currentHp = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.MaxHp;
    }

    private void OnDestroy()
    {
        // Stops the once-a-second one-hp event so it cannot fire after this object is gone.
        CancelInvoke("UpdateHpCounter");
        GameController.Instance.ViewWrapper.MyGameModel.OnGunReplaced -= MyGameModel_OnGunReplaced;
        GameController.Instance.ViewWrapper.CurrentGun.OnStateChangeEvent -= CurrentGun_OnStateChangeEvent;
        GlobalNofitier.Instance.OnEvent -= OnGameEvent;

        // Only the viewer events are guarded; the viewer may already be gone during teardown.
        if (GameController.Instance.MyGameViewer == null)
            return;
        GameController.Instance.MyGameViewer.OnMaxHpChanged -= MyGameViewer_OnMaxHpChanged;
        GameController.Instance.MyGameViewer.OnHpChanged -= OnHpChanged;
        GameController.Instance.MyGameViewer.OnTimeScaleStarted -= OnFreezeBegin;
        GameController.Instance.MyGameViewer.OnTimeScaleStopped -= OnFreezeEnd;
        GameController.Instance.MyGameViewer.OnBombHurted -= OnBomb;
    }

    private void MyGameViewer_OnMaxHpChanged(int maxHp)
    {
        _currentHp = maxHp;
    }

    private void OnHpChanged(int currentHp, int maxHp)
    {
        // Only a drop below the last recorded value flashes red. _currentHp is lowered only here
        // and raised only by a max hp change.
        if (_currentHp > currentHp)
        {
            _currentHp = currentHp;

            // Finishing the running fade first keeps rapid hits from stacking tweens on the same
            // image.
            RedScreen.DOComplete();
            RedScreen.DOFade(1.0f, 0.3f).OnComplete(() =>
            {
                // SetUpdate(true) runs the tweens on unscaled time, so they still play while the
                // time scale is changed.
                RedScreen.DOFade(0, 0.3f).SetUpdate(true).SetEase(Ease.InOutSine);
            }).SetUpdate(true).SetEase(Ease.InOutSine);
        }

        if (_currentHp == 1)
        {
            // The guard keeps repeated hp events at 1 from restarting the timer. The event fires
            // after 1 s, then every second, until hp is no longer 1.
            if (!IsInvoking("UpdateHpCounter"))
            {
                InvokeRepeating("UpdateHpCounter", 1, 1);
            }
        }
        else
        {
            CancelInvoke("UpdateHpCounter");
        }
    }

    private void UpdateHpCounter()
    {
        GlobalNofitier.Instance.Send(GlobalEvent.DailyClassicOneBloodTimeEvent, new GlobalEventArgs()
            {
                Arg0 = (int) GameController.Instance.LevelType
            }
        );
    }

    private void OnFreezeBegin()
    {
        FreezeScreen.DOComplete();
        FreezeScreen.DOFade(1.0f, 1f).SetUpdate(true).SetEase(Ease.InOutSine);
    }

    private void OnFreezeEnd()
    {
        FreezeScreen.DOComplete();
        FreezeScreen.DOFade(0, 1f).SetUpdate(true).SetEase(Ease.InOutSine);
    }

    private void OnBomb()
    {
        ProCamera2DShake.Instance.ShakeUsingPreset("BombShake");
        LevelController.Instance.OnBomb();
        BombScreen.DOComplete();
        BombScreen.DOFade(1.0f, 0.1f).OnComplete(() =>
            {
                // Full bomb effect: 0.1 s in, a 0.5 s hold, then 1 s out, 1.6 s in total.
                BombScreen.DOFade(0, 1f).SetUpdate(true).SetEase(Ease.InExpo).SetDelay(.5f);
            })
            .SetUpdate(true).SetEase(Ease.OutExpo);
    }

    private void CurrentGun_OnStateChangeEvent(GunController arg1, StateMachine<GunController.GunState, GunController.GunTrigger>.Transition arg2)
    {
        // Reload or an empty clip shows the prompt; a finished reload or a gun replacement hides
        // it.
        if (arg2.Trigger == GunController.GunTrigger.Reload || arg2.Trigger == GunController.GunTrigger.ClipEmpty)
        {
            StartReloadingPrompt();
        }
        else if (arg2.Trigger == GunController.GunTrigger.FinishReload || arg2.Trigger == GunController.GunTrigger.Replace)
        {
            EndReloadingPrompt();
        }
    }

    private void StartReloadingPrompt()
    {
        // Kills any earlier loop or fade-out before restarting from half-alpha white.
        ReloadingPrompt.DOKill();
        ReloadingPrompt.gameObject.SetActive(true);

        var c = Color.white;
        c.a = .5f;
        ReloadingPrompt.color = c;

        // SetLoops(-1) repeats the 0.2 s colour tween until EndReloadingPrompt kills it.
        ReloadingPrompt.DOColor(_targetColor, .2f).SetEase(Ease.InOutSine).SetLoops(-1).SetUpdate(true);
    }

    private void EndReloadingPrompt()
    {
        ReloadingPrompt.DOKill();
        var c = ReloadingPrompt.color;
        c.a = .5f;
        ReloadingPrompt.color = c;

        // The object is deactivated only once the 0.3 s fade completes.
        ReloadingPrompt.DOFade(0, .3f).SetUpdate(true).OnComplete(() => { ReloadingPrompt.gameObject.SetActive(false); });
    }

    private void OnGameEvent(GlobalEvent e, GlobalEventArgs args)
    {
        switch (e)
        {
            case GlobalEvent.GameStartEvent:
            {
                // Removing before adding keeps the handler from being attached twice to the same
                // gun.
                GameController.Instance.ViewWrapper.CurrentGun.OnStateChangeEvent -= CurrentGun_OnStateChangeEvent;
                GameController.Instance.ViewWrapper.CurrentGun.OnStateChangeEvent += CurrentGun_OnStateChangeEvent;
            }
                break;
        }
    }

    private void MyGameModel_OnGunReplaced()
    {
        EndReloadingPrompt();
        GameController.Instance.ViewWrapper.CurrentGun.OnStateChangeEvent += CurrentGun_OnStateChangeEvent;
    }
}
