/*
 * Fills one row of the two-day stamp list. It shows the logo sprite when the data has one and the
 * text label otherwise, sets the two day check marks from the data's flags, and numbers the row
 * from its data index.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class Event2daysStampCellView : EnhancedScrollerCellView
{
    public Image logoImage;
    public Text logoText;
    public GameObject day1CheckImage;
    public GameObject day2CheckImage;
    public Text numText;

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void SetData(ScrollerStampData data, int dataIndex)
    {
        // Under Unity's object truthiness, a missing or destroyed sprite counts as absent, so the
        // text label is shown instead.
        if(data.logoSprite)
        {
            logoImage.sprite = data.logoSprite;
            logoImage.gameObject.SetActive(true);
            logoText.gameObject.SetActive(false);
        }
        else
        {
            logoText.text = data.logoStr;
            logoText.gameObject.SetActive(true);
            logoImage.gameObject.SetActive(false);
        }

        if(data.isCheck1day)
        {
            day1CheckImage.SetActive(true);
        }
        else
        {
            day1CheckImage.SetActive(false);
        }

        if(data.isCheck2day)
        {
            day2CheckImage.SetActive(true);
        }
        else
        {
            day2CheckImage.SetActive(false);
        }
        
        // Row numbers are one-based, so data index 0 shows "1".
        numText.text = (dataIndex + 1).ToString();
    }
}
