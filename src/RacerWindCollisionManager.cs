/*
 * On touching the Player-tagged object, starts wind on its RacerPowerupManager and calls Die on
 * this object's DeathScript. Touching an opponent spaceship clone also calls Die.
 */
using UnityEngine;

public class RacerWindCollisionManager : MonoBehaviour
{
    private RacerPowerupManager player;

    void Awake()
    {
        // find the player
        GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
        // If no player exists at Awake, player collisions are ignored.
        if (playerObject)
        {


            player = playerObject.GetComponent<RacerPowerupManager>();
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Player" && player)
        {

            player.StartWind();


            GetComponent<DeathScript>().Die();
        }

        if (coll.gameObject.name == "RacerSpaceshipOpponent(Clone)")
        {
            GetComponent<DeathScript>().Die();
        }

    }
}
