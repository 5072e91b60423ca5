/*
 * Plays the crash of a falling object into the planet and reports its outcome. The first collision
 * with an object tagged Planet disables its colliders, fixes its velocity and starts a one-second
 * coroutine that shrinks it; mathsteroids are also moved toward a named target point. When the
 * shrink ends, the death script's explosion is swapped for the crash effect, the object dies
 * quietly, and the event controller is told what happened according to the object's clone name.
 * Enabling the object again restores its colliders, scale, drag and explosion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DefenderAsteroidCrashIntoPlanet : MonoBehaviour {
    public float endDrag = 0.1f;
    public Vector3 originalScale = new Vector3 (180.0f, 180.0f, 1.0f);
    public Vector3 endScale = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector2 endVelocity = new Vector2(0.0f,-500.0f);
    public ParticleSystem crashsystem;
    /// <summary>
    /// Guards OnCollisionEnter2D so a crash starts only once; it is reset only when the object is
    /// enabled again.
    /// </summary>
    private bool isCrashing = false;
    private CircleCollider2D circleCollider;
    private PolygonCollider2D polygonCollider;
    private Rigidbody2D body;
    private DeathScript deathScript;
    private DefenderEventController eventController;
    private ParticleSystem originalsystem;
    

    void Awake() {

        circleCollider = GetComponent<CircleCollider2D>();
        polygonCollider = GetComponent<PolygonCollider2D>();
        body = GetComponent<Rigidbody2D>();
        deathScript = GetComponent<DeathScript>();
        // Saved so that OnEnableAction can undo the swap to crashsystem made at the end of a
        // crash.
        originalsystem = GetComponent<DeathScript>().explosion;
    }

    void Start() {
        // The tagged object must exist; if it has no DefenderEventController, the as cast leaves
        // eventController null.
        GameObject eventControllerObject = GameObject.FindGameObjectWithTag("EventController");
        eventController = eventControllerObject.GetComponent(typeof(DefenderEventController)) as DefenderEventController;
    }
    
    void OnEnable() {
        StartCoroutine(OnEnableAction());
    }

    IEnumerator OnEnableAction() {
        // The reset runs at the end of the frame in which the object is enabled, not immediately.
        yield return new WaitForEndOfFrame();
        if(circleCollider!=null)
            circleCollider.enabled = true;
        if(polygonCollider!=null)
            polygonCollider.enabled=true;
        isCrashing = false;
        transform.localScale = originalScale;
        body.drag = 0.0f;
        deathScript.explosion=originalsystem;
    }

    void OnCollisionEnter2D(Collision2D coll) {
        // Colliders are switched off first so the shrinking object makes no further contacts.
        if(isCrashing == false && coll.gameObject.tag == "Planet") {
            if(circleCollider!=null)
                circleCollider.enabled = false;
            if(polygonCollider!=null)
                polygonCollider.enabled=false;
            body.velocity = endVelocity;
            isCrashing = true;
            // Only these clone names also glide to the target point; every other object shrinks in
            // place.
            if(gameObject.name.Equals("DefenderMathsteroid(Clone)")  || gameObject.name.Equals("DefenderMathsteroidLowQual(Clone)") ){
                StartCoroutine(LerpScaleAndPosition(1.0f));
            }else{
                StartCoroutine(LerpScale(1.0f));
            }
        }
    }

    /// <summary>
    /// time counts down from the given duration, so time/originalTime runs from 1 to 0 and the
    /// scale moves from its starting value to endScale. With the defaults, after 0.25 of 1.0
    /// seconds the scale is 0.75 of the start, so 180 becomes 135. The last step may push time
    /// below zero, which Lerp clamps so the scale lands exactly on endScale.
    /// </summary>
    IEnumerator LerpScale(float time) {
        int targetScale = 0;
        float originalTime = time;
        Vector3 originalScale = gameObject.transform.localScale;
        while(time > 0.0f) {
            time -= Time.deltaTime;
            gameObject.transform.localScale = Vector3.Lerp(endScale, originalScale, (time / originalTime));
            yield return new WaitForSeconds(0.01f);
        }
        // The crash effect replaces the normal explosion before QuietDeath runs.
        deathScript.explosion = crashsystem;
        deathScript.QuietDeath();

        // The report depends on the clone name: small asteroids, mathsteroids and spaceships each
        // make a different controller call, and any other name reports nothing.
        if(gameObject.name == "DefenderAsteroid(Clone)" || gameObject.name == "DefenderAsteroidLowQual(Clone)") {
            if(eventController != null) {
                eventController.LittleObjectBeatPlayer();
            }
        }

        if (gameObject.name == "DefenderMathsteroid(Clone)" || gameObject.name == "DefenderMathsteroidLowQual(Clone)") {
            eventController.BigObjectBeatPlayer();
        }

        if(gameObject.name == "DefenderSpaceship(Clone)" || gameObject.name == "DefenderSpaceshipLowQual(Clone)") {
            eventController.EarnCreditsFromObject(gameObject, 1);
        }

    }

    IEnumerator LerpScaleAndPosition(float time) {
        int targetScale = 0;
        float originalTime = time;
        Vector3 originalScale = gameObject.transform.localScale;
        Vector3 currentPosition = gameObject.transform.position;
        // The target is looked up by name once per crash and its position is captured at the
        // start, so moving it later does not change this crash.
        Vector3 targetPosition = GameObject.Find("masterAsteriodTargetPosition").transform.position;
        while(time > 0.0f) {
            time -= Time.deltaTime;
            gameObject.transform.localScale = Vector3.Lerp(endScale, originalScale, (time / originalTime));
            // Position uses the same 1-to-0 fraction as scale, so the object reaches the target
            // exactly as it finishes shrinking.
            gameObject.transform.position = Vector3.Lerp(targetPosition, currentPosition, (time / originalTime));
            yield return new WaitForSeconds(0.01f);
        }
        deathScript.explosion = crashsystem;
        deathScript.QuietDeath();

        if(gameObject.name == "DefenderAsteroid(Clone)" || gameObject.name == "DefenderAsteroidLowQual(Clone)") {
            if(eventController != null) {
                eventController.LittleObjectBeatPlayer();
            }
        }
        if (gameObject.name == "DefenderMathsteroid(Clone)" || gameObject.name == "DefenderMathsteroidLowQual(Clone)") {
            eventController.BigObjectBeatPlayer();
        }
        if(gameObject.name == "DefenderSpaceship(Clone)" || gameObject.name == "DefenderSpaceshipLowQual(Clone)") {
            eventController.EarnCreditsFromObject(gameObject, 1);
        }
    }
}
