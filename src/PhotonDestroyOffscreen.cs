/*
 * Deactivates or network-destroys an object once it drifts more than offset world units outside
 * the main camera's view, with only the master client checking. The bounds are read once in Awake,
 * and the check runs every 30th frame. A client that becomes master resumes checking through
 * MasterChanged, which is subscribed only in JetpackParty.
 */
using UnityEngine;

public class PhotonDestroyOffscreen : MonoBehaviour, IMasterChangeSubscriber {
	public float offset = 500;
	public bool shouldDestroy = false;
	Rigidbody2D body2d;
	byte updateCount = 0;
	bool offscreen = false;
	float screenTop, screenBottom, screenLeft, screenRight;
	bool disableUpdate = false;

	void Awake()
	{
		if (!PhotonNetwork.isMasterClient) {
			disableUpdate = true;
		}

		body2d = GetComponent<Rigidbody2D>();

		Camera cam = Camera.main;

		screenTop = cam.ViewportToWorldPoint(new Vector3(0,1,0)).y;
		screenBottom = cam.ViewportToWorldPoint(new Vector3(0,0,0)).y;
		screenLeft = cam.ViewportToWorldPoint(new Vector3(0,0,0)).x;
		screenRight = cam.ViewportToWorldPoint(new Vector3(1,0,0)).x;

		if (Singleton<Data>.Instance.currentGameType == GameType.JetpackParty) {
			GameObject.FindGameObjectWithTag("EventController").GetComponent<JetpackPartyNetworkManager>().MasterChangeSubscribe(this);
		}
	}

	public void MasterChanged()
	{
		if (PhotonNetwork.isMasterClient) {
			disableUpdate = false;
		}
	}

	void Update () {
		if (disableUpdate)
			return;
		if (!offscreen) {
			// The byte counter resets at 30, so it stays far below its 255 limit.
			if (++updateCount >= 30) {
				updateCount = 0;
				if (transform.position.y > screenTop + offset) {
					offscreen = true;
				}
				if (transform.position.y < screenBottom - offset) {
					offscreen = true;
				}
				if (transform.position.x > screenRight + offset) {
					offscreen = true;
				}
				if (transform.position.x < screenLeft - offset) {
					offscreen = true;
				}
				if (offscreen)
					OnOutOfBounds();
			}
		}
	}

	void OnOutOfBounds() {
		// Clearing the flag lets a deactivated object be checked again if it is reused.
		offscreen = false;
		if (shouldDestroy)
			PhotonNetwork.Destroy (gameObject);
		else
			gameObject.SetActive (false);
	}
}
