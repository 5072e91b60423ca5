/*
 * Keeps per-team goal counts and passes each new goal on to the displays. AddScore increments the
 * team's counter, flashes the new total through the score visual manager, plays the celebration at
 * that team's goal base in the team colour, and refreshes the HUD ranking board. Awake expects the
 * goal managers as children named GoalManagerTeamA and GoalManagerTeamB, and a RankingPanel under
 * the object tagged HUD.
 */
using UnityEngine;

public class CaptureTheFlagScoreManager : MonoBehaviour
{
    PhotonView photonView;

    /// <summary>
    /// These local counters are changed only by AddScore in this class, and nothing here sends them
    /// over the network.
    /// </summary>
    public int scoreTeamA;
    public int scoreTeamB;

    CaptureTheFlagScoreVisualManager scoreVisualManager;

    CaptureTheFlagEventController eventController;

    CaptureTheFlagHUDAvatarPanelController hudAvatarPanelControllerCTF;

    CaptureTheFlagGoalManager teamAGoalManager;
    CaptureTheFlagGoalManager teamBGoalManager;

    void Awake()
	{
        this.photonView = GetComponent<PhotonView>();
        if (this.photonView == null)
        {
            Debug.LogError("PhotonVeiw is not present on CaptureTheFlagScoreManager ");
        }

        scoreVisualManager = FindObjectOfType<CaptureTheFlagScoreVisualManager>();
        if (scoreVisualManager == null)
        {
            Debug.LogError("scoreVisualManager is not present on CaptureTheFlagScoreManager");
        }

        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent<CaptureTheFlagEventController>();
        if (eventController == null)
        {
            Debug.LogError("eventController is not present on CaptureTheFlagScoreManager");
        }

        hudAvatarPanelControllerCTF = GameObject.FindGameObjectWithTag("HUD").transform.Find("RankingPanel").GetComponent<CaptureTheFlagHUDAvatarPanelController>();
        if (hudAvatarPanelControllerCTF == null)
        {
            Debug.LogError("hudAvatarPanelControllerCTF is not present on CaptureTheFlagScoreManager");
        }

        teamAGoalManager = transform.Find("GoalManagerTeamA").GetComponent<CaptureTheFlagGoalManager>();
        if (teamAGoalManager == null)
        {
            Debug.LogError("teamAGoalManager is not present on CaptureTheFlagScoreManager");
        }

        teamBGoalManager = transform.Find("GoalManagerTeamB").GetComponent<CaptureTheFlagGoalManager>();
        if (teamBGoalManager == null)
        {
            Debug.LogError("teamBGoalManager is not present on CaptureTheFlagScoreManager");
        }
    }

	public void AddScore(string team)
    {
        // Only "A" selects team A. Any other string, null included, is counted for team B.
        if(team == "A")
        {
            scoreTeamA++;
            scoreVisualManager.UpdateTeamAScore(scoreTeamA);
            teamAGoalManager.ShowAnimObj(CTFMultiplayerData.Instance.GetTeamColor(team));
        }
        else
        {
            scoreTeamB++;
            scoreVisualManager.UpdateTeamBScore(scoreTeamB);
            teamBGoalManager.ShowAnimObj(CTFMultiplayerData.Instance.GetTeamColor(team));

        }

        // The ranking board is refreshed for every goal, after the score text and celebration have
        // started.
        hudAvatarPanelControllerCTF.RefreshBoard();
    }

    /// <summary>
    /// Matches AddScore: any team other than "A" reads team B's count.
    /// </summary>
    public int GetScore(string team)
    {
        if(team == "A")
        {
            return scoreTeamA;
        }
        return scoreTeamB;
    }
}
