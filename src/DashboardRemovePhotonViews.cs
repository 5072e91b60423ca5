/*
 * Runs on wake and destroys every GameObject that carries a PhotonView, except the one holding
 * this component.
 */
using UnityEngine;

public class DashboardRemovePhotonViews : MonoBehaviour{
	void Awake(){
		PhotonView[] _gameObject=FindObjectsOfType<PhotonView>();
		foreach(PhotonView _p in _gameObject){
			if(_p.gameObject!=this.gameObject){
				Destroy(_p.gameObject);
			}
		}	
	}
}
