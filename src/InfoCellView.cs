/*
 * Scroller-row form of an information entry. SetData copies the date, title and link from
 * ScrollerInfoData into separate text fields and keeps the owning InfoController. OnClick
 * dispatches the link the same way InfoButton does.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class InfoCellView : EnhancedScrollerCellView {

    public Text dateText;
    public Text titleText;

    private string openUrl;
    private InfoController parentInfoController;
    
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    // リストに流し込む
    public void SetData(InfoController infoController, ScrollerInfoData data)
    {
        parentInfoController = infoController;
        dateText.text = data.dateStr;
        titleText.text = data.titleStr;
        openUrl = data.url;
    }

    public void OnClick()
    {
        // An empty link leaves the click silent and inert.
        if(openUrl != string.Empty)
        {
            MenuManager.Instance.GetComponent<AudioSource>().Play();

            // Links beginning with "cmd" are passed whole to the owning controller, and all others
            // are opened through Application.OpenURL.
            if (openUrl.IndexOf("cmd") == 0)
            {
                parentInfoController.RunCommand(openUrl);
            }
            else
            {
                Application.OpenURL(openUrl);
            }
        }
    }
}
