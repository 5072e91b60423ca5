/*
 * Spawns falling asteroid waves above the play area, along with occasional health, bomb and ship
 * pickups, and reuses objects from a pool for each kind. A coroutine restarts itself after each
 * delay, picks one wave pattern at random, and then rolls separately for each extra. Every pattern
 * computes positions and velocities and hands them to one of four spawn helpers. Each helper first
 * asks the matching GetInactive method for a deactivated pooled object, and instantiates a new one
 * only when none is free. The quality level, kept current through the quality controller, decides
 * whether low-quality or full prefabs and pools are used, and SetFactor scales both fall speed and
 * spawn rate.
 */
using System.Collections;
using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Networking;

public class DefenderSpawner : MonoBehaviour, IQualitySubscriber
{
	public GameObject prefab;
	public GameObject healthPrefab;
	public GameObject bombPrefab;
	public GameObject shipPrefab;
	public GameObject prefabLowQual;
	public GameObject healthPrefabLowQual;
	public GameObject bombPrefabLowQual;
	public GameObject shipPrefabLowQual;
	
	/// <summary>
	/// Full-quality pools. Objects stay listed for good and are handed out again whenever something
	/// else has deactivated them.
	/// </summary>
	List<GameObject> objectPool = new List<GameObject>();
	List<GameObject> healthObjectPool = new List<GameObject>();
	List<GameObject> bombObjectPool = new List<GameObject>();
	List<GameObject> shipObjectPool = new List<GameObject>();
	
	/// <summary>
	/// Pools for Low and Medium quality. Switching quality leaves the other set's objects where
	/// they are; only the current set is searched and grown.
	/// </summary>
	List<GameObject> objectPoolLowQual = new List<GameObject>();
	List<GameObject> healthObjectPoolLowQual = new List<GameObject>();
	List<GameObject> bombObjectPoolLowQual = new List<GameObject>();
	List<GameObject> shipObjectPooLowQual = new List<GameObject>();

	/// <summary>
	/// Seconds between waves. Start copies this value into originalDelay so SetFactor always
	/// rescales from the unscaled value.
	/// </summary>
	float delay = 4;
	bool active = true;
	/// <summary>
	/// Horizontal span in world units that pattern offsets are multiplied by; an offset of 0.5
	/// lands 1536 units to the right of the spawner.
	/// </summary>
	float spawnWidth = 3072;
	Vector2 originalPosition;
	float spawnSpeedFactor = 1;
	/// <summary>
	/// Applied to every velocity together with spawnSpeedFactor; at factor 1, a base speed of -300
	/// becomes -210.
	/// </summary>
	float speedWeight = 0.7f;
	float originalDelay;

	private Quality quality;

	void Awake()
	{
		// Recorded once here, so the pickup lanes stay centred on this x while the wave patterns
		// follow the spawner's current position.
		originalPosition.x = transform.position.x;
		originalPosition.y = transform.position.y;

		// Subscribe returns the current quality, which is applied before any spawn chooses a pool.
		QualityChanged(Singleton<QualityController>.Instance.Subscribe(this, gameObject));
	}
	
	void OnEnable ()
	{
		StartCoroutine (OnEnableAction ());
	}

	private IEnumerator OnEnableAction ()
	{
		// Waits until the end of the frame and reads the quality again before the first wave, so a
		// change made while the spawner was disabled is picked up.
		yield return new WaitForEndOfFrame ();
		QualityChanged(Singleton<QualityController>.Instance.GetQuality());
		StartCoroutine (EnemyGenerator ());
	}

	void Start ()
	{
		originalDelay = delay;
	}

	private IEnumerator EnemyGenerator ()
	{
		// delay is read each time the coroutine starts, so a SetFactor call takes effect from the
		// next wave.
		yield return new WaitForSeconds (delay);
		if(active){
			// Random.value times 8, truncated, gives 0 to 7 for the eight named patterns; any
			// other result falls through to the default three-column wave.
			switch ((int)(Random.value * 8))
			{
				case 0:
					SpawnFourStraight ();
					break;

				case 1:
					SpawnOneStraight ();
					break;

				case 2:
					SpawnTwoAcross ();
					break;

				case 3:
					SpawnV ();
					break;

				case 4:
					SpawnThreeAcross ();
					break;

				case 5:
					SpawnDotV ();
					break;

				case 6:
					SpawnSlash ();
					break;

				case 7:
					SpawnInward ();
					break;

				default:
					SpawnThreeStraight ();
					break;
			}
			// The three extras are rolled independently at about 8, 8 and 30 percent, so a single
			// wave can bring none of them, any one, or all three.
			if (Random.value <= 0.08f )
			{
				SpawnHealthStraight ();
			}
			if (Random.value <= 0.08f )
			{
				SpawnBombStraight ();
			}
			if (Random.value <= 0.3f )
			{
				SpawnShipStraight ();
			}
		}
		// Starting a fresh copy ends this one and forms the endless spawn loop. When active is
		// false, spawning is skipped but the loop keeps running.
		StartCoroutine (EnemyGenerator ());
	}
	
	void SpawnHealthStraight ()
	{
		// Random.Range from -0.5 to 0.5 places the pickup anywhere within 1536 units on either
		// side of the recorded x.
		Vector3 newPosition = new Vector3 (spawnWidth * Random.Range (-0.5f, 0.5f) + originalPosition.x, transform.position.y,
			transform.position.z);       
			
		Vector3 newVelocity = new Vector3 (0, -300 * spawnSpeedFactor * speedWeight);

		SpawnHealthWithVelocityAndPosition (newVelocity, newPosition);
	}
	void SpawnBombStraight ()
	{
		Vector3 newPosition = new Vector3 (spawnWidth * Random.Range (-0.5f, 0.5f) + originalPosition.x, transform.position.y,
			transform.position.z);       
			
		Vector3 newVelocity = new Vector3(0, -300 * spawnSpeedFactor * speedWeight);
			
		SpawnBombWithVelocityAndPosition (newVelocity, newPosition);
	}
	void SpawnShipStraight ()
	{
		Vector3 newPosition = new Vector3 (spawnWidth * Random.Range (-0.5f, 0.5f) + originalPosition.x, transform.position.y,
			transform.position.z);       

		Vector3 newVelocity = new Vector3 (0,  -300 * spawnSpeedFactor * speedWeight);
		
		SpawnShipWithVelocityAndPosition (newVelocity, newPosition);
	}
	
	void SpawnOneStraight ()
	{
		// Unlike the pickups, this single asteroid is centred on the current transform x and falls
		// faster: -650 × 0.7 = -455 at factor 1.
		Vector3 newPosition = new Vector3 (spawnWidth * Random.Range (-0.5f, 0.5f) + transform.position.x, transform.position.y,
			transform.position.z);

		Vector3 newVelocity = new Vector3 (0, -650 * spawnSpeedFactor * speedWeight);

		SpawnWithVelocityAndPosition (newVelocity, newPosition);
	}

	void SpawnThreeStraight ()
	{
		// Offsets of -0.4, 0 and 0.4 give three columns at -1228.8, 0 and 1228.8 from the spawner.
		float[] toTexts = new float[] {-.4f,0f,.4f};
		foreach (float toText in toTexts)
		{		
			Vector3 newPosition = new Vector3 (spawnWidth * toText + transform.position.x, transform.position.y,
				transform.position.z);

			Vector3 newVelocity = new Vector3 (0, - 300 * spawnSpeedFactor * speedWeight);

			SpawnWithVelocityAndPosition (newVelocity, newPosition);
		}
	}

	void SpawnFourStraight ()
	{
		// Four columns at about -1382, -614, 614 and 1382, falling at -140 at factor 1, the
		// slowest of the patterns.
		float[] toTexts = new float[] { - 0.45f, -0.2f, 0.2f, 0.45f };
		foreach (float toText in toTexts)
		{
			Vector3 newPosition = new Vector3 (spawnWidth * toText + transform.position.x, transform.position.y,
				transform.position.z);

			Vector3 newVelocity = new Vector3 (0, -200 * spawnSpeedFactor * speedWeight);

			SpawnWithVelocityAndPosition (newVelocity, newPosition);
		}
	}

	void SpawnThreeAcross ()
	{
		// Offsets from 0.5 to 0.56 start the three asteroids between 1536 and about 1720, at or
		// past the right edge of the spawn width, drifting left at 168 while falling at 210 at
		// factor 1.
		float[] toTexts = new float[]{ 0.5f, 0.53f , 0.56f };
		foreach (float toText in toTexts)
		{
			Vector3 newPosition = new Vector3 (spawnWidth * toText + transform.position.x, transform.position.y,
				transform.position.z);

			Vector3 newVelocity = new Vector3 (-240 * spawnSpeedFactor * speedWeight, -300 * spawnSpeedFactor * speedWeight);

			SpawnWithVelocityAndPosition (newVelocity, newPosition);


		
		}
	}

	void SpawnTwoAcross ()
	{
		// Two asteroids start on the left at about -1628 and -1536, moving right at 168 and
		// falling at 280 at factor 1.
		float[] toTexts = new float[]{ -.53f, - .5f};
		foreach (float toText in toTexts)
		{
			Vector3 newPosition = new Vector3 (spawnWidth * toText + transform.position.x, transform.position.y,
				transform.position.z);

			Vector3 newVelocity = new Vector3 (240 * spawnSpeedFactor * speedWeight, - 400 * spawnSpeedFactor * speedWeight);

			SpawnWithVelocityAndPosition (newVelocity, newPosition);
		}
	}

	void SpawnV ()
	{
		
		// One shared velocity keeps all five asteroids in formation.
		Vector3 newVelocity = new Vector3 (0, -300 * spawnSpeedFactor * speedWeight);
		
		// The tip starts at the spawner. One pair sits at ±92.16 in x and 75 higher, the next at
		// ±184.32 and 150 higher, so the arms trail above the tip as the V falls.
		Vector3 newPosition0 = new Vector3 (spawnWidth * 0 + transform.position.x, transform.position.y,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity, newPosition0);

	
		Vector3 newPosition1 = new Vector3 (spawnWidth * 0.03f + transform.position.x, transform.position.y + 75,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity, newPosition1);
	
		Vector3 newPosition2 = new Vector3 (spawnWidth * -0.03f + transform.position.x, transform.position.y + 75,
				transform.position.z);		
		SpawnWithVelocityAndPosition (newVelocity, newPosition2);

		Vector3 newPosition3 = new Vector3 (spawnWidth * 0.06f + transform.position.x, transform.position.y + 150,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity, newPosition3);
	
		Vector3 newPosition4 = new Vector3 (spawnWidth * -0.06f + transform.position.x, transform.position.y + 150,
				transform.position.z);		
		SpawnWithVelocityAndPosition (newVelocity, newPosition4);
	}

	void SpawnDotV ()
	{
		// Picks -1 or 1 with equal odds, mirroring the pattern to the left or right side.
		int direction = Random.value - 0.5f < 0 ? -1 : 1;
		
		Vector3 newVelocity = new Vector3 (0, -300 * spawnSpeedFactor * speedWeight);
		
		// Three asteroids cluster around 0.3 × direction, about 921.6 units out, with the outer
		// two 75 higher; the fourth sits alone at the mirrored position on the other side.
		Vector3 newPosition0 = new Vector3 (spawnWidth * 0.3f * direction + transform.position.x, transform.position.y,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity, newPosition0);

	
		Vector3 newPosition1 = new Vector3 (spawnWidth * 0.32f * direction + transform.position.x, transform.position.y + 75,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity, newPosition1);
	
		Vector3 newPosition2 = new Vector3 (spawnWidth * 0.28f * direction + transform.position.x, transform.position.y + 75,
				transform.position.z);		
		SpawnWithVelocityAndPosition (newVelocity, newPosition2);

		Vector3 newPosition3 = new Vector3 (spawnWidth * -0.3f * direction + transform.position.x, transform.position.y,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity, newPosition3);
	
	}

	void SpawnSlash ()
	{
		int direction = Random.value - 0.5f < 0 ? -1 : 1;
		
		Vector3 newVelocity = new Vector3 (0, -300 * spawnSpeedFactor * speedWeight);
		
		// Each of the four asteroids steps 0.03 of the width further out and 35 to 40 units
		// higher, forming a diagonal line on the side opposite to direction.
		Vector3 newPosition0 = new Vector3 (spawnWidth * -0.27f * direction + transform.position.x, transform.position.y,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity, newPosition0);		
	
		Vector3 newPosition1 = new Vector3 (spawnWidth * -0.3f * direction + transform.position.x, transform.position.y + 35,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity, newPosition1);
	
		Vector3 newPosition2 = new Vector3 (spawnWidth * -0.33f * direction + transform.position.x, transform.position.y + 75,
				transform.position.z);		
		SpawnWithVelocityAndPosition (newVelocity, newPosition2);

		Vector3 newPosition3 = new Vector3 (spawnWidth * -0.36f * direction + transform.position.x, transform.position.y + 110,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity, newPosition3);
	
	}
	void SpawnInward ()
	{
		// One asteroid falls straight down from the centre. The others start at ±0.2 and ±0.4 and
		// move toward the centre at 210 sideways; the one at +0.2 moves left, for example. The
		// outer pair falls slightly faster, at -238 against -224 at factor 1.
		Vector3 newVelocity0 = new Vector3 (0, -300 * spawnSpeedFactor * speedWeight);
		
		Vector3 newPosition0 = new Vector3 (spawnWidth * 0 + transform.position.x, transform.position.y,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity0, newPosition0);
	
		Vector3 newVelocity1 = new Vector3 (-300 * spawnSpeedFactor * speedWeight, - 320 * spawnSpeedFactor * speedWeight);

		Vector3 newPosition1 = new Vector3 (spawnWidth * 0.2f + transform.position.x, transform.position.y,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity1, newPosition1);	
	
		Vector3 newVelocity2 = new Vector3 (300 * spawnSpeedFactor * speedWeight, - 320 * spawnSpeedFactor * speedWeight);

		Vector3 newPosition2 = new Vector3 (spawnWidth * -0.2f + transform.position.x, transform.position.y,
				transform.position.z);	
		SpawnWithVelocityAndPosition (newVelocity2, newPosition2);
		
		Vector3 newVelocity3 = new Vector3 (-300 * spawnSpeedFactor * speedWeight, - 340 * spawnSpeedFactor * speedWeight);

		Vector3 newPosition3 = new Vector3 (spawnWidth * .4f + transform.position.x, transform.position.y,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity3, newPosition3);
		
		
		Vector3 newVelocity4 = new Vector3 (300 * spawnSpeedFactor * speedWeight, - 340 * spawnSpeedFactor * speedWeight);

		Vector3 newPosition4 = new Vector3 (spawnWidth * -.4f + transform.position.x, transform.position.y,
				transform.position.z);
		SpawnWithVelocityAndPosition (newVelocity4, newPosition4);
	}
		
	//General spawning function
	void SpawnWithVelocityAndPosition (Vector3 newVelocity, Vector3 newPosition)
	{
		// A deactivated object from the current quality's pool is preferred; null means every
		// pooled object of that set is active.
		GameObject obj = GetInactiveObject ();
		//Can't re-use? Instantiate another
		if (obj == null)
		{
			// New objects are added at once to the pool for the current quality, so later calls
			// can reuse them after deactivation. They also get a random spin between -50 and 50.
			if (quality == Quality.Low || quality == Quality.Medium)
			{
				var obj1 = Instantiate (prefabLowQual, newPosition, Quaternion.identity);
				obj1.transform.position = newPosition;

				objectPoolLowQual.Add (obj1);
				obj1.GetComponent<Rigidbody2D>().velocity = newVelocity;
				obj1.GetComponent<Rigidbody2D>().angularVelocity = Random.value * 100 - 50;
			} 
			else
			{

				var obj1 = Instantiate (prefab, newPosition, Quaternion.identity);
				obj1.transform.position = newPosition;

				objectPool.Add (obj1);
				obj1.GetComponent<Rigidbody2D>().velocity = newVelocity;
				obj1.GetComponent<Rigidbody2D>().angularVelocity = Random.value * 100 - 50;
			}
		}

			//Re-use
		else
		{
			// On reuse only the position, active state and velocity are set; the spin is not.
			obj.transform.position = newPosition;
			//Activate it and give it new velocity
			obj.gameObject.SetActive (true);
			obj.GetComponent<Rigidbody2D>().velocity = newVelocity;
		}
	}
	
	/// <summary>
	/// Follows the same pool-first flow as SpawnWithVelocityAndPosition for health pickups, and
	/// also calls SetActive(true) on new instances.
	/// </summary>
	void SpawnHealthWithVelocityAndPosition(Vector3 newVelocity,Vector3 newPosition)
	{
		GameObject obj = GetInactiveHealthObject ();

		if (obj == null)
		{
			if (quality == Quality.Low || quality == Quality.Medium)
			{
				var obj1 = (GameObject) Instantiate (healthPrefabLowQual, newPosition, Quaternion.Euler (0, 0, 0));
				obj1.transform.position = newPosition;
				healthObjectPoolLowQual.Add (obj1);
				obj1.gameObject.SetActive (true);
				obj1.GetComponent<Rigidbody2D> ().angularVelocity = Random.value * 100 - 50;
				obj1.GetComponent<Rigidbody2D> ().velocity = newVelocity;
			}
			else
			{
				var obj1 = (GameObject) Instantiate (healthPrefab, newPosition, Quaternion.Euler (0, 0, 0));
				obj1.transform.position = newPosition;
				healthObjectPool.Add (obj1);
				obj1.gameObject.SetActive (true);
				obj1.GetComponent<Rigidbody2D> ().angularVelocity = Random.value * 100 - 50;
				obj1.GetComponent<Rigidbody2D> ().velocity = newVelocity;
			}
		}

		else
		{
			obj.transform.position = newPosition;
			obj.gameObject.SetActive (true);
			obj.GetComponent<Rigidbody2D>().velocity = newVelocity;
		}
	}

	/// <summary>
	/// Same pool-first flow for bomb pickups.
	/// </summary>
	void SpawnBombWithVelocityAndPosition(Vector3 newVelocity,Vector3 newPosition)
	{
		GameObject obj = GetInactiveBombObject ();
		
		if (obj == null) 
		{
			if (quality == Quality.Low || quality == Quality.Medium)
			{
				var obj1 = (GameObject) Instantiate (bombPrefabLowQual, newPosition, Quaternion.Euler (0, 0, 0));
				obj1.transform.position = newPosition;
				bombObjectPoolLowQual.Add (obj1);
				obj1.gameObject.SetActive (true);
				obj1.GetComponent<Rigidbody2D> ().angularVelocity = Random.value * 100 - 50;
				obj1.GetComponent<Rigidbody2D> ().velocity = newVelocity;
			}
			else
			{
				var obj1 = (GameObject) Instantiate (bombPrefab, newPosition, Quaternion.Euler (0, 0, 0));
				obj1.transform.position = newPosition;
				bombObjectPool.Add (obj1);
				obj1.gameObject.SetActive (true);
				obj1.GetComponent<Rigidbody2D> ().angularVelocity = Random.value * 100 - 50;
				obj1.GetComponent<Rigidbody2D> ().velocity = newVelocity;
			}
		}

		else 
		{
			obj.transform.position = newPosition;
			obj.gameObject.SetActive (true);
			obj.GetComponent<Rigidbody2D>().velocity = newVelocity;
		}
	}
	/// <summary>
	/// Same pool-first flow for ships, except that new ships get no random spin.
	/// </summary>
	void SpawnShipWithVelocityAndPosition(Vector3 newVelocity,Vector3 newPosition)
	{
		GameObject obj = GetInactiveShipObject ();
		
		if (obj == null)
		{
			if (quality == Quality.Low || quality == Quality.Medium)
			{
				var obj1 = (GameObject) Instantiate (shipPrefabLowQual, newPosition, Quaternion.Euler (0, 0, 0));
				obj1.transform.position = newPosition;
				shipObjectPooLowQual.Add (obj1);
				obj1.gameObject.SetActive (true);
				obj1.GetComponent<Rigidbody2D>().velocity = newVelocity;
			}
			else
			{
				var obj1 = (GameObject) Instantiate (shipPrefab, newPosition, Quaternion.Euler (0, 0, 0));
				obj1.transform.position = newPosition;
				shipObjectPool.Add (obj1);
				obj1.gameObject.SetActive (true);
				obj1.GetComponent<Rigidbody2D>().velocity = newVelocity;
			}
		}
		else 
		{
			obj.transform.position = newPosition;
			obj.gameObject.SetActive (true);
			obj.GetComponent<Rigidbody2D>().velocity = newVelocity;
		}
	}
	
	/// <summary>
	/// Returns the first deactivated object in the pool for the current quality, or null when the
	/// list is empty or every entry is active. It scans the list linearly on every spawn.
	/// </summary>
	GameObject GetInactiveObject ()
	{
		if (quality == Quality.Low || quality == Quality.Medium)
		{
			foreach (GameObject obj in objectPoolLowQual)
			{
				if (obj.active == false)
				{
					return obj;
				}
			}
		}
		else
		{
			foreach (GameObject obj in objectPool)
			{
				if (obj.active == false)
				{
					return obj;
				}
			}
		}

		return null;
	}

	GameObject GetInactiveHealthObject ()
	{
		if (quality == Quality.Low || quality == Quality.Medium)
		{
			foreach (GameObject obj in healthObjectPoolLowQual)
			{
				if (obj.active == false)
				{
					return obj;
				}
			}
		}
		else
		{
			foreach (GameObject obj in healthObjectPool)
			{
				if (obj.active == false)
				{
					return obj;
				}
			}
		}

		return null;
	}

	GameObject GetInactiveBombObject ()
	{
		if (quality == Quality.Low || quality == Quality.Medium)
		{
			foreach (GameObject obj in bombObjectPoolLowQual)
			{
				if (obj.active == false)
				{
					return obj;
				}
			}
		}
		else
		{
			foreach (GameObject obj in bombObjectPool)
			{
				if (obj.active == false)
				{
					return obj;
				}
			}
		}

		return null;
	}
	
	GameObject GetInactiveShipObject ()
	{
		if (quality == Quality.Low || quality == Quality.Medium)
		{
			foreach (GameObject obj in shipObjectPooLowQual)
			{
				if (obj.active == false)
				{
					return obj;
				}
			}
		}
		else
		{
			foreach (GameObject obj in shipObjectPool)
			{
				if (obj.active == false)
				{
					return obj;
				}
			}
		}

		return null;
	}
	
	/// <summary>
	/// Multiplies all velocities by x and divides the wave interval by it. For example, x = 2 turns
	/// a 4-second delay into 2 seconds and a base fall of -300 into -420. Start must have stored
	/// originalDelay first, or the delay becomes 0; an x of zero makes the float division give
	/// infinity.
	/// </summary>
	public void SetFactor (float x)
	{
		spawnSpeedFactor = x;
		delay = originalDelay / x;
	}

	/// <summary>
	/// Only records the new level. It decides which pools later spawns use and does not touch
	/// objects already spawned.
	/// </summary>
	public void QualityChanged(Quality quality)
	{
		if (this.quality == quality)
		{
			return;
		}

		this.quality = quality;
	}
}
