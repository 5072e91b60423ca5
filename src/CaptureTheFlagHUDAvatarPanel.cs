/*
 * Shows one slot of a team's HUD ranking: the player at playerIndex in that team's ordered list,
 * drawn as an avatar with a name and score label. Awake finds the "Avatar" and "NameLabel"
 * children. Start clears the avatar unless Refresh has already filled the slot, and Refresh
 * rereads the list each time it is called.
 */
using TMPro;
using UnityEngine;

public class CaptureTheFlagHUDAvatarPanel : MonoBehaviour
{
    public int playerIndex;
    public string playerTeam;

    /// <summary>
    /// Refresh sets this when a player fills the slot, so a Refresh that runs before Start is not
    /// wiped by Start's Clear.
    /// </summary>
    private bool hasBeenSet;

    private TextMeshProUGUI nameLabel;

    private AvatarControllerBase avatarControllerBase;
    private RankingAvatarController rankingAvatarController;

    void Awake()
    {
        SetComponents();
    }

    void Start()
    {
        if (!hasBeenSet)
        {
            Clear();
        }
    }

    private void SetComponents()
    {
        rankingAvatarController = transform.Find("Avatar").GetComponent<RankingAvatarController>();
        if (rankingAvatarController == null)
        {
            Debug.LogError("rankingAvatarController is null");
        }

        Transform avatar = transform.Find("Avatar");
        if (avatar == null)
        {
            Debug.LogError("avatar is null");
        }

        nameLabel = transform.Find("NameLabel").GetComponent<TextMeshProUGUI>();
        if (nameLabel == null)
        {
            Debug.LogError("namelabel is null");
        }

        if (avatar)
            avatarControllerBase = avatar.GetComponent<AvatarControllerBase>();
    }

	public void Clear()
    {
        avatarControllerBase.Clear();
    }

	public void Refresh()
    {
        CaptureTheFlagPhotonPlayerData[] allOrderedPlayers = CTFMultiplayerData.Instance.AllOnlineAndOfflineOrderedPlayersForTeam(playerTeam);
        // An index past the end of the list, such as index 3 on a team of three, means the slot is
        // empty and the avatar is cleared.
        if (playerIndex < allOrderedPlayers.Length)
        {
            CaptureTheFlagPhotonPlayerData player = allOrderedPlayers[playerIndex];

            bool didQuit = CTFMultiplayerData.Instance.CheckIfPlayerQuit(player.ID);
            bool isLocal = PhotonNetwork.player.ID == player.ID;
            Color teamColor = CTFMultiplayerData.Instance.GetTeamColor(player.team);
           
            hasBeenSet = true;

            // Both branches draw the same avatar. A player who quit only gains a QUIT line under
            // the score.
            if (didQuit)
            {
                if (nameLabel != null)
                {
                    SetNameAndScore(player.name, player.game_points.ToString(), true);
                }
                SetupPlayers(player.student_id, isLocal, player.IconId, player.PatternId, player.VisorId, player.is_girl, teamColor);
            }
            else
            {
                if (nameLabel != null)
                {
                    SetNameAndScore(player.name, player.game_points.ToString(), false);
                }
                SetupPlayers(player.student_id, isLocal, player.IconId, player.PatternId, player.VisorId, player.is_girl, teamColor);
            }
        }
        else
        {
            avatarControllerBase.Clear();
        }
    }

    void SetupPlayers(string studentId, bool isLocal, string iconId, string patternId, string visorId, bool isGirl, Color teamColor)
    {
        rankingAvatarController.BaseDisplayMultiplayerAvatar(studentId, isLocal, teamColor, iconId, visorId, patternId, isGirl);
    }

    public void SetNameAndScore(string name, string score, bool didQuit = false)
    {
        // For name "Player1", score "3" and didQuit true, the label reads "Player1:
        // <b><color=#A6E9FF>3</color></b>" followed by a newline and "<size=8>QUIT</size>", using
        // TextMeshPro rich text tags.
        nameLabel.text = name + ": <b><color=#A6E9FF>" + score + "</color></b>" + (didQuit ? "\n<size=8>QUIT</size>" : string.Empty);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {

    }
}
