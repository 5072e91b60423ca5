using UnityEngine;

public class FollowMouse : MonoBehaviour {

	// Update is called once per frame
	void Update () {		

		// Only x and y are taken, and the object keeps its own z so its depth stays unchanged.
		Vector3 playerToMouse = Camera.main.ScreenToWorldPoint (Input.mousePosition);

		transform.position = new Vector3 (playerToMouse.x, playerToMouse.y, transform.position.z);
	}
}
