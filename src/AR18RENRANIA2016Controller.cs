/*
 * Handles a stamp marker scan by playing the get or no-get animation. Only on one of the two event
 * days does it also save the stamp under that day's key and tell ARController to update its
 * running count. The stamp's item ID, event ID and name are copied in Start from the
 * AR18StampTrackableEventHandler on the same object, so OnTrackingFound depends on Start having
 * run.
 */
using Vuforia;
using UnityEngine;
using System;

public class AR18RENRANIA2016Controller : MonoBehaviour, IAR18EventController
{
    [SerializeField]
    private AR18RENRANIA2016CharactorTrackableController charactorController;
    [SerializeField]
    private ARController arController;

    #region PRIVATE_MEMBERS

    PointManager pointManager;
    SaveDataManager saveManager;

    int itemID;         // スタンプのアイテムID
    int eventID;        // スタンプのイベントID
    string itemName = string.Empty;     // スタンプのテキスト

    // イベント日
    int eventYear = 2016;
    /// <summary>
    /// The year, month and two days are compared against the device's local clock in
    /// OnTrackingFound.
    /// </summary>
    int eventMonth = 11;
    int eventDay1 = 10;
    int eventDay2 = 11;

    #endregion // PRIVATE_MEMBERS

    #region UNTIY_MONOBEHAVIOUR_METHODS

    // Use this for initialization
    void Start ()
    {
        pointManager = PointManager.Instance;
        saveManager = SaveDataManager.Instance;

        // トラッカーが保持しているスタンプデータを取得
        AR18StampTrackableEventHandler trackable = GetComponent<AR18StampTrackableEventHandler>();
        itemID = trackable.itemID;
        eventID = trackable.eventID;
        itemName = trackable.itemName;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    #endregion // UNTIY_MONOBEHAVIOUR_METHODS

    #region PUBLIC_METHODS

    /*!
     * @brief   マーカーを読み込んだときの処理を記述する
     * @param   [in] isGet スタンプを取得したか
     */
    public bool OnTrackingFound(bool isGet)
    {
        if (isGet)
        {
            // 取得演出を表示
            pointManager.ShowStampGetAnimation(itemName);

            // イベント開催日ならセーブに反映する
            DateTime t = DateTime.Now;
            // On any other date the animation still plays, but nothing is saved or counted.
            if (t.Year == eventYear && t.Month == eventMonth)
            {
                if (t.Day == eventDay1)
                {
                    // The saved key is the day prefix plus the item ID, the same form of key that
                    // ShowCharactorUpdate and Event2daysStampController look up. The dayIdx of 0
                    // or 1 selects the matching counter in ARController.
                    saveManager.SaveStampOrigin(eventID, saveManager.kSaveKeyPrefix_StampDay1 + itemID, 1);
                    arController.IncrementStampCount(eventID, 0);
                }
                else if (t.Day == eventDay2)
                {
                    saveManager.SaveStampOrigin(eventID, saveManager.kSaveKeyPrefix_StampDay2 + itemID, 1);
                    arController.IncrementStampCount(eventID, 1);
                }
            }

        }
        else
        {
            pointManager.ShowStampNoGetAnimation();
        }

        // Returns true even when no stamp was obtained.
        return true;
    }

    /*!
     * @brief   マーカーをロストしたときの処理を記述する
     */
    public void OnTrackingLost()
    {
    }
    #endregion // PUBLIC_METHODS
}
