/*
 * Each frame, while the ship has no immunity and its bubble sprite is hidden, this checks a box
 * around the ship against the "Radiation" layer. A hit disables the player, plays a random
 * explosion clip and the large explosion, re-enables movement, reports BigObjectBeatPlayer and
 * grants two seconds of immunity through a coroutine. Physical contact with one of three spawned
 * objects, matched by name, plays the small explosion, disables the player and reports
 * LittleObjectBeatPlayer. Awake must cache the event controller and audio source before either
 * path runs.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class RacerShipCollisionController : MonoBehaviour
{
    private RacerShipMovement thrusters;
    private Rigidbody2D body2d;
    public ParticleSystem explosions;
    public ParticleSystem miniExplosions;
    public AudioClip[] explosionClips;
    public SpriteRenderer bubble;

    private IEventController eventController;
    private AudioSource audioSource;
    private bool immuneToRadiation = false;

    void Awake ()
    {
        // FindGameObjectWithTag returns null when no object carries the tag, so Awake throws
        // unless the scene has one tagged "EventController".
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent<IEventController>();
        thrusters = GetComponent<RacerShipMovement>();
        audioSource = GetComponent < AudioSource >();
    }

    void ShowSelfDamage(GameObject collider)
    {
        explosions.GetComponent<ParticleSystem>().Play();
    }

    void Update()
    {
        // A visible bubble skips the check the same way that immunity does.
        if (!immuneToRadiation && !bubble.enabled) {
            // The box runs from 100 above to 200 below the ship and is 200 wide: a ship at (0, 0)
            // tests corners (-100, 100) and (100, -200).
            Vector3 groundDetector1 = new Vector3(transform.position.x - 100f, transform.position.y + 100f, transform.position.z);
            Vector3 groundDetector2 = new Vector3(transform.position.x + 100, transform.position.y - 200, transform.position.z);

            Collider2D willCrash = Physics2D.OverlapArea(groundDetector1, groundDetector2, 1 << LayerMask.NameToLayer("Radiation"));

            if (willCrash)
            {
                GetComponent<PlayerDisabler>().Disable();
                // The integer overload of Random.Range excludes its maximum, so any index from 0
                // to Length - 1 can be picked.
                audioSource.PlayOneShot(explosionClips[Random.Range(0, explosionClips.Length)]);
                explosions.GetComponent<ParticleSystem>().Play();
                GetComponent<RacerShipMovement>().Enable();
                this.eventController.BigObjectBeatPlayer();

                // The flag is set before the coroutine starts, so later frames skip the check
                // until the coroutine clears it.
                this.immuneToRadiation = true;

                // StartCoroutine cannot run on an inactive object; when it is skipped,
                // immuneToRadiation stays true.
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(MakeUnImmuneToRadiation());
                }
            }
        }
    }

    private IEnumerator MakeUnImmuneToRadiation()
    {
        yield return new WaitForSeconds(2f);

        this.immuneToRadiation = false;
    }

    void OnCollisionEnter2D (Collision2D col) {
        // Unity names instantiated copies with a "(Clone)" suffix, so only spawned instances whose
        // names are unchanged match these branches.
        if(col.gameObject.name == "RacerAsteroid(Clone)") {
            miniExplosions.GetComponent<ParticleSystem>().Play();
            GetComponent<PlayerDisabler>().Disable();
            audioSource.PlayOneShot(explosionClips[Random.Range(0, explosionClips.Length)]);
            this.eventController.LittleObjectBeatPlayer();
        } else if(col.gameObject.name == "RacerTrackerAsteroid(Clone)") {
            miniExplosions.GetComponent<ParticleSystem>().Play();
            GetComponent<PlayerDisabler>().Disable();
            audioSource.PlayOneShot(explosionClips[Random.Range(0, explosionClips.Length)]);
            this.eventController.LittleObjectBeatPlayer();
        } else if(col.gameObject.name == "RacerSpaceshipOpponent(Clone)") {
            miniExplosions.GetComponent<ParticleSystem>().Play();
            GetComponent<PlayerDisabler>().Disable();
            audioSource.PlayOneShot(explosionClips[Random.Range(0, explosionClips.Length)]);
            this.eventController.LittleObjectBeatPlayer();
        }
    }
}
