/*
 * Splash screen. It starts loading the NextWindow scene in the background but holds activation
 * until SplashTime has passed. It also turns on debug logging and, one frame later, loads game
 * settings in a separate coroutine.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Code.Settings;
using Assets.Code.Core.Window;
using PathologicalGames;

public class SplashController : MonoBehaviour {

    public string NextWindow = "Game";
    public float SplashTime = 3f;

	// Use this for initialization
	void Start () {
        StartCoroutine(this.LoadScene());
        Logger.EnableLog = true;
        Logger.Level = Logger.LogLevel.Debug;

        StartCoroutine(this.LoadSetting());
	}

    private IEnumerator LoadScene()
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(NextWindow);
        // With activation held back, the scene cannot become active early. For example, with
        // SplashTime 3 the splash stays up for at least 3 seconds even if loading finishes sooner.
        operation.allowSceneActivation = false;
        Debug.LogFormat("to load first scene, scene name={0}", NextWindow);
        yield return new WaitForSeconds(SplashTime);
        operation.allowSceneActivation = true;
        Debug.LogFormat("first scene wait finish");
        yield return operation;
        Debug.LogFormat("first scene load done, active scene name={0}", SceneManager.GetActiveScene().name);
    }

    private IEnumerator LoadSetting()
    {
        // Settings load one frame after Start rather than inside it.
        yield return null;
        GameSettings.Load();
    }
}
