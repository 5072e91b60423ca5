using UnityEngine;
using System.Collections;


/// <summary>
/// A speed power-up that the local player collects on touch. It hides on every client, grants 20
/// credits and reappears after 10 seconds.
/// </summary>
public class CaptureTheFlagSpeedPowerupManager : MonoBehaviour, IPunObservable {

    //Controls whether the object will enable. It will continuously check whether the game has started and if it has it will enable it. 
    public bool isActive;                                  

	//photon view refs
	public PhotonView photonView;

	public ParticleSystem[] effectsSystems;
	public SpriteRenderer spriteRenderer;
	public CircleCollider2D circleCollider;

	public CaptureTheFlagEventController eventController;

	public bool readyForGame;

	void Awake(){
		eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent<CaptureTheFlagEventController>();
		readyForGame = true;
	}

	void Update(){
		// Polls the room's game_state until it reads "in_game"; after that this flag is only
		// changed by pickups and RPCs.
		if(!isActive && PhotonNetwork.connected) {	
		if(Singleton<CTFMultiplayerData>.Instance.GetRoomCustomString("game_state") == "in_game") {	
				isActive = true;
			}
		}

	}

	#region implemented abstract members of IPunObservable
	public void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{

	}
	#endregion

	void OnTriggerEnter2D(Collider2D collision) {
		//Is active is used to make sure only one player per speed power up respawn round gets it
		if(!readyForGame || !PhotonNetwork.connected)
			return;

		CaptureTheFlagPlayerManager player = collision.gameObject.GetComponent<CaptureTheFlagPlayerManager>();

		// Only the client that controls the touching player claims the pickup, so one touch yields
		// one claim and one credit award.
		if(isActive && collision.gameObject.tag == "Player" && player != null && player.controllingPlayer.ID == PhotonNetwork.player.ID && player.readyForGame)  {
			// State is cleared locally before the RPC so a second trigger on this client in the
			// same round is rejected at once.
			isActive = false;
			SetComponenetStates();
			photonView.RPC("ChangeStateRPC", PhotonTargets.All, isActive);

			CaptureTheFlagPowerupManager powerups = collision.gameObject.GetComponent<CaptureTheFlagPowerupManager>();

			if(powerups != null)
				powerups.GetSpeedPowerup();
	
			StartCoroutine(ReactivateObject());
			eventController.EarnCreditsFromObject(gameObject, 20);
			Singleton<AudioManager>.Instance.PlayGameRandomMallet();
		}
	}

	/// <summary>
	/// Only the collecting client runs this timer and broadcasts the reactivation.
	/// </summary>
	IEnumerator ReactivateObject() {
		yield return new WaitForSeconds(10);
		// If the game ended or the connection dropped during the wait, the power-up stays hidden.
		if(readyForGame && PhotonNetwork.connected) {
			isActive = true;
			SetComponenetStates();
			photonView.RPC("ChangeStateRPC", PhotonTargets.All, isActive);
		}
	}

	[PunRPC]
	public void ChangeStateRPC(bool activeRPC) {
		if(!readyForGame || !PhotonNetwork.connected)
			return;

		isActive = activeRPC;
		SetComponenetStates();
		// Every client also restores the power-up on its own, so it returns even if the collector leaves.
		if(!activeRPC)
			StartCoroutine(ReactivateLocally());
	}

	IEnumerator ReactivateLocally() {
		yield return new WaitForSeconds(10);
		if(readyForGame && PhotonNetwork.connected) {
			isActive = true;
			SetComponenetStates();
		}
	}

	/// <summary>
	/// Collider, sprite and particles always follow isActive together, so a hidden power-up cannot
	/// be touched.
	/// </summary>
	void SetComponenetStates(){
		foreach(ParticleSystem partcleSys in effectsSystems){
			if(isActive){
				partcleSys.Play();
			}
			else{
				partcleSys.Stop();
			}
		}
		circleCollider.enabled = isActive;
		spriteRenderer.enabled = isActive;
	}
}
