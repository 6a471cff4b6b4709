using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Utils;
using Assets.Code.Views.FloatingWindow;
using CodeStage.AntiCheat.ObscuredTypes;
using Code.Settings;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using PlayerPrefs = UnityEngine.PlayerPrefs;

public class TransferNewAccountController : MonoBehaviour
{
	public InputField InputCode;

	private void Start()
	{
	}

	public void OnTransfer()
	{
		WindowManager.Instance.OpenWindow("Waiting");
		string transferCode = InputCode.text;
		StartCoroutine(UpdateNewCount(transferCode,HandleCallback));
	}

	private void HandleCallback(string json)
	{
		Logger.Log("transfer : " + json);

		WindowManager.Instance.CloseWindow("Waiting");

		var context = JsonConvert.DeserializeObject<TransferContext>(json);
		int localVersion = int.Parse(GameConfig.Build);
		int errorCode = 0;
		// Accept only a successful reply whose save version is not newer than this build.
		if (context != null && context.code == 0 && localVersion >= context.version)
		{
			//检验MD5
			if (context.CheckMd5())
			{
				//存储各项信息
				ObscuredPrefs.SetString("DeviceInfo",context.device_info);
				ObscuredPrefs.SetString("UserInfo",context.user_info);
				FileHelper.WriteFileInPersistent("PlayerSave.json", context.content);
				GameSettings.Reload();

				WindowManager.Instance.CloseAllWindow();
				SceneManager.LoadScene("SplashWindow");
			}
			else
			{
				// Hash mismatch: nothing was stored, so the local save stays as it was.
				errorCode = 1;
			}
		}
		else
		{
			// Error 1 means an unparsable reply or a hash mismatch; error 2 means a nonzero server
			// code or a save from a newer build.
			errorCode = context == null ? 1 : 2;
		}

		if (errorCode == 0)
		{
			FloatingWindowController.SimpleFloatPrompt(SmartLocalization.LanguageManager.Instance.GetTextValue("Transfer_succeed"), FloatingWindowType.Green);
		}
		else
		{
			// Keys are Transfer_failed1 and Transfer_failed2.
			FloatingWindowController.SimpleFloatPrompt(SmartLocalization.LanguageManager.Instance.GetTextValue("Transfer_failed"+errorCode), FloatingWindowType.Green);
		}
	}

	private IEnumerator UpdateNewCount(string transferCode, Action<string> callback)
	{
		WWWForm form = new WWWForm();
		form.AddField("transfer_code", transferCode);

		WWW www = new WWW(GameSettings.TransferDownloadUrl, form);
		yield return www;
		if (callback != null)
		{
			callback(www.text);
		}
	}

	public class TransferContext
	{
		public int code;
		public string content;
		public string md5;
		public int version;
		public string device_info;
		public string user_info;

		public bool CheckMd5()
		{
			var targetMd5 = GenerateMd5();
			Logger.LogFormat("md5 {0} targetMd5 {1} ",targetMd5,md5);
			if (targetMd5.CompareTo(md5) == 0)
			{
				return true;
			}
			return false;
		}

		public string GenerateMd5()
		{
			// Hashes content, version, device_info and user_info joined in that order; version
			// appears as decimal text.
			return MyUtils.Md5Sum(content + version + device_info + user_info);
		}
	}
}
