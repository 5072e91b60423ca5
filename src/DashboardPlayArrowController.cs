/*
 * Plays a looping flash animation on three arrow images while the object is enabled. OnEnable
 * starts FlashRoutine, which steps through timed phases and then starts itself again, so one cycle
 * lasts 6.35 seconds of scaled time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class DashboardPlayArrowController : MonoBehaviour {
	private Image dashboardArrow1;
	private Image dashboardArrow2;
	private Image dashboardArrow3;

	private void Awake(){
		dashboardArrow1 = ReferenceManager.Instance.Find ("DashboardArrow1").GetComponent<Image> ();
		dashboardArrow2 = ReferenceManager.Instance.Find ("DashboardArrow2").GetComponent<Image> ();
		dashboardArrow3 = ReferenceManager.Instance.Find ("DashboardArrow3").GetComponent<Image> ();
	}

    private void OnEnable () {
		StartCoroutine (FlashRoutine ());
	}

	/// <summary>
	/// All three arrows show for 1.5 s, go off for 0.5 s, light one by one every 0.5 s, hold for 1
	/// s, then go off. After 0.2 s a single lit arrow runs 3, 2, 1 three times at 0.15 s a step,
	/// nine steps or 1.35 s in all, and then every arrow stays off for 0.8 s. The sum is
	/// 1.5+0.5+0.5+0.5+1+0.2+1.35+0.8 = 6.35 s.
	/// </summary>
	IEnumerator FlashRoutine(){
		dashboardArrow1.gameObject.SetActive (true);
		dashboardArrow2.gameObject.SetActive (true);
		dashboardArrow3.gameObject.SetActive (true);
		yield return new WaitForSeconds (1.5f);
		dashboardArrow1.gameObject.SetActive (false);
		dashboardArrow2.gameObject.SetActive (false);
		dashboardArrow3.gameObject.SetActive (false);
		yield return new WaitForSeconds (0.5f);
		dashboardArrow1.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		dashboardArrow2.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		dashboardArrow3.gameObject.SetActive (true);
		yield return new WaitForSeconds (1);
		dashboardArrow1.gameObject.SetActive (false);
		dashboardArrow2.gameObject.SetActive (false);
		dashboardArrow3.gameObject.SetActive (false);
		yield return new WaitForSeconds (0.2f);
		dashboardArrow3.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.15f);
		dashboardArrow3.gameObject.SetActive (false);
		dashboardArrow2.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.15f);
		dashboardArrow2.gameObject.SetActive (false);
		dashboardArrow1.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.15f);
		dashboardArrow1.gameObject.SetActive (false);
		dashboardArrow3.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.15f);
		dashboardArrow3.gameObject.SetActive (false);
		dashboardArrow2.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.15f);
		dashboardArrow2.gameObject.SetActive (false);
		dashboardArrow1.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.15f);
		dashboardArrow1.gameObject.SetActive (false);
		dashboardArrow3.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.15f);
		dashboardArrow3.gameObject.SetActive (false);
		dashboardArrow2.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.15f);
		dashboardArrow2.gameObject.SetActive (false);
		dashboardArrow1.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.15f);
		dashboardArrow1.gameObject.SetActive (false);
		yield return new WaitForSeconds (0.8f);
		// A fresh coroutine restarts the cycle from the all-on phase, and the current one ends
		// right after this call.
		StartCoroutine (FlashRoutine ());
	}
}
