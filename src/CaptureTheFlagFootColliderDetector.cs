/*
 * Forwards trigger contacts with objects tagged PlayerHead to the collision manager on the same
 * root object, once SetControllingPlayer has cached that manager. The component is disabled on
 * clients that do not control this player.
 */
using UnityEngine;

public class CaptureTheFlagFootColliderDetector : MonoBehaviour
{
    CaptureTheFlagPlayerCollisionManager collisionManager;

    PhotonView photonView;
    PhotonPlayer controllingPlayer;
    bool activated;
    bool readyForGame;

    public void SetControllingPlayer (PhotonPlayer player)
    {
        controllingPlayer = player;
        activated = true;
        collisionManager = transform.root.GetComponent<CaptureTheFlagPlayerCollisionManager> ();
        photonView = transform.root.GetComponent<PhotonView> ();
        if (controllingPlayer.ID != PhotonNetwork.player.ID) {
            enabled = false;
        }
        readyForGame = true;
    }

    void OnTriggerEnter2D (Collider2D coll)
    {
        if (!readyForGame) {
            return;
        }
        // Both flags are set together in SetControllingPlayer, so until it runs no contact is
        // forwarded.
        if (activated) {
            if (coll.gameObject.tag == "PlayerHead") {
                collisionManager.IJumpedOnOtherPlayersHead (coll);
            }
        }
    }
}
