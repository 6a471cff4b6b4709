/*
 * Shows a generic dialog driven by a CommonDialogContext that arrives through
 * WindowContextInitializer. Awake subscribes WindowInit, so the context must be set before Start
 * reads it to fill the texts. Ok and cancel each run their own callback first. They then run
 * ForceActionCallback or, if there is none, close the "CommonDialog" window. While the dialog is
 * enabled, the back button is routed to OnClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Assets.Code.Core.Window;
using Assets.Code.Utils;

public class CommonDialogContext
{
    public string Title;
    public string Content;
    public string OkText;
    public string CancelText;

    public bool IsShowClose;

    public Action<CommonDialogViewController> UpdateCallback;
    public Action OkActionCallback;
    public Action CancelActionCallback;
    public Action ForceActionCallback;
    public Action CloseAction;
}

public class CommonDialogViewController : MonoBehaviour
{

    public Text Content;
    public Text Title;
    public Text OkText;
    public Text CancelText;

    public GameObject CloseButton;
    
    public CommonDialogContext Context;
	// Use this for initialization
    private void Awake()
    {
        var windowContextInitializer = GetComponent<WindowContextInitializer>();
        windowContextInitializer.OnWindowInit += WindowInit;
    }

	void Start ()
	{

	    Content.text = Context.Content;
	    Title.text = Context.Title;
	    if (string.IsNullOrEmpty(Context.OkText))
	    {
	        // An empty label hides the whole button, which is the parent of the text.
	        OkText.transform.parent.gameObject.SetActive(false);
	    }
	    else
	    {
		    OkText.text = Context.OkText;
	    }

	    
        if (string.IsNullOrEmpty(Context.CancelText))
        {
            CancelText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
		    CancelText.text = Context.CancelText;
        }

        CloseButton.SetActive(Context.IsShowClose);
        MyUtils.UpdateTextFont();
	}

    /// <summary>
    /// UpdateCallback runs every frame, so the caller can change the dialog while it is shown.
    /// </summary>
    private void Update()
    {

        if (Context.UpdateCallback != null)
        {
            Context.UpdateCallback(this);
        }
    }

    private void OnEnable()
    {
        GameController.Instance.RegisterBackButton(OnClose);

    }

    private void OnDisable()
    {
        GameController.Instance.UnRegisterBackButton(OnClose);
    }

    private void WindowInit(object obj)
    {
        // The cast yields null if the window is given any other kind of object.
        Context = obj as CommonDialogContext;
    }
    

    /// <summary>
    /// With both OkActionCallback and ForceActionCallback set, both run in that order. The window
    /// then stays open unless the force callback closes it.
    /// </summary>
    public void OnOk()
    {
        

        if (Context.OkActionCallback != null)
        {
            Context.OkActionCallback();
        }

        if (Context.ForceActionCallback != null)
        {
            Context.ForceActionCallback();
        }
        else
        {
            WindowManager.Instance.CloseWindow("CommonDialog");
        }
    }

    /// <summary>
    /// Checks in order: a custom CloseAction wins. Next, a visible close button closes the window
    /// directly. Otherwise it acts like cancel, including its callbacks.
    /// </summary>
    public void OnClose()
    {
        if (Context.CloseAction != null)
        {
            Context.CloseAction.Invoke();
        }else if (Context.IsShowClose)
        {
            Close();
        }
        else
        {
            OnCanel();
        }
    }

    public void OnCanel()
    {
        if (Context.CancelActionCallback != null)
        {
            Context.CancelActionCallback();
        }

        if (Context.ForceActionCallback != null)
        {
            Context.ForceActionCallback();
        }
        else
        {
            WindowManager.Instance.CloseWindow("CommonDialog");
        }
    }

    private void Close()
    {
        WindowManager.Instance.CloseWindow("CommonDialog");
    }
}
