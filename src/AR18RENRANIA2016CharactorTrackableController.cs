/*
 * Decides which character models appear when a marker is tracked, based on how many stamps were
 * saved for each of two days. ShowCharactorUpdate counts the saved stamps and rebuilds
 * showObjects. OnTrackingFound shows the character at currentIndex and, when more than one is
 * listed, asks MenuManager for a change button whose callback steps through the list.
 * OnTrackingLost hides every listed character. Start hides all configured characters before the
 * first count, and ARController calls ShowCharactorUpdate again when a day's count reaches ten.
 */
using UnityEngine;
using System.Collections.Generic;
using Vuforia;

public class AR18RENRANIA2016CharactorTrackableController : MonoBehaviour, IAR18EventController
{
    #region PUBLIC_MEMBERS

    public AR18CharactorController[] showDay1Objects;   // 1日目の要素
    public AR18CharactorController[] showDay2Objects;   // 2日目の要素

    #endregion // PUBLIC_MEMBERS

    #region PRIVATE_MEMBERS
    /// <summary>
    /// Characters currently unlocked. It starts as an empty array in Awake, so the loop in
    /// OnTrackingLost and the length checks work before any day is unlocked.
    /// </summary>
    AR18CharactorController[] showObjects;

    MenuManager menuManager;
    int currentIndex;       // 現在のインデックス
    
    /// <summary>
    /// Set only by ShowCharactorUpdate, once at least one day is unlocked, and never set back to
    /// false in this class.
    /// </summary>
    bool isAchievement;     // 捕捉しているか

    #endregion // PRIVATE_MEMBERS

    #region UNTIY_MONOBEHAVIOUR_METHODS
    void Awake()
    {
        isAchievement = false;

        showObjects = new AR18CharactorController[] { };
    }
    // Use this for initialization
    void Start ()
    {
        menuManager = MenuManager.Instance;
        currentIndex = 0;

        foreach (var charactor in showDay1Objects)
            charactor.HideCharactor();
        foreach (var charactor in showDay2Objects)
            charactor.HideCharactor();

        // 達成しているキャラを更新
        ShowCharactorUpdate();
    }
	
    #endregion

    #region PUBLIC_METHODS

    /*!
     * @brief   キャラクタの更新
     */
    public void ShowCharactorUpdate()
    {
        List<AR18CharactorController> showList = new List<AR18CharactorController>();

        SaveDataManager manager = SaveDataManager.Instance;
        int cnt1 = 0;
        int cnt2 = 0;

        // スタンプ集計
        for (int i = 6; i < 23; ++i)
        {
            // Checks item IDs 6 through 22 (17 values) under event 1, once with each day's key
            // prefix, so each count ranges from 0 to 17.
            if (manager.ExistsStampOrigin(1, manager.kSaveKeyPrefix_StampDay1 + i)) ++cnt1;
            if (manager.ExistsStampOrigin(1, manager.kSaveKeyPrefix_StampDay2 + i)) ++cnt2;
        }

        // A day unlocks at 10 or more stamps. With 10 on day one and 4 on day two, only
        // showDay1Objects is listed.
        if (cnt1 >= 10)
        {
            showList.AddRange(showDay1Objects);
        }

        if (cnt2 >= 10)
        {
            showList.AddRange(showDay2Objects);
        }

        // When neither day reaches the threshold, showObjects keeps its previous contents.
        if (showList.Count > 0)
        {
            isAchievement = true;

            showObjects = showList.ToArray();
        }
    }

    /*!
     * @brief   マーカーを読み込んだときの処理を記述する
     * @param   [in] isShow 表示するか
     * @return  読み込み成功 true / 読み込み失敗 false
     */
    public bool OnTrackingFound(bool isShow)
    {
        if (!isAchievement) return false;

        // The change button is requested only when there are at least two characters to switch
        // between.
        if (showObjects.Length > 1)
        {
            // >>ボタンの表示
            menuManager.ShowChangeButton((changeVal) =>
            {
                OnChangeCallBack(changeVal);
            });
        }


        if (showObjects.Length > 0)
            showObjects[currentIndex].ShowCharactor();

        return true;
    }


    /*!
     * @brief   マーカーをロストしたときの処理を記述する
     */
    public void OnTrackingLost()
    {
        foreach (var charactor in showObjects)
            charactor.HideCharactor();
    }

    #endregion // PUBLIC_METHODS

    #region PRIVATE_METHODS

    private void OnChangeCallBack(int changeVal)
    {
        // The guard keeps the index arithmetic below from running against an empty list.
        if (showObjects.Length == 0) return;

        // 現在の要素を非表示
        showObjects[currentIndex].HideCharactor();

        // 表示要素index変更
        currentIndex += changeVal;
        // Wraps the index in both directions. With 3 characters, stepping -1 from 0 gives 2, and
        // stepping +1 from 2 gives 3, which resets to 0.
        if (currentIndex < 0)
        {
            currentIndex = showObjects.Length - 1;
        }
        if (currentIndex >= showObjects.Length)
        {
            currentIndex = 0;
        }

        showObjects[currentIndex].ShowCharactor();
    }

    #endregion // PRIVATE_METHODS
}
