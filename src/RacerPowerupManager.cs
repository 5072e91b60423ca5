/*
 * A wind power-up. StartWind plays the particles and keeps wind active for 10 seconds from the
 * latest call. While it is active, Update checks every fifth frame and pushes each active asteroid
 * from both spawner pools that lies within 500 units away from this object. Each pushed asteroid
 * is kept in pushedAsteroids for 3 seconds so it is not pushed again during that time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RacerPowerupManager : MonoBehaviour
{
    public ParticleSystem windParticles;
    private bool windIsPlaying;
    private int windcounter;
    private RacerSpawner spawner;
    private ArrayList pushedAsteroids = new ArrayList();
    private Coroutine stopWindEnumerator;

    private void Awake()
    {
        spawner = Camera.main.GetComponentInChildren<RacerSpawner>();
    }

    private void Start()
    {
        windParticles.Stop();
    }

    private void Update()
    {
        if (windIsPlaying)
        {
            // The post-increment compares the old value, so the check passes when the counter was
            // 4 and then resets it, once every five frames.
            if (windcounter++ > 3)
            {
                windcounter = 0;
                //Pushing away little and big asteroids
                foreach (GameObject asteroid in spawner.objectPool)
                {
                    if (asteroid.activeInHierarchy && !pushedAsteroids.Contains(asteroid) && Vector3.Distance(transform.position, asteroid.transform.position) < 500)
                    {

                        var distance = transform.position - asteroid.transform.position;
                        distance.Normalize();
                        // distance points from the asteroid to this object, so its negation pushes
                        // the asteroid away with a fixed force of 400000.
                        asteroid.GetComponent<Rigidbody2D>().AddForce(-distance * 400000);
                        pushedAsteroids.Add(asteroid);
                        StartCoroutine(RemoveAsteroidFromArray(asteroid));
                    }
                }
                foreach (GameObject asteroid in spawner.trackerObjectPool)
                {
                    if (asteroid.activeInHierarchy && !pushedAsteroids.Contains(asteroid) && Vector3.Distance(transform.position, asteroid.transform.position) < 500)
                    {

                        var distance = transform.position - asteroid.transform.position;
                        distance.Normalize();
                        asteroid.GetComponent<Rigidbody2D>().AddForce(-distance * 400000);
                        pushedAsteroids.Add(asteroid);
                        StartCoroutine(RemoveAsteroidFromArray(asteroid));
                    }
                }
            }
        }
    }

    public void StartWind()
    {
        windParticles.Play();
        windIsPlaying = true;
        // Cancelling the pending stop means a second pickup gives a full 10 seconds from its own
        // call.
        if (stopWindEnumerator != null)
        {
            StopCoroutine(stopWindEnumerator);
        }
        stopWindEnumerator = StartCoroutine(StopWind());
    }

    IEnumerator StopWind()
    {
        yield return new WaitForSeconds(10.0f);
        windParticles.Stop();
        windIsPlaying = false;
    }

    IEnumerator RemoveAsteroidFromArray(GameObject asteroid)
    {
        yield return new WaitForSeconds(3.0f);
        pushedAsteroids.Remove(asteroid);
    }
}
