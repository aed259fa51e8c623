/*
 * Keeps the app's save data as key=value lines in savedata.txt under persistentDataPath, and asks
 * the game server for points and stamps. Awake loads the file, makes a uuid on first run and
 * restores the hint flag and the point total. Every change then rewrites the whole file through
 * Save. GetPointASync and GetStampASync build a query carrying the uuid and run Request as a
 * coroutine. Request reports Offline without a network, NetworkError on a failed request, or the
 * Status named by the reply's first word. It also stores a total given as the reply's second word.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

//-----------------------------------------------------------------------------
// サーバーへの問い合わせ結果
//-----------------------------------------------------------------------------
public class SDMPointResult {
	// Error is first, so an unknown reply reads as the default and shows "取得エラー".
	public enum Status { Error, Offline, NoGet, PointGet, NetworkError, FileError, DBError }

	public Status status;
}

//-----------------------------------------------------------------------------
// セーブデータとサーバー通信の管理
//-----------------------------------------------------------------------------
public class SaveDataManager : MonoBehaviour {

	public static SaveDataManager Instance = null;

	public enum kGetNextTime { none }

	/// <summary>
	/// Set in the scene, ending in "/"; requests go to serverUrl + "point?..." and "stamp?...".
	/// </summary>
	public string serverUrl = string.Empty;

	public string kSaveKeyPrefix_StampDay1 = "StampDay1_";
	public string kSaveKeyPrefix_StampDay2 = "StampDay2_";

	public bool gFirstCharactorHint = false;
	public int gPoint = 0;

	/// <summary>
	/// In-memory copy of the file. Save writes all of it back each time, in the dictionary's order.
	/// </summary>
	private Dictionary<string, string> saveData = new Dictionary<string, string>();
	private string savePath;

	//--------------
	// 初期化
	//--------------
	void Awake() {
		Instance = this;

		// key=value の行で保存
		savePath = Path.Combine(Application.persistentDataPath, "savedata.txt");
		if(File.Exists(savePath)) {
			foreach(string line in File.ReadAllLines(savePath)) {
				// Each line splits at its first '=', so "a=b=c" gives key "a" and value "b=c". A
				// line with no '=', or one starting with '=', is skipped, and for a repeated key
				// the last line wins.
				int sep = line.IndexOf('=');
				if(sep > 0) {
					saveData[line.Substring(0, sep)] = line.Substring(sep + 1);
				}
			}
		}

		// 初回起動でUUIDを作成
		if(!saveData.ContainsKey("uuid")) {
			// If this write fails, the uuid still holds for this run, but the next run makes a new
			// one.
			saveData["uuid"] = Guid.NewGuid().ToString();
			Save();
		}
		// The key only has to exist; its value is never read.
		gFirstCharactorHint = saveData.ContainsKey("firstCharactorHint");
		if(saveData.ContainsKey("point")) {
			// A stored value that is not an integer makes int.Parse throw here.
			gPoint = int.Parse(saveData["point"]);
		}
	}

	//--------------
	// 保存
	//--------------
	private bool Save() {
		List<string> lines = new List<string>();
		foreach(KeyValuePair<string, string> pair in saveData) {
			lines.Add(pair.Key + "=" + pair.Value);
		}
		try {
			File.WriteAllLines(savePath, lines);
			return true;
		}
		catch(Exception e) {
			// A failed write is logged and reported as false; the in-memory data keeps the change.
			Debug.logger.Log(LogType.Error, "save error:" + e.Message);
			return false;
		}
	}

	public void SetFirstCharactorHint() {
		gFirstCharactorHint = true;
		saveData["firstCharactorHint"] = "1";
		Save();
	}

	//--------------
	// スタンプ
	//--------------
	public bool ExistsStampOrigin(int eventID, string key) {
		// Keys look like "stamp1_6" for eventID 1 and key "6".
		return saveData.ContainsKey("stamp" + eventID + "_" + key);
	}

	public void SaveStampOrigin(int eventID, string key, int value) {
		saveData["stamp" + eventID + "_" + key] = value.ToString();
		Save();
	}

	//--------------
	// イベントの開催期間
	//--------------
	public DateTime[] GetEventDate(int eventID) {
		if(eventID == 1) {
			// 2日目は23:59:59まで
			return new DateTime[] { new DateTime(2016, 11, 10), new DateTime(2016, 11, 11, 23, 59, 59) };
		}
		// 期間の指定なし
		return new DateTime[] { DateTime.MinValue, DateTime.MaxValue };
	}

	public bool IsToDayEvent() {
		DateTime[] dateList = GetEventDate(1);
		DateTime now = DateTime.Now;
		// Both bounds are inclusive and compared with local time, so 23:59:59 on the second day
		// still counts.
		return now >= dateList[0] && now <= dateList[1];
	}

	//--------------
	// サーバー通信
	//--------------
	public void GetPointASync(int itemID, Action<SDMPointResult> callBack) {
		StartCoroutine(Request("point?uuid=" + WWW.EscapeURL(saveData["uuid"]) + "&itemID=" + itemID, callBack));
	}

	public void GetStampASync(int eventID, PointInfo pointInfo, string itemDesc, Action<SDMPointResult> callBack) {
		StartCoroutine(Request("stamp?uuid=" + WWW.EscapeURL(saveData["uuid"]) + "&eventID=" + eventID
			+ "&pointID=" + pointInfo.pointID + "&getPoint=" + pointInfo.getPoint + "&getCount=" + pointInfo.getCount
			+ "&getNextTime=" + pointInfo.getNextTime + "&pointName=" + WWW.EscapeURL(pointInfo.pointName)
			+ "&itemDesc=" + WWW.EscapeURL(itemDesc), callBack));
	}

	private IEnumerator Request(string query, Action<SDMPointResult> callBack) {
		SDMPointResult result = new SDMPointResult();

		// This check runs in the coroutine's first step, so an offline callback fires before
		// GetPointASync or GetStampASync returns.
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			result.status = SDMPointResult.Status.Offline;
			callBack(result);
			yield break;
		}

		WWW www = new WWW(serverUrl + query);
		yield return www;

		if(!string.IsNullOrEmpty(www.error)) {
			result.status = SDMPointResult.Status.NetworkError;
		}
		else {
			// 返答は "<Status> <合計ポイント>"
			string[] reply = www.text.Trim().Split(' ');
			if(Enum.IsDefined(typeof(SDMPointResult.Status), reply[0])) {
				result.status = (SDMPointResult.Status)Enum.Parse(typeof(SDMPointResult.Status), reply[0]);
			}
			int total;
			// Without a numeric second word the stored total is left as it was.
			if(reply.Length > 1 && int.TryParse(reply[1], out total)) {
				gPoint = total;
				saveData["point"] = total.ToString();
				if(!Save()) {
					// A total that can't be saved overrides even a PointGet status.
					result.status = SDMPointResult.Status.FileError;
				}
			}
		}
		// Each path through Request ends in exactly one callback call.
		callBack(result);
	}
}
