/*
 * Closes the waiting window once a timeout passes; the timeout can come from an optional
 * WaitingWindowContext passed at window init.
 */
using Assets.Code.Core.Window;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WaitingWindowContext
{
	public int TimeoutS = 10;
}

public class WaitingViewController : MonoBehaviour
{
	public WindowContextInitializer WindowInitializer;

	private float _timeoutTime;
	private bool _isTimeOut;

	public float MaxTimeOut = 10f;

    void Awake()
    {
		WindowInitializer.OnWindowInit += OnOpen;
    }

	void Start () {
	    _isTimeOut = false;
	    // The deadline is fixed here from MaxTimeOut, so a context timeout takes effect only if
	    // OnOpen ran before Start.
	    _timeoutTime = Time.time + MaxTimeOut;
	}

	void Update()
	{
		if (!_isTimeOut && Time.time > _timeoutTime)
		{
			// The flag ensures the window close is requested only once.
			_isTimeOut = true;
		    OnTimeOut();
		}
	}

    private void OnOpen(object context)
    {
		if (context == null)
	    {
		    return;
	    }
	    var cont = context as WaitingWindowContext;
	    MaxTimeOut = cont.TimeoutS;
    }

	public void OnTimeOut()
	{
		WindowManager.Instance.CloseWindow("Waiting");
	}
}
