/*
 * Survives scene loads unless another object shares its tag, in which case it destroys itself.
 */
using UnityEngine;

public class PersistentObject : MonoBehaviour
{
	void Awake ()
	{
		if (GameObject.FindGameObjectsWithTag(this.tag).Length > 1) {
			Destroy(gameObject);
		}
		DontDestroyOnLoad (gameObject);
	}
}
