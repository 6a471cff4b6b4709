using System;
using System.Collections;
using System.Collections.Generic;
using Code.Settings;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using PlayerPrefs = UnityEngine.PlayerPrefs;

public class TransferOldResultContext
{
	public int code;
	public string transfer_code;
}

public class TransferOldAccountController : MonoBehaviour
{
	public Text TransferCodeText;

	void OnEnable()
	{
		// The upload starts on every enable, and each reply overwrites the code text.
		StartCoroutine(UploadNewCount(OnResult));
	}

	private void Start()
	{
		// Start runs after the first OnEnable, so this window opens once the upload has begun;
		// OnResult closes it.
		WindowManager.Instance.OpenWindow("Waiting");
		TransferCodeText.text = "Receiving...";
	}

	private void OnResult(string result)
	{
		WindowManager.Instance.CloseWindow("Waiting");
		// An empty or unparsable reply is shown as Error [-1].
		var json = JsonConvert.DeserializeObject<TransferOldResultContext>(result) ?? new TransferOldResultContext { code = -1 };
		if (json.code == 0)
		{
			TransferCodeText.text = json.transfer_code;
		}
		else
		{
			TransferCodeText.text = "Error ["+json.code+"]";
		}
	}

	//上传数据
	IEnumerator UploadNewCount(Action<string> callback)
	{
		WWWForm form = new WWWForm();
		TransferNewAccountController.TransferContext context = new TransferNewAccountController.TransferContext();
		context.content = Assets.Code.Utils.FileHelper.ReadFileInPersistentOrDefault("PlayerSave.json");
		context.device_info = ObscuredPrefs.GetString("DeviceInfo");
		context.user_info = ObscuredPrefs.GetString("UserInfo");
		context.version = int.Parse(GameConfig.Build);
		// Uses the same GenerateMd5 that the receiving side checks against.
		context.md5 = context.GenerateMd5();

		form.AddField("content", context.content);
		form.AddField("device_info",context.device_info);
		form.AddField("user_info",context.user_info);
		form.AddField("md5",context.md5);
		form.AddField("version",context.version);

		WWW www = new WWW(GameSettings.TransferUploadUrl, form);
		yield return www;

		Logger.Log("result" + www.text);
		if (callback != null)
		{
			callback(www.text);
		}
	}

}
