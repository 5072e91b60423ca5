/*
 * Awards one credit through the event controller once the object drops below height y, plays its
 * clip if any, then stays inactive until re-enabled, when it waits for the end of the frame before
 * checking again.
 */
using System.Collections;
using UnityEngine;

public class RacerLittleDefeatedPositionTrigger : MonoBehaviour {

	public float y;
	private IEventController eventControllerScript;
	private AudioSource audioSource;
	private bool isEnabled = true;
	private byte updateCount;

	void Awake () {
		eventControllerScript = GameObject.FindGameObjectWithTag ("EventController").GetComponent<IEventController> ();
		audioSource = GetComponent<AudioSource>();
	}

	void OnEnable() {
		StartCoroutine (OnEnableAction ());
	}

	IEnumerator OnEnableAction() {
		yield return new WaitForEndOfFrame ();
		isEnabled = true;
	}
	
	void Update () {
		if (isEnabled) {
			// The byte counter wraps from 255 to 0, so after every wrap 31 more frames pass before
			// the height check resumes.
			if (++updateCount > 30) {
				if (transform.position.y < y) {
					updateCount = 0;
					eventControllerScript.EarnCreditsFromObject (gameObject, 1);
					isEnabled = false;
					if (audioSource != null) {
						audioSource.PlayOneShot (audioSource.clip);
					}
				}
			}
		}
	}
}
