/*
 * When an object with this component wakes in the StudentLogin scene, it resets the request
 * handler, scene loader, Data, quality controller and MultiplayerData, then unloads unused assets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PersistentComputerSpawner : MonoBehaviour {

	void Awake () {
		if (SceneManager.GetActiveScene().name == "StudentLogin") {
			FindObjectOfType<RequestHandler> ().ResetComponent ();
			FindObjectOfType<SceneLoader> ().ResetComponent ();
			FindObjectOfType<Data> ().ResetComponent ();
			FindObjectOfType<QualityController> ().ResetComponent ();
			FindObjectOfType<MultiplayerData> ().ResetComponent ();
			Resources.UnloadUnusedAssets ();
		}
	}

}
