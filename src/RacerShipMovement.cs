/*
 * Applies input-driven impulses to a Rigidbody2D and keeps the ship inside a box built from the
 * main camera position. Awake caches components and computes the four boundaries, so a camera
 * tagged MainCamera must exist by then. Update reads InputState magnitudes and pushes only while
 * the ship is under the speed cap for that direction. It also pushes back near the edges and snaps
 * the position at the top and bottom. Disable and Enable switch the input on or off and change the
 * drag, and ShowBubble shows the bubble sprite for three seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class RacerShipMovement : MonoBehaviour, IPlayerMovement {
    // Movement variables 
    public bool disabled;
    [HideInInspector] public float horizontalSpeed = 1.0f;
    [HideInInspector] public float horizontalMaxSpeed = 200f;
    [HideInInspector] public float verticalSpeed = 5.0f;
    [HideInInspector] public float verticalMaxSpeed = 50f;
    [HideInInspector] public float boundarySlowdownRange = 25f;
    [HideInInspector] public float disabledDelay = 2.0f;
    [HideInInspector] public bool isBoostin = false;

    [SerializeField] public float maxBoostVelocity = 1800.0f;
    [SerializeField] public float boostAcceleration = 180.0f;

    public float            screenWidth  = 3072;
    public float            screenHeight = 2304;

    private Vector3 originalPosition;
    private Rigidbody2D body2d;
    private PolygonCollider2D collider2d;
    private InputState inputState;
    private Vector2         originalScreenSize;
    public SpriteRenderer bubble;

    public AudioClip[] wooshClips;

    private float           leftBoundary     = -75f;
    private float           rightBoundary    = 75f;
    private float           bottomBoundary   = -75f;
    private float           topBoundary      = 75f;

    void Awake () {
        body2d = GetComponent<Rigidbody2D>();
        collider2d = GetComponent < PolygonCollider2D >();
        inputState = GetComponent<InputState>();

        originalPosition.x = this.transform.position.x;
        originalPosition.y = this.transform.position.y;
        originalPosition.z = this.transform.position.z;

        originalScreenSize = new Vector2(Screen.width, Screen.height);

        // With the default 3072 by 2304 sizes and the camera at (0, 0), the boundaries are left
        // -1228.8, right 1228.8, top 460.8 and bottom -691.2. The box is lower than it is high.
        leftBoundary = UnityEngine.Camera.main.transform.position.x - (screenWidth * 0.4f);
        rightBoundary = UnityEngine.Camera.main.transform.position.x + (screenWidth * 0.4f);
        topBoundary = UnityEngine.Camera.main.transform.position.y + (screenHeight * 0.2f);
        bottomBoundary = UnityEngine.Camera.main.transform.position.y - (screenHeight * 0.3f);

        bubble.enabled = false;
    }

    void Start () {
    }

    void Update () {
        // left/right movement
        float horizontalVelocity = body2d.velocity.x;
        float currentXPosition = this.transform.position.x;
        float horizontalMag = inputState.horizontalMag;

        // Input impulses scale with the magnitude. A push is added only while the velocity in that
        // direction is under the cap, so the speed can pass the cap by at most one impulse.
        if(!disabled && horizontalMag < 0.0f && horizontalVelocity > -horizontalMaxSpeed) {
            body2d.AddForce(new Vector2(this.horizontalSpeed * horizontalMag, 0f), ForceMode2D.Impulse);
        }

        if(!disabled && horizontalMag > 0.0f && horizontalVelocity < horizontalMaxSpeed) {
            body2d.AddForce(new Vector2(this.horizontalSpeed * horizontalMag, 0f), ForceMode2D.Impulse);
        }

        // Boundary pushes ignore the disabled flag. Inside the slowdown band the value is
        // negative: right 1228.8, range 25, x 1213.8 and mass 1 give (1228.8 - 1213.8 - 25) * 1 /
        // 2 = -5.
        if(currentXPosition >= (rightBoundary - boundarySlowdownRange) && horizontalVelocity > 0.0f) {
            body2d.AddForce(new Vector2(((rightBoundary - currentXPosition - boundarySlowdownRange) * body2d.mass) / 2, 0f), ForceMode2D.Impulse);
        }

        if(currentXPosition <= (leftBoundary + boundarySlowdownRange) && horizontalVelocity < 0.0f) {
            body2d.AddForce(new Vector2(((leftBoundary - currentXPosition + boundarySlowdownRange) * body2d.mass) / 2, 0f), ForceMode2D.Impulse);
        }
        
        float verticalVelocity = body2d.velocity.y;
        float currentYPosition = this.transform.position.y;
        float verticalMag = inputState.verticalMag;

        if(!disabled && verticalMag < 0.0f && verticalVelocity > -verticalMaxSpeed) {
            body2d.AddForce(new Vector2(0f, this.verticalSpeed * verticalMag), ForceMode2D.Impulse);
        }

        if(!disabled && verticalMag > 0.0f && verticalVelocity < verticalMaxSpeed) {
            body2d.AddForce(new Vector2(0f, this.verticalSpeed * verticalMag), ForceMode2D.Impulse);
        }

        // The vertical push has no mass factor, unlike the horizontal one. It applies only while
        // the upward speed is below verticalMaxSpeed.
        if(currentYPosition >= (topBoundary - boundarySlowdownRange) && verticalVelocity > 0.0f && Mathf.Abs(verticalVelocity) < verticalMaxSpeed) {
            body2d.AddForce(new Vector2(0f, (topBoundary - currentYPosition - boundarySlowdownRange)), ForceMode2D.Impulse);
        }

        // The position is read from the transform but written to the rigidbody. The ship is pinned
        // at topBoundary while its velocity is left as it is.
        if (currentYPosition >= topBoundary)
        {
            this.body2d.position = new Vector2(this.body2d.position.x, topBoundary);
        }

        // This fires only once the ship is a full boundarySlowdownRange below bottomBoundary. The
        // impulse, bottomBoundary minus y, is then positive and pushes upward.
        if(currentYPosition <= (bottomBoundary - boundarySlowdownRange) && verticalVelocity < 0.0f && Mathf.Abs(verticalVelocity) < verticalMaxSpeed) {
            body2d.AddForce(new Vector2(0f, (bottomBoundary - currentYPosition)), ForceMode2D.Impulse);
        }

        if (currentYPosition <= bottomBoundary)
        {
            this.body2d.position = new Vector2(this.body2d.position.x, bottomBoundary);
        }
    }

    public void Disable() {
        // High drag lets a disabled ship coast to a stop, since the input impulses are skipped.
        // Enable restores the low drag of 0.3.
        this.body2d.drag = 10f;
        disabled = true;
    }

    public void Enable() {
        this.body2d.drag = 0.3f;
        disabled = false;
    }

    public bool IsDisabled()
    {
        return disabled;
    }

    public float GetDisabledDelay()
    {
        return this.disabledDelay;
    }

    public void ShowBubble()
    {
        // Each call starts its own hide timer, so calling it again while the bubble is shown still
        // hides it three seconds after the first call.
        bubble.enabled = true;

        StartCoroutine(HideBubble());
    }

    private IEnumerator HideBubble()
    {
        yield return new WaitForSeconds(3f);

        bubble.enabled = false;
    }
}
