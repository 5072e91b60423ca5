/*
 * Shows networked announcement bars stacked inside a vertical layout group.
 * DisplayAnnouncementOnAll sends an RPC to every client. Each client's DisplayAnnouncementRPC
 * builds display and spoken text from the keys, plays the audio and calls ShowAnnouncement.
 * ShowAnnouncement reuses an inactive bar from announcementPool or instantiates a new one, and
 * puts it first so the newest bar sits on top. When maxAnnouncements bars are already active, the
 * text is stored in waitingAnnouncements instead of being shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class CaptureTheFlagAnnouncementManager : MonoBehaviour {

    public VerticalLayoutGroup verticalLayoutGroup;
    public GameObject announcementObj;
    public List<GameObject> announcementPool = new List<GameObject>();
    public List<AnnouncementData> waitingAnnouncements = new List<AnnouncementData>();

    public int maxAnnouncements;
    /// <summary>
    /// Suffix for the names of newly instantiated bars; it starts at 1 and increases only when a
    /// new object is created, so a reused bar keeps its old name.
    /// </summary>
    int announcementNumber = 1;
    public float announcementTimeout = 3f;


    PhotonView photonView;

    int num = 0;

    void Awake ()
    {
        photonView = GetComponent<PhotonView> ();
    }

    public void DisplayAnnouncementOnAll (string announcementKey, string playerOneKey, string playerTwoKey)
    {
        print ("DisplayAnnouncementOnAll" + ": " + announcementKey);
        // The sender's announcementTimeout and player ID travel with the RPC, so every client uses
        // the sender's timeout rather than its own.
        photonView.RPC("DisplayAnnouncementRPC", PhotonTargets.All,
            announcementKey, playerOneKey, playerTwoKey, announcementTimeout, PhotonNetwork.player.ID);
    }

    [PunRPC]
    void DisplayAnnouncementRPC (string announcementKey, string ownerTeamNameKey, string opponentTeamNameKey, float announcementTimeout, int ownerID)
    {
        var textToDisplay = Copy.AnnouncementTextToDisplay (announcementKey, ownerTeamNameKey, opponentTeamNameKey);
        var textToPlay = Copy.AnnouncementTextToPlay (announcementKey, ownerTeamNameKey, opponentTeamNameKey);
        // The hash of the spoken text is passed as a string identifier, so identical texts give
        // the same identifier.
        Singleton<AudioManager>.Instance.PlayAnnouncement (textToPlay, textToPlay.GetHashCode ().ToString ());
        ShowAnnouncement (textToDisplay, announcementTimeout);
    }

    public void ShowAnnouncement (string announcementText, float announcementTimeout)
    {
        // The limit is checked against active children of the layout group; e.g. with
        // maxAnnouncements 3 and three bars showing, a fourth call only queues its data.
        if (GetActiveAnnouncementCount () >= maxAnnouncements) {
            waitingAnnouncements.Add (new AnnouncementData (announcementText, announcementTimeout));
            return;
        }
        var announcement = GetInactiveAnnouncementObject ();
        if (announcement == null) {
            announcement = Instantiate (announcementObj, verticalLayoutGroup.transform);
            announcement.name = "Announcement-" + announcementNumber;
            // First sibling places the new bar at the top of the vertical layout.
            announcement.transform.SetAsFirstSibling ();
            announcement.SetActive (true);
            announcement.GetComponent<CaptureTheFlagAnnouncementBar> ().SetAnnouncementContent (announcementText, announcementTimeout);
            announcementPool.Add (announcement);
            announcementNumber++;
        } else {
            announcement.SetActive (true);
            announcement.transform.SetAsFirstSibling ();
            // A reused bar is reset before new content is set, so state from its previous
            // announcement does not carry over.
            announcement.GetComponent<CaptureTheFlagAnnouncementBar> ().Reset ();
            announcement.GetComponent<CaptureTheFlagAnnouncementBar> ().SetAnnouncementContent (announcementText, announcementTimeout);
        }
    }

    /// <summary>
    /// Counts every child of the layout group that is active in the hierarchy, whether or not it
    /// came from the pool.
    /// </summary>
    int GetActiveAnnouncementCount ()
    {
        int count = 0;
        foreach (Transform child in verticalLayoutGroup.transform) {
            if (child.gameObject.activeInHierarchy) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the first pooled bar that is inactive, or null when all bars are in use or the pool
    /// is empty, which makes ShowAnnouncement instantiate a new one.
    /// </summary>
    GameObject GetInactiveAnnouncementObject ()
    {
        foreach (var gameObject in announcementPool) {
            if (!gameObject.activeInHierarchy) { 
                return gameObject;
            }
        }
        return null;
    }

    public void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
    {
    }
}

/// <summary>
/// Holds queued announcement text with its timeout, stored when the visible limit is reached.
/// </summary>
public class AnnouncementData
{
    public string announcementText;
    public float announcementTimeOut;

    public AnnouncementData (string announcementText, float announcementTimeout)
    {
        this.announcementText = announcementText;
        this.announcementTimeOut = announcementTimeout;
    }
}
