/*
 * Runs the menu, the timed message, the change button, both alerts and the one overlay scene on
 * top of the AR view, and publishes itself as the static Instance in Awake. ShowMessage starts a
 * countdown that Update runs down with Time.deltaTime, and HideMessage clears it early.
 * ShowChangeButton stores a callback that OnChangeButton later calls with +1 or -1. OpenScene
 * always closes the scene it opened last before it loads the new one additively, so it tracks at
 * most one scene name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//-----------------------------------------------------------------------------
// メニュー、メッセージ、アラートと画面の管理
// タップ音はこのGameObjectのAudioSource
//-----------------------------------------------------------------------------
public class MenuManager : MonoBehaviour {

	public static MenuManager Instance = null;

	public GameObject menu;
	public GameObject changeButton;
	public Text messageText;
	public InfoAlertBox infoAlert;
	public InfoAlertBox modalAlert;

	private float messageTime = 0;
	private System.Action<int> changeCallBack = null;
	private string openSceneName = null;

	//--------------
	// 初期化
	//--------------
	void Awake() {
		Instance = this;
	}

	// Update is called once per frame
	void Update () {
		// 0秒指定のメッセージはHideMessageまで表示
		if(messageTime > 0) {
			// With 2 seconds and frames of 0.1 s, the message hides after about 20 frames.
			messageTime -= Time.deltaTime;
			if(messageTime <= 0) {
				HideMessage();
			}
		}
	}

	//--------------
	// メッセージ
	//--------------
	public void ShowMessage(string msg, float seconds) {
		messageText.text = msg;
		messageText.gameObject.SetActive(true);
		messageTime = seconds;
	}

	public void HideMessage() {
		messageText.gameObject.SetActive(false);
		messageTime = 0;
	}

	//--------------
	// 切り替えボタン
	//--------------
	public void ShowChangeButton(System.Action<int> callBack) {
		changeCallBack = callBack;
		changeButton.SetActive(true);
	}

	// ボタンから +1 / -1 で呼ばれる
	public void OnChangeButton(int changeVal) {
		// A press with no callback set does nothing. ShowMenu hides the button but keeps the last
		// callback.
		if(changeCallBack != null) {
			changeCallBack(changeVal);
		}
	}

	//--------------
	// メニュー
	//--------------
	public void HideMenu() {
		menu.SetActive(false);
	}

	public void ShowMenu() {
		menu.SetActive(true);
		changeButton.SetActive(false);
	}

	//--------------
	// アラート
	//--------------
	public void ModalMessage(string msg) {
		modalAlert.SetMessage(msg);
		modalAlert.gameObject.SetActive(true);
	}

	public void ShowInformation(string msg) {
		infoAlert.SetMessage(msg);
		infoAlert.gameObject.SetActive(true);
	}

	//--------------
	// AR画面に重ねる画面
	//--------------
	public void OpenScene(string sceneName) {
		// Closing first keeps at most one overlay scene loaded. Opening the same name again
		// unloads that scene and loads it again from scratch.
		CloseScene();
		SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
		openSceneName = sceneName;
	}

	public void CloseScene() {
		if(openSceneName != null) {
			SceneManager.UnloadScene(openSceneName);
			openSceneName = null;
		}
	}
}
