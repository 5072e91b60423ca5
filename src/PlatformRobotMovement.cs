/*
 * Moves the player robot as a runner. Every physics step it sets a fixed horizontal speed and
 * computes vertical velocity from input, ground contact and jump rules. Ground jumps, mid-air
 * jumps and downward dives each change the vertical speed, which is then clamped and pushed down
 * above a height ceiling.
 */
using UnityEngine;

public class PlatformRobotMovement : MonoBehaviour, IPlayerMovement
{
    public bool disabled;

    public GameObject cameraTarget;

    public AudioClip[] jumpClips;

    public ParticleSystem jumpSystem;

    private AudioSource audioSource;
    private Vector3 originalPosition;
    private Rigidbody2D body2d;
    private PolygonCollider2D collider2d;
    private InputState inputState;
    private bool grounded;

    private float horizontalSpeed = 1500f;
    private float jumpSpeed = 1500f;
    private float maxVerticalSpeed = 3000f;

    private Vector3 screenOrigin;

    private float cachedGravity;
    private float disabledDelay = 2f;

    byte updateCount;

    float maxY = 5000;

    byte airjumpCount;

    bool canAirJump;

    void Awake()
    {
        // Sets the 3D physics gravity vector, including a sideways x component.
        UnityEngine.Physics.gravity = new Vector3(2.94f, -9.81f, 0);

        body2d = GetComponent<Rigidbody2D>();
        collider2d = GetComponent<PolygonCollider2D>();
        inputState = GetComponent<InputState>();
        audioSource = GetComponent<AudioSource>();
        jumpSystem = this.transform.Find("JumpSystem").GetComponent<ParticleSystem>();
        audioSource.volume = .02f;

        originalPosition.x = transform.position.x;
        originalPosition.y = transform.position.y;
        originalPosition.z = transform.position.z;

        screenOrigin = Camera.main.transform.position;
    }

    void FixedUpdate()
    {
        // updateCount is reset below on every pass, so the increment always yields 1 and every
        // physics step runs.
        if (++updateCount < 1) return;
        updateCount = 0;
        float vy = body2d.velocity.y;
        float verticalMag = inputState.verticalMag;

        // The ground probe is a 200 by 240 area centred on the robot, tested against the Ground
        // layer only.
        Vector3 startVector = new Vector3(transform.position.x - 100, transform.position.y - 120, transform.position.z);
        Vector3 endVector = new Vector3(transform.position.x + 100, transform.position.y + 120, transform.position.z);

        //check if player is grounded
        grounded = Physics2D.OverlapArea(startVector, endVector, (1 << LayerMask.NameToLayer("Ground")));

        // Counts physics steps since the last jump or dive, capped at 6; an air jump needs it
        // above 5.
        if(airjumpCount <= 5) {
            airjumpCount += 1;
        }

        // An air jump is rearmed only after vertical input returns to exactly zero, so holding up
        // does not chain jumps.
        if(verticalMag == 0 && canAirJump == false) {
            canAirJump = true;
        }

        //perform a jump from the grounded state
        if (verticalMag > 0 && grounded)
        {
            // A ground jump sets vertical speed to 1500 and disarms air jumping until the input is
            // released.
            airjumpCount = 0;
            vy = jumpSpeed;
            grounded = false;

            audioSource.PlayOneShot(jumpClips[UnityEngine.Random.Range(0, jumpClips.Length)]);
            canAirJump = false;

            jumpSystem.Play();
        }
        else if (verticalMag > 0 && airjumpCount > 5 && canAirJump == true) { //if i'm not touching the ground
            // Air jumps happen only below y 1800, at 80 percent of jump speed, which gives 1200.
            if(transform.position.y < 1800f) { //if i'm not already in the air
                vy = jumpSpeed * .8f;
                airjumpCount = 0;
                jumpSystem.Play();

                canAirJump = false;
            }
        }
        else if (verticalMag < 0 && !grounded)
        {
            // A dive adds to the current vertical speed: verticalMag -1 adds -170 per step, so
            // from rest it takes 18 steps to reach the -3000 clamp.
            vy = body2d.velocity.y + 170 * verticalMag;
            airjumpCount = 0;
        }

        //clamp the velocity if it's greater than it's max vertical speed
        if (vy > maxVerticalSpeed)
        {
            vy = maxVerticalSpeed;
        }
        if (vy < -maxVerticalSpeed)
        {
            vy = -maxVerticalSpeed;
        }

        //push the robot back down if it's above the max height
        if (body2d.position.y > maxY)
        {
            // Above maxY the robot always moves down, 100 faster than its current speed magnitude:
            // vy 800 becomes -900. This runs after the clamp, so vy can reach -3100.
            vy = -System.Math.Abs(vy) - 100;
        }

        //finally set the final velocity to the velocity.
        body2d.velocity = new Vector2(horizontalSpeed, vy);
    }

    private float DistanceToCameraTarget()
    {
        return transform.position.x - cameraTarget.transform.position.x;
    }

    public void Disable()
    {
        disabled = true;
    }

    public void Enable()
    {
        disabled = false;
    }

    public bool IsDisabled()
    {
        return this.disabled;
    }

    public float GetDisabledDelay()
    {
        return this.disabledDelay;
    }

    public void IncrementHorizontalSpeed()
    {
        // Each call adds 30, with no cap here.
        horizontalSpeed +=30;
    }

    public void ReduceHorizontalSpeedTo(float speed)
    {
        // Only lowers the speed: at 1560, a target of 1500 gives 1500, and a target of 1600 leaves
        // 1560.
        horizontalSpeed = horizontalSpeed > speed ? speed : horizontalSpeed;
    }
}
