/*
 * Spawns the next platform block just right of this one, at most once per activation, after any
 * Player-layer collider lies within 10000 units horizontally. Start caches the pool from the
 * EventController-tagged object. OnEnable schedules a reset of didSpawn, spawnedObject and
 * updateCount for the end of that frame, so a reused block can spawn again. Update starts checking
 * only after more than eight frames. SpawnNewObject sets didSpawn, then picks AA or AB when
 * endHeight is "A" and BB or BA otherwise, each half the time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlatformSpawnNextBlock : MonoBehaviour {
    
    PlatformEventController eventController;
    PlatformObjectPool platformObjectPool;

    public SpriteRenderer face;

    bool didSpawn = false;
    public string startHeight = "A";
    public string endHeight = "A";

    public GameObject spawnedObject;

    /// <summary>
    /// Counts Update frames since the reset, only while nothing has spawned. A byte wraps at 256,
    /// so long waits pause checks for eight frames.
    /// </summary>
    byte updateCount = 0;

    // Use this for initialization
    void Start() {
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(PlatformEventController)) as PlatformEventController;
        platformObjectPool = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(PlatformObjectPool)) as PlatformObjectPool;
    }
    
    void OnEnable() {
        StartCoroutine(OnEnableAction());
    }


    IEnumerator OnEnableAction()
    {
        yield return new WaitForEndOfFrame();
        didSpawn = false;
        spawnedObject = null;
        updateCount = 0;
  
    }

    // Update is called once per frame
    void Update () {
        if (!didSpawn)
        {
            // Pre-increment: the area check first runs on the ninth Update after a reset.
            if(++updateCount > 8)
            {
                // Corners span 10000 left and right of this block, but the y range of ±10000 is in
                // world coordinates, not relative to the block.
                var screenBounds = new Vector3(
                    this.transform.position.x - 10000,
                    -10000,
                    -10000
                );

                var player_screen_bounds = new Vector3(
                    this.transform.position.x + 10000,
                    10000,
                    10000
                );

                Debug.DrawLine(screenBounds, player_screen_bounds, Color.green);
                var collider = Physics2D.OverlapArea(screenBounds, player_screen_bounds, 1 << LayerMask.NameToLayer("Player"));
                if (collider)
                {
                    SpawnNewObject();
                }
            }
        }
    }

    private void SpawnNewObject()
    {
        didSpawn = true;
        // Offset is the collider's width minus 10, measured from the transform position. Example:
        // width 2000 at x=500 places the new block at 2490.
        var x_start_offset = GetComponent<PolygonCollider2D>().bounds.size.x - 10;
        var position = new Vector3(transform.position.x + x_start_offset, transform.position.y, transform.position.z);

        // Any endHeight other than exactly "A" takes the B branch.
        if (endHeight == "A")
        {
            if(Random.value >= 0.5)
            {
                // AA
                spawnedObject = platformObjectPool.SpawnBlockAAWithPosition(position);
            }
            else
            {
                // AB
                spawnedObject = platformObjectPool.SpawnBlockABWithPosition(position);
            }
        }
        else
        {
            if(Random.value >= 0.5)
            {
                // BB
                spawnedObject = platformObjectPool.SpawnBlockBBWithPosition(position);
            }
            else
            {
                // BA
                spawnedObject = platformObjectPool.SpawnBlockBAWithPosition(position);
            }
        }        
    }
}
