/*
 * Drives on-screen arrows and hint texts for flag events. Initialize records the team, player ID
 * and player object, picks the own and opponent base arrows by team, and hides both. The event
 * methods for pickup, drop and score each broadcast an RPC to all clients. Each client's handler
 * then reacts relative to its own recorded team: own-team events show base hints and arrows, while
 * enemy pickups show a left or right warning. Every method returns early unless readyForGame is
 * set.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;

public class CaptureTheFlagIndicatorManager : Photon.PunBehaviour
{

    public string myTeam;
    public int controllingPlayerID;
    GameObject baseArrowIndicator;
    GameObject opponentBaseArrowIndicator;
    GameObject playerObj;
    CaptureTheFlagOnScreenIndicatorController onScreenIndicatorController;
    bool readyForGame;

    public void Initialize (string team, int photonPlayerID, GameObject photonPlayerObj)
    {
        myTeam = team;
        controllingPlayerID = photonPlayerID;
        playerObj = photonPlayerObj;
        onScreenIndicatorController = GameObject.FindObjectOfType<CaptureTheFlagOnScreenIndicatorController> ();
        // Any team other than "A" is treated as team B.
        if (myTeam == "A") {
            baseArrowIndicator = ReferenceManager.Instance.Find ("TeamABaseArrow");
            opponentBaseArrowIndicator = ReferenceManager.Instance.Find ("TeamBBaseArrow");
        } else {
            baseArrowIndicator = ReferenceManager.Instance.Find ("TeamBBaseArrow");
            opponentBaseArrowIndicator = ReferenceManager.Instance.Find ("TeamABaseArrow");
        }
        baseArrowIndicator.SetActive (false);
        opponentBaseArrowIndicator.SetActive (false);
    }

    public void ShowBaseIndicator ()
    {
        if (!readyForGame) {
            return;
        }
        onScreenIndicatorController.ShowOpponentBaseIndicator
        (Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("IndicatorStealOpponentFlag"), 8f);
    }

    public void PickedUpFlagIndicator (string team, int photonPlayerID)
    {
        if (!readyForGame) {
            return;
        }
        photonView.RPC ("PickedUpFlagIndicatorRPC", PhotonTargets.All, team, photonPlayerID);
    }

    [PunRPC]
    public void PickedUpFlagIndicatorRPC (string team, int photonPlayerID)
    {
        if (!readyForGame) {
            return;
        }
        // The carrier's own client is told to bring the flag home and teammates are told to help;
        // in both cases the home base arrow is shown.
        if (team == myTeam) {
            if (photonPlayerID == controllingPlayerID) {
                onScreenIndicatorController.ShowMyBaseIndicator
                    (Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("IndicatorReturnFlagToBase"), 8f);
            } else {
                onScreenIndicatorController.ShowMyBaseIndicator
                    (Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("IndicatorHelpTeamMate"), 8f);
            }
            baseArrowIndicator.SetActive (true);
        } else {
            var playerTransform = FindPlayerObjByID (photonPlayerID).transform;
            // InverseTransformPoint gives the carrier's position in this player's local space. A
            // negative x means the carrier is to the left; e.g. a local x of -40 shows the left
            // indicator.
            if (playerObj.transform.InverseTransformPoint (playerTransform.position).x < 0) {
                onScreenIndicatorController.ShowLeftIndicator
                    (Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("IndicatorFlagStolen"), 8f);
            } else {
                onScreenIndicatorController.ShowRightIndicator
                    (Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("IndicatorFlagStolen"), 8f);
            }
        }
    }

    public void DroppedFlagIndicator (string team, int photonPlayerID)
    {
        if (!readyForGame) {
            return;
        }
        photonView.RPC ("DroppedFlagIndicatorRPC", PhotonTargets.All, team, photonPlayerID);
    }

    [PunRPC]
    public void DroppedFlagIndicatorRPC (string team, int photonPlayerID)
    {
        if (!readyForGame) {
            return;
        }
        // Only the base arrow of the team whose member dropped the flag is hidden; clients on the
        // other team change nothing.
        if (team == myTeam) {
            baseArrowIndicator.SetActive (false);
        }
    }

    public void Scored (string team, int photonPlayerID)
    {
        if (!readyForGame) {
            return;
        }
        photonView.RPC ("ScoredRPC", PhotonTargets.All, team, photonPlayerID);
    }

    [PunRPC]
    public void ScoredRPC (string team, int photonPlayerID)
    {
        if (!readyForGame) {
            return;
        }
        // After the own team scores, the hint switches back to stealing the opponent's flag and
        // the base arrow is hidden.
        if (team == myTeam) {
            onScreenIndicatorController.ShowOpponentBaseIndicator
                (Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("IndicatorStealOpponentFlag"), 8f);
            baseArrowIndicator.SetActive (false);
        }
    }

    GameObject FindPlayerObjByID (int id)
    {
        if (!readyForGame) {
            return null;
        }
        // Searches all player managers in the scene on each call.
        List<CaptureTheFlagPlayerManager> ctfPlayerManagerList = FindObjectsOfType<CaptureTheFlagPlayerManager> ().ToList ();

        // Matches by PhotonPlayer ID and skips managers whose controllingPlayer is unset.
        var result = ctfPlayerManagerList.Find (x => x.controllingPlayer != null && x.controllingPlayer.ID == id).gameObject;

        return result;
    }
}
