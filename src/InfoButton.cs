/*
 * One button in an information list. setInfoData writes the optional date and the title into a
 * single text field and stores the link. OnClick plays the menu's click sound, then either passes
 * links beginning with "cmd" to the owning InfoController or opens them with Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoButton : MonoBehaviour {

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
    public void setInfoData(InfoController infoController, InfoData infoData)
    {
        parentInfoController = infoController;

        string titleStr = string.Empty;
        titleText.text = string.Empty;

        // With no date, the title stands alone and is aligned middle-left. dateText is not written
        // here.
        if(infoData.date != string.Empty)
        {
            titleStr = infoData.date + "\n";
        }
        else
        {
            titleText.alignment = TextAnchor.MiddleLeft;
        }

        titleStr += infoData.title;
        titleText.text = titleStr;
        openUrl = infoData.url;
    }
    
    public void OnClick()
    {
        // An empty link makes the click do nothing, not even play the sound.
        if (openUrl != string.Empty)
        {
            MenuManager.Instance.GetComponent<AudioSource>().Play();

            // An IndexOf result of 0 means the link starts with "cmd", and the whole string is
            // passed to RunCommand.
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
