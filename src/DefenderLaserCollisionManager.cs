/*
 * Applies a defender laser's hits. On contact it acts on the struck object by its tag, and a laser
 * tagged "BombLaser" first acts on every asteroid, health asteroid and bomb asteroid within 700
 * units. Rewards and damage go through DefenderEventController. Each target's DeathScript dying
 * flag stops an object that is already dying from paying out again, though Die is still called on
 * it.
 */
using UnityEngine;
using System.Linq;

public class DefenderLaserCollisionManager : MonoBehaviour {

	private Collider2D collider2d;
	private DeathScript deathScript;
	private DefenderEventController eventControllerScript;

	void Awake()
	{
		collider2d = (Collider2D) this.GetComponent (typeof(Collider2D));
		deathScript = (DeathScript) this.GetComponent (typeof(DeathScript));
	}

	void Start()
	{
		// Found by tag in Start, after every Awake has run.
		eventControllerScript = (DefenderEventController)GameObject.FindGameObjectWithTag ("EventController").GetComponent<DefenderEventController>();
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
        if (tag == "BombLaser")
        {
            // GetComponentInChildren also checks this object, so the blast centre is the first
            // SpriteRenderer found on the laser or its children.
            Vector3 laserPosition = GetComponentInChildren<SpriteRenderer>().transform.position;
            DestroyAllAsteroidsNearBombLasePosition(laserPosition);
        }
        // The directly struck object is always handled. If the blast already caught it, its dying
        // flag is set and this second call pays nothing more.
        CollidedWith (coll.gameObject, true);
	}

	void DestroyAllAsteroidsNearBombLasePosition(Vector3 position)
	{
        GameObject[] allAsteroids = GameObject.FindGameObjectsWithTag("Asteroid").Concat(GameObject.FindGameObjectsWithTag("HealthAsteroid")).Concat(GameObject.FindGameObjectsWithTag("BombAsteroid")).ToArray();
        foreach(GameObject asteroid in allAsteroids)
        {
            float distance = Vector3.Distance(position, asteroid.transform.position);
            // Strictly under 700 world units from the blast centre.
            if(distance < 700)
            {
                CollidedWith(asteroid, false);
            }
        }
	}

    /// <summary>
    /// Tags not listed, such as another laser, do nothing and leave the laser alive. shouldKillSelf
    /// is false for blast targets, so one bomb laser is not destroyed once per asteroid.
    /// </summary>
    void CollidedWith(GameObject colGameObject, bool shouldKillSelf)
    {
        DeathScript colDeathScript = colGameObject.GetComponent<DeathScript>();
        switch (colGameObject.tag)
        {
            case "Asteroid":
                if (colDeathScript.dying == false)
                {
                    eventControllerScript.EarnCreditsFromObject(colGameObject, 1);
                }
                colDeathScript.Die();
                if (shouldKillSelf == true)
                {
                    deathScript.Die();
                }
                break;
            // A math asteroid only absorbs the laser; it is not damaged here.
            case "Mathsteroid":
                if (shouldKillSelf == true)
                {
                    deathScript.Die();
                }
                break;
            case "HealthAsteroid":
                if (colDeathScript.dying == false)
                {
                    eventControllerScript.EarnCreditsFromObject(colGameObject, 1);
                    eventControllerScript.GotHealth(25);
                }
                colDeathScript.Die();
                if (shouldKillSelf == true)
                {
                    deathScript.Die();
                }
                break;
            case "BombAsteroid":
                if (colDeathScript.dying == false)
                {
                    eventControllerScript.EarnCreditsFromObject(colGameObject, 1);
                    eventControllerScript.GotBombs();
                }
                colDeathScript.Die();
                if (shouldKillSelf == true)
                {
                    deathScript.Die();
                }
                break;
            // Hitting a friendly spaceship costs 25 health.
            case "DefenderSpaceship":
                if (colDeathScript.dying == false)
                {
                    eventControllerScript.GotHealth(-25);
                }
                colDeathScript.Die();
                if (shouldKillSelf == true)
                {
                    deathScript.Die();
                }
                break;
        }
	}
}
