/*
 * Writes the two team score labels and makes a label blink when its score changes. Awake fills
 * both labels with the room's team name, the upper-cased "Team" translation and a score of 0. Each
 * update rebuilds the text with the new score, then toggles the label's GameObject off and on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CaptureTheFlagScoreVisualManager : MonoBehaviour
{
    public TextMeshProUGUI teamANameText;
    public TextMeshProUGUI teamBNameText;

    void Awake()
	{
        teamANameText.text = CTFMultiplayerData.Instance.GetRoomCustomString("team_A_name") + " " + LocalizationManager.Instance.GetCurrentTranslation("Team").ToUpper() + ": 0";
        teamBNameText.text = CTFMultiplayerData.Instance.GetRoomCustomString("team_B_name") + " " + LocalizationManager.Instance.GetCurrentTranslation("Team").ToUpper() + ": 0";

        if (teamANameText == null || teamBNameText == null)
        {
            Debug.LogError("Team Texts are not initialized properly");
        }
    }

	/// <summary>
	/// The coroutine starts only while this object is active in the hierarchy, because Unity will
	/// not start coroutines on inactive objects. When inactive, the label text is not updated at
	/// all.
	/// </summary>
	public void UpdateTeamAScore(int score)
    {
        if( this.gameObject.activeInHierarchy)
        {
            StartCoroutine(FlashUpdateTeamScore(teamANameText, score, "A"));
        }
    }

    public void UpdateTeamBScore(int score)
    {
        if (this.gameObject.activeInHierarchy)
        {
            StartCoroutine(FlashUpdateTeamScore(teamBNameText, score, "B"));
        }
    }

    IEnumerator FlashUpdateTeamScore(TextMeshProUGUI textmeshpro, int score, string team)
    {
        if (team == "A")
        {
            // With team name "Blue", a "Team" translation of "Team" and score 3, the label becomes
            // "Blue TEAM: 3".
            textmeshpro.text = CTFMultiplayerData.Instance.GetRoomCustomString("team_A_name") + " " + LocalizationManager.Instance.GetCurrentTranslation("Team").ToUpper() + ": " + score.ToString();
        }
        else
        {
            textmeshpro.text = CTFMultiplayerData.Instance.GetRoomCustomString("team_B_name") + " " + LocalizationManager.Instance.GetCurrentTranslation("Team").ToUpper() + ": " + score.ToString();
        }
        // Six cycles of 0.2 s hidden and 0.1 s shown make the blink last about 1.7 s, ending with
        // the label visible.
        textmeshpro.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        textmeshpro.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        textmeshpro.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        textmeshpro.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        textmeshpro.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        textmeshpro.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        textmeshpro.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        textmeshpro.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        textmeshpro.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        textmeshpro.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        textmeshpro.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        textmeshpro.gameObject.SetActive(true);
    }
}
