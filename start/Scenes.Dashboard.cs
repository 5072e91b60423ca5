/*
 * Builds the dashboard scene and registers it under SceneLoader.DashboardScene. It first makes two
 * prefabs: the heat map card under an inactive holder, and the store button registered in
 * Resources. Then the inactive DashboardHud gets its tree: navigation, play pointer, robot
 * messages, profile, the mission, progress, leaderboard and agent panels under CenterPanel, and
 * the pause menu. The hud's own controllers are added only once every child exists, and the hud is
 * activated last, so their Awake runs on a complete tree. Of the center panels, only MissionPanel
 * and ProgressTabs start active.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// The dashboard scene: the "DashboardHud" with its controllers, the navigation, mission, profile,
/// progress, leaderboard and agent store panels, the robot messages, the pause menu items, and the
/// prefabs the scripts instantiate (the heat map card and the store item button).
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Short names for the component types passed to Make over and over.
    /// </summary>
    static readonly Type Tmp = typeof(TextMeshProUGUI), Img = typeof(Image), Btn = typeof(Button), Line = typeof(UIMeshLine);

    static partial void RegisterDashboard()
    {
        Host.RegisterScene(SceneLoader.DashboardScene, BuildDashboard);
    }

    static void BuildDashboard()
    {
        // The heat map card prefab (an Inspector field) sits under an inactive holder, so only its
        // copies wake; the store button prefab is an asset loaded from Resources.
        var prefabs = Make("DashboardPrefabs", null);
        // Anything under this inactive holder stays asleep, so the card template's MathCardScript
        // never runs on the template.
        prefabs.SetActive(false);
        var card = Make("MathCard", prefabs.transform, Img, typeof(MathCardScript));
        Make("Label", card.transform, Tmp);
        // Made with no parent and left active, then registered under the path the store scripts
        // load.
        var item = Make("AgentStoreUnlockableButton", null, Btn);
        Make("Price", Make("BG_Prize", item.transform, Img).transform, Tmp);
        Make("Name", Make("BG_Name", item.transform).transform, Tmp);
        Make("SelectedFrame", item.transform);
        Make("UISelector", item.transform, Img);
        Resources.Register("Prefabs/AgentStoreUnlockableButton", item);

        // The hud wakes once all of it is built and its Inspector fields are set.
        var hud = Make("DashboardHud", null);
        hud.SetActive(false);
        var container = Make("DashboardContainer", hud.transform).transform;
        // Three objects per tab: for "Agent", NavigationAgentButton,
        // NavigationAgentWalkthroughIndicator and NavigationLightBarAgent.
        foreach (string tab in new[] { "Agent", "Mission", "Progress", "Leaderboard" })
        {
            Make("Navigation" + tab + "Button", container, Btn, Tmp);
            Make("Navigation" + tab + "WalkthroughIndicator", container);
            Make("NavigationLightBar" + tab, container);
        }
        Make("NavigationLightBarTop", container, Line);
        Make("NavigationLightBarBottom", container, Line);
        Make("DashboardPlayButton", container, Btn);
        var pointer = Make("PlayPointerContainer", container).transform;
        // The three arrows exist before DashboardPlayArrowController is added to their container.
        for (int i = 1; i <= 3; i++) Make("DashboardArrow" + i, pointer, Img);
        pointer.gameObject.AddComponent<DashboardPlayArrowController>();
        var robot = Make("RobotMessagePanel", container).transform;
        Make("RobotMessageText", robot, Tmp);
        Make("RobotMessageOkButton", robot, Btn);
        Make("RobotMessageSmallText", Make("RobotMessageSmall", container).transform, Tmp);

        var profile = Make("ProfilePanel", container).transform;
        foreach (string label in new[] { "Name", "Procedure", "Level", "GameType" }) Make("DashboardProfile" + label + "Label", profile, Tmp);
        // The credits label carries its own listener for credit updates.
        Make("DashboardProfileCreditsLabel", profile, Tmp, typeof(DashboardAgentStoreCreditsUpdatedListener));
        foreach (string op in new[] { "Addition", "Subtraction", "Multiplication", "Division" })
            Make("DashboardProfile" + op + "HighlightImage", profile);
        Avatar("DashboardAvatar", profile, typeof(DashboardAvatarController), typeof(DashboardAvatarGenderEventListener));

        var center = Make("CenterPanel", container).transform;
        var mission = Make("MissionPanel", center).transform;
        foreach (string op in new[] { "Addition", "Subtraction", "Multiplication", "Division" })
        {
            Make("Mission" + op + "Button", mission, Btn, typeof(ProceduralImage), Tmp);
            Make("Mission" + op + "MeshLIne", mission, Line);
        }
        // Five game buttons; CaptureTheFlag's line is a ProceduralImage, the other four are
        // UIMeshLine.
        foreach (string game in new[] { "Racer", "Platform", "Defender", "JetpackParty", "CaptureTheFlag" })
        {
            Make("Mission" + game + "Button", mission, Btn);
            Make("Mission" + game + "MeshLine", mission, game == "CaptureTheFlag" ? typeof(ProceduralImage) : Line);
        }
        Make("MissionTitle", mission, Tmp);
        Make("MissionDescription", mission, Tmp);
        Make("MissionDemoImage", mission, Img);

        var progress = Make("ProgressPanel", center).transform;
        // The progress buttons stay active: their labels are looked up while the panel is hidden.
        var progressTabs = Make("ProgressTabs", center).transform;
        foreach (string op in new[] { "Addition", "Subtraction", "Multiplication", "Division" }) Make("Progress" + op + "Button", progressTabs, Btn, Img);
        for (int i = 1; i <= 3; i++) Make("ProgressLevel" + i + "Button", progressTabs, Btn, Tmp);
        // Six labels: ProgressPretestLabel, ProgressPretestDateLabel, ProgressPretestReasonLabel,
        // then the same three for Posttest.
        foreach (string test in new[] { "Pretest", "Posttest" })
            foreach (string label in new[] { "", "Date", "Reason" }) Make("Progress" + test + label + "Label", progress, Tmp);
        var heatMap = Make("ProgressHeatMapPanel", progress).transform;
        foreach (string label in new[] { "Level", "SemiMastered", "Mastered" }) Make("ProgressHeatMap" + label + "Label", heatMap, Tmp);
        Make("ProgressHeatMapCardsPanel", heatMap);

        var board = Make("LeaderboardPanel", center).transform;
        // Five rows, each with three labels, a place label in PlaceContainer, an avatar and a
        // DashboardLeaderboardContainer.
        foreach (string place in new[] { "First", "Second", "Third", "Fourth", "Fifth" })
        {
            var row = Make("Leaderboard" + place + "Place", board).transform;
            foreach (string label in new[] { "NameLabel", "SecondLabel", "ThirdLabel" }) Make(label, row, Tmp);
            Make("PlaceLabel", Make("PlaceContainer", row).transform, Tmp);
            Avatar("LeaderBoardAvatar", row, typeof(LeaderboardAvatarController));
            row.gameObject.AddComponent<DashboardLeaderboardContainer>();
        }
        // Four leaderboard game buttons, each with an image and a UIMeshLine.
        foreach (string game in new[] { "Racer", "Platform", "Defender", "JetpackParty" })
        {
            Make("Leaderboard" + game + "Button", board, Btn, Img);
            Make("Leaderboard" + game + "MeshLine", board, Line);
        }
        Make("LeaderboardGameTitleLabel", board, Tmp);
        Make("LeaderboardClassTitle", board, Tmp);

        var agent = Make("AgentPanel", center).transform;
        // The agent, progress and leaderboard panels start hidden, so the mission panel is what
        // shows first.
        agent.gameObject.SetActive(false);
        progress.gameObject.SetActive(false);
        board.gameObject.SetActive(false);
        var selection = Make("AgentUnlockableSelectionPanel", agent).transform;
        // The clock controller goes on DashboardAgentStoreClock, the text's parent, not on
        // clockText itself.
        Make("clockText", Make("DashboardAgentStoreClock", selection).transform, typeof(Text)).transform.parent.gameObject.AddComponent<DashboardAgentClockController>();
        Make("AgentUnlockablesButtonsPanel", selection, typeof(DashboardAgentStoreUnlockablesSpawnerEventListener), typeof(DashboardAgentUnlockableButtonLabelStatusChangeListener));
        Make("DashBoardCategoryTitleTxt", selection, Tmp);
        // One button per value of the category enum, named StoreCategory<value>Button, with its
        // controller told which category it stands for; a new enum value gets a button by itself.
        foreach (DashboardStoreCategoryButtonType type in Enum.GetValues(typeof(DashboardStoreCategoryButtonType)))
            Make("StoreCategory" + type + "Button", selection, Img, Btn, typeof(DashboardStoreCategoryButtonController))
                .GetComponent<DashboardStoreCategoryButtonController>().currentDashBoardStoreCategoryButtonType = type;
        // Each astronaut part carries its own listener for the matching agent choice.
        var astronaut = Make("DashboardAstronautDisplay", agent, typeof(DashboardAstronautDisplayController), typeof(DashboardAgentStoreGenderEventListener)).transform;
        Make("AstronautPattern", astronaut, Img, typeof(DashboardAgentPatternEventListener));
        Make("AstronautVisor", astronaut, Img, typeof(DashboardAgentVisorEventListener));
        Make("AstronautColor", astronaut, Img, typeof(DashboardColorController), typeof(DashboardAgentPrimaryColorEventListener));
        Make("AstronautIcon", astronaut, Img, typeof(DashboardAgentIconEventListener));
        var bot = Make("DashboardRobotDisplay", agent).transform;
        Make("RobotPattern", bot, Img, typeof(DashboardRobotPatternListener));
        Make("Icon", bot, Img);
        Make("Visor", bot, Img);
        bot.gameObject.AddComponent<DashboardRobotController>();
        var ship = Make("DashboardSpaceShipDisplay", agent).transform;
        Make("SpaceShipePattern", ship, Img, typeof(DashboardSpaceShipPatternListener));
        Make("Icon", ship, Img);
        ship.gameObject.AddComponent<DashboardSpaceShipController>();
        var turret = Make("DashboardTurretDisplay", agent).transform;
        Make("TurretPattern", turret, Img, typeof(DashboardTurretPatternListener));
        turret.gameObject.AddComponent<DashboardTurretController>();
        Make("DashboardIconDisplay", agent, Img, typeof(DashboardIconDisplayController));
        var gender = Make("DashboardGenderSelectionPanel", agent).transform;
        Make("BoyButton", gender, Btn);
        Make("GirlButton", gender, Btn);
        gender.gameObject.AddComponent<DashboardGenderSelectionController>();
        // The name is spelled as here for the lookup.
        var dialog = Make("DashbaordAgentStoreDialogBox", agent).transform;
        Make("MessageLabel", dialog, Tmp);
        Make("YesButton", dialog, Btn);
        Make("NoButton", dialog, Btn);
        dialog.gameObject.AddComponent<DashboardAgentStoreDialogBoxController>();

        var pause = Make("DashboardPauseMenu", container).transform;
        foreach (string name in new[] { "BugReportButton", "LogoutButton", "LogoutYesButton", "LogoutNoButton" }) Make(name, pause, Btn);
        var bugReport = Make("BugReportActivePanel", pause).transform;
        Make("BugReportActiveInput", bugReport, typeof(InputField), typeof(ProceduralImage));
        Make("BugReportActiveSendButton", bugReport, Btn);
        Make("BugReportActiveCancelButton", bugReport, Btn);
        var levels = Make("BugReportActiveDropdown", bugReport, typeof(Dropdown), typeof(ProceduralImage), typeof(BugReportLocalizationDropDownController));
        // Option 0 is the prompt; options 1 to 5 name the levels.
        levels.GetComponent<Dropdown>().AddOptions(new List<string> { "Please Select A Level", "Dashboard", "Platform", "Racer", "Defender", "Jetpack Party" });

        // These are added after the whole tree exists, while the hud is still inactive, so all of
        // them wake together when it is activated.
        hud.AddComponent<DashboardController>();
        hud.AddComponent<RobotMessagePanelController>();
        hud.AddComponent<RobotMessagePanelControllerSmall>();
        hud.AddComponent<DashboardProfilePanelController>();
        hud.AddComponent<DashboardMissionController>();
        // The card built under the inactive holder becomes the progress controller's template.
        hud.AddComponent<DashboardProgressController>().mathCardPrefab = card;
        hud.AddComponent<DashboardLeaderboardController>();
        hud.AddComponent<DashboardAgentStoreUnlockablesItemController>();
        hud.AddComponent<DashboardAgentCategorySelectionController>();
        hud.AddComponent<DashboardAgentStoreController>();
        hud.AddComponent<DashboardPauseMenuController>();
        hud.AddComponent<DashboardRemovePhotonViews>();
        hud.SetActive(true);
    }

    /// <summary>The avatar widget: base, visor, icon, pattern and ring, then its controllers.</summary>
    static void Avatar(string name, Transform parent, params Type[] controllers)
    {
        // The same avatar layout as CtfAvatar, but any number of controllers is added after the
        // five parts.
        var avatar = Make(name, parent);
        foreach (string part in new[] { "AvatarBase", "AvatarVisor", "AvatarIcon", "AvatarPattern" }) Make(part, avatar.transform, Img);
        Make("Ring", avatar.transform, typeof(ProceduralImage));
        foreach (var type in controllers) avatar.AddComponent(type);
    }
}
