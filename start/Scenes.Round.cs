/*
 * Registers the learning-card and pretest scene builders and provides the helpers every game scene
 * shares. SceneRoot gives an inactive root, EventController the tagged controller object, Hud the
 * full in-game canvas, and Labels a batch of text objects. A builder makes the root, builds Hud
 * and the event controller under it, adds its own parts, and then activates the root so each
 * component wakes with the whole hierarchy present. Hud also registers the two points-label
 * prefabs the first time it runs.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The round scenes (learning cards, pre/post tests) and the in-game HUD that every game scene holds.
/// </summary>
public static partial class Scenes
{
    static partial void RegisterRound()
    {
        Host.RegisterScene(SceneLoader.SceneName(GameType.LearningCard), () =>
        {
            var root = SceneRoot();
            var hud = Hud(root.transform);
            Make("LearningCardGoButton", hud.transform, typeof(Button));
            // For each of the three parts there is a big panel with 3 images and a small panel
            // with 12. "SO", for example, gives LearningSOB1 to LearningSOB3 and LearningSOS1 to
            // LearningSOS12, for 45 images in all.
            foreach (var part in new[] { "FO", "SO", "A" })
            {
                var big = Make(part + "BigPanel", hud.transform, typeof(Image));
                var small = Make(part + "SmallPanel", hud.transform, typeof(Image));
                for (int i = 1; i <= 3; i++) Make("Learning" + part + "B" + i, big.transform, typeof(Image));
                for (int i = 1; i <= 12; i++) Make("Learning" + part + "S" + i, small.transform, typeof(Image));
            }
            // Added after all six panels and their images exist.
            hud.AddComponent<LearningCardDotController>();
            EventController(root.transform, typeof(LearningCardsEventController));
            root.SetActive(true);
        });
        // The pretest scene has only the shared HUD and a TestEventController.
        Host.RegisterScene(SceneLoader.SceneName(GameType.Pretest), () =>
        {
            var root = SceneRoot();
            Hud(root.transform);
            EventController(root.transform, typeof(TestEventController));
            root.SetActive(true);
        });
    }

    /// <summary>
    /// An inactive root for a game scene: build the HUD and the event controller under it, then
    /// SetActive(true), so that every Awake finds the others as in a loaded Unity scene.
    /// </summary>
    public static GameObject SceneRoot()
    {
        var root = new GameObject("Scene");
        // Deactivated before return. The caller must build under it and then call SetActive(true),
        // or nothing under it ever wakes.
        root.SetActive(false);
        return root;
    }

    /// <summary>The object tagged "EventController" with the scene's IEventController.</summary>
    public static GameObject EventController(Transform parent, params Type[] components)
    {
        // The given component types are passed straight to Make. With none, the object carries
        // only the tag.
        var go = Make("EventController", parent, components);
        go.tag = "EventController";
        return go;
    }

    /// <summary>
    /// The in-game HUD (tagged "HUD", a Canvas): top info bar, keypad, question panels, pause menu,
    /// flash message, streak meter, ranking panel, post-test and post-game menus, and the controllers
    /// on it. Made under an inactive parent (see SceneRoot); scene parts may add more before activating.
    /// </summary>
    public static GameObject Hud(Transform parent)
    {
        // The HUD is a Canvas tagged "HUD".
        var hud = Make("HUD", parent, typeof(Canvas));
        hud.tag = "HUD";
        var t = hud.transform;

        var top = Make("InfoTopPanel", t);
        Labels(top.transform, "InfoClockLabel", "InfoCountdownLabel", "InfoReasonLabel", "InfoSubReasonLabel", "InfoCreditsLabel", "InfoMasteredFractionLabel");
        // Both bars get a child named "Fill".
        Make("Fill", Make("InfoHealthBar", top.transform).transform);
        Make("Fill", Make("InfoEnergyBar", top.transform).transform);

        // Ten digit buttons, NumberButton0 to NumberButton9.
        for (int i = 0; i < 10; i++) Make("NumberButton" + i, t, typeof(Button));
        Make("PauseButton", t, typeof(Button));
        Make("LearningCardNextButton", t, typeof(Button));
        Make("LearningCardBackButton", t, typeof(Button));
        // Left empty here. GameHud fills it with the arrow controls for the single-player games.
        Make("VirtualControls", t);
        Labels(Make("FlashMessage", t).transform, "FlashMessageLabel");

        var pause = Make("PauseMenuBlur", t, typeof(Image));
        Labels(pause.transform, "PausedLabel");
        // Each button gets a label named after it, such as PausedResumeButton with
        // PausedResumeButtonLabel.
        foreach (var b in new[] { "PausedResume", "PausedMainMenu", "PausedLogout" })
            Labels(Make(b + "Button", pause.transform, typeof(Button)).transform, b + "ButtonLabel");
        // PauseDeniedLabel sits directly under the HUD, outside the pause menu.
        Labels(t, "PauseDeniedLabel");

        var game = Make("GameQuestionPanel", t);
        Labels(game.transform, "GameQuestionFirstOperandLabel", "GameQuestionProcedureLabel", "GameQuestionSecondOperandLabel", "GameQuestionAnswerLabel", "GameQuestionCorrectLabel");
        foreach (var line in new[] { "GameQuestionCorrectMeshLine", "GameQuestionFirstOperandGlowMeshLine", "GameQuestionSecondOperandGlowMeshLine", "GameQuestionAnswerGlowMeshLine" })
            Make(line, game.transform, typeof(UIMeshLine));
        var learning = Make("LearningQuestionPanel", t);
        // Two labels for each part. "Equals", for example, gives LearningEqualsLabel and
        // LearningEqualsPlainTextLabel, ten labels in total.
        foreach (var part in new[] { "FirstOperand", "Procedure", "SecondOperand", "Equals", "Answer" })
            Labels(learning.transform, "Learning" + part + "Label", "Learning" + part + "PlainTextLabel");
        var info = Make("LearningInfoPanel", t);
        Labels(info.transform, "LearningPageLabel", "LearningInstructionLabel");
        Make("LearningNextRoundButton", info.transform, typeof(Button));

        // Four levels times two sides gives eight images, Streak1L to Streak4R, each with a
        // matching "Particles" system.
        for (int i = 1; i <= 4; i++)
            foreach (var side in new[] { "L", "R" })
            {
                Make("Streak" + i + side, t, typeof(Image));
                Make("Streak" + i + side + "Particles", t, typeof(ParticleSystem));
            }
        // The ranking panel gets its controller but no rows; the Jetpack scene adds them through
        // RankingRows.
        Make("RankingPanel", t, typeof(HUDRankingPanelController));

        var postTest = Make("PostTestMenuBlur", t, typeof(Image));
        var panel = Make("PostTestPanel", postTest.transform, typeof(Image)).transform;
        Labels(panel, "PostTestLongestStreakLabel", "PostTestFractionLabel", "PostTestScorePercentLabel", "PostTestSemiMasteredFractionLabel",
            "PostTestMasteredFractionLabel", "PostTestLearningCardsLabel", "PostTestLearningCardsDescription", "PostTestTimeLabel", "PostTestTimeDescription",
            "PostTestNextRoundDescription", "PostTestTitle", "PostTestLevelLabel", "PostTestNewlyMasteredLabel", "PostTestNewlySemiMasteredLabel");
        Make("PostTestNextRoundButton", panel, typeof(Button));
        Make("PostTestMainMenuButton", panel, typeof(Button));

        var postGame = Make("PostGameMenuBlur", t).transform;
        Labels(postGame, "PostGameCreditsEarnedLabel", "PostGameGamePlayTimeLabel", "PostGamePlayTimeLabel2", "PostGameLearningCardsLabel", "PostGameNewlyMasteredLabel",
            "PostGameMasteredFractionLabel", "PostGameSemiMasteredFractionLabel", "PostGameNewlySemiMasteredLabel", "PostGameLevelLabel");
        Make("PostGameNextRoundButton", postGame, typeof(Button));
        Make("PostGameMainMenuButton", postGame, typeof(Button));

        // The points label prefabs (assets once registered, kept across loads).
        if (Resources.Load("Prefabs/PointsLabel") == null)
        {
            // These are made with a null parent, outside the inactive scene root. Once
            // Resources.Load finds "Prefabs/PointsLabel", later Hud calls skip this block.
            Resources.Register("Prefabs/PointsLabel", Make("PointsLabel", null, typeof(TextMeshProUGUI), typeof(Rigidbody2D), typeof(PointsLabelLifespan)));
            Resources.Register("Prefabs/PointsLabelWorld", Make("PointsLabelWorld", null, typeof(TextMeshPro), typeof(Rigidbody2D), typeof(PointsLabelLifespan)));
        }

        // Twelve controllers are added in this order after every child exists, so all of them see
        // the full HUD when the root activates.
        foreach (var type in new[] { typeof(MathController), typeof(StateController), typeof(TimeController), typeof(InfoController),
            typeof(QuestionDisplayController), typeof(ButtonInputController), typeof(FlashMessageController), typeof(PauseMenuController),
            typeof(ProgressBarController), typeof(PostTestMenuController), typeof(PostGameMenuController), typeof(PointsLabelSpawner) })
            hud.AddComponent(type);
        return hud;
    }

    static void Labels(Transform parent, params string[] names)
    {
        // One TextMeshProUGUI object is made under the parent for each name. An empty list makes
        // nothing.
        foreach (var name in names) Make(name, parent, typeof(TextMeshProUGUI));
    }
}
