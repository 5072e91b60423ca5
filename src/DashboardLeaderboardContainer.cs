/*
 * Fills one leaderboard row with text and an avatar. Awake finds three text labels, a place label
 * nested under PlaceContainer, and an avatar controller among the row's child objects, and the
 * setters then write strings into them or blank them. Each text setter clears the whole row when
 * any of its three fields is an empty string, so a row never shows a partial entry. The avatar is
 * set separately through SetUserEquippedUnlockables, which the controller calls after the text
 * setters.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DashboardLeaderboardContainer : MonoBehaviour
{
    /// <summary>
    /// Child labels are found by name in Awake, so the setters must not run before Awake or these
    /// fields are still null.
    /// </summary>
    TextMeshProUGUI nameLabel, secondLabel, thirdLabel, placeLabel;
    AvatarControllerBase avatarControllerBase;

    void Awake()
    {
        nameLabel = transform.Find("NameLabel").GetComponent<TextMeshProUGUI>();
        secondLabel = transform.Find("SecondLabel").GetComponent<TextMeshProUGUI>();
        thirdLabel = transform.Find("ThirdLabel").GetComponent<TextMeshProUGUI>();
        placeLabel = transform.Find("PlaceContainer").transform.Find("PlaceLabel").GetComponent<TextMeshProUGUI>();
        avatarControllerBase = transform.Find("LeaderBoardAvatar").GetComponent<AvatarControllerBase>();
    }

    /// <summary>
    /// Only an exact empty string triggers the clear; a null field does not match the comparison,
    /// so the labels are assigned as given.
    /// </summary>
    public void SetNameTimeDate(string name, string time, string date)
    {
        //Clear all Labels if there is no name in the leaderboard
        if (name == string.Empty || time == string.Empty || date == string.Empty)
        {
            Clear();
            return;
        }
        nameLabel.text = name;
        secondLabel.text = time;
        thirdLabel.text = date;
    }

    public void SetNameTimeDate(string name, string time, string date, bool should_be_question_mark)
    {
        //Clear all Labels if there is no name in the leaderboard
        if (name == string.Empty || time == string.Empty || date == string.Empty)
        {
            Clear();
            return;
        }
        nameLabel.text = name;
        secondLabel.text = time;
        thirdLabel.text = date;

        // The place label changes only in this overload, and Clear leaves it alone, so it keeps
        // whatever text was last set: a question mark, or 5 with a smaller th suffix set by the
        // TextMeshPro size tag.
        if (should_be_question_mark)
        {
            placeLabel.text = "?";
        }
        else
        {
            placeLabel.text = "5<size=-18>th";
        }

    }

    public void SetNameWinPercentGamesCount(string name, string winPercent, string gamesCount)
    {
        //Clear all Labels if there is no name in the leaderboard
        if (name == string.Empty || winPercent == string.Empty || gamesCount == string.Empty)
        {
            Clear();
            return;
        }
        nameLabel.text = name;
        secondLabel.text = winPercent;
        thirdLabel.text = gamesCount;
    }

    public void SetGenderAndColor(bool gender, string color)
    {
    }

    /// <summary>
    /// Blanks the three text labels and the avatar, but not the place label.
    /// </summary>
    public void Clear()
    {
        nameLabel.text = string.Empty;
        secondLabel.text = string.Empty;
        thirdLabel.text = string.Empty;
        avatarControllerBase.Clear();
    }
    public void SetUserEquippedUnlockables(string studentId)
    {
        // A null or empty id hides the avatar; any other id is passed to the avatar controller to
        // show that student's avatar.
        if (string.IsNullOrEmpty(studentId))
        {
            avatarControllerBase.Clear();
        }
        else
        {
            avatarControllerBase.DisplayLeaderboardAvatar(studentId);
        }
    }
}
