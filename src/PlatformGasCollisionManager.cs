/*
 * Gives a gas pickup its effect. Touching the robot adds 1.4 energy and a weight-1 credit reward
 * before Die is called, while contact with the rolling asteroid only calls QuietDeath.
 */
using UnityEngine;

public class PlatformGasCollisionManager : MonoBehaviour
{
    private PlatformEventController eventController;

    void Awake()
    {
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(PlatformEventController)) as PlatformEventController;
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Player")
        {
            eventController.AddEnergy(1.4f);
            eventController.EarnCreditsFromObject(this.gameObject, 1);
            GetComponent<DeathScript>().Die();
        }

        if (coll.gameObject.tag == "RollingAsteroid")
        {
            GetComponent<DeathScript>().QuietDeath();
        }
    }
}
