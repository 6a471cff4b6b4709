/*
 * Shows or hides the assigned property panel on request, logging each toggle.
 */
using UnityEngine;

public class PropertyTipController : MonoBehaviour {
	public GameObject PropertyPanel;

	public void ShowProperty()
	{
		Logger.Log("Show");
		PropertyPanel.SetActive(true);
	}
	public void HideProperty()
	{
		Logger.Log("Hide");
		PropertyPanel.SetActive(false);
	}
}
