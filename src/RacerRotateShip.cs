/*
 * Tilts the ship with its sideways speed: angle = defaultAngle + maxAngleDelta × (−vx / 400),
 * clamped to defaultAngle ± maxAngleDelta. With the defaults, vx = 200 gives 35 degrees, and any
 * vx at or below −400 gives 65 degrees.
 */
using UnityEngine;

public class RacerRotateShip :MonoBehaviour
{
    private Rigidbody2D body2d;
    private StateController stateController;
    public float defaultAngle = 45;
    public float maxAngleDelta = 20.0f;
    public float dampeningFactor = 100.0f;

    private float angle = 45;

	// Use this for initialization
	void Start ()
    {
        body2d = GetComponent<Rigidbody2D>();
        stateController = GameObject.FindGameObjectWithTag("HUD").GetComponent<StateController>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        angle = (maxAngleDelta * -body2d.velocity.x / 400f) + defaultAngle;

        if( angle > defaultAngle + maxAngleDelta)
        {
            angle = defaultAngle + maxAngleDelta;
        }

        if( angle < defaultAngle - maxAngleDelta)
        {
            angle = defaultAngle - maxAngleDelta;
        }

        body2d.rotation = angle;
    }
}
