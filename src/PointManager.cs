/*
 * Shows one point or stamp effect at a time and the total points, and publishes itself as the
 * static Instance in Awake. ShowEffect hides whatever effect is up, shows the new one and sets a
 * showTime countdown. Update runs that countdown down and hides the effect at zero. PointUpdate
 * copies SaveDataManager's gPoint into the text.
 */
using UnityEngine;
using UnityEngine.UI;

//-----------------------------------------------------------------------------
// ポイント・スタンプ取得演出の管理
//-----------------------------------------------------------------------------
public class PointManager : MonoBehaviour {

	public static PointManager Instance = null;

	public GameObject pointGetEffect;
	public GameObject pointNoGetEffect;
	public GameObject stampGetEffect;
	public GameObject stampNoGetEffect;
	public Text pointGetNameText;
	public Text stampGetNameText;
	public Text pointText;

	[Header("演出の表示秒数")]
	public float showTime = 3.0f;

	private GameObject showEffect = null;
	private float effectTime = 0;

	//--------------
	// 初期化
	//--------------
	void Awake() {
		Instance = this;
	}

	// Update is called once per frame
	void Update () {
		if(showEffect) {
			effectTime -= Time.deltaTime;
			if(effectTime <= 0) {
				showEffect.SetActive(false);
				showEffect = null;
			}
		}
	}

	private void ShowEffect(GameObject effect) {
		// A new effect replaces the one showing at once and restarts the timer. With showTime 3
		// and frames of 0.1 s, it goes off after about 30 frames.
		if(showEffect) {
			showEffect.SetActive(false);
		}
		showEffect = effect;
		effectTime = showTime;
		effect.SetActive(true);
	}

	public void ShowPointGetAnimation(string name) {
		pointGetNameText.text = name;
		ShowEffect(pointGetEffect);
	}

	public void ShowPointNoGetAnimation() {
		ShowEffect(pointNoGetEffect);
	}

	public void ShowStampGetAnimation(string name) {
		stampGetNameText.text = name;
		ShowEffect(stampGetEffect);
	}

	public void ShowStampNoGetAnimation() {
		ShowEffect(stampNoGetEffect);
	}

	// 合計ポイントを表示
	public void PointUpdate() {
		pointText.text = SaveDataManager.Instance.gPoint.ToString();
	}
}
