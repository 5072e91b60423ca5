/*
 * Drives the dashboard leaderboard panel. Awake caches five row containers, the per-game buttons,
 * the mesh-line highlights and two title labels, and Start wires the game buttons. SetGameType
 * records the chosen game, enables only that game's mesh line and rebuilds the title from
 * localized strings. When the current leaderboard held by Data is valid, it also calls
 * UpdateBoard. UpdateBoard clears all five rows, sets the class title and hands off to one
 * per-game filler, which reads that game's place 1 to 5 fields from the Leaderboard object.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using System.Linq;
using UnityEngine;

/// <summary>
/// Outside code may call UpdateBoard and SetInitialGameType once Awake has cached the scene
/// references; before that, every field used here is null.
/// </summary>
public class DashboardLeaderboardController : MonoBehaviour
{
    #region Private Variables
    //Leaderboard variables
    DashboardLeaderboardContainer leaderboardFirstPlace;
    DashboardLeaderboardContainer leaderboardSecondPlace;
    DashboardLeaderboardContainer leaderboardThirdPlace;
    DashboardLeaderboardContainer leaderboardFourthPlace;
    DashboardLeaderboardContainer leaderboardFifthPlace;
    GameObject leaderboardPanel;

    //Leaderboard Variables
    Image leaderboardRacerImage;
    Image leaderboardPlatformImage;
    Image leaderboardDefenderImage;

    /// <summary>
    /// There is one highlight line per game, and SetGameType enables exactly one of them for each
    /// of the four game types it handles.
    /// </summary>
    UIMeshLine leaderboardRacerMeshLine;
    UIMeshLine leaderboardPlatformMeshLine;
    UIMeshLine leaderboardDefenderMeshLine;
    UIMeshLine leaderboardJetpackPartyMeshLine;

    Button leaderboardRacerButton;
    Button leaderboardPlatformButton;
    Button leaderboardDefenderButton;
    Button leaderboardJetpackPartyButton;

    /// <summary>
    /// The game title label gets a localized prefix plus the game name, and the class title shows
    /// the leaderboard's class_name.
    /// </summary>
    TextMeshProUGUI leaderboardGameTitleLabel;
    TextMeshProUGUI leaderboardClassTitle;

    /// <summary>
    /// This is the last game passed to SetGameType. UpdateBoard reads it instead of taking the game
    /// as an argument to choose which set of leaderboard fields to show.
    /// </summary>
    GameType selectedGameType;
    #endregion

    void Awake()
    {
        // All references are fetched from ReferenceManager by object name, so these strings must
        // match the scene objects exactly.
        leaderboardPanel = ReferenceManager.Instance.Find("LeaderboardPanel");
        leaderboardFirstPlace = ReferenceManager.Instance.Find("LeaderboardFirstPlace").GetComponent<DashboardLeaderboardContainer>();
        leaderboardSecondPlace = ReferenceManager.Instance.Find("LeaderboardSecondPlace").GetComponent<DashboardLeaderboardContainer>();
        leaderboardThirdPlace = ReferenceManager.Instance.Find("LeaderboardThirdPlace").GetComponent<DashboardLeaderboardContainer>();
        leaderboardFourthPlace = ReferenceManager.Instance.Find("LeaderboardFourthPlace").GetComponent<DashboardLeaderboardContainer>();
        leaderboardFifthPlace = ReferenceManager.Instance.Find("LeaderboardFifthPlace").GetComponent<DashboardLeaderboardContainer>();

        // The racer, platform and defender button objects are each looked up twice, once here for
        // their Image and again below for their Button; no Image is cached for the jetpack party
        // button.
        leaderboardRacerImage = ReferenceManager.Instance.Find("LeaderboardRacerButton").GetComponent<Image>();
        leaderboardPlatformImage = ReferenceManager.Instance.Find("LeaderboardPlatformButton").GetComponent<Image>();
        leaderboardDefenderImage = ReferenceManager.Instance.Find("LeaderboardDefenderButton").GetComponent<Image>();

        leaderboardRacerMeshLine = ReferenceManager.Instance.Find("LeaderboardRacerMeshLine").GetComponent<UIMeshLine>();
        leaderboardPlatformMeshLine = ReferenceManager.Instance.Find("LeaderboardPlatformMeshLine").GetComponent<UIMeshLine>();
        leaderboardDefenderMeshLine = ReferenceManager.Instance.Find("LeaderboardDefenderMeshLine").GetComponent<UIMeshLine>();
        leaderboardJetpackPartyMeshLine = ReferenceManager.Instance.Find("LeaderboardJetpackPartyMeshLine").GetComponent<UIMeshLine>();


        leaderboardRacerButton = ReferenceManager.Instance.Find("LeaderboardRacerButton").GetComponent<Button>();
        leaderboardPlatformButton = ReferenceManager.Instance.Find("LeaderboardPlatformButton").GetComponent<Button>();
        leaderboardDefenderButton = ReferenceManager.Instance.Find("LeaderboardDefenderButton").GetComponent<Button>();
        leaderboardJetpackPartyButton = ReferenceManager.Instance.Find("LeaderboardJetpackPartyButton").GetComponent<Button>();

        leaderboardGameTitleLabel = ReferenceManager.Instance.Find("LeaderboardGameTitleLabel").GetComponent<TextMeshProUGUI>();
        leaderboardClassTitle = ReferenceManager.Instance.Find("LeaderboardClassTitle").GetComponent<TextMeshProUGUI>();
    }

    void Start()
    {
        // Listeners are added in Start, which Unity runs after every Awake, so the button fields
        // cached in Awake are already set.
        SetListeners();
    }

    /// <summary>
    /// This is the public entry point for showing the game stored in Data. It goes through
    /// SetGameType, so the highlight and title update and, if the leaderboard is valid, the rows
    /// redraw too.
    /// </summary>
    public void SetInitialGameType()
    {
        //Set the game type to basically get fired for the lines and text
        SetGameType(Singleton<Data>.Instance.currentGameType);
    }

    //Sets listeners for the leaderboard buttons
    void SetListeners()
    {
        // Each lambda captures a fixed game type, so a click always selects that game; clicking
        // the game already selected redraws it again.
        leaderboardRacerButton.GetComponent<Button>().onClick.AddListener(() => GameTypeChanged(GameType.Racing));
        leaderboardDefenderButton.GetComponent<Button>().onClick.AddListener(() => GameTypeChanged(GameType.Defender));
        leaderboardPlatformButton.GetComponent<Button>().onClick.AddListener(() => GameTypeChanged(GameType.Platform));
        leaderboardJetpackPartyButton.GetComponent<Button>().onClick.AddListener(() => GameTypeChanged(GameType.JetpackParty));
        leaderboardJetpackPartyButton.GetComponent<Button>().onClick.AddListener(() => GameTypeChanged(GameType.JetpackParty));
    }

    /// <summary>
    /// The button handler forwards to SetGameType with no checks of its own.
    /// </summary>
    void GameTypeChanged(GameType gameType)
    {
        SetGameType(gameType);
    }

    void SetGameType(GameType gameType)
    {
        // The selection is stored first because UpdateBoard, reached at the end of this method,
        // reads selectedGameType.
        selectedGameType = gameType;

        // Only these four game types change the lines and the title. Any other value still becomes
        // selectedGameType, and UpdateBoard then takes its final else branch.
        switch (gameType)
        {
            case GameType.Racing:
                //Leaderboard Mesh Lines
                leaderboardRacerMeshLine.enabled = true;
                leaderboardDefenderMeshLine.enabled = false;
                leaderboardPlatformMeshLine.enabled = false;
                leaderboardJetpackPartyMeshLine.enabled = false;

                //Leaderboard Game Board Stuff
                leaderboardGameTitleLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("ClasstimeInfo") + " <color=white>" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("SpaceRacerTitle");
                break;
            case GameType.Defender:
                //Leaderboard Mesh Lines
                leaderboardRacerMeshLine.enabled = false;
                leaderboardDefenderMeshLine.enabled = true;
                leaderboardPlatformMeshLine.enabled = false;
                leaderboardJetpackPartyMeshLine.enabled = false;

                //Leaderboard Game Board Stuff
                leaderboardGameTitleLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("ClasstimeInfo") + " <color=white>" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("EarthDefenderTitle");
                break;
            case GameType.Platform:
                //Leaderboard Mesh Lines
                leaderboardRacerMeshLine.enabled = false;
                leaderboardDefenderMeshLine.enabled = false;
                leaderboardPlatformMeshLine.enabled = true;
                leaderboardJetpackPartyMeshLine.enabled = false;

                //Leaderboard Game Board Stuff
                leaderboardGameTitleLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("ClasstimeInfo") + " <color=white>" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("MoonWalkerTitle");
                break;
            case GameType.JetpackParty:
                //Leaderboard Mesh Lines
                leaderboardRacerMeshLine.enabled = false;
                leaderboardDefenderMeshLine.enabled = false;
                leaderboardPlatformMeshLine.enabled = false;
                leaderboardJetpackPartyMeshLine.enabled = true;

                //Leaderboard Game Board Stuff
                leaderboardGameTitleLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("ClasstimeInfo") + " <color=white>" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("JetpackpartyTitle");
                break;
        }

        // Without a valid leaderboard, only the highlight and the title change, and the rows keep
        // what they showed before.
        if (Singleton<Data>.Instance.currentLeaderboard.IsValid())
        {
            UpdateBoard();
        }
    }

    public void UpdateBoard()
    {
        // All rows are cleared first so that a place missing for the new game does not keep the
        // previous game's entry. This matters most for jetpack party, whose rows 2 to 5 are
        // written only when a name exists.
        ClearEmptyLeaderboardNames();
        Leaderboard leaderboard = Singleton<Data>.Instance.currentLeaderboard;

        // The class title is set from the leaderboard for every game type before the rows are
        // filled.
        leaderboardClassTitle.text = leaderboard.class_name;
        // Any game type other than Defender, Platform or Racing falls to the jetpack party filler.
        if (selectedGameType == GameType.Defender)
        {
            UpdateBoardToDefenderGameType(leaderboard);
        }
        else if (selectedGameType == GameType.Platform)
        {
            UpdateBoardToPlatformGameType(leaderboard);
        }
        else if (selectedGameType == GameType.Racing)
        {
            UpdateBoardToRacerGameType(leaderboard);
        }
        else
        {
            UpdateBoardToJeptackPartyGameType(leaderboard);
        }
    }

    /// <summary>
    /// Fills the five rows from the defender fields in rank order. Only the fifth row uses the
    /// overload that also sets the place label from its should_be_question flag.
    /// </summary>
    void UpdateBoardToDefenderGameType(Leaderboard leaderboard)
    {
        leaderboardFirstPlace.SetGenderAndColor(leaderboard.defender_place_1_is_girl, leaderboard.defender_place_1_color);
        leaderboardFirstPlace.SetNameTimeDate(leaderboard.defender_place_1_name, leaderboard.defender_place_1_time, leaderboard.defender_place_1_date);

        leaderboardSecondPlace.SetGenderAndColor(leaderboard.defender_place_2_is_girl, leaderboard.defender_place_2_color);
        leaderboardSecondPlace.SetNameTimeDate(leaderboard.defender_place_2_name, leaderboard.defender_place_2_time, leaderboard.defender_place_2_date);

        leaderboardThirdPlace.SetGenderAndColor(leaderboard.defender_place_3_is_girl, leaderboard.defender_place_3_color);
        leaderboardThirdPlace.SetNameTimeDate(leaderboard.defender_place_3_name, leaderboard.defender_place_3_time, leaderboard.defender_place_3_date);

        leaderboardFourthPlace.SetGenderAndColor(leaderboard.defender_place_4_is_girl, leaderboard.defender_place_4_color);
        leaderboardFourthPlace.SetNameTimeDate(leaderboard.defender_place_4_name, leaderboard.defender_place_4_time, leaderboard.defender_place_4_date);

        leaderboardFifthPlace.SetGenderAndColor(leaderboard.defender_place_5_is_girl, leaderboard.defender_place_5_color);
        leaderboardFifthPlace.SetNameTimeDate(leaderboard.defender_place_5_name, leaderboard.defender_place_5_time, leaderboard.defender_place_5_date, leaderboard.defender_place_5_should_be_question);

        // Avatars are set after all the text because a text setter that finds an empty field calls
        // Clear, which also clears the avatar; setting avatars first would let that wipe an avatar
        // just shown.
        leaderboardFirstPlace.SetUserEquippedUnlockables(leaderboard.defender_place_1_id);
        leaderboardSecondPlace.SetUserEquippedUnlockables(leaderboard.defender_place_2_id);
        leaderboardThirdPlace.SetUserEquippedUnlockables(leaderboard.defender_place_3_id);
        leaderboardFourthPlace.SetUserEquippedUnlockables(leaderboard.defender_place_4_id);
        leaderboardFifthPlace.SetUserEquippedUnlockables(leaderboard.defender_place_5_id);
    }

    /// <summary>
    /// Same steps and order as the defender filler, reading the platform fields, including the
    /// fifth-place question flag.
    /// </summary>
    void UpdateBoardToPlatformGameType(Leaderboard leaderboard)
    {
        leaderboardFirstPlace.SetGenderAndColor(leaderboard.platform_place_1_is_girl, leaderboard.platform_place_1_color);
        leaderboardFirstPlace.SetNameTimeDate(leaderboard.platform_place_1_name, leaderboard.platform_place_1_time, leaderboard.platform_place_1_date);

        leaderboardSecondPlace.SetGenderAndColor(leaderboard.platform_place_2_is_girl, leaderboard.platform_place_2_color);
        leaderboardSecondPlace.SetNameTimeDate(leaderboard.platform_place_2_name, leaderboard.platform_place_2_time, leaderboard.platform_place_2_date);

        leaderboardThirdPlace.SetGenderAndColor(leaderboard.platform_place_3_is_girl, leaderboard.platform_place_3_color);
        leaderboardThirdPlace.SetNameTimeDate(leaderboard.platform_place_3_name, leaderboard.platform_place_3_time, leaderboard.platform_place_3_date);

        leaderboardFourthPlace.SetGenderAndColor(leaderboard.platform_place_4_is_girl, leaderboard.platform_place_4_color);
        leaderboardFourthPlace.SetNameTimeDate(leaderboard.platform_place_4_name, leaderboard.platform_place_4_time, leaderboard.platform_place_4_date);

        leaderboardFifthPlace.SetGenderAndColor(leaderboard.platform_place_5_is_girl, leaderboard.platform_place_5_color);
        leaderboardFifthPlace.SetNameTimeDate(leaderboard.platform_place_5_name, leaderboard.platform_place_5_time, leaderboard.platform_place_5_date, leaderboard.platform_place_5_should_be_question);

        leaderboardFirstPlace.SetUserEquippedUnlockables(leaderboard.platform_place_1_id);
        leaderboardSecondPlace.SetUserEquippedUnlockables(leaderboard.platform_place_2_id);
        leaderboardThirdPlace.SetUserEquippedUnlockables(leaderboard.platform_place_3_id);
        leaderboardFourthPlace.SetUserEquippedUnlockables(leaderboard.platform_place_4_id);
        leaderboardFifthPlace.SetUserEquippedUnlockables(leaderboard.platform_place_5_id);
    }

    /// <summary>
    /// Same steps and order as the defender filler, reading the racer fields, including the
    /// fifth-place question flag.
    /// </summary>
    void UpdateBoardToRacerGameType(Leaderboard leaderboard)
    {
        leaderboardFirstPlace.SetGenderAndColor(leaderboard.racer_place_1_is_girl, leaderboard.racer_place_1_color);
        leaderboardFirstPlace.SetNameTimeDate(leaderboard.racer_place_1_name, leaderboard.racer_place_1_time, leaderboard.racer_place_1_date);

        leaderboardSecondPlace.SetGenderAndColor(leaderboard.racer_place_2_is_girl, leaderboard.racer_place_2_color);
        leaderboardSecondPlace.SetNameTimeDate(leaderboard.racer_place_2_name, leaderboard.racer_place_2_time, leaderboard.racer_place_2_date);

        leaderboardThirdPlace.SetGenderAndColor(leaderboard.racer_place_3_is_girl, leaderboard.racer_place_3_color);
        leaderboardThirdPlace.SetNameTimeDate(leaderboard.racer_place_3_name, leaderboard.racer_place_3_time, leaderboard.racer_place_3_date);

        leaderboardFourthPlace.SetGenderAndColor(leaderboard.racer_place_4_is_girl, leaderboard.racer_place_4_color);
        leaderboardFourthPlace.SetNameTimeDate(leaderboard.racer_place_4_name, leaderboard.racer_place_4_time, leaderboard.racer_place_4_date);

        leaderboardFifthPlace.SetGenderAndColor(leaderboard.racer_place_5_is_girl, leaderboard.racer_place_5_color);
        leaderboardFifthPlace.SetNameTimeDate(leaderboard.racer_place_5_name, leaderboard.racer_place_5_time, leaderboard.racer_place_5_date, leaderboard.racer_place_5_should_be_question);

        leaderboardFirstPlace.SetUserEquippedUnlockables(leaderboard.racer_place_1_id);
        leaderboardSecondPlace.SetUserEquippedUnlockables(leaderboard.racer_place_2_id);
        leaderboardThirdPlace.SetUserEquippedUnlockables(leaderboard.racer_place_3_id);
        leaderboardFourthPlace.SetUserEquippedUnlockables(leaderboard.racer_place_4_id);
        leaderboardFifthPlace.SetUserEquippedUnlockables(leaderboard.racer_place_5_id);
    }

    /// <summary>
    /// Jetpack party rows show wins and losses instead of time and date. The second label is the
    /// localized Wins text plus the 1st_rounds string, and the third is the localized Losses text
    /// plus the sum of the 2nd, 3rd and 4th rounds.
    /// </summary>
    void UpdateBoardToJeptackPartyGameType(Leaderboard leaderboard)
    {
        leaderboardFirstPlace.SetGenderAndColor(leaderboard.jetpack_party_place_1_is_girl, leaderboard.jetpack_party_place_1_color);
        // The three round strings are parsed with int.Parse while the arguments are built, before
        // the row setter runs, so a null or non-numeric value throws an exception here. For
        // example, 2nd, 3rd and 4th rounds of 3, 1 and 0 give the Losses text, a space, then 4.
        leaderboardFirstPlace.SetNameWinPercentGamesCount(leaderboard.jetpack_party_place_1_name, GetWinText() + " " + leaderboard.jetpack_party_place_1_1st_rounds, GetLoseText() + " " + ((int.Parse(leaderboard.jetpack_party_place_1_2nd_rounds) + int.Parse(leaderboard.jetpack_party_place_1_3rd_rounds) + int.Parse(leaderboard.jetpack_party_place_1_4th_rounds))));

        // Places 2 to 5 are written only when their name is non-null and non-empty. Otherwise the
        // row stays as ClearEmptyLeaderboardNames left it, and its round fields are never parsed.
        if (leaderboard.jetpack_party_place_2_name != null && leaderboard.jetpack_party_place_2_name.Length > 0)
        {
            leaderboardSecondPlace.SetGenderAndColor(leaderboard.jetpack_party_place_2_is_girl, leaderboard.jetpack_party_place_2_color);
            leaderboardSecondPlace.SetNameWinPercentGamesCount(leaderboard.jetpack_party_place_2_name, GetWinText() + " " + leaderboard.jetpack_party_place_2_1st_rounds, GetLoseText() + " " + ((int.Parse(leaderboard.jetpack_party_place_2_2nd_rounds) + int.Parse(leaderboard.jetpack_party_place_2_3rd_rounds) + int.Parse(leaderboard.jetpack_party_place_2_4th_rounds))));
        }

        if (leaderboard.jetpack_party_place_3_name != null && leaderboard.jetpack_party_place_3_name.Length > 0)
        {
            leaderboardThirdPlace.SetGenderAndColor(leaderboard.jetpack_party_place_3_is_girl, leaderboard.jetpack_party_place_3_color);
            leaderboardThirdPlace.SetNameWinPercentGamesCount(leaderboard.jetpack_party_place_3_name, GetWinText() + " " + leaderboard.jetpack_party_place_3_1st_rounds, GetLoseText() + " " + ((int.Parse(leaderboard.jetpack_party_place_3_2nd_rounds) + int.Parse(leaderboard.jetpack_party_place_3_3rd_rounds) + int.Parse(leaderboard.jetpack_party_place_3_4th_rounds))));
        }

        if (leaderboard.jetpack_party_place_4_name != null && leaderboard.jetpack_party_place_4_name.Length > 0)
        {
            leaderboardFourthPlace.SetGenderAndColor(leaderboard.jetpack_party_place_4_is_girl, leaderboard.jetpack_party_place_4_color);
            leaderboardFourthPlace.SetNameWinPercentGamesCount(leaderboard.jetpack_party_place_4_name, GetWinText() + " " + leaderboard.jetpack_party_place_4_1st_rounds, GetLoseText() + " " + ((int.Parse(leaderboard.jetpack_party_place_4_2nd_rounds) + int.Parse(leaderboard.jetpack_party_place_4_3rd_rounds) + int.Parse(leaderboard.jetpack_party_place_4_4th_rounds))));
        }

        // Unlike the other games, the fifth row here never touches the place label, so it keeps
        // whatever text a time-based game last set there.
        if (leaderboard.jetpack_party_place_5_name != null && leaderboard.jetpack_party_place_5_name.Length > 0)
        {
            leaderboardFifthPlace.SetGenderAndColor(leaderboard.jetpack_party_place_5_is_girl, leaderboard.jetpack_party_place_5_color);
            leaderboardFifthPlace.SetNameWinPercentGamesCount(leaderboard.jetpack_party_place_5_name, GetWinText() + " " + leaderboard.jetpack_party_place_5_1st_rounds, GetLoseText() + " " + ((int.Parse(leaderboard.jetpack_party_place_5_2nd_rounds) + int.Parse(leaderboard.jetpack_party_place_5_3rd_rounds) + int.Parse(leaderboard.jetpack_party_place_5_4th_rounds))));
        }

        // Avatar calls run for all five places even when a row's text was skipped; a null or empty
        // id clears that row's avatar.
        leaderboardFirstPlace.SetUserEquippedUnlockables(leaderboard.jetpack_party_place_1_id);
        leaderboardSecondPlace.SetUserEquippedUnlockables(leaderboard.jetpack_party_place_2_id);
        leaderboardThirdPlace.SetUserEquippedUnlockables(leaderboard.jetpack_party_place_3_id);
        leaderboardFourthPlace.SetUserEquippedUnlockables(leaderboard.jetpack_party_place_4_id);
        leaderboardFifthPlace.SetUserEquippedUnlockables(leaderboard.jetpack_party_place_5_id);
    }

    /// <summary>
    /// Blanks every row, both text and avatar, leaving the place labels as they were; UpdateBoard
    /// runs it before any filler.
    /// </summary>
    void ClearEmptyLeaderboardNames()
    {
        leaderboardFirstPlace.Clear();
        leaderboardSecondPlace.Clear();
        leaderboardThirdPlace.Clear();
        leaderboardFourthPlace.Clear();
        leaderboardFifthPlace.Clear();
    }

    /// <summary>
    /// The localized prefix for the jetpack party wins label is looked up on every call rather than
    /// cached.
    /// </summary>
    public string GetWinText()
    {
        return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Wins");
    }

    /// <summary>
    /// The localized prefix for the losses label is fetched the same way as the wins text.
    /// </summary>
    public string GetLoseText()
    {
        return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Losses");
    }

    /// <summary>
    /// Returns a new list of the entries whose student_id equals studentId, in input order. The
    /// list is empty when none match, and a null array makes Where throw.
    /// </summary>
    public List<UserEquippedUnlockables> GetUserEquippedUnlockables(UserEquippedUnlockables[] userEquippedUnlockables, string studentId)
    {
        List<UserEquippedUnlockables> equippedUnlockables
            = userEquippedUnlockables.Where(p => p.student_id == studentId).ToList();

        return equippedUnlockables;
    }
}
