using UnityEngine;

public class DefenderCameraScroll : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Scrolls right at a constant 300 units per second. Needs a Rigidbody2D on the same
		// object.
		GetComponent<Rigidbody2D>().velocity = new Vector2(300, 0);
	}
}
