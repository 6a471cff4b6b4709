/*
 * Opens with both account panels hidden. Choosing new or old hides both button panels and shows
 * the matching account panel. While the window is enabled, OnBack is registered with the game's
 * back-button handling to close it, and it is unregistered on disable.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransferWindowController : MonoBehaviour {

	public GameObject NewButtonPanel;
	public GameObject OldButtonPanel;

	public TransferOldAccountController OldAccountController;
	public TransferNewAccountController NewAccountController;

	void Start()
	{
		OldAccountController.gameObject.SetActive(false);
		NewAccountController.gameObject.SetActive(false);
	 
	}

	void OnEnable()
	{
		//回给回调
		GameController.Instance.RegisterBackButton(OnBack);
	}

	void OnDisable()
	{
		//回给回调
		GameController.Instance.UnRegisterBackButton(OnBack);
	}

	private void HideButton()
	{
		NewButtonPanel.SetActive(false);
		OldButtonPanel.SetActive(false);
	}

	public void OnNew()
	{
		HideButton();
		NewAccountController.gameObject.SetActive(true);
	}

	public void OnOld()
	{
		HideButton();
		OldAccountController.gameObject.SetActive(true);
	}

	public void OnBack()
	{
		WindowManager.Instance.CloseWindow("TransferWindow");
	}

}
