/*
 * Shows timed hint texts on left and right screen-edge indicators and plays each text as indicator
 * audio. The own-base and opponent-base methods pick a side from the local player's team. For team
 * "A" the own base is on the left and the opponent base on the right; any other team gets the
 * reverse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CaptureTheFlagOnScreenIndicatorController : MonoBehaviour
{
    public GameObject rightIndicatorObj;
    public GameObject leftIndicatorObj;
    public TextMeshProUGUI leftIndicatorText;
    public TextMeshProUGUI rightIndicatorText;

    public void ShowOpponentBaseIndicator (string indicatorText, float indicatorTimeOut = 8f)
    {
        if (Singleton<CTFMultiplayerData>.Instance.GetTeam (PhotonNetwork.player) == "A") {
            ShowRightIndicator (indicatorText, indicatorTimeOut);
        }
        else {
            ShowLeftIndicator (indicatorText, indicatorTimeOut);
        }
    }

    public void ShowMyBaseIndicator (string indicatorText, float indicatorTimeOut = 8f)
    {
        if (Singleton<CTFMultiplayerData>.Instance.GetTeam (PhotonNetwork.player) == "A") {
            ShowLeftIndicator (indicatorText, indicatorTimeOut);
        }
        else {
            ShowRightIndicator (indicatorText, indicatorTimeOut); 
        }
    }

    public void ShowLeftIndicator (string indicatorText, float indicatorTimeOut)
    {
        leftIndicatorObj.SetActive (true);
        leftIndicatorText.text = indicatorText;
        // Each call starts its own hide timer, so an earlier call's timer can hide a later message
        // on the same side before that message's own timeout ends.
        StartCoroutine (DelayedDisableObject (leftIndicatorObj, indicatorTimeOut));
		Singleton<AudioManager>.Instance.PlayIndicator (indicatorText, indicatorText.GetHashCode ().ToString ());
    }

    public void ShowRightIndicator (string indicatorText, float indicatorTimeOut)
    {
        rightIndicatorObj.SetActive (true);
        rightIndicatorText.text = indicatorText;
        StartCoroutine (DelayedDisableObject (rightIndicatorObj, indicatorTimeOut));
		Singleton<AudioManager>.Instance.PlayIndicator (indicatorText, indicatorText.GetHashCode ().ToString ());
    }

	IEnumerator DelayedDisableObject (GameObject ojbToDisablem, float timeOut)
	{
		// The wait uses real time, so the timeout still runs when Time.timeScale is zero.
		yield return new WaitForSecondsRealtime (timeOut);
		ojbToDisablem.SetActive (false);
	}
}
