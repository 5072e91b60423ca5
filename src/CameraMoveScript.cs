/*
 * Moves the camera's Rigidbody2D from the arrow keys, setting its velocity afresh every frame so
 * it stops as soon as the keys are released.
 */
using UnityEngine;

public class CameraMoveScript : MonoBehaviour {

    Rigidbody2D body;

	// Use this for initialization
	void Start () {
        body = GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update () {


        float xMag = HorizontalMag();
        float yMag = VerticalMag();

        // Each axis is -1, 0 or 1, giving 800 units per second per axis; a diagonal is (800, 800),
        // not normalised.
        Vector3 newVelocity = new Vector2(xMag * 800, yMag * 800);

        body.velocity = newVelocity;
	}

    private float HorizontalMag()
    {
        float mag = 0.0f;

        // Holding both opposite keys leaves mag at 0, so they cancel.
        if (Input.GetKey(KeyCode.LeftArrow) && !Input.GetKey(KeyCode.RightArrow))
        {
            mag = -1.0f;
        }

        if (!Input.GetKey(KeyCode.LeftArrow) && Input.GetKey(KeyCode.RightArrow))
        {
            mag = 1.0f;
        }

        return mag;
    }

    private float VerticalMag()
    {
        float mag = 0.0f;

        if (Input.GetKey(KeyCode.DownArrow) && !Input.GetKey(KeyCode.UpArrow))
        {
            mag = -1.0f;
        }

        if (!Input.GetKey(KeyCode.DownArrow) && Input.GetKey(KeyCode.UpArrow))
        {
            mag = 1.0f;
        }

        return mag;
    }
}
