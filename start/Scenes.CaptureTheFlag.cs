/*
 * Builds the two Capture The Flag scenes and registers them with Host under their scene names.
 * Each builder makes its root inactive, hangs every child, component and Inspector field under it,
 * and activates the root as its last step, so no script's Awake or OnEnable runs before its
 * references are set. The scene objects that carry a PhotonView get fixed view ids 1 to 7, one
 * each. The robot prefab and the announcement bar are taken from Resources when registered there;
 * otherwise the first arena build makes and registers them, and later builds reuse them. Several
 * lookups here go by name (SpawnTeamA, Explosion), so those names must not change.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// The Capture The Flag scenes: the lobby (CTFLobbyHUD with the team slots) and the arena, one ground
/// strip: team A's base and flag on the left, team B's on the right, a speed power-up in the air between
/// them (a jump reaches it); the HUD, the scene views (fixed ids) and the robot prefab the network manager spawns.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Team A's base and flag sit at x = -1500 and team B's at x = +1500, both standing on the
    /// ground's top edge at y = 0.
    /// </summary>
    public const float CtfBaseX = 1500f;

    /// <summary>
    /// Maps each scene name to its builder; the lobby and the arena are separate scenes, each built
    /// whole by its own method.
    /// </summary>
    static partial void RegisterCaptureTheFlag()
    {
        Host.RegisterScene("CaptureTheFlagLobby", CtfLobby);
        Host.RegisterScene("CaptureTheFlag", CtfArena);
    }

    /// <summary>Named children, each with the components given.</summary>
    static void CtfMany(Transform parent, Type[] components, params string[] names)
    {
        // Each name becomes a separate sibling with the same component list. An empty list gives
        // plain objects, as CtfHud does for PostMultMenuBlur and PostMultiCrown.
        foreach (var name in names) Make(name, parent, components);
    }

    /// <summary>
    /// Returns the T component of the new child instead of the GameObject, so callers can set its
    /// fields at once.
    /// </summary>
    static T CtfAdd<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// Shared component list for TextMeshProUGUI labels, used by the lobby, the slots and the HUD.
    /// </summary>
    static readonly Type[] CtfLabel = { typeof(TextMeshProUGUI) };

    /// <summary>An avatar as the avatar controllers look for it.</summary>
    static void CtfAvatar(Transform parent, Type controller)
    {
        // The four image parts and the ring are made before the controller is added, so they
        // already exist as children when it is attached.
        var avatar = Make("Avatar", parent);
        CtfMany(avatar.transform, new[] { typeof(Image) }, "AvatarBase", "AvatarVisor", "AvatarIcon", "AvatarPattern");
        Make("Ring", avatar.transform, typeof(ProceduralImage));
        avatar.AddComponent(controller);
    }

    static void CtfLobby()
    {
        var root = new GameObject("CTFLobby");
        // Everything added below stays asleep until the root is activated at the end.
        root.SetActive(false);
        var t = root.transform;
        Make("ChooseScopePanel", t);
        Make("WaitingPanel", t);
        Make("PlayerPanelContainer", t);
        // The eight team slots go under this container, not under the root.
        var panel = Make("PlayerPanelContainerCTF", t).transform;
        CtfMany(t, new[] { typeof(Button) }, "ChooseClassButton", "ChoosePublicButton");
        CtfMany(t, CtfLabel, "JetpackPartySubTitleLabel", "SchoolPlayerCountLabel", "WorldPlayerCountLabel", "NameTeamA", "NameTeamB");
        CtfMany(t, new[] { typeof(Image) }, "NameGradientA", "NameGradientB", "GameTypeLogo");
        var waiting = Make("WaitingLobbyPlayerContainerCTF", t);
        CtfAvatar(waiting.transform, typeof(LobbyAvatarController));
        waiting.AddComponent<PhotonLobbyPlayerContainer>();
        // Slots LobbyPlayerContainerCTF1 to LobbyPlayerContainerCTF8: three labels, a status image
        // inside StatusContainer, a ready button with its label, and an avatar, with the slot's
        // PhotonLobbyPlayerContainer added after those children exist.
        for (int i = 1; i <= 8; i++)
        {
            var slot = Make("LobbyPlayerContainerCTF" + i, panel).transform;
            CtfMany(slot, CtfLabel, "NameLabel", "SchoolLabel", "StatusLabel");
            Make("StatusImage", Make("StatusContainer", slot).transform, typeof(Image));
            Make("ReadyButtonLabel", Make("ReadyButton", slot, typeof(Button)).transform, typeof(TextMeshProUGUI));
            CtfAvatar(slot, typeof(LobbyAvatarController));
            slot.gameObject.AddComponent<PhotonLobbyPlayerContainer>();
        }
        // Made after every panel, label and slot, so all of them are in place when the two lobby
        // scripts wake.
        Make("CTFLobbyHUD", t, typeof(PhotonLobbyHUDController), typeof(CaptureTheFlagPhotonLobby));
        root.SetActive(true);
    }

    static void CtfArena()
    {
        var root = new GameObject("CaptureTheFlagArena");
        root.SetActive(false);
        var t = root.transform;

        // The MainCamera tag is what Camera.main looks for.
        Make("Main Camera", t, typeof(Camera), typeof(CaptureTheFlagCameraController)).tag = "MainCamera";

        // The level: ground, both bases (goal triggers under the score manager) and both flags.
        var ground = CtfAdd<BoxCollider2D>("Ground", t);
        ground.gameObject.layer = LayerMask.NameToLayer("Ground");
        // A 10000 by 1000 box centred at y = -500 has its top surface at y = 0, from x = -5000 to
        // 5000.
        ground.size = new Vector2(10000f, 1000f);
        ground.transform.position = new Vector3(0f, -500f, 0f);
        var bounds = CtfAdd<BoxCollider2D>("LevelBounds", t);
        // Centred at y = 2000, this trigger covers x from -4000 to 4000 and y from 0 to 4000, the
        // space above the ground.
        bounds.size = new Vector2(8000f, 4000f);
        bounds.isTrigger = true;
        bounds.transform.position = new Vector3(0f, 2000f, 0f);

        var score = Make("CTFScoreManager", t);
        // Fixed view ids: EventController 1, announcer 2, score manager 3, goals 4 and 5, speed
        // power-up 6, power-up spawner 7.
        score.AddComponent<PhotonView>().viewID = 3;
        // The post-increment gives team A's goal 4 and team B's goal 5.
        int goalId = 4;
        foreach (var team in new[] { "A", "B" })
        {
            float x = team == "A" ? -CtfBaseX : CtfBaseX;
            var flag = Make("CaptureTheFlagFlag" + team, t);
            flag.layer = LayerMask.NameToLayer("Flag");
            flag.transform.position = new Vector3(x, 150f, 0f);
            var flagBox = flag.AddComponent<BoxCollider2D>();
            // Centred at y = 150, the 300-high box spans y 0 to 300, so the flag stands on the
            // ground.
            flagBox.size = new Vector2(100f, 300f);
            flagBox.isTrigger = true;
            Make("FlagSprite", flag.transform, typeof(SpriteRenderer));
            flag.AddComponent<CaptureTheFlagFlagManager>().flagTeam = team;

            // Goals are children of the score manager. The 400 by 400 box centred at (x, 200)
            // spans x - 200 to x + 200 and y 0 to 400, enclosing both the flag's box and the spawn
            // point at y = 240.
            var goal = Make("GoalManagerTeam" + team, score.transform);
            goal.transform.position = new Vector3(x, 200f, 0f);
            var goalBox = goal.AddComponent<BoxCollider2D>();
            goalBox.size = new Vector2(400f, 400f);
            goalBox.isTrigger = true;
            goal.AddComponent<PhotonView>().viewID = goalId++;
            var g = goal.AddComponent<CaptureTheFlagGoalManager>();
            g.myTeam = team;
            g.baseTagText = CtfAdd<TextMeshProUGUI>("BaseTag", goal.transform);
            // baseTagObj and baseTagText point at one object, the BaseTag child.
            g.baseTagObj = g.baseTagText.gameObject;
            g.baseFloatingTagText = CtfAdd<TextMeshProUGUI>("BaseFloatingTag", goal.transform);
            g.goalAnimationSystem = CtfAdd<ParticleSystem>("GoalAnimation", goal.transform);
            g.baseColorImage = CtfAdd<ProceduralImage>("BaseColor", goal.transform);
            // The path carries the team letter: CaptureTheFlagBaseA or CaptureTheFlagBaseB.
            g.SurfaceBaseMaterial = Resources.Load<Material>("Materials/CaptureTheFlagBase" + team);
            g.baseLogo = CtfAdd<SpriteRenderer>("BaseLogo", goal.transform);
            g.baseTitle = CtfAdd<TextMeshPro>("BaseTitle", goal.transform);
            g.boosterSystems = new[] { CtfAdd<ParticleSystem>("BaseBooster", goal.transform) };
            g.baseSystem = CtfAdd<ParticleSystem>("BaseSystem", goal.transform);
            g.baseArrow = CtfAdd<SpriteRenderer>("BaseArrow", goal.transform);
            g.teamColorPanel = CtfAdd<Image>("BaseColorPanel", goal.transform);
            // These arrows sit under the root, apart from each goal's own BaseArrow child.
            Make("Team" + team + "BaseArrow", t);
            // The network manager finds these by name with t.Find, so they must stay direct
            // children of the root.
            var spawn = Make("SpawnTeam" + team, t);
            spawn.transform.position = new Vector3(x, 240f, 0f);
        }
        // Added once both goal objects exist as its children.
        score.AddComponent<CaptureTheFlagScoreManager>();

        var speed = Make("SpeedPowerup", t);
        // The trigger circle of radius 100 centred at y = 1500 spans y 1400 to 1600, midway
        // between the bases at x = 0.
        speed.transform.position = new Vector3(0f, 1500f, 0f);
        var speedBox = speed.AddComponent<CircleCollider2D>();
        speedBox.radius = 100f;
        speedBox.isTrigger = true;
        var powerup = speed.AddComponent<CaptureTheFlagSpeedPowerupManager>();
        powerup.photonView = speed.AddComponent<PhotonView>();
        powerup.photonView.viewID = 6;
        powerup.circleCollider = speedBox;
        powerup.spriteRenderer = CtfAdd<SpriteRenderer>("PowerupSprite", speed.transform);
        powerup.effectsSystems = new[] { CtfAdd<ParticleSystem>("PowerupEffect", speed.transform) };

        var spawner = Make("CaptureTheFlagPowerupSpawner", t);
        spawner.AddComponent<PhotonView>().viewID = 7;
        spawner.AddComponent<CaptureTheFlagPowerupSpawner>();

        CtfHud(t);

        var world = Make("WorldDisplay", t, typeof(Canvas));
        // The announcement manager gets this layout group below as the parent list for its bars.
        var announcements = Make("Announcements", world.transform, typeof(VerticalLayoutGroup));
        var bar = Resources.Load<GameObject>("Prefabs/CaptureTheFlagAnnouncementBar");
        // Only the first arena build makes the template; it registers itself under the path just
        // loaded, so later builds load it. It is left inactive, so its own script does not run on
        // the template.
        if (bar == null)
        {
            bar = new GameObject("AnnouncementBar");
            bar.SetActive(false);
            var barScript = bar.AddComponent<CaptureTheFlagAnnouncementBar>();
            barScript.notificationText = CtfAdd<TextMeshProUGUI>("AnnouncementText", bar.transform);
            barScript.background = CtfAdd<ProceduralImage>("AnnouncementBackground", bar.transform);
            barScript.border = CtfAdd<ProceduralImage>("AnnouncementBorder", bar.transform);
            Resources.Register("Prefabs/CaptureTheFlagAnnouncementBar", bar);
        }
        var announcer = Make("CaptureTheFlagAnnouncementManager", t);
        announcer.AddComponent<PhotonView>().viewID = 2;
        var manager = announcer.AddComponent<CaptureTheFlagAnnouncementManager>();
        manager.verticalLayoutGroup = announcements.GetComponent<VerticalLayoutGroup>();
        manager.announcementObj = bar;
        // At most three announcements at once.
        manager.maxAnnouncements = 3;
        var visuals = Make("ScoreVisuals", t).AddComponent<CaptureTheFlagScoreVisualManager>();
        visuals.teamANameText = CtfAdd<TextMeshProUGUI>("TeamAScoreLabel", visuals.transform);
        visuals.teamBNameText = CtfAdd<TextMeshProUGUI>("TeamBScoreLabel", visuals.transform);
        var indicators = Make("OnScreenIndicators", t).AddComponent<CaptureTheFlagOnScreenIndicatorController>();
        indicators.leftIndicatorText = CtfAdd<TextMeshProUGUI>("LeftIndicator", indicators.transform);
        indicators.rightIndicatorText = CtfAdd<TextMeshProUGUI>("RightIndicator", indicators.transform);
        // Each indicator object is the GameObject of its text, so showing or hiding one moves its
        // label with it.
        indicators.leftIndicatorObj = indicators.leftIndicatorText.gameObject;
        indicators.rightIndicatorObj = indicators.rightIndicatorText.gameObject;

        var events = Make("EventController", t);
        // The EventController tag lets other scripts find this object with FindGameObjectWithTag.
        events.tag = "EventController";
        events.AddComponent<PhotonView>().viewID = 1;
        var network = events.AddComponent<CaptureTheFlagNetworkManager>();
        // The first build falls through to CtfRobot, which registers the robot under this same
        // path, so later builds load it.
        network.playerPrefab = Resources.Load<GameObject>("Prefabs/CaptureTheFlagPlayer") ?? CtfRobot();
        // Transform.Find matches direct children by name, so each team gets exactly one spawn
        // point.
        network.playerSpawnPositionsTeamA = new List<Transform> { t.Find("SpawnTeamA") };
        network.playerSpawnPositionsTeamB = new List<Transform> { t.Find("SpawnTeamB") };
        events.AddComponent<CaptureTheFlagEventController>();
        events.AddComponent<CaptureTheFlagIndicatorManager>();
        events.AddComponent<InputState>();
        root.SetActive(true);
    }

    /// <summary>The shared in-game HUD with the Capture The Flag parts: the team ranking, the question
    /// (battery) button, the arrow keys and the post-game team menu.</summary>
    static void CtfHud(Transform parent)
    {
        var hud = Hud(parent);
        // Renamed after the shared Hud builds it, so the HUD is found as CTFHUD in this scene.
        hud.name = "CTFHUD";
        var h = hud.transform;
        CtfMany(h, CtfLabel, "GoalScoreLabel", "PostMultiCreditsEarnedLabel", "TeamLabel1", "TeamLabel2", "TeamSubText1", "TeamSubText2",
            "PostMultiLearningCardsLabel", "PostMultiNewlyMasteredLabel", "PostMultiMasteredFractionLabel",
            "PostMultiSemiMasteredFractionLabel", "PostMultiNewlySemiMasteredLabel", "PostMultiLevelLabel");
        CtfMany(h, new Type[0], "PostMultMenuBlur", "PostMultiCrown");
        // The blur starts hidden; the post-game menu's objects exist from the start.
        h.Find("PostMultMenuBlur").gameObject.SetActive(false);
        CtfMany(h, new[] { typeof(Button) }, "PostMultiNextRoundButton", "PostMultiMainMenuButton", "QuestionButton");
        CtfMany(h, new[] { typeof(Image) }, "BackgroundTeam1", "BackgroundTeam2", "TeamAColorPanel", "TeamBColorPanel");
        // Each on-screen arrow key has two images and a DownStateButton.
        foreach (var control in new[] { "LeftVirtualControl", "RightVirtualControl", "DownVirtualControl", "UpVirtualControl" })
        {
            var button = Make(control, h);
            CtfMany(button.transform, new[] { typeof(Image) }, "FirstImage", "SecondImage");
            button.AddComponent<DownStateButton>();
        }
        // RankingPanel is part of the shared HUD that Hud builds.
        var ranking = h.Find("RankingPanel");
        for (int i = 1; i <= 16; i++)
        {
            // Panels 1 to 8 are PlayerAvatar1 to PlayerAvatar8 under RankingPanel. From 9 on, the
            // name is computed: i = 9 gives PostMultiTeamPanel1Avatar1, 12 gives Panel1Avatar4, 13
            // gives Panel2Avatar1, 16 gives Panel2Avatar4.
            var panel = Make(i <= 8 ? "PlayerAvatar" + i : "PostMultiTeamPanel" + ((i - 9) / 4 + 1) + "Avatar" + ((i - 9) % 4 + 1), i <= 8 ? ranking : h);
            Make("NameLabel", panel.transform, typeof(TextMeshProUGUI));
            CtfAvatar(panel.transform, typeof(RankingAvatarController));
            var slot = panel.AddComponent<CaptureTheFlagHUDAvatarPanel>();
            // (i - 1) % 8 < 4 puts i = 1-4 and 9-12 in team A, 5-8 and 13-16 in team B, so
            // post-game Panel1 is team A and Panel2 team B. The index (i - 1) % 4 runs 0 to 3
            // within each group.
            slot.playerTeam = (i - 1) % 8 < 4 ? "A" : "B";
            slot.playerIndex = (i - 1) % 4;
        }
        ranking.gameObject.AddComponent<CaptureTheFlagHUDAvatarPanelController>();
        hud.AddComponent<CaptureTheFlagPostMultiGameMenuController>();
        hud.AddComponent<CaptureTheFlagQuestionButtonController>();
    }

    /// <summary>The robot prefab (tag Player), an asset kept across loads: built inactive so that it never wakes.</summary>
    static GameObject CtfRobot()
    {
        // Kept outside any scene root; it is registered in Resources below.
        var robot = new GameObject("CaptureTheFlagPlayer");
        robot.SetActive(false);
        // The Player tag is set on the robot's root.
        robot.tag = "Player";
        var r = robot.transform;
        var body = Make("RobotPlayer", r).transform;
        // The flag icon sits on the body, shown while this robot carries a flag.
        Make("flag", Make("FlagIcon", body).transform, typeof(SpriteRenderer));
        CtfMany(body, new[] { typeof(ParticleSystem) }, "Booster", "JumpSystem");
        CtfMany(body, new[] { typeof(SpriteRenderer) }, "shadow", "pattern", "Visor", "Icon", "RobotBase");
        var tag = Make("QuestionTag", r).transform;
        Make("QuestionTagText", tag, typeof(TextMesh));
        Make("QuestionTagSprite1", tag, typeof(SpriteRenderer));
        var name = Make("NameTag", r).transform;
        Make("NameTagSprite", name, typeof(SpriteRenderer));
        Make("NameText", name, typeof(TextMeshPro));
        Make("PlayerIDLabel", r, typeof(TextMeshPro));
        // Robot boxes in local units (the robot is scaled 2): 240 wide, 480 high, pivot 240 above its feet.
        var head = CtfAdd<CapsuleCollider2D>("Head", r);
        head.tag = "PlayerHead";
        head.isTrigger = true;
        head.size = new Vector2(80f, 20f);
        // Offset 55 puts the head trigger at y 45 to 65, across the top edge (y = 60) of the body
        // polygon below.
        head.offset = new Vector2(0f, 55f);
        var foot = CtfAdd<CapsuleCollider2D>("Foot", r);
        foot.isTrigger = true;
        foot.size = new Vector2(80f, 20f);
        // Offset -115 puts the foot trigger at y -125 to -105, across the polygon's bottom edge at
        // y = -120.
        foot.offset = new Vector2(0f, -115f);
        foot.gameObject.AddComponent<CaptureTheFlagFootColliderDetector>();
        CtfMany(r, new[] { typeof(ParticleSystem) }, "SpeedPowerupSystem", "Explosion", "LowQualityExplosion", "JetSystem", "SmokeSystem",
            "SpawnExplosion", "SpawnLowQualityExplosion");
        Make("Bubble", r);
        robot.AddComponent<PhotonView>();
        robot.AddComponent<Rigidbody2D>().gravityScale = 350f;
        // A 120-wide box from y = -120 to 60, the robot's solid body in local units.
        robot.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-60f, -120f), new Vector2(60f, -120f), new Vector2(60f, 60f), new Vector2(-60f, 60f) };
        robot.AddComponent<AudioSource>();
        // The six robot scripts are added together, after every child they may look for is built.
        foreach (var type in new[] { typeof(CaptureTheFlagPlayerManager), typeof(CaptureTheFlagPlayerMovement), typeof(CaptureTheFlagRobotVisualManager),
            typeof(CaptureTheFlagPlayerCollisionManager), typeof(CaptureTheFlagInputStateManager), typeof(CaptureTheFlagPowerupManager) })
            robot.AddComponent(type);
        var manager = robot.GetComponent<CaptureTheFlagPlayerManager>();
        // These Find calls need the particle children made above under these exact names.
        manager.explosion = r.Find("Explosion").GetComponent<ParticleSystem>();
        manager.lowQualityExplosion = r.Find("LowQualityExplosion").GetComponent<ParticleSystem>();
        manager.spawnExplosion = r.Find("SpawnExplosion").GetComponent<ParticleSystem>();
        manager.spawnLowQualityExplosion = r.Find("SpawnLowQualityExplosion").GetComponent<ParticleSystem>();
        // One clip serves for jumps, boost, explosions and jet.
        var clip = Resources.Load<AudioClip>("Audio/CaptureTheFlagRobot");
        var movement = robot.GetComponent<CaptureTheFlagPlayerMovement>();
        movement.jumpClips = new[] { clip };
        movement.boostClip = clip;
        var powerups = robot.GetComponent<CaptureTheFlagPowerupManager>();
        powerups.explosionClips = new[] { clip };
        powerups.jetClip = clip;
        Resources.Register("Prefabs/CaptureTheFlagPlayer", robot);
        robot.SetActive(true);
        return robot;
    }
}
