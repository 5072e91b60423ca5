/*
 * Spawns a Capture the Flag power-up every 10 seconds on the master client, at a random x along
 * the top edge of the level bounds, and picks bubble or radiation with even odds. On enable or a
 * master change it waits for the Photon connection and then starts the generator only if this
 * client is master. A spawn first reuses an inactive object from the matching pool and tells all
 * clients by list index to show it. Otherwise it instantiates a new networked scene object. The
 * pools are filled through SlaveAddObjectToPool and the Add methods, so an index means the same
 * object only while every client's list keeps the same order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CaptureTheFlagPowerupSpawner : MonoBehaviour, IMasterChangeSubscriber, IPhotonPoolManager {

	private int bubbleCount = 0;
	private int radiationPowerupCount = 0;
	
	private Camera mainCamera;
	private float screenTop;
	private float screenBottom;
	private float screenLeft;
	private float screenRight;

	private List<GameObject> bubblePool = new List<GameObject>();
	private List<GameObject> radiationPowerupPool = new List<GameObject>();

	public bool isActive = true;

	private bool isMasterClient;
	private byte updateSkip = 0;
	
	private PhotonView photonView;
	
	private Coroutine prefabGeneratorCoroutine;
	private Coroutine waitTillConnectedCoroutine;

	private BoxCollider2D levelBounds;

	void Awake () {
		mainCamera = Camera.main;
		photonView = GetComponent<PhotonView>();
		// Starts disabled, so the connection wait in OnEnable does not begin until something sets
		// enabled to true or calls MasterChanged.
		enabled = false;
		
		// The collider's world bounds give the spawn x range and the spawn height.
		levelBounds = ReferenceManager.Instance.Find("LevelBounds").GetComponent<BoxCollider2D>();
	}
	
	/// <summary>
	/// Restarts the wait so master status is read again; a client that is no longer master ends
	/// with no generator running.
	/// </summary>
	public void MasterChanged() {
		if(waitTillConnectedCoroutine != null) {	StopCoroutine(waitTillConnectedCoroutine);	}
		waitTillConnectedCoroutine = StartCoroutine(WaitTillPhotonConnected());
	}
	
	void OnEnable() {
		if(waitTillConnectedCoroutine != null) {	StopCoroutine(waitTillConnectedCoroutine);	}
		waitTillConnectedCoroutine = StartCoroutine(WaitTillPhotonConnected());
	}
	
	IEnumerator WaitTillPhotonConnected() {
		// Polls once per frame end until connected.
		while(PhotonNetwork.connected == false) {	yield return new WaitForEndOfFrame();	}
		
		isMasterClient = PhotonNetwork.isMasterClient;
		// Stops any earlier generator so two never run at once, including when this client is not
		// master.
		if(prefabGeneratorCoroutine != null) {	StopCoroutine(prefabGeneratorCoroutine);	prefabGeneratorCoroutine = null;	}

		if(isMasterClient) {
			prefabGeneratorCoroutine = StartCoroutine(PrefabGenerator());
			
			screenTop = mainCamera.ViewportToWorldPoint(new Vector3(0f,1f, 0f)).y;
			screenBottom = mainCamera.ViewportToWorldPoint(new Vector3(0f,0f, 0f)).y;
			screenLeft = mainCamera.ViewportToWorldPoint(new Vector3(0f,0f, 0f)).x;
			screenRight = mainCamera.ViewportToWorldPoint(new Vector3(1f,0f, 0f)).x;
		}
	}
	
	/// <summary>
	/// Runs forever until stopped by Disable or a master change. Each tick waits 10 seconds first, so nothing spawns
	/// in the first 10 seconds.
	/// </summary>
	IEnumerator PrefabGenerator() {
		while(true) {
			yield return new WaitForSeconds(10);
			if(isActive){
				// The x is random across the bounds and y is their top, e.g. bounds x -10..10 with
				// max y 5 give (x in [-10,10], 5, 0).
				Vector3 randomSpawnPoint = new Vector3(Random.Range(levelBounds.bounds.min.x,levelBounds.bounds.max.x),levelBounds.bounds.max.y,0);
				float random = Random.value;
				// Random.value is in [0,1], so below 0.5 spawns a bubble and the rest a radiation
				// power-up.
				if(random < 0.5){
					BubbleSpawn(0, randomSpawnPoint);
				} else {
					RadiationPowerupSpawn(0, randomSpawnPoint);
				}
			}
		}
	}
	
	void BubbleSpawn(float delay,Vector3 position) {
		if(!isActive) {	return;	}
		GameObject obj = GetInactiveBubbleObject();
		if(obj == null) {
			// Used only when no pooled bubble is inactive; the counter is appended to the name, so
			// the first gets 0, the next 1.
			obj = PhotonNetwork.InstantiateSceneObject("CaptureTheFlagBubblePowerup", position, Quaternion.identity, 0, null);
			obj.name = obj.name+ bubbleCount++;
		} else {
			// Moves the reused object and activates it here; other clients were already told by
			// the RPC in GetInactiveBubbleObject.
			obj.transform.position = position;
			obj.gameObject.SetActive(true);
		}
	}
	
	GameObject GetInactiveBubbleObject() {
		int index = 0; 
		foreach(GameObject obj in bubblePool) {
			// The first inactive bubble wins, and its list position is what all clients receive.
			if(obj.active == false) {
				photonView.RPC("UnhideBubbleInArray", PhotonTargets.All, index);
				return obj;
			}
			++index;
		}
		return null;
	}
	
	[PunRPC]
	public void UnhideBubbleInArray(int index) {
		// The index comes from the master's list, so this client's list must hold that object at
		// the same position.
		bubblePool[index].SetActive(true);
	}
	
	public void AddBubbleToArray(GameObject obj) {
		bubblePool.Add(obj);
	}
	void RadiationPowerupSpawn(float delay,Vector3 position) {
		if(!isActive) {	return;	}
		GameObject obj = GetInactiveRadiationPowerupObject();
		if(obj == null) {
			obj = PhotonNetwork.InstantiateSceneObject("CaptureTheFlagRadiationPowerup", position, Quaternion.identity, 0, null);
			obj.name = obj.name+ radiationPowerupCount++;
		} else {
			obj.transform.position = position;
			obj.gameObject.SetActive(true);
		}
	}
	
	GameObject GetInactiveRadiationPowerupObject() {
		int index = 0; 
		foreach(GameObject obj in radiationPowerupPool) {
			if(obj.active == false) {
				// Same scheme as for bubbles: the index of the first inactive entry is broadcast
				// to all clients.
				photonView.RPC("UnhideRadiationPowerupInArray", PhotonTargets.All, index);
				return obj;
			}
			++index;
		}
		return null;
	}
	
	[PunRPC]
	public void UnhideRadiationPowerupInArray(int index) {
		// Index from the master; it relies on this list matching the master's order.
		radiationPowerupPool[index].SetActive(true);
	}
	
	public void AddRadiationPowerupToArray(GameObject obj) {
		radiationPowerupPool.Add(obj);
	}
	
	/// <summary>
	/// Clearing isActive also makes both spawn methods return early. If the component is enabled
	/// again, the generator may run but spawns nothing until isActive is set back to true.
	/// </summary>
	public void Disable () {
		isActive = false;
		if(prefabGeneratorCoroutine != null) {	StopCoroutine(prefabGeneratorCoroutine);	}
		if(waitTillConnectedCoroutine != null) {	StopCoroutine(waitTillConnectedCoroutine);	}
		enabled = false;
	}

	/// <summary>
	/// The pool name must match exactly; any other name adds nothing.
	/// </summary>
	public void SlaveAddObjectToPool(GameObject obj, string poolname){
		if(poolname == "Bubble") {
			AddBubbleToArray(obj);
		}
		if(poolname == "RadiationPowerup") {
			AddRadiationPowerupToArray(obj);
		}
	}

}
