/*
 * Plays the point result once the event handler reports a find: a successful get plays the get
 * animation and then updates the points, and any other result plays the no-get animation.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// AR18ポイントのコントローラ
//-----------------------------------------------------------------------------
public class AR18PointTrackableController : MonoBehaviour, IAR18EventController {

	private PointManager pointManager = null;

	//--------------
	// 初期化
	//--------------
	void Start () {
		pointManager = PointManager.Instance;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	//-------------------------------
	// マーカーがキャッチされたとき
	//-------------------------------
	public bool OnTrackingFound(bool isGet) {
		if(isGet == true) {
			pointManager.ShowPointGetAnimation(string.Empty);

			pointManager.PointUpdate();
		}
		else {
			pointManager.ShowPointNoGetAnimation();
		}

		// Returns true on both paths, because a find is always handled here; losing the marker
		// needs no action.
		return true;
	}

	//-------------------------------
	// マーカーがロストしたとき
	//-------------------------------
	public void OnTrackingLost() {
		
	}
}
