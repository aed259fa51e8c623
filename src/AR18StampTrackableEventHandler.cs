/*
 * Handles a stamp marker. Awake copies the inspector settings into pointInfo, and Start loads the
 * event's date range and registers this handler with the trackable. On a new find inside that
 * range, the menu is hidden and a stamp request is sent. Its asynchronous result goes either to
 * the controller on the same object or to a modal error message. On loss, the menu is shown again
 * and the controller hides its objects.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

//-----------------------------------------------------------------------------
// AR18スタンプのトラッカブルイベントハンドラ
//-----------------------------------------------------------------------------
public class AR18StampTrackableEventHandler : MonoBehaviour, ITrackableEventHandler {

	/// <summary>
	/// itemName becomes pointInfo.pointName, and itemDesc is sent alongside each stamp request.
	/// </summary>
	public string itemName = string.Empty;
	public string itemDesc = string.Empty;

	/// <summary>
	/// eventID selects the date range and is sent with the request; itemID becomes
	/// pointInfo.pointID.
	/// </summary>
	public int eventID = 0;
	public int itemID = 0;
	[Header("取得ポイント")]
	public int getPoint = 0;
	[Header("取得可能回数")]
	public int getCount = 0;
	[Header("次回取得までの期間")]
	public SaveDataManager.kGetNextTime getNextTime = SaveDataManager.kGetNextTime.none;
	[Header("期間を制限")]
	private int getBeginYear = 0;
	private int getBeginMonth = 0;
	private int getBeginDay = 0;
	private int getEndYear = 0;
	private int getEndMonth = 0;
	private int getEndDay = 0;

	private IAR18EventController interfaceAR18Controller = null;

	private MenuManager menuManager = null;
	private SaveDataManager saveManager = null;

	private TrackableBehaviour mTrackableBehaviour = null;

	/// <summary>
	/// Built once in Awake, so later changes to the public fields do not reach the requests.
	/// </summary>
	private PointInfo pointInfo = new PointInfo();

	//--------------
	// 初期化
	//--------------
	void Awake() {
		menuManager = MenuManager.Instance;
		saveManager = SaveDataManager.Instance;
		interfaceAR18Controller = GetComponent(typeof(IAR18EventController)) as IAR18EventController;

		pointInfo.pointID = itemID;
		pointInfo.getPoint = getPoint;
		pointInfo.getCount = getCount;
		pointInfo.getNextTime = (int)getNextTime;
		pointInfo.pointName = itemName;
	}

	// Use this for initialization
	void Start () {
		//---------------------------
		// 実施期間を取得
		//---------------------------
		System.DateTime[] dateList = saveManager.GetEventDate(eventID);
		// The first entry of the list is taken as the begin date and the last as the end date; a
		// one-entry list makes both the same day.
		int lastIndex = dateList.Length - 1;
		getBeginYear = dateList[0].Year;
		getBeginMonth = dateList[0].Month;
		getBeginDay = dateList[0].Day;
		getEndYear = dateList[lastIndex].Year;
		getEndMonth = dateList[lastIndex].Month;
		getEndDay = dateList[lastIndex].Day;

		//---------------------------
		// 各設定
		//---------------------------
		mTrackableBehaviour = GetComponent<TrackableBehaviour>();
		if(mTrackableBehaviour)	{
			mTrackableBehaviour.RegisterTrackableEventHandler(this);
		}

		if(interfaceAR18Controller != null) {
			// Hides the controller's objects at start, so nothing shows before the marker is first
			// found.
			interfaceAR18Controller.OnTrackingLost();
		}

		// Missing IDs are only logged; setup continues anyway.
		if(itemID == 0 || eventID == 0) {
			Debug.logger.Log(LogType.Error, "ERROR:アイテムの設定が正しくありません");
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	//-------------------------------
	// 検出イベント
	//-------------------------------
	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus) {
		if(newStatus == TrackableBehaviour.Status.DETECTED ||
           newStatus == TrackableBehaviour.Status.TRACKED ||
           newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED) {

			// A change between found states, such as TRACKED to EXTENDED_TRACKED, is not a new find.
			if(previousStatus == TrackableBehaviour.Status.DETECTED ||
			   previousStatus == TrackableBehaviour.Status.TRACKED ||
			   previousStatus == TrackableBehaviour.Status.EXTENDED_TRACKED) {
				return;
			}

			Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");

			//-------------------
			// 実施期間を判定
			//-------------------
			if(getBeginYear != 0) {
				System.DateTime nowTime = System.DateTime.Now;
				// Begin is midnight of the start day, so finds earlier than that are ignored.
				System.DateTime begin = new System.DateTime(getBeginYear, getBeginMonth, getBeginDay);
				if(begin > nowTime) {
					Debug.logger.Log(LogType.Warning, "開始日時になっていない");

					return;
				}

				//--------------------------------------------------
				// 終了日時の指定あり
				//--------------------------------------------------
				if(getEndYear <= System.DateTime.MaxValue.Year) {
					// End is 23:59:59 of the end day, so the whole last day still counts.
					System.DateTime end = new System.DateTime(getEndYear, getEndMonth, getEndDay, 23, 59, 59);
					if(nowTime > end) {
						Debug.logger.Log(LogType.Warning, "終了期間を過ぎている");

						return;
					}
				}
			}

			//-------------------
			// スタンプ処理
			//-------------------
			if(menuManager) {
				// The menu is hidden before the request goes out, not when the reply arrives.
				menuManager.HideMenu();
			}

			// The callback runs later; each new find, including one after a loss, sends a fresh
			// request.
			saveManager.GetStampASync(eventID, pointInfo, itemDesc, delegate(SDMPointResult result) {
				Debug.logger.Log(LogType.Log, "get stat:" + result.status);

				//----------------
				// ポイント取得済
				//----------------
				if(result.status == SDMPointResult.Status.NoGet) {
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
		}
		else
		{
			// Any other status, such as NOT_FOUND, is treated as a loss.
			if(menuManager) {
				menuManager.ShowMenu();
			}
			if(interfaceAR18Controller != null) {
				interfaceAR18Controller.OnTrackingLost();
			}

			Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
		}
	}
}
