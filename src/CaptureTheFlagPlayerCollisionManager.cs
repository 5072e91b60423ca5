/*
 * Runs the flag pickup, flag return and head-stomp rules for one player, on the master client
 * only. SetControllingPlayer caches scene and sibling components and marks the player active.
 * Update then scans for flags every seventh frame and tracks the vertical movement direction. A
 * pickup sets room and player custom properties, awards 400 points and announces to all clients;
 * touching one's own flag away from base sends it home. Head-stomps come from the foot detector;
 * against an opponent, they drop any carried flag at the stomp point, award 50 points and respawn
 * the victim.
 */
using UnityEngine;

public class CaptureTheFlagPlayerCollisionManager : MonoBehaviour
{
    CaptureTheFlagEventController eventController;
    CaptureTheFlagPlayerMovement playerMovement;
    CaptureTheFlagPowerupManager powerupManager;
    CaptureTheFlagPlayerManager controllingPlayerManager;
    CaptureTheFlagAnnouncementManager announcementManager;
    CaptureTheFlagScoreManager scoreManager;

    public bool movingDown;
    public bool movingUp;
    Rigidbody2D body;

    bool active;

    PhotonPlayer controllingPlayer;

    int flagCheckUpdate = 0;

    CaptureTheFlagFlagManager flagManagerA;
    CaptureTheFlagFlagManager flagManagerB;

	CaptureTheFlagNetworkManager captureTheFlagNetworkManager;

	bool readyForGame;

	void Awake ()
	{
		if (controllingPlayer != null) {
			readyForGame = true;
		}
	}

	public void SetControllingPlayer (PhotonPlayer player)
    {
        controllingPlayer = player;
        active = true;
        Initilization();
    }

    void Update ()
    {
        if (active) {
			if (PhotonNetwork.isMasterClient) {
				if (readyForGame) {
					CheckForFlag ();
					DetermineMovingDirection ();
				}
			}
		}
    }

    void Initilization()
    {
        // Setup must run before the Update checks, because it is what sets readyForGame.
        flagManagerA = ReferenceManager.Instance.Find("CaptureTheFlagFlagA").GetComponent<CaptureTheFlagFlagManager>();
        flagManagerB = ReferenceManager.Instance.Find("CaptureTheFlagFlagB").GetComponent<CaptureTheFlagFlagManager>();
		captureTheFlagNetworkManager = GameObject.FindGameObjectWithTag("EventController").GetComponent<CaptureTheFlagNetworkManager> ();
        playerMovement = GetComponent<CaptureTheFlagPlayerMovement>();
        powerupManager = GetComponent<CaptureTheFlagPowerupManager>();
        controllingPlayerManager = GetComponent<CaptureTheFlagPlayerManager>();
        announcementManager = FindObjectOfType<CaptureTheFlagAnnouncementManager>();
        scoreManager = FindObjectOfType<CaptureTheFlagScoreManager>();
        body = GetComponent<Rigidbody2D>();
		readyForGame = true;
    }

    void CheckForFlag ()
    {
        // The counter runs from 1 to 7 and the overlap check runs when it exceeds 6, so once every
        // seven frames.
        flagCheckUpdate++;
        if (flagCheckUpdate > 6) {
            flagCheckUpdate = 0;
            // The search box spans 130 units on each side of the player, from 20 units above to
            // 220 below its position.
            var upperLeft = new Vector3(transform.position.x - 130, transform.position.y + 20, transform.position.z);
            var lowerRight = new Vector3(transform.position.x + 130, transform.position.y - 220, transform.position.z);
            // Only colliders on the Flag layer are considered, and OverlapArea returns a single
            // collider, so at most one flag is handled per check.
            Collider2D coll = Physics2D.OverlapArea (upperLeft, lowerRight, 1 << LayerMask.NameToLayer("Flag"));
            if (coll && playerMovement.CanPickupItems () && coll.gameObject.GetComponent<CaptureTheFlagFlagManager> ().interactalbe) {
                var flagManager = coll.gameObject.GetComponent<CaptureTheFlagFlagManager> ();
                // An enemy flag is picked up; the player's own flag is only sent home when it is
                // off base.
                if (flagManager.flagTeam != controllingPlayerManager.myTeam) {
                    if (flagManager.flagTeam == "A") {
                        Singleton<CTFMultiplayerData>.Instance.SetRoomCustomBool ("flag_A_picked_up", true);
                    } else {
                        Singleton<CTFMultiplayerData>.Instance.SetRoomCustomBool ("flag_B_picked_up", true);
                    }
					Singleton<CTFMultiplayerData>.Instance.SetPlayerCustomBool (controllingPlayer, "has_flag", true);
					captureTheFlagNetworkManager.PlayerScoredPoints (controllingPlayer, 400);

                    // Setup is re-run if the cached references are missing before the announcement
                    // is sent.
                    if (announcementManager == null || controllingPlayerManager == null) {
                        Initilization();
                    }
                    announcementManager.DisplayAnnouncementOnAll("NotificationFlagPick", Singleton<CTFMultiplayerData>.Instance.GetMyTeamNameKey(controllingPlayer),
                        Singleton<CTFMultiplayerData>.Instance.GetOpponentTeamNameKey(controllingPlayer));
                } else if (!flagManager.onBase) {
                    flagManager.MoveToBase();
                    announcementManager.DisplayAnnouncementOnAll("NotificationFlagReturn", Singleton<CTFMultiplayerData>.Instance.GetMyTeamNameKey(controllingPlayer), null);
                }
            }
        }
    }

    void DetermineMovingDirection ()
    {
        // Velocity is converted to local space so up and down follow the player's rotation.
        Vector3 velocty = transform.InverseTransformDirection(body.velocity);
        if (velocty.y > 0f) {
            movingUp = true;
            movingDown = false;
        } else if (velocty.y < 0f) {
            movingUp = false;
            movingDown = true;
        } else {
            movingUp = false;
            movingDown = false;
        }
    }

    public void IJumpedOnOtherPlayersHead(Collider2D coll)
    {
        if (!active) {
            return;
        }
        if (!PhotonNetwork.isMasterClient) {
            return;
        }
		if (!readyForGame) {
			return;
		}
        if (playerMovement == null || controllingPlayerManager == null) {
            Initilization();
        }

		// The bounce is set even when the head belongs to a teammate.
		playerMovement.isBouncing = true;

		// The head collider's parent carries the other player's manager.
		var otherPlayerManager = coll.transform.parent.GetComponent<CaptureTheFlagPlayerManager>();
        if (otherPlayerManager.myTeam != controllingPlayerManager.myTeam) {
            // The stomped opponent loses item pickup whether or not it carried a flag.
            otherPlayerManager.GetComponent<CaptureTheFlagPlayerMovement>().SetCanPickupItems(false);
            if (otherPlayerManager.IsFlagActive()) {
				Singleton<CTFMultiplayerData>.Instance.SetPlayerCustomBool (otherPlayerManager.controllingPlayer, "has_flag", false);
                // A team A carrier holds flag B, so flag B is cleared and dropped at the head
                // position; a team B carrier has flag A handled the same way.
                if (otherPlayerManager.myTeam == "A") {
                    Singleton<CTFMultiplayerData>.Instance.SetRoomCustomBool("flag_B_picked_up", false);
                    flagManagerB.MoveToCustomPosition(coll.transform.position);
                } else {
                    Singleton<CTFMultiplayerData>.Instance.SetRoomCustomBool("flag_A_picked_up", false);
                    flagManagerA.MoveToCustomPosition(coll.transform.position);
                }
                if (announcementManager == null || controllingPlayerManager == null) {
                    Initilization();
                }
            }
            
			// The stomper earns 50 points before the victim is respawned.
			captureTheFlagNetworkManager.PlayerScoredPoints (controllingPlayer, 50);
            otherPlayerManager.DestroyAndRespawn();
        }
    }

}
