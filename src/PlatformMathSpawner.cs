/*
 * Drops power stations above the ground at a fixed interval while the object is active. Each
 * enable waits a frame, clears earlier coroutines and starts a SpawnMathStation chain. Each step
 * of the chain waits interval seconds, spawns if active is true, then starts the next step.
 * Stations come from a pool: an inactive one is moved and reset, or else a new one is created and
 * kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlatformMathSpawner : MonoBehaviour
{
    public GameObject prefab;
    public float interval = 7.0f;
    public bool active = true;
    public string firstSpawnMessage = "Warning!\n Look out for that forcefield \n Solve the equation to disable it!";

    private IEventController eventController;
    private List<GameObject> objectPool = new List<GameObject>();
    private bool didShowAsteroidMessage = false;

    void Start()
    {
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(IEventController)) as IEventController;
    }

    void OnEnable()
    {
        StartCoroutine(OnEnableAction());
    }

    IEnumerator OnEnableAction()
    {
        yield return new WaitForEndOfFrame();
        StopAllCoroutines();
        ResetDelay(interval);
        StartCoroutine(SpawnMathStation());
    }

    IEnumerator SpawnMathStation()
    {
        yield return new WaitForSeconds(interval);

        if (active)
        {
            Transform myTransform = transform;
            // The spawner itself moves to 350 units above the ground beneath it, and the station
            // appears there.
            myTransform.position = new Vector3(transform.position.x, SurfaceY(0.0f) + 350.0f, transform.position.z);
            GameObject obj = GetInactiveObject();
            
            if (obj == null)
            {
                GameObject newObj = Instantiate(prefab, myTransform.position, Quaternion.Euler(0.0f, 0.0f, 20.0f)) as GameObject;
                objectPool.Add(newObj);
            }
            else
            {
                obj.transform.position = myTransform.position;
                // A reused station gets zero velocity so it does not keep motion from its last
                // use.
                obj.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
                obj.gameObject.SetActive(true);
            }

            ResetDelay(interval);
        }
        StartCoroutine(SpawnMathStation());
    }

    void ResetDelay(float interval)
    {
        this.interval = interval;
    }

    GameObject GetInactiveObject()
    {
        foreach (GameObject obj in objectPool)
        {
            // Returns the first inactive station and skips destroyed (null) entries.
            if (obj != null && !obj.active)
            {
                return obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Casts 10000 units down from 4000 above the spawner against the Ground layer. With no hit it
    /// throws, which ends the spawn chain.
    /// </summary>
    private float SurfaceY(float xOffset)
    {
        Vector2 castPoint = new Vector2(transform.position.x + xOffset, transform.position.y + 4000.0f);
        RaycastHit2D result = Physics2D.Raycast(castPoint, Vector2.down, 10000.0f, 1 << LayerMask.NameToLayer("Ground"));

        if (result.collider != null)
        {
            return result.point.y;
        }

        throw new UnityException("Platform math spawner could not find ground!");
    }
}
