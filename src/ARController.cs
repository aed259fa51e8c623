/*
 * Counts saved stamps per event day when the scene loads and shows an event-day notice in Start.
 * It keeps those counts current as IncrementStampCount is called after each new save. When a day's
 * count reaches exactly ten, it asks the character controller to recompute which characters are
 * unlocked.
 */
using Vuforia;
using UnityEngine;
using UnityEngine.UI;

public class ARController : MonoBehaviour
{
    #region PUBLIC_MEMBERS

    #endregion // PUBLIC_MEMBERS

    #region PRIVATE_MEMBERS

    public AR18RENRANIA2016CharactorTrackableController charactorController;

    private SaveDataManager saveManager;
    private MenuManager menuManager;

    /// <summary>
    /// Index 0 holds day one and index 1 holds day two. Awake fills them with the same item ID 6 to
    /// 22 scan the character controller uses.
    /// </summary>
    int[] renrania2016stampCount = new int[2];

    #endregion // PRIVATE_MEMBERS

    #region UNTIY_MONOBEHAVIOUR_METHODS
    void Awake()
    {        
        saveManager = SaveDataManager.Instance;
        menuManager = MenuManager.Instance;

        renrania2016stampCount[0] = 0;
        renrania2016stampCount[1] = 0;

        for(int i=6; i<23; ++i)
        {
            if (saveManager.ExistsStampOrigin(1, saveManager.kSaveKeyPrefix_StampDay1 + i)) ++renrania2016stampCount[0];
            if (saveManager.ExistsStampOrigin(1, saveManager.kSaveKeyPrefix_StampDay2 + i)) ++renrania2016stampCount[1];
        }
    }
    
    // Use this for initialization
    void Start () {

        if(saveManager.IsToDayEvent())
        {
            menuManager.ShowInformation("イベント開催日！");
        }

    }
	
	// Update is called once per frame
	void Update () {

    }
    #endregion // UNTIY_MONOBEHAVIOUR_METHODS

    public void IncrementStampCount(int eventID, int dayIdx)
    {
        if(eventID == 1)
        {
            if(dayIdx == 0 || dayIdx == 1)
            {
                renrania2016stampCount[dayIdx]++;
                Debug.Log("eventID:" + eventID + ",dayIdx:" + dayIdx + ",cnt:" + renrania2016stampCount[dayIdx]);

                // Uses == so the refresh runs only on the increment that reaches the threshold.
                // Going from 9 to 10 triggers it, but 10 to 11 does not.
                if(renrania2016stampCount[dayIdx] == 10)
                {
                    // Skipped when no character controller is assigned.
                    if( charactorController)
                    {
                        charactorController.ShowCharactorUpdate();
                    }
                }
            }
        }
    }

    #region PRIVATE_METHODS
    #endregion // PRIVATE_METHODS
}
