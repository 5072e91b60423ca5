/*
 * Caches the PhotonView and the child TextMeshPro label, then clears the label's text on start.
 */
using UnityEngine;
using TMPro;

public class JetpackPartyPlayerMonitor : MonoBehaviour {

    private PhotonView photonView;
    private TextMeshPro tmp;

    private void Awake() {
        photonView = GetComponent<PhotonView>();
        tmp = GetComponentInChildren<TextMeshPro>();
    }

    private void Start() {
        tmp.text = string.Empty;
    }
}
