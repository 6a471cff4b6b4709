/*
 * Counts down Pause2Resume seconds on screen, then broadcasts the game-resume event, closes the
 * named window if one is set, and destroys its own object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Core;

public class ResumeCountDown : MonoBehaviour {

    public string CloseWindowName;

    public Text PauseCountDownText;
    public int Pause2Resume = 3;

	// Use this for initialization
	void Start () {
	    StartCoroutine(PrepareResume());
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    private IEnumerator PrepareResume()
    {
        while (Pause2Resume > 0)
        {
            PauseCountDownText.text = Pause2Resume.ToString();
            // A realtime wait lets the countdown advance while Time.timeScale is zero during a
            // pause; with the default 3, the text shows 3, 2 and 1 for one real second each.
            yield return new WaitForSecondsRealtime(1.0f);
            Pause2Resume--;
        }

        if (Pause2Resume <= 0)
        {
            GlobalNofitier.Instance.Send(GlobalEvent.GameResumeEvent, GlobalEventArgs.DefaultNothing);
            if (!string.IsNullOrEmpty(CloseWindowName))
            {
                WindowManager.Instance.CloseWindow(CloseWindowName);
            }

            Destroy(gameObject);
        }
    }
}
