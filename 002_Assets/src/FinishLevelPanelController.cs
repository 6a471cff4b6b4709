/*
 * Fires the "NeedPlay" trigger on the panel's Animator and relays two public callbacks to
 * subscribers of OnResultShown and OnResultShownFinish.
 */
using System;
using UnityEngine;

public class FinishLevelPanelController : MonoBehaviour
{
    public event Action OnResultShown;
    public event Action OnResultShownFinish;

    public Animator PanelAnimator;

    public void StartPlay()
    {
        // Without an assigned Animator, it uses the one on this GameObject.
        if (PanelAnimator == null)
        {
            PanelAnimator = GetComponent<Animator>();
        }
        PanelAnimator.ResetTrigger("NeedPlay");
        PanelAnimator.SetTrigger("NeedPlay");
    }

    public void OnAnimationShown()
    {
        // The event is null when nothing has subscribed, so raising it is skipped.
        if (OnResultShown != null)
        {
            OnResultShown();
        }
    }

    public void OnAnimationShownFinish()
    {
        if (OnResultShownFinish != null)
        {
            OnResultShownFinish();
        }
    }
}
