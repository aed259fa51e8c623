using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds an alert's text; SetMessage replaces the whole message.
/// </summary>
public class InfoAlertBox : MonoBehaviour {

    public Text alertText;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetMessage(string msg)
    {
        alertText.text = msg;
    }
}
