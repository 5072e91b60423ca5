/*
 * Steers an AI opponent sideways with horizontal impulses. Every seventh frame it scans a tall box
 * ahead for obstacles; while one is there it pushes toward a chosen side up to a speed cap, and
 * once clear it nudges sideways speed back toward about 20 and rerolls the side.
 */
using UnityEngine;

public class RacerSpaceshipOpponentMovement : MonoBehaviour
{
    private Rigidbody2D body;

    /// <summary>
    /// Both are drawn once per ship in Awake, so each opponent reacts differently.
    /// </summary>
    float reactionSpeed;
    float reactionMax;


    int direction = 1;

    byte updateCount;





    public RacerSpaceshipOpponentMovement()
    {

    }

    void Awake()
    {
        reactionSpeed = Random.value * 500;
        reactionMax = Random.value * 500;

        body = GetComponent<Rigidbody2D>();
    }


    void Update()
    {
        // The post-increment makes the check pass when the counter reaches 6, then resets it.
        if (updateCount++ > 5)
        {
            updateCount = 0;
            Vector2 corner1 = new Vector2(transform.position.x - 100, transform.position.y + 100);
            // The box is 200 units wide and spans 100 to 3000 units above the ship.
            Vector2 corner2 = new Vector2(transform.position.x + 100, transform.position.y + 3000);
            Collider2D c = Physics2D.OverlapArea(corner1, corner2, 1 << LayerMask.NameToLayer("Obsticles"));

            //has objects in front so turn away and left or right
            if (c)
            {
                if (direction == -1)
                {
                    // Pushes stop past the cap, e.g. reactionMax 200 stops at -300.
                    if (body.velocity.x > -100 - reactionMax)
                    {
                        body.AddForce(new Vector2(0 - reactionSpeed, 0), ForceMode2D.Impulse);
                    }
                }

                if (direction == 1)
                {
                    if (body.velocity.x < 100 + reactionMax)
                    {
                        body.AddForce(new Vector2(reactionSpeed, 0), ForceMode2D.Impulse);
                    }
                }
            }
            else
            {
                //normalise after getting out of obsticles state
                if (body.velocity.x < 0 + 20)
                {
                    body.AddForce(new Vector2(reactionSpeed, 0), ForceMode2D.Impulse);
                }

                if (body.velocity.x > 0 + 20)
                {
                    body.AddForce(new Vector2(0 - reactionSpeed, 0), ForceMode2D.Impulse);
                }

                // The side only changes while clear, so one side is held through an obstacle.
                direction = Random.value < .5 ? -1 : 1;

            }
        }
    }
}
