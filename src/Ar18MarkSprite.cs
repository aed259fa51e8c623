using UnityEngine;

public class Ar18MarkSprite : MonoBehaviour {

    float rotY;
    public float speedY;

    // Use this for initialization
    void Start ()
    {
        rotY = 0;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Turns by speedY degrees per frame, so speed follows frame rate; the modulo keeps the
        // angle under 360 in size.
        rotY = (rotY + speedY) % 360;
        transform.rotation = Quaternion.Euler(0, rotY, 0);
    }
}
