/*
 * Handles the super laser's collisions by tag: each struck asteroid-type object is made to die
 * through its DeathScript. The event controller is told to award credits and, for health or bomb
 * asteroids, 25 health or bombs.
 */
using UnityEngine;

public class DefenderSuperLaserCollisionManager : MonoBehaviour {

	private Collider2D collider2d;
	private DefenderEventController eventControllerScript;

	void Awake()
	{
		collider2d = GetComponent<Collider2D> ();
		// Requires an object tagged EventController, carrying a DefenderEventController, to exist
		// when this component wakes.
		eventControllerScript = GameObject.FindGameObjectWithTag ("EventController").GetComponent<DefenderEventController>();
	}


	void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.tag == "Asteroid") 
		{
			eventControllerScript.EarnCreditsFromObject (coll.gameObject, 1);
			coll.gameObject.GetComponent<DeathScript> ().Die ();
		}

		if (coll.gameObject.tag == "Mathsteroid") 
		{
			coll.gameObject.GetComponent<DeathScript> ().Die ();
		}

		DeathScript death = coll.gameObject.GetComponent<DeathScript>();

		// For the credit-giving tags, the dying flag is checked first, so an object already dying
		// earns nothing inside this switch. Mathsteroids are killed without credit.
		switch(coll.gameObject.tag)
		{
		case "Asteroid":
			if (!death.dying)
			{
				eventControllerScript.EarnCreditsFromObject (coll.gameObject, 1);
				coll.gameObject.GetComponent<DeathScript> ().Die ();
			}

			break;
		case "Mathsteroid":
			coll.gameObject.GetComponent<DeathScript> ().Die ();

			break;
		case "HealthAsteroid":
			if(!death.dying)
			{
				eventControllerScript.EarnCreditsFromObject (coll.gameObject, 1);

				eventControllerScript.GotHealth(25);
				coll.gameObject.GetComponent<DeathScript> ().Die ();
			}
			break;
		case "BombAsteroid":
			if (!death.dying)
			{
				eventControllerScript.EarnCreditsFromObject (coll.gameObject, 1);

				eventControllerScript.GotBombs ();
				coll.gameObject.GetComponent<DeathScript> ().Die ();
			}
			break;
		}
	}
}
