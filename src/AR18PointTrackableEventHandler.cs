using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class AR18PointTrackableEventHandler : MonoBehaviour, ITrackableEventHandler {

	public int itemID = 0;

	private IAR18EventController interfaceAR18Controller = null;

	private MenuManager menuManager = null;
	private SaveDataManager saveManager = null;

	private TrackableBehaviour mTrackableBehaviour = null;

	//--------------
	// 初期化
	//--------------
	void Awake() {
		menuManager = MenuManager.Instance;
		saveManager = SaveDataManager.Instance;
		// Looked up through the interface so either the object or the point controller on the same
		// GameObject can respond.
		interfaceAR18Controller = GetComponent(typeof(IAR18EventController)) as IAR18EventController;
	}

	// Use this for initialization
	void Start () {
		mTrackableBehaviour = GetComponent<TrackableBehaviour>();
		if(mTrackableBehaviour)	{
			mTrackableBehaviour.RegisterTrackableEventHandler(this);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus) {
		// EXTENDED_TRACKED, the marker out of view but still estimated, counts as found.
		if(newStatus == TrackableBehaviour.Status.DETECTED ||
           newStatus == TrackableBehaviour.Status.TRACKED ||
           newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED) {
			
			// A change between found states, such as TRACKED to EXTENDED_TRACKED, is not a new find.
			if(previousStatus == TrackableBehaviour.Status.DETECTED ||
			   previousStatus == TrackableBehaviour.Status.TRACKED ||
			   previousStatus == TrackableBehaviour.Status.EXTENDED_TRACKED) {
				return;
			}

			// Each new find starts a new request, so re-detecting the marker after a loss asks again;
			// the result decides the award, not this handler.
			saveManager.GetPointASync(itemID, delegate(SDMPointResult result) {
				Debug.logger.Log(LogType.Log, "get stat:" + result.status);

				if(menuManager && mTrackableBehaviour.CurrentStatus != TrackableBehaviour.Status.NOT_FOUND) {
					// The menu is hidden only once a reply arrives, even when the reply is an
					// error, and not when the marker was lost while waiting.
					menuManager.HideMenu();
				}

				//----------------
				// オフライン
				//----------------
				if(result.status == SDMPointResult.Status.Offline) {
				}
				//----------------
				// ポイント取得済
				//----------------
				else if(result.status == SDMPointResult.Status.NoGet) {
					if(interfaceAR18Controller != null) {
						interfaceAR18Controller.OnTrackingFound(false);
					}
				}
				//----------------
				// ポイントを取得
				//----------------
				else if(result.status == SDMPointResult.Status.PointGet) {
					if(interfaceAR18Controller != null) {
						interfaceAR18Controller.OnTrackingFound(true);
					}
				}
				//----------------
				// 取得エラー
				//----------------
				else if(result.status == default(SDMPointResult.Status)) {
					if(menuManager) {
						menuManager.ModalMessage("取得エラー\nアプリを再起動してください。");
					}
				}
				//----------------
				// ネットワーク / ファイルエラー
				//----------------
				else if(result.status == SDMPointResult.Status.NetworkError || result.status == SDMPointResult.Status.FileError) {
					if(menuManager) {
						menuManager.ModalMessage("接続エラー\n時間をおいてから、もう一度お試しください。");
					}
				}
				//----------------
				// バージョンエラー
				//----------------
				else if(result.status == SDMPointResult.Status.DBError) {
					if(menuManager) {
						menuManager.ModalMessage("バージョンエラー\nアプリを更新してください。");
					}
				}
			});

			Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
		}
		else
		{
			if(menuManager) {
				menuManager.ShowMenu();
			}
			if(interfaceAR18Controller != null) {
				interfaceAR18Controller.OnTrackingLost();
			}

			// Every status outside the found set, including NOT_FOUND, counts as lost and restores
			// the menu.
			Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
		}
	}
}
