/*
 * Every 30 frames, retires this object once the player is far enough past it, either by destroying
 * it or by deactivating it.
 */
using UnityEngine;

public class PlatformRobotDistanceDestroyer : MonoBehaviour
{
    public bool shouldDestroy;
    private GameObject player;
    byte updateCount;
    public int xDistance = 10000;

    void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {
        // Pre-increment, so the check runs on every 30th frame. The distance is signed: only
        // objects behind the player by more than xDistance (default 10000) are retired, and
        // objects ahead are left alone.
        if (++updateCount > 29 && player && player.activeInHierarchy)
        {
            updateCount = 0;

            float distance = player.transform.position.x - this.transform.position.x;
            if (distance > xDistance)
            {
                if (shouldDestroy)
                    Destroy(gameObject);
                else
                    gameObject.SetActive(false);
            }
        }
    }
}
