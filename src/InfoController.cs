using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

[System.Serializable]
public class InfoData
{
    public string date;
    public string title;
    public string url;
}

[System.Serializable]
public class ScrollerInfoData
{
    public string dateStr;
    public string titleStr;
    public string url;
}

/// <summary>
/// The info screen: each button gets the entry of its index, and the rows go to EnhancedScroller.
/// A url of "cmd:" and a scene name opens that scene.
/// </summary>
public class InfoController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public InfoButton[] infoButtons;
    public InfoData[] infoData;

    public EnhancedScroller myScroller;
    public InfoCellView cellViewPrefab;

    [SerializeField]
    public ScrollerInfoData[] _data;

    #region UNTIY_MONOBEHAVIOUR_METHODS

    // Use this for initialization
    void Start ()
    {
        for (int i = 0; i < infoButtons.Length && i < infoData.Length; ++i)
        {
            infoButtons[i].setInfoData(this, infoData[i]);
        }

        // リストの内容リロード
        myScroller.Delegate = this;
        myScroller.ReloadData();
    }
    #endregion

    public void RunCommand(string cmd)
    {
        // cmd:シーン名 でシーンを開く
        if (cmd.IndexOf("cmd:") == 0)
        {
            MenuManager.Instance.OpenScene(cmd.Substring(4));
        }
    }

    #region SCROLLER_METHODS
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _data.Length;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 140f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        InfoCellView cellView = scroller.GetCellView(cellViewPrefab) as InfoCellView;
        cellView.SetData(this, _data[dataIndex]);
        return cellView;
    }
    #endregion // SCROLLER_METHODS
}
