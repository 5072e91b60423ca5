/*
 * Handles collisions for the local player only, since copies owned by other clients disable this
 * component in Awake. Asteroids and players with radiation active hit the player unless its
 * movement is disabled. Powerups and diamonds are removed through DeathScript.PhotonDeath and then
 * trigger a powerup or earn credits.
 */
using UnityEngine;

public class JetpackPartyPlayerCollisionManager : MonoBehaviour {
    private JetpackPartyEventController eventController;
    private JetpackPartyPlayerMovement playerMovement;
    private JetpackPartyPowerupManager powerupManager;

    private void Awake () {
        // Disabled copies never cache references, which is why OnCollisionEnter2D checks ownership
        // again.
        if (!GetComponent<PhotonView>().isLocal) {
            enabled = false;
            return;
        }
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent<JetpackPartyEventController>();
        playerMovement = GetComponent<JetpackPartyPlayerMovement>();
        powerupManager = GetComponent<JetpackPartyPowerupManager>();

        // Registers this object as the event controller's player.
        eventController.player = gameObject;
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (!GetComponent<PhotonView>().isLocal) {
            return;
        }
        
        if (coll.gameObject.tag == "Asteroid" && !playerMovement.IsDisabled())
        {
            eventController.LittleObjectBeatPlayer();
        }

        if (coll.gameObject.tag == "RadiationPowerup")
        {
            coll.gameObject.GetComponent<DeathScript>().PhotonDeath();
            powerupManager.PlayRadiation();
        }

        if (coll.gameObject.tag == "MagnetPowerup")
        {
            coll.gameObject.GetComponent<DeathScript>().PhotonDeath();
            powerupManager.PlayMagnet();
        }

        // A single diamond earns 1 credit and a cluster earns 5, but only while CanPickupItems is
        // true.
        if (coll.gameObject.tag == "Diamond" && playerMovement.CanPickupItems())
        {
            coll.gameObject.GetComponent<DeathScript>().PhotonDeath();
            eventController.EarnCreditsFromObject(coll.gameObject, 1);
        }

         if (coll.gameObject.tag == "DiamondCluster" && playerMovement.CanPickupItems())
        {
            coll.gameObject.GetComponent<DeathScript>().PhotonDeath();
            eventController.EarnCreditsFromObject(coll.gameObject, 5);
        }

        // Radiation is read from the other player's own powerup manager.
        if (coll.gameObject.tag == "Player" && coll.gameObject.GetComponent<JetpackPartyPowerupManager>().RadiationActive() && !playerMovement.IsDisabled()) {
            eventController.LittleObjectBeatPlayer();
        }
    }
}
