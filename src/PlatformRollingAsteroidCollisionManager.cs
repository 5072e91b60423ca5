/*
 * Ends the game when the rolling asteroid touches or rolls over the player. A direct collision
 * with a Player-tagged object triggers it at once. Every frame, a ray test combined with the
 * movement component's isRollingOverPlayer flag catches the roll-over case. Both paths call
 * GameOver on the event controller and then Die on the player.
 */
using UnityEngine;

public class PlatformRollingAsteroidCollisionManager : MonoBehaviour
{
    private PlatformEventController eventController;
    private DeathScript playerDeathScript;
    private PlatformRollingAsteroidMovement platformRollingAsteroidMovement;

    void Awake()
    {
        platformRollingAsteroidMovement = GetComponent<PlatformRollingAsteroidMovement>();

        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(PlatformEventController)) as PlatformEventController;
        playerDeathScript = GameObject.FindGameObjectWithTag("Player").GetComponent<DeathScript>();
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            eventController.GameOver();
            playerDeathScript.Die();
        }
    }

    void Update()
    {
        Vector2 rayCastStart = new Vector2(this.transform.position.x, this.transform.position.y - 5000);

        // The ray starts 5000 below the asteroid and runs 20000 up and to the left along (-0.34,
        // 0.94), hitting only the Player layer.
        RaycastHit2D hit = Physics2D.Raycast(rayCastStart, new Vector2(-.34f, .94f).normalized, 20000, (1 << LayerMask.NameToLayer("Player")));

        if (hit.collider != null && platformRollingAsteroidMovement.isRollingOverPlayer)
        {
                eventController.GameOver();
                playerDeathScript.Die();
        }
    }
}
