/*
 * When Photon instantiates this object, it is registered under poolname with the JetpackParty
 * asteroid spawner found by tag; poolManager is assigned only in JetpackParty.
 */
using UnityEngine;

public class PhotonNetworkPoolMember : MonoBehaviour {

	public string poolname;
	IPhotonPoolManager poolManager;
	void Awake()
	{
		if (Singleton<Data>.Instance.currentGameType == GameType.JetpackParty) {
			poolManager = GameObject.FindGameObjectWithTag("PhotonPool").GetComponent<JetpackPartyAsteroidSpawner>();
		}
	}
	void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		poolManager.SlaveAddObjectToPool(gameObject, poolname);
	}
}
