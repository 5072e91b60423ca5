/*
 * Ends a bomb on contact. Touching a player reports the hit to the event controller found by tag
 * and kills the bomb, while touching a rolling asteroid removes it quietly.
 */
using UnityEngine;

public class PlatformBombCollisionManager : MonoBehaviour {
    private PlatformEventController eventController;

    private void Awake() {
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(PlatformEventController)) as PlatformEventController;
    }

    private void OnCollisionEnter2D(Collision2D coll) {
        if (coll.gameObject.tag == "Player") {
            eventController.LittleObjectBeatPlayer();
            GetComponent<DeathScript>().Die();
        }

        if (coll.gameObject.tag == "RollingAsteroid") {
            GetComponent<DeathScript>().QuietDeath();
        }
    }
}
