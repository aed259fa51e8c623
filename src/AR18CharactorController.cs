/*
 * Makes a flat sprite face the main camera and swaps its image by viewing angle, so the character
 * seems seen from different sides. Update does nothing until ShowCharactor sets the shown flag;
 * HideCharactor clears it and hides the renderer. Wall mode reads the local X rotation, otherwise
 * the local Y rotation, and then first checks the camera pitch, hiding the sprite behind a message
 * while the camera looks down steeply.
 */
using UnityEngine;

public class AR18CharactorController : MonoBehaviour {
    public bool isWall;
    public Sprite[] sprites;
    Transform targetToFace;
    SpriteRenderer spriteRenderer;
    int spriteLength;
    float spriteRotVal;
    bool isShow;      //相手が表示されてるか
    bool isWarning;   //斜めから見てとの警告かどうか
    bool isAngleCheck = true;  //斜め判定する
    SaveDataManager saveManager;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }
    void Start () {
        // カメラを取得する
        targetToFace = Camera.main.GetComponent<Transform>();
        spriteLength = sprites.Length;
        // Integer division, so 8 sprites give 45-degree sectors; an empty array throws here.
        spriteRotVal = 360 / spriteLength;
        saveManager = SaveDataManager.Instance;
    }
	
	// Update is called once per frame
	void Update () {
        if(isShow == false)
        {
            return;
        }
        // Restores the renderer after HideCharactor then ShowCharactor, but not while the pitch
        // warning keeps it hidden.
        if(spriteRenderer.enabled == false && isWarning == false)
        {
            spriteRenderer.enabled = true;
        }
        // 注視点をプレイヤー座標に設定
        Vector3 targetPos = targetToFace.position;
        if (isWall == true)
        {
            targetPos.z = transform.position.z;
            // 自身をめて座標に向ける
            transform.LookAt(targetPos, Vector3.forward);
            // Every sector is tried, and ChangeSprite sets the sprite only for the one holding the
            // current angle.
            for (int i = 0; i < spriteLength; i++)
            {
                if (transform.localRotation.x < 0)
                {
                    // Quarter-turn offset: with 8 sprites, sector 0 shows sprite 2.
                    ChangeSprite(spriteRotVal, (i * spriteRotVal), sprites[(i + (spriteLength / 4)) % spriteLength]);
                }
                else
                {
                    // Mirrored index for the other side. With 8 sprites, i=0 gives 5, and i=6
                    // gives -1, which becomes 7.
                    int spriteIndex = spriteLength - 1 - (i + (spriteLength / 4));
                    if (spriteIndex < 0)
                    {
                        spriteIndex = spriteLength + spriteIndex;
                    }
                    ChangeSprite(spriteRotVal, (i * spriteRotVal), sprites[spriteIndex]);
                }
            }
        }
        else
        {
            transform.LookAt(targetPos);
            // Runs only until the pitch first leaves the 50 to 90 band; then it stays off until
            // ShowCharactor re-arms it.
            if (isAngleCheck == true)
            {
                // Looking down reads 0 to 90 degrees; looking up reads 270 to 360.
                if(targetToFace.eulerAngles.x >= 50 && targetToFace.eulerAngles.x <= 90)
                {
                    if (isWarning == false) {
                        isWarning = true;
                        MenuManager.Instance.ShowMessage("斜めから見てね", 0);
                        spriteRenderer.enabled = false;
                    }
                }
                else
                {
                    isAngleCheck = false;
                    if(isWarning == true)
                    {
                        isWarning = false;
                        MenuManager.Instance.HideMessage();
                        spriteRenderer.enabled = true;
                    }
                    // The save flag is set before the message, so the hint appears only once.
                    if (saveManager.gFirstCharactorHint == false)
                    {
                        saveManager.SetFirstCharactorHint();
                        MenuManager.Instance.ShowMessage("後ろからも見れるよ！", 5);
                    }
                }
            }
            for (int i = 0; i < spriteLength; i++)
            {
                // Half-turn offset: with 8 sprites, sector 0 shows sprite 4.
                ChangeSprite(spriteRotVal, (i * spriteRotVal), sprites[(i + (spriteLength / 2)) % spriteLength]);
            }
        }
    }

    /// <summary>
    /// Sets the sprite and returns true when the current angle falls in the sector of width rotVal
    /// centred on rot. With rotVal 45 and rot 0, min is -22.5, so the sector wraps: it matches
    /// above 337.5 or at most 22.5.
    /// </summary>
    bool ChangeSprite(float rotVal, float rot, Sprite sprite)
    {
        float half = rotVal / 2;
        float min = rot - half;
        float max = rot + half;
        float rt = 0;
        if (isWall == true)
        {
            rt = transform.localEulerAngles.x;
        }
        else
        {
            rt = transform.localEulerAngles.y;
        }

        if (min < 0)
        {
            min = 360f - half;
            if (rt > min || rt <= max)
            {
                spriteRenderer.sprite = sprite;
                return true;
            }
        }
        else
        {
            if(rt > min && rt <= max)
            {
                spriteRenderer.sprite = sprite;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 相手のキャラクターを表示
    /// </summary>
    public void ShowCharactor()
    {
        isShow = true;
        // Each show re-arms the pitch check and clears any leftover warning message.
        isAngleCheck = true;
        if (isWarning == true)
        {
            isWarning = false;
            MenuManager.Instance.HideMessage();
        }
    }

    /// <summary>
    /// 相手のキャラクターを隠す
    /// </summary>
    public void HideCharactor()
    {
        isShow = false;
        spriteRenderer.enabled = false;
    }
}
