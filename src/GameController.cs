/*
 * Holds the game-wide pause flag and the error screen. DisplayError shows an exception's type name
 * and message, pauses by setting the time scale to 0, and mutes music, ambient sound and sound
 * effects through the AudioController. CloseError undoes each of these steps. AudioController
 * reads GetPause to freeze its fades.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;
using System;

public class GameController : MonoBehaviour
{
	[DllImport("user32.dll")]
	public static extern bool SetWindowText(IntPtr hwnd, string lpString);

	[DllImport("user32.dll")]
	public static extern IntPtr FindWindow(string className, string windowName);

	private string gameTitle = "Happy New Year 2025";

	[SerializeField]
	private bool pause;
	
	[SerializeField]
	private AudioController audioController;

	[SerializeField]
	private GameObject uiErrorCanvas;

	[SerializeField]
	private GameObject uiErrorName;

	[SerializeField]
	private GameObject uiErrorMessage;

	private Text textErrorName;
	private Text textErrorMessage;

	// Start is called before the first frame update
	void Start ()
	{
		string ver = " (Version " + Application.version + ")";
		// Windows-only call: finds the window titled with the product name and retitles it with
		// the game title and version.
		SetWindowText(FindWindow(null, Application.productName), gameTitle + ver);
		textErrorName = uiErrorName.GetComponent<Text>();
		textErrorMessage = uiErrorMessage.GetComponent<Text>();
	}

	public void DisplayError(Exception e)
	{
		uiErrorCanvas.SetActive(true);

		// エラー内容
		string errorName = e.GetType().FullName;
		string errorMessage = e.Message;
		textErrorName.text = errorName;
		textErrorMessage.text = errorMessage;

		Debug.LogWarning("[ERROR] " + e);

		// 処理を停止
		SetPause(true);

		// オーディオ停止
		audioController.MuteMusic();
		audioController.MuteEnvSound();
		audioController.MuteSoundEffect();
	}

	public void CloseError()
	{
		uiErrorCanvas.SetActive(false);

		// 処理を再開
		SetPause(false);
		
		// オーディオ再開
		audioController.UnmuteMusic();
		audioController.UnmuteEnvSound();
		audioController.UnmuteSoundEffect();
	}

	public void SetPause(bool enable)
	{
		pause = enable;		
		// Resuming always sets the scale to 1, not to any earlier value.
		Time.timeScale = pause ? 0 : 1;
	}

	public bool GetPause()
	{
		return pause;
	}
}
