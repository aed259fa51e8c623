/*
 * Shows one of several AR objects while a marker is found, and lets the menu's change button step
 * through them with wrap-around at both ends. currentIndex is the state shared by the find, loss
 * and change paths, so the object picked last is shown again on the next find.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// AR18オブジェクトのコントローラ
//-----------------------------------------------------------------------------
public class AR18ObjectTrackableController : MonoBehaviour, IAR18EventController {

	public GameObject[] showObjects = null;

	private MenuManager menuManager = null;

	private int currentIndex = 0;

	//--------------
	// 初期化
	//--------------
	void Awake() {
		menuManager = MenuManager.Instance;
	}

	// Use this for initialization
	void Start () {
		currentIndex = 0;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	//-------------------------------
	// マーカーがキャッチされたとき
	//-------------------------------
	public bool OnTrackingFound(bool isShow) {
		if(isShow == false) {
			return false;
		}

		// The change button is offered only when there is more than one object to switch between.
		if(showObjects.Length > 1) {
			menuManager.ShowChangeButton(OnChangeCallBack);
		}

		// Expects showObjects to hold at least one entry.
		showObjects[currentIndex].SetActive(true);

		return true;
	}

	//-------------------------------
	// マーカーがロストしたとき
	//-------------------------------
	public void OnTrackingLost() {
		// Hides every object, not just the current one, so nothing stays visible after the marker
		// is lost.
		foreach(GameObject obj in showObjects) {
			obj.SetActive(false);
		}
	}

	//-------------------------------
	// オブジェクトを切り替えた時
	//-------------------------------
	private void OnChangeCallBack(int changeVal) {
		showObjects[currentIndex].SetActive(false);

		currentIndex += changeVal;

		// Wraps at both ends: with 3 objects, index 0 plus -1 gives -1 and becomes 2, and index 2
		// plus 1 gives 3 and becomes 0.
		if(currentIndex < 0) {
			currentIndex = showObjects.Length - 1;
		}
		if(currentIndex >= showObjects.Length) {
			currentIndex = 0;
		}

		showObjects[currentIndex].SetActive(true);
	}
}
