using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the object that carries a question in Racer (the radiation wave, on "RacerMathSpawner") and
/// Defender (the mathsteroid, on "DefenderMathAsteroidSpawner"): every interval seconds one prefab
/// leaves the spawner's position at the given velocity, an inactive one being reused, as
/// PlatformMathSpawner does with the power stations. Its RacerQuestionStartedPositionTrigger asks the
/// question. The event controllers switch the spawner on for the round and off at its end.
/// </summary>
public class MathObjectSpawner : MonoBehaviour
{
    public GameObject prefab;
    public float interval = 10.0f;
    public Vector2 velocity = new Vector2(0.0f, -350.0f);

    private List<GameObject> objectPool = new List<GameObject>();

    void OnEnable()
    {
        StartCoroutine(SpawnMathObject());
    }

    IEnumerator SpawnMathObject()
    {
        while (true)
        {
            yield return new WaitForSeconds(interval);
            GameObject obj = objectPool.Find(o => o != null && !o.activeSelf);
            if (obj == null)
            {
                obj = Instantiate(prefab, transform.position, Quaternion.identity);
                objectPool.Add(obj);
            }
            else
            {
                obj.transform.position = transform.position;
                obj.SetActive(true);
            }
            obj.GetComponent<Rigidbody2D>().velocity = velocity;
        }
    }
}
