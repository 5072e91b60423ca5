/*
 * Sends the local player's horizontal and vertical input to the master client only when it
 * changes, and applies it to the player's movement there. Update calls TransmitInputState every
 * frame for the owning client. Non-master clients send an RPC to the master. A master that owns
 * the player applies its own input after a delay equal to the ping sampled at Start.
 * SetControllingPlayer must run first; Activate then enables Update once that setup has happened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CaptureTheFlagInputStateManager : MonoBehaviour, IPunObservable {

	float networkInputStateHorizontal;
	float networkInputStateVertical;

	float prevTransmittedInputStateHorizontal;
	float prevTransmittedInputStateVertical;

	PhotonView photonView;

	InputState inputState;

	CaptureTheFlagPlayerMovement captureTheFlagPlayerMovement;

	public bool isEnabled;

	PhotonPlayer controllingPlayer;

	int ping;

	bool readyForGame;

	void Start ()
	{
		// Ping is sampled once at Start, in milliseconds, and reused for every delayed master
		// input.
		ping = PhotonNetwork.GetPing ();
	}

	public void SetControllingPlayer (PhotonPlayer player)
	{
		photonView = GetComponent<PhotonView> ();
		inputState = GameObject.FindGameObjectWithTag ("EventController").GetComponent<InputState> ();
		if (inputState == null) {
			Debug.LogError ("inputState is null");
		}
		captureTheFlagPlayerMovement = GetComponent<CaptureTheFlagPlayerMovement> ();
		controllingPlayer = player;
		readyForGame = true;
	}

	public void Activate ()
	{
		StartCoroutine (ActivateRoutine ());
	}

	IEnumerator ActivateRoutine ()
	{
		// Polls every 0.1 s until SetControllingPlayer has run, so Activate may be called earlier.
		while (!readyForGame) {
			yield return new WaitForSeconds (0.1f);
		}
		Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Activate CaptureTheFlagInputStateManager");
		if (!isEnabled) {
			Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Adding Players to ctfPlayerManagerList");
			isEnabled = true;
		}
	}

	void Update ()
	{
		if (!isEnabled || !readyForGame) {
			return;
		}
		if (!PhotonNetwork.connected) {
			// After a disconnect, one zero state is forced if the last sent values were nonzero,
			// so the player does not keep moving on stale input; once zeros are recorded, this
			// stops.
			if (!prevTransmittedInputStateHorizontal.Equals (0f) || !prevTransmittedInputStateVertical.Equals (0f)) {
				TransmitInputState (true);
			}
			return;
		}
		if (controllingPlayer == PhotonNetwork.player && !captureTheFlagPlayerMovement.IsDisabled ()) {
			TransmitInputState ();
		}
	}

	public void TransmitInputState (bool forceZero = false)
	{
		if (controllingPlayer.ID == PhotonNetwork.player.ID) {
			if (!readyForGame || (!PhotonNetwork.connected && !forceZero)) {
				return;
			}
		}
		

		float newInputStateHorizontal = inputState.horizontalMag;
		float newInputStateVertical = inputState.verticalMag;
		if (forceZero) {
			newInputStateHorizontal = 0f;
			newInputStateVertical = 0f;
		}
		// Only changed values are sent, so RPC traffic is limited to input transitions.
		if ((!newInputStateHorizontal.Equals (prevTransmittedInputStateHorizontal)) || (!newInputStateVertical.Equals (prevTransmittedInputStateVertical))) {
			if (PhotonNetwork.isMasterClient) {
				if (gameObject.activeInHierarchy) {
					StartCoroutine (DelayMasterInput (newInputStateHorizontal, newInputStateVertical));
				}
			} else {
				photonView.RPC ("TransmitInputStateRPC", PhotonTargets.MasterClient, newInputStateHorizontal, newInputStateVertical, controllingPlayer.ID);
			}
		}
		// The previous values update even when nothing was sent, including after forced zeros.
		prevTransmittedInputStateHorizontal = newInputStateHorizontal;
		prevTransmittedInputStateVertical = newInputStateVertical;
	}

	IEnumerator DelayMasterInput (float newInputStateHorizontal, float newInputStateVertical)
	{
		// E.g. a ping of 80 waits 0.08 s; multiplying by 1f first keeps the division from
		// truncating to zero.
		yield return new WaitForSeconds(ping * 1f / 1000f);
		networkInputStateHorizontal = newInputStateHorizontal;
		networkInputStateVertical = newInputStateVertical;
		captureTheFlagPlayerMovement.SetNetworkInputStates (networkInputStateHorizontal, newInputStateVertical);
	}

	[PunRPC]
	public void TransmitInputStateRPC (float newInputStateHorizontal, float newInputStateVertical, int playerId)
	{
		if (!readyForGame) {
			return;
		}
		networkInputStateHorizontal = newInputStateHorizontal;
		networkInputStateVertical = newInputStateVertical;
		captureTheFlagPlayerMovement.SetNetworkInputStates (networkInputStateHorizontal, newInputStateVertical);
	}

	public void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{
	}
}
