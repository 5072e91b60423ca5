/*
 * Spawns falling enemy obstacles, tracking asteroids, health and wind pickups, and spaceships
 * around this object's position, and gives each one a Rigidbody2D velocity. After enabling, it
 * waits for the end of the frame and then starts three endless coroutines: one picks an enemy
 * pattern every delay seconds, one rolls for pickups, and one sends spaceships. Each spawn goes
 * through a helper that reuses the first inactive object in that type's pool, or else instantiates
 * the prefab and adds it, so the pools only grow. SetFactor scales enemy speed and spawn rate and
 * relies on Start having run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  Spawns the laser enemies in the racer game
/// </summary>


public class RacerSpawner : MonoBehaviour
{

    public GameObject prefab;
    public GameObject healthPrefab;
    public GameObject trackerPrefab;
    public GameObject spaceshipPrefab;
    public GameObject windPrefab;

    private Vector2 originalPosition;
    private float originalDelay;

    [HideInInspector] public List<GameObject> objectPool = new List<GameObject>();
    [HideInInspector] public List<GameObject> healthObjectPool = new List<GameObject>();
    [HideInInspector] public List<GameObject> trackerObjectPool = new List<GameObject>();
    [HideInInspector] public List<GameObject> spaceshipObjectPool = new List<GameObject>();
    [HideInInspector] public List<GameObject> windObjectPool = new List<GameObject>();

    /// <summary>
    /// Seconds between enemy patterns. Start copies this value to originalDelay, and SetFactor
    /// rescales it.
    /// </summary>
    private float delay = 4.0f;

    private bool active = true;

    /// <summary>
    /// Horizontal spread of spawns. Pattern offsets are fractions of this width, so -0.5 to 0.5
    /// covers 1536 units on either side of the spawner.
    /// </summary>
    private float spawnWidth = 3072.0f;

    private float spawnSpeedFactor = 1.0f;
    /// <summary>
    /// Scales every enemy pattern speed together with spawnSpeedFactor; at factor 1 a base speed of
    /// 500 becomes 350.
    /// </summary>
    private float speedWeight = 0.7f;


    // Remember original position so can reinstate it
    void Awake()
    {
        originalPosition.x = transform.position.x;
        originalPosition.y = transform.position.y;


        originalPosition.x = transform.position.x;
        originalPosition.y = transform.position.y;
    }


    void Start()
    {

        // SetFactor divides this value, so calling SetFactor before Start leaves originalDelay at
        // 0 and sets delay to 0.
        originalDelay = delay;
    }

    // wait until end of frame for camera settings to be updated
    private void OnEnable()
    {
        StartCoroutine(OnEnableAction());
    }

    private IEnumerator OnEnableAction()
    {
        yield return new WaitForEndOfFrame();

        // Deactivating the GameObject stops these coroutines, so each activation starts one fresh
        // set.
        StartCoroutine(EnemyGenerator());
        StartCoroutine(PowerupGenerator());
        StartCoroutine(ShipGenerator());
    }

    IEnumerator PowerupGenerator()
    {
        while (true)
        {
            // Waits 0 to 5 seconds, then makes two independent rolls, so a tick can give a health
            // pickup, a wind pickup, both or neither, each with a 10% chance.
            yield return new WaitForSeconds(Random.value * 5);

            if (Random.value < 0.1f)
            {

                // Pickups fall at 300 units per second, and SetFactor does not scale them.
                SpawnHealthWithVelocityAndPosition(new Vector2(0, -300), new Vector3((Random.value - 0.5f) * spawnWidth + transform.position.x, transform.position.y, transform.position.z));

            }

            if (Random.value < 0.1f)
            {


                SpawnWindWithVelocityAndPosition(new Vector2(0, -300), new Vector3((Random.value - 0.5f) * spawnWidth + transform.position.x, transform.position.y, transform.position.z));

            }

        }

    }

    IEnumerator ShipGenerator()
    {
        while (true)
        {
            // Adds spaceships every 0 to 5 seconds, on top of the ones EnemyGenerator picks in
            // case 5.
            yield return new WaitForSeconds(Random.value * 5);
            SpawnSpaceship();

        }
    }


    IEnumerator EnemyGenerator()
    {

        // Randomly choose object type to spawn


        if (active)
        {
            // Random.value is inclusive of 1.0, so this almost always gives 0 to 6; it gives 7,
            // the default case, only when the value is exactly 1.
            switch ((int)(Random.value * 7))
            {
                case 0:
                    SpawnMiddleHole();
                    break;
                case 1:
                    SpawnSmallFast();
                    break;
                case 2:
                    SpawnInward();
                    break;
                case 3:
                    SpawnSlash();
                    break;
                case 4:
                    SpawnPurple();
                    break;
                case 5:
                    SpawnSpaceship();
                    break;
                case 6:
                    Spawn3AndAPurple();
                    break;
                default:
                    SpawnHoles();
                    break;
            }
        }



        // This runs even when active is false. The restart below then uses any delay that
        // SetFactor has changed.
        yield return new WaitForSeconds(delay);
        StartCoroutine(EnemyGenerator());
    }



    void SpawnMiddleHole()
    {

        // Six obstacles at 0.2 to 0.4 of the width on either side leave a middle gap of about 1229
        // units (0.2 × 3072 = 614 each way). Each one is dropped up to 200 units below the
        // spawner.
        float[] x = new float[] { -0.4f, -0.3f, -0.2f, 0.2f, 0.3f, 0.4f };
        foreach (float rx in x)
        {

            Vector3 spawnPosition = new Vector3(spawnWidth * rx + transform.position.x, transform.position.y - Random.value * 200, transform.position.z);
            Vector3 velocity = new Vector3(0, -500 * spawnSpeedFactor * speedWeight);
            SpawnWithVelocityAndPosition(velocity, spawnPosition);
        }

    }


    void SpawnHoles()
    {

        // A random sign mirrors the whole pattern to the left or right.
        float sign = Random.value - 0.5f < 0 ? -1 : 1;
        float[] x = new float[] { -0.5f, -0.4f, -0.05f, 0.5f, 0.4f, 0.5f };
        foreach (float rx in x)
        {

            Vector3 spawnPosition = new Vector3(spawnWidth * rx * sign + transform.position.x, transform.position.y - Random.value * 200, transform.position.z);
            // -400 × 0.7 = -280 units per second at factor 1.
            Vector3 velocity = new Vector3(0, -400 * spawnSpeedFactor * speedWeight);

            SpawnWithVelocityAndPosition(velocity, spawnPosition);
        }

    }

    void SpawnSmallFast()
    {

        // Three independent x positions anywhere across the width, which may overlap.
        float[] x = new float[] { spawnWidth * Random.Range(-0.5f, 0.5f), spawnWidth * Random.Range(-0.5f, 0.5f), spawnWidth * Random.Range(-0.5f, 0.5f) };
        foreach (float rx in x)
        {

            Vector3 spawnPosition = new Vector3(rx + transform.position.x, transform.position.y + Random.Range(0, 500), transform.position.z);
            // The fastest pattern: -1200 × 0.7 = -840 units per second at factor 1.
            Vector3 velocity = new Vector3(0, -1200 * spawnSpeedFactor * speedWeight);
            SpawnWithVelocityAndPosition(velocity, spawnPosition);
        }

    }

    void SpawnSlash()
    {

        // left or right
        float sign = Random.value - 0.5f < 0 ? -1.0f : 1.0f;
        // the velocity will be the same for each item
        Vector3 velocity = new Vector3(0, -700 * spawnSpeedFactor * speedWeight);

        // Steps i from -0.9 by 0.1, giving about 19 positions; float accumulation makes the final
        // steps inexact.
        for (float i = -0.9f; i < 1; i = i + 0.1f)
        {
            // Each position is kept with an 80% chance, which leaves random gaps in the line.
            if (Random.value < 0.8f)
            {
                // x and height both grow with i, which forms a diagonal. At i = -0.9 with sign 1,
                // the obstacle is 2765 units left of and 1350 units below the spawner; at 0.9 it
                // is mirrored above and to the right.
                Vector3 spawnPosition = new Vector3(spawnWidth * i * sign + transform.position.x, transform.position.y + i * 1500 + Random.value * 150, transform.position.z);


                SpawnWithVelocityAndPosition(velocity, spawnPosition);
            }

        }

    }


    void SpawnInward()
    {

        // First row: left obstacles start level with the spawner and right ones 300 units above.
        // Offsets reach 0.9 of the width, beyond the ±0.5 used by the random patterns.
        float[] x = new float[] { -0.9f, -0.7f, -0.5f, -0.3f, 0.3f, 0.5f, 0.7f, 0.9f };
        foreach (float rx in x)
        {

            Vector3 spawnPosition = new Vector3(spawnWidth * rx + transform.position.x, transform.position.y + (rx < 0 ? 0 : 300), transform.position.z);
            // Left obstacles drift right at 350 × 0.7 = 245 units per second and right ones drift
            // left at 140, so both sides close inward while falling at 350.
            Vector3 velocity = new Vector3((rx < 0 ? 350 : -200) * spawnSpeedFactor * speedWeight, -500 * spawnSpeedFactor * speedWeight);



            SpawnWithVelocityAndPosition(velocity, spawnPosition);
        }

        // Second row, staggered between the first row's positions and higher up: 600 units above
        // on the left and 900 on the right.
        x = new float[] { -0.8f, -0.6f, -0.4f, 0.4f, 0.6f, 0.8f };
        foreach (float rx in x)
        {

            Vector3 spawnPosition = new Vector3(spawnWidth * rx + transform.position.x, transform.position.y + (rx < 0 ? 600 : 900), transform.position.z);
            Vector3 velocity = new Vector3((rx < 0 ? 350 : -200) * spawnSpeedFactor * speedWeight, -500 * spawnSpeedFactor * speedWeight);



            SpawnWithVelocityAndPosition(velocity, spawnPosition);
        }



    }

    void SpawnPurple()
    {

        // Same layout as SpawnSmallFast, but with tracker asteroids falling at 420 units per
        // second at factor 1.
        float[] x = new float[] { spawnWidth * Random.Range(-0.5f, 0.5f), spawnWidth * Random.Range(-0.5f, 0.5f), spawnWidth * Random.Range(-0.5f, 0.5f) };
        foreach (float rx in x)
        {

            Vector3 spawnPosition = new Vector3(rx + transform.position.x, transform.position.y + Random.Range(0, 500), transform.position.z);
            Vector3 velocity = new Vector3(0, -600 * spawnSpeedFactor * speedWeight);
            SpawnTrackerWithVelocityAndPosition(velocity, spawnPosition);
        }

    }


    void Spawn3AndAPurple()
    {

        // left or right
        float sign = Random.value - 0.5f < 0 ? -1.0f : 1.0f;


        // Three obstacles bunched on one side at 0.45, 0.4 and 0.35 of the width, alternating
        // between 200 units below and level with the spawner. With sign 1 their offsets are 1382,
        // 1229 and 1075 units.
        Vector3 spawnPosition = new Vector3(spawnWidth * 0.45f * sign + transform.position.x, transform.position.y - 200, transform.position.z);
        Vector3 velocity = new Vector3(0, -500 * spawnSpeedFactor * speedWeight);
        SpawnWithVelocityAndPosition(velocity, spawnPosition);

        spawnPosition = new Vector3(spawnWidth * 0.4f * sign + transform.position.x, transform.position.y, transform.position.z);
        velocity = new Vector3(0, -500 * spawnSpeedFactor * speedWeight);
        SpawnWithVelocityAndPosition(velocity, spawnPosition);

        spawnPosition = new Vector3(spawnWidth * 0.35f * sign + transform.position.x, transform.position.y - 200, transform.position.z);
        velocity = new Vector3(0, -500 * spawnSpeedFactor * speedWeight);
        SpawnWithVelocityAndPosition(velocity, spawnPosition);

        // The tracker starts on the opposite side, mirroring the innermost obstacle.
        spawnPosition = new Vector3(spawnWidth * 0.35f * -sign + transform.position.x, transform.position.y, transform.position.z);
        velocity = new Vector3(0, -500 * spawnSpeedFactor * speedWeight);
        SpawnTrackerWithVelocityAndPosition(velocity, spawnPosition);



    }

    void SpawnSpaceship()
    {
        // A single random x, so the loop runs once.
        float[] x = new float[] { spawnWidth * Random.Range(-0.5f, 0.5f) };
        foreach (float rx in x)
        {
            // Half the time the ship starts above and moves down; otherwise it starts about 4000
            // to 4500 units below and moves up. SetFactor does not scale these speeds.
            if (Random.value < 0.5f)
            {
                Vector3 spawnPosition = new Vector3(rx + transform.position.x, transform.position.y + Random.Range(0, 500), transform.position.z);
                Vector3 velocity = new Vector3(0, Random.Range(-20, -400));
                SpawnSpaceshiprWithVelocityAndPosition(velocity, spawnPosition);

            }
            else
            {
                Vector3 spawnPosition = new Vector3(rx + transform.position.x, transform.position.y - 4500 + Random.Range(0, 500), transform.position.z);
                Vector3 velocity = new Vector3(0, Random.Range(20, 400));
                SpawnSpaceshiprWithVelocityAndPosition(velocity, spawnPosition);
            }
        }

    }


    // http://docs.unity3d.com/ScriptReference/Rigidbody2D-velocity.html
    void SpawnWithVelocityAndPosition(Vector3 newVelocity, Vector3 newPosition)
    {
        // Create an instance of the prefab
        GameObject enemyObject = GetInactiveObject();
        // There is no inactive obstacle in the pool, so a new one is made and kept; the pool never
        // shrinks.
        if (enemyObject == null)
        {

            GameObject enemy = Instantiate(prefab, newPosition, Quaternion.identity) as GameObject;
            objectPool.Add(enemy);

            // Set position and appropriate velocity
            enemy.transform.position = newPosition;
            // The prefab must carry a Rigidbody2D, or GetComponent returns null and this line
            // throws.
            enemy.GetComponent<Rigidbody2D>().velocity = newVelocity;
            // Random spin between -50 and 50 degrees per second.
            enemy.GetComponent<Rigidbody2D>().angularVelocity = Random.value * 100 - 50;
        }
        else
        {
            // A pooled obstacle becomes available again only when something else deactivates it.
            // Here it is moved, reactivated and given a fresh velocity and spin.
            enemyObject.transform.position = newPosition;
            enemyObject.gameObject.SetActive(true);
            enemyObject.gameObject.transform.position = newPosition;
            enemyObject.GetComponent<Rigidbody2D>().velocity = newVelocity;
            enemyObject.GetComponent<Rigidbody2D>().angularVelocity = Random.value * 100 - 50;
        }

    }

    /// <summary>
    /// Same pool-or-instantiate steps as SpawnWithVelocityAndPosition, for the health pool.
    /// </summary>
    void SpawnHealthWithVelocityAndPosition(Vector3 newVelocity, Vector3 newPosition)
    {


        // Create an instance of the prefab
        GameObject healthObject = GetInactiveHealthObject();
        if (healthObject == null)
        {

            GameObject health = Instantiate(healthPrefab, newPosition, Quaternion.identity) as GameObject;
            healthObjectPool.Add(health);

            // Set position and appropriate velocity
            health.transform.position = newPosition;
            health.GetComponent<Rigidbody2D>().velocity = newVelocity;
            health.GetComponent<Rigidbody2D>().angularVelocity = Random.value * 100 - 50;
        }
        else
        {
            healthObject.transform.position = newPosition;
            healthObject.gameObject.SetActive(true);
            healthObject.gameObject.transform.position = newPosition;
            healthObject.GetComponent<Rigidbody2D>().velocity = newVelocity;
            healthObject.GetComponent<Rigidbody2D>().angularVelocity = Random.value * 100 - 50;
        }

    }


    /// <summary>
    /// Same steps, for the tracker pool.
    /// </summary>
    void SpawnTrackerWithVelocityAndPosition(Vector3 newVelocity, Vector3 newPosition)
    {
        // Create an instance of the prefab
        GameObject trackerObject = GetInactiveTrackerObject();
        if (trackerObject == null)
        {

            GameObject tracker = Instantiate(trackerPrefab, newPosition, Quaternion.identity) as GameObject;
            trackerObjectPool.Add(tracker);

            // Set position and appropriate velocity
            tracker.transform.position = newPosition;
            tracker.GetComponent<Rigidbody2D>().velocity = newVelocity;
            tracker.GetComponent<Rigidbody2D>().angularVelocity = Random.value * 100 - 50;
        }
        else
        {
            trackerObject.transform.position = newPosition;
            trackerObject.gameObject.SetActive(true);
            trackerObject.gameObject.transform.position = newPosition;
            trackerObject.GetComponent<Rigidbody2D>().velocity = newVelocity;
            trackerObject.GetComponent<Rigidbody2D>().angularVelocity = Random.value * 100 - 50;

        }
    }

    /// <summary>
    /// Same steps for spaceships, but without random spin.
    /// </summary>
    void SpawnSpaceshiprWithVelocityAndPosition(Vector3 newVelocity, Vector3 newPosition)
    {
        // Create an instance of the prefab
        GameObject spaceshipObject = GetInactiveSpaceshipObject();
        if (spaceshipObject == null)
        {

            GameObject spaceship = Instantiate(spaceshipPrefab, newPosition, Quaternion.identity) as GameObject;
            spaceshipObjectPool.Add(spaceship);

            // Set position and appropriate velocity
            spaceship.transform.position = newPosition;
            spaceship.GetComponent<Rigidbody2D>().velocity = newVelocity;
        }
        else
        {
            spaceshipObject.transform.position = newPosition;
            spaceshipObject.gameObject.SetActive(true);
            spaceshipObject.gameObject.transform.position = newPosition;
            spaceshipObject.GetComponent<Rigidbody2D>().velocity = newVelocity;

        }
    }


    /// <summary>
    /// Same steps, for the wind pool.
    /// </summary>
    void SpawnWindWithVelocityAndPosition(Vector3 newVelocity, Vector3 newPosition)
    {


        // Create an instance of the prefab
        GameObject windObject = GetInactiveWindObject();
        if (windObject == null)
        {

            GameObject wind = Instantiate(windPrefab, newPosition, Quaternion.identity) as GameObject;
            windObjectPool.Add(wind);

            // Set position and appropriate velocity
            wind.transform.position = newPosition;
            wind.GetComponent<Rigidbody2D>().velocity = newVelocity;
            wind.GetComponent<Rigidbody2D>().angularVelocity = Random.value * 100 - 50;
        }
        else
        {
            windObject.transform.position = newPosition;
            windObject.gameObject.SetActive(true);
            windObject.gameObject.transform.position = newPosition;
            windObject.GetComponent<Rigidbody2D>().velocity = newVelocity;
            windObject.GetComponent<Rigidbody2D>().angularVelocity = Random.value * 100 - 50;
        }

    }


    /// <summary>
    /// Returns the first inactive obstacle in insertion order, or null when the pool is empty or
    /// every member is in use.
    /// </summary>
    private GameObject GetInactiveObject()
    {
        foreach (GameObject _objectItem in objectPool)
        {
            if (!_objectItem.active)
            {
                return _objectItem;
            }
        }

        return null;
    }

    private GameObject GetInactiveHealthObject()
    {
        foreach (GameObject _objectItem in healthObjectPool)
        {
            if (!_objectItem.active)
            {
                return _objectItem;
            }
        }

        return null;
    }

    private GameObject GetInactiveTrackerObject()
    {
        foreach (GameObject _objectItem in trackerObjectPool)
        {
            if (!_objectItem.active)
            {
                return _objectItem;
            }
        }

        return null;
    }

    private GameObject GetInactiveSpaceshipObject()
    {
        foreach (GameObject _objectItem in spaceshipObjectPool)
        {
            if (!_objectItem.active)
            {
                return _objectItem;
            }
        }

        return null;
    }


    private GameObject GetInactiveWindObject()
    {
        foreach (GameObject _objectItem in windObjectPool)
        {
            if (!_objectItem.active)
            {
                return _objectItem;
            }
        }

        return null;
    }




    /// <summary>
    /// x = 2 doubles enemy pattern speeds and halves delay from 4 to 2 seconds. x = 0 makes delay
    /// infinite, so no further enemy patterns appear.
    /// </summary>
    public void SetFactor(float x)
    {
        spawnSpeedFactor = x;
        delay = originalDelay / x;
    }



}
