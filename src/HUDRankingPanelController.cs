using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// The multiplayer ranking ("RankingPanel" in the game, "PostMultiRankingPanel" after it): the
/// players of MultiplayerData, most diamonds first, one per row. A row is a child of the panel with
/// a "NameLabel" (TextMeshProUGUI) and an "Avatar" (RankingAvatarController in the game,
/// PostMultiRankingAvatarController after it); rows past the player count are hidden.
/// </summary>
public class HUDRankingPanelController : MonoBehaviour
{
    private class Row
    {
        public GameObject gameObject;
        public TextMeshProUGUI nameLabel;
        public AvatarControllerBase avatar;
        public string studentId;
    }

    private List<Row> rows;

    /// <summary>
    /// Rows are collected on first use, since the post-game panel may never have been active.
    /// </summary>
    private void CollectRows()
    {
        rows = new List<Row>();
        foreach (Transform child in transform)
        {
            Transform nameLabel = child.Find("NameLabel");
            Transform avatar = child.Find("Avatar");
            if (nameLabel != null && avatar != null)
            {
                rows.Add(new Row { gameObject = child.gameObject, nameLabel = nameLabel.GetComponent<TextMeshProUGUI>(), avatar = avatar.GetComponent<AvatarControllerBase>() });
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Writes each row's name and score. With keepAvatars (the in-game updates on every diamond)
    /// a row redraws its avatar only when another player moved into it.
    /// </summary>
    public void UpdateBoard(bool keepAvatars = false)
    {
        if (rows == null)
        {
            CollectRows();
        }

        PhotonPlayerWrapper[] players = Singleton<MultiplayerData>.Instance.JetpackPartyOrderedPlayers().ToArray();
        for (int i = 0; i < rows.Count; i++)
        {
            Row row = rows[i];
            if (i >= players.Length)
            {
                row.gameObject.SetActive(false);
                row.studentId = null;
                continue;
            }

            PhotonPlayerWrapper player = players[i];
            row.gameObject.SetActive(true);
            // A player who quit may hold -1 points; the score shows 0 and a QUIT line.
            row.nameLabel.text = player.name + ": <b><color=#A6E9FF>" + Mathf.Max(0, player.gamePoints) + "</color></b>"
                + (player.didQuit ? "\n<size=8>QUIT</size>" : string.Empty);

            string studentId = player.student_id.ToString();
            if (!keepAvatars || row.studentId != studentId)
            {
                row.studentId = studentId;
                row.avatar.DisplayMultiplayerAvatar(studentId, player.ID == PhotonNetwork.player.ID, player.PrimaryColorId,
                    player.IconId, player.visorId, player.PatternId, player.isGirl);
            }
        }
    }
}
