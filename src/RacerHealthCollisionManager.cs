/*
 * A health pickup: when the Player-tagged object hits it, it calls Die on its DeathScript and adds
 * 25 health through RacerEventController.AddHealth; a hit from an opponent ship clone removes it
 * without healing anyone.
 */
using UnityEngine;

public class RacerHealthCollisionManager : MonoBehaviour
{
    private RacerEventController eventController;

    private void Awake()
    {
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(RacerEventController)) as RacerEventController;
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Player")
        {
            GetComponent<DeathScript>().Die();
            eventController.AddHealth(25.0f);
        }
        else if(coll.gameObject.name == "RacerSpaceshipOpponent(Clone)")
        {
            GetComponent<DeathScript>().Die();
        }
    }
}
