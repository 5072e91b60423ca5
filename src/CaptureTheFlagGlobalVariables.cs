/*
 * Fixed tuning values for capture-the-flag movement, question timing, round length and camera
 * zoom, held on a singleton. The fields are public but hidden in the Inspector, and Awake assigns
 * them all. Values therefore come from this code rather than from scene data.
 */
using UnityEngine;

public class CaptureTheFlagGlobalVariables : Singleton<CaptureTheFlagGlobalVariables> {

    // GAMEPLAY
    [HideInInspector]
    public float horizontalSpeed;
    [HideInInspector]
    public float climbLadderSpeed;
    [HideInInspector]
    public float jumpSpeed;
    [HideInInspector]
    public float maxVerticalSpeed;
    [HideInInspector]
    public float disabledDelay;
    [HideInInspector]
    public float maxY;
    [HideInInspector]
    public float playerLandingSpeed;
    [HideInInspector]
    public float bounceForce;
    [HideInInspector]
    public float flagDropHeight;
    [HideInInspector]
    public float questionDelayTime;
    [HideInInspector]
    public float avatarRotationSpeed;
    [HideInInspector]
    public float playerScale;

    // CAMERA
    [HideInInspector]
    public int roundLengthSeconds;
    [HideInInspector]
    public int initialCameraSize;
    [HideInInspector]
    public int finalCameraSize;

    /// <summary>
    /// Calls the singleton's Awake before assigning values. roundLengthSeconds 180 is a
    /// three-minute round, and the camera size starts at 6000 and ends at the smaller 3500.
    /// </summary>
    void Awake()
    {
        base.Awake();
        horizontalSpeed = 1000.0f;
        climbLadderSpeed = 700.0f;
        jumpSpeed = 4300.0f;
        maxVerticalSpeed = 80000.0f;
        disabledDelay = 2.0f;
        maxY = 50000.0f;
        playerLandingSpeed = 200.0f;
        bounceForce = 1000.0f;
        flagDropHeight = 100.0f;
        questionDelayTime = 15.0f;
        avatarRotationSpeed = 15.0f;
        playerScale = 2.0f;
        roundLengthSeconds = 180;
        initialCameraSize = 6000;
        finalCameraSize = 3500;
    }
}
