/*
 * Steers a body sideways toward a target, by default the Player-tagged object, by adding
 * horizontal impulses each frame. Each instance draws its own random impulse strength and speed
 * limit.
 */
using UnityEngine;

/// <summary>
/// Tracking asteroid
/// </summary>




public class RacerTrackerAsteroidMovement : MonoBehaviour
{

    public Transform itemToTrack;

    private Rigidbody2D body;

    private float reactionSpeed;
    private float reactionMax;



    void Awake()
    {

        reactionSpeed = Random.value * 150;
        // reactionMax raises both speed limits in Update; with a value of 100, pushes stop at -500
        // leftward and 400 rightward.
        reactionMax = Random.value * 500;



        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (!itemToTrack && player)
        {
            itemToTrack = player.transform;
        }

        body = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {


        if (itemToTrack)
        {
            Vector3 trackPosition = itemToTrack.position;
            // A target within 50 units on either side gets no push, and vertical velocity is never
            // changed.
            if (trackPosition.x < transform.position.x - 50)
            {

                Vector2 velocityPost = body.velocity;
                if (velocityPost.x > -400 - reactionMax)
                {
                    body.AddForce(new Vector2(-reactionSpeed, 0), ForceMode2D.Impulse);
                }



            }
            else
            if (itemToTrack.position.x > transform.position.x + 50)
            {
                if (body.velocity.x < 300 + reactionMax)
                {
                    body.AddForce(new Vector2(reactionSpeed, 0), ForceMode2D.Impulse);
                }
            }
        }

    }





}
