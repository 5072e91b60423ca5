/*
 * Keeps the asteroid trailing the player at a target distance by matching the player's horizontal
 * velocity, adding or subtracting 200 whenever the gap leaves a ±100 band around that target.
 * SetTargetDistancePercent rescales the target. RunOverPlayer switches to a fixed fast roll with
 * heavy gravity and enables the collision manager, which Start disables.
 */
using UnityEngine;
public class PlatformRollingAsteroidMovement : MonoBehaviour
{
    private Rigidbody2D body;
    private GameObject player;
    private Rigidbody2D player_body;
    private SpriteRenderer renderer;

    [HideInInspector]
    public bool isRollingOverPlayer = false;

    /// <summary>
    /// Default gap; SetTargetDistancePercent replaces it with a value from 1500 (0%) to 3000
    /// (100%).
    /// </summary>
    private float target_distance = 2900;

    PlatformRollingAsteroidCollisionManager collision_manager;

    void Awake()
    {
        this.renderer = GetComponent<SpriteRenderer>();
        this.body = GetComponent<Rigidbody2D>();
        this.player = GameObject.FindGameObjectWithTag("Player");
        this.player_body = player.GetComponent<Rigidbody2D>();
        this.collision_manager = GetComponent<PlatformRollingAsteroidCollisionManager>();
    }

    void Start()
    {
        this.collision_manager.enabled = false;
    }

    void Update()
    {
        if (!this.isRollingOverPlayer)
        {
            // Catch up / back off movement
            var distance = Vector2.Distance(player.transform.position, this.transform.position);
            // With target 2900: above 3000 speeds up, below 2800 backs off, 2800–3000 matches the
            // player exactly.
            if (distance > this.target_distance + 100)
            {
                // Catch up with Player
                body.velocity = new Vector2(player_body.velocity.x + 200, body.velocity.y);
            } else if (distance < this.target_distance - 100)
            {
                // Back off 
                body.velocity = new Vector2(player_body.velocity.x - 200, body.velocity.y);
            } else if (distance < 100)
            {
                // Col with Player
                body.velocity = new Vector2(0, body.velocity.y);
            } else
            {
                body.velocity = new Vector2(player_body.velocity.x, body.velocity.y);
                renderer.color = Color.white;
            }
        } else
        {
            // Rolling over player
            body.velocity = new Vector2(3000, body.velocity.y);
        }
    }

    public void SetTargetDistancePercent(float percent)
    {
        // Example: 50 percent gives 1500 * 0.5 + 1500 = 2250.
        this.target_distance = (1500.0f * (percent / 100)) + 1500;
    }

    public void RunOverPlayer()
    {
        // Update then applies only the fixed 3000 x velocity.
        this.isRollingOverPlayer = true;
        this.body.gravityScale = 500;
        this.collision_manager.enabled = true;
    }
}
