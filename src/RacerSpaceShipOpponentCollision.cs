/*
 * Drives an opponent ship from radiation checks and collisions. Each time it is enabled it rolls
 * an 80% chance to be able to raise a shield, and it hides its bubble. Every seventh frame it
 * looks far upward for radiation to raise the shield. Then, if the bubble is still hidden, it
 * checks a short box around itself and calls DeathScript.Die on a hit. A raised shield stays up
 * while radiation remains ahead and drops only after a later check finds none.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class RacerSpaceShipOpponentCollision : MonoBehaviour
{
    public SpriteRenderer bubble;

    public bool willSpawnShield = true;

    private byte updateCount = 0;

    private void OnEnable()
    {
        StartCoroutine(OnEnableAction());
    }

    void Update()
    {
        updateCount++;

        // The counter goes 1 through 7, so both checks run on every seventh Update and the counter
        // restarts at 0.
        if (updateCount > 6)
        {
            updateCount = 0;
            if (this.willSpawnShield && !bubble.enabled)
            {
                Vector3 groundShieldDetector1 = new Vector3(transform.position.x - 100f, transform.position.y + 100f, transform.position.z);
                // The shield box reaches 3000 above the ship but only 100 above it at the other
                // corner, so it detects radiation ahead rather than beside the ship.
                Vector3 groundShieldDetector2 = new Vector3(transform.position.x + 100, transform.position.y + 3000, transform.position.z);
                Collider2D willShieldUp = Physics2D.OverlapArea(groundShieldDetector1, groundShieldDetector2, 1 << LayerMask.NameToLayer("Radiation"));

                if (willShieldUp)
                {
                    bubble.enabled = true;
                    StartCoroutine(RemoveShield());
                }
            }

            // This runs after the shield check in the same pass, so a shield raised just above
            // skips the crash test at once.
            if (!bubble.enabled) {
                Vector3 groundDetector1 = new Vector3(transform.position.x - 100f, transform.position.y + 100f, transform.position.z);
                Vector3 groundDetector2 = new Vector3(transform.position.x + 100, transform.position.y - 150, transform.position.z);
                Collider2D willCrash = Physics2D.OverlapArea(groundDetector1, groundDetector2, 1 << LayerMask.NameToLayer("Radiation"));

                if (willCrash)
                {
                    GetComponent<DeathScript>().Die();
                }
            }
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.name == "RacerAsteroid(Clone)")
        {
            GetComponent<DeathScript>().Die();
        }

        if (col.gameObject.name == "RacerTrackerAsteroid(Clone)")
        {
            GetComponent<DeathScript>().Die();
        }
        
        // A collision with an object of the same name, such as another clone of this opponent,
        // also kills this ship.
        if (col.gameObject.name == this.gameObject.name)
        {
            GetComponent<DeathScript>().Die();
        }
    }

    private IEnumerator OnEnableAction()
    {
        // Waiting until the end of the frame lets the shield roll and bubble reset happen after
        // that frame has already run.
        yield return new WaitForEndOfFrame();

        this.willSpawnShield = Random.value < 0.8f;
        this.bubble.enabled = false;
    }

    private IEnumerator RemoveShield()
    {
        // Random.value lies in [0, 1], so the wait is between 1.5 and 3.5 seconds. While radiation
        // is still ahead, the coroutine restarts itself with a new wait.
        yield return new WaitForSeconds((Random.value * 2f) + 1.5f);

        Vector3 groundDetector1 = new Vector3(transform.position.x - 100f, transform.position.y + 100f, transform.position.z);
        Vector3 groundDetector2 = new Vector3(transform.position.x + 100, transform.position.y + 3000, transform.position.z);

        Collider2D willCrash = Physics2D.OverlapArea(groundDetector1, groundDetector2, 1 << LayerMask.NameToLayer("Radiation"));
        if (willCrash)
        {
            StartCoroutine(RemoveShield());
        }
        else
        {
            bubble.enabled = false;
        }
    }
}
