/*
 * Drives the two-day stamp list screen. Start sets each entry's per-day flags from saved stamps
 * and counts them. It then builds a status text chosen by comparing the current time with the
 * event's two dates from SaveDataManager, and sizes the text box to its line count. Finally it
 * registers itself as the scroller's delegate and reloads it. The scroller then calls
 * GetNumberOfCells and GetCellView, which hand each entry to a recycled Event2daysStampCellView,
 * so the flags must be set before ReloadData for the check marks to be right.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using System;

[System.Serializable]
public class ScrollerStampData
{
    /// <summary>
    /// Per-entry data edited in the inspector. The two check flags are hidden there and are set at
    /// runtime by Event2daysStampController.
    /// </summary>
    public string name;
    public int itemID;
    public string logoStr;
    public Sprite logoSprite;

    [HideInInspector]
    public bool isCheck1day;
    [HideInInspector]
    public bool isCheck2day;
}

public class Event2daysStampController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller myScroller;
    public Event2daysStampCellView cellViewPrefab;

    public int eventID;
    public Text descText;

    [SerializeField]
    public ScrollerStampData[] _data;

    #region UNTIY_MONOBEHAVIOUR_METHODS    

    // Use this for initialization
    void Start ()
    {
        SaveDataManager saveManager = SaveDataManager.Instance;

        int cnt1 = 0;
        int cnt2 = 0;
        // Base height for one line of description text, multiplied below by the number of lines
        // written.
        float txtHeight = 80.0f;

        // スタンプの場所を参照して、達成しているかを調べる
        foreach (var e in _data)
        {
            if (saveManager.ExistsStampOrigin(eventID, saveManager.kSaveKeyPrefix_StampDay1 + e.itemID))
            {
                e.isCheck1day = true;
                cnt1++;
            }
            else
            {
                e.isCheck1day = false;
            }

            if (saveManager.ExistsStampOrigin(eventID, saveManager.kSaveKeyPrefix_StampDay2 + e.itemID))
            {
                e.isCheck2day = true;
                cnt2++;
            }
            else
            {
                e.isCheck2day = false;
            }
        }

        // テキスト表示
        DateTime t = DateTime.Now;
        // Index 0 is read as the first day and index 1 as the second, so the returned array needs
        // at least two entries.
        DateTime[] eventDateArray = saveManager.GetEventDate(eventID);
        DateTime eventDay1 = eventDateArray[0];
        DateTime eventDay2 = eventDateArray[1];

        // 開催前
        if (t < eventDay1)
        {
            // Rounds the remaining days to the nearest whole number. For example, 1.4 days shows
            // 1, and anything under half a day rounds to 0 and shows the "soon" message instead.
            int day1Count = Mathf.RoundToInt((float)(eventDay1 - t).TotalDays);
            if(day1Count == 0)
            {
                descText.text = "イベント開催まであと少し！";
            }
            else
            {
                descText.text = "イベント開催まであと" + day1Count + "日";
            }
        }
        // 開催後
        else if (t > eventDay2)
        {
            txtHeight *= 3;
            descText.text = "イベントは終了しました\n";
            descText.text += "1日目 " + cnt1 + "/17\n";
            descText.text += "2日目 " + cnt2 + "/17";
        }
        // 開催中
        else {

            // Only the day of the month is compared. If it matches neither event day, descText
            // keeps its existing text and the height stays at one line.
            if (t.Day == eventDay1.Day)
            {
                txtHeight *= 2;
                descText.text = "イベント1日目\n";
                // Ten or more stamps turns the count yellow through rich-text markup. The total of
                // 17 is fixed in the text and is not taken from _data.Length.
                if (cnt1 >= 10)
                {
                    descText.text += "<color=yellow>スタンプ " + cnt1 + "/17</color>";
                }
                else
                {
                    descText.text += "スタンプ " + cnt1 + "/17";
                }
            }
            else if(t.Day == eventDay2.Day)
            {
                txtHeight *= 2;
                descText.text = "イベント2日目\n";

                if (cnt2 >= 10)
                {
                    descText.text += "<color=yellow>スタンプ " + cnt2 + "/17</color>";
                }
                else
                {
                    descText.text += "スタンプ " + cnt2 + "/17";
                }
            }
        }

        // Keeps the width and sets the height to 80, 160 or 240 for one, two or three lines.
        descText.rectTransform.sizeDelta = new Vector2(descText.rectTransform.sizeDelta.x, txtHeight);        

        // リストの内容リロード
        myScroller.Delegate = this;
        myScroller.ReloadData();

    }

    // Update is called once per frame
    void Update () {
		
	}
    #endregion

    #region SCROLLER_METHODS
    public void OnBack()
    {
        MenuManager.Instance.CloseScene();
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _data.Length;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row has the same fixed height.
        return 140f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // The scroller returns a new or recycled instance of the prefab. The cast expects the
        // prefab to carry Event2daysStampCellView.
        Event2daysStampCellView cellView = scroller.GetCellView(cellViewPrefab) as Event2daysStampCellView;
        cellView.SetData(_data[dataIndex], dataIndex);
        return cellView;
    }
    #endregion // SCROLLER_METHODS


}
