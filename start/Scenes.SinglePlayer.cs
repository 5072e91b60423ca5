using System;
using System.Collections.Generic;
using Thinksquirrel.CShake;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The single-player games' scenes, "Platform", "Racer" and "Defender": the camera, the round's HUD,
/// the event controller, the player, the spawners and the prefabs they clone. Objects are built
/// switched off and switched on together at the end, so every Awake finds the whole scene, as
/// Unity's scene load gives. Prefabs are kept under a switched-off "Prefabs" object.
/// </summary>
public static partial class Scenes
{
    static List<GameObject> roots;
    static Transform prefabs;

    static partial void RegisterSinglePlayer()
    {
        Host.RegisterScene("Platform", () => Build(BuildPlatform));
        Host.RegisterScene("Racer", () => Build(BuildRacer));
        Host.RegisterScene("Defender", () => Build(BuildDefender));
    }

    static void Build(Action build)
    {
        roots = new List<GameObject>();
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        prefabs = holder.transform;
        build();
        foreach (var root in roots) root.SetActive(true);
    }

    /// <summary>A top-level scene object, switched on when the whole scene is built.</summary>
    static GameObject Root(string name, string tag, params Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (tag != null) go.tag = tag;
        foreach (var type in components) go.AddComponent(type);
        roots.Add(go);
        return go;
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        return Make(name, prefabs, components);
    }

    static GameObject Layer(GameObject go, string layer)
    {
        go.layer = LayerMask.NameToLayer(layer);
        return go;
    }

    static AudioClip[] Clips()
    {
        return new[] { Resources.Load<AudioClip>("Audio/Effects/Explosion") };
    }

    static T Body<T>(GameObject go, float gravityScale, float size) where T : Collider2D
    {
        go.AddComponent<Rigidbody2D>().gravityScale = gravityScale;
        var collider = go.AddComponent<T>();
        if (collider is CircleCollider2D circle) circle.radius = size / 2;
        if (collider is BoxCollider2D box) box.size = new Vector2(size, size);
        if (collider is PolygonCollider2D polygon) polygon.points = Square(-size / 2, -size / 2, size / 2, size / 2);
        return collider;
    }

    static Vector2[] Square(float x0, float y0, float x1, float y1)
    {
        return new[] { new Vector2(x0, y0), new Vector2(x1, y0), new Vector2(x1, y1), new Vector2(x0, y1) };
    }

    /// <summary>A DeathScript that keeps its object for reuse (pooled objects), with its explosion.</summary>
    static DeathScript Death(GameObject go)
    {
        var death = go.AddComponent<DeathScript>();
        death.shouldDestroy = false;
        death.objectsToDelete = new GameObject[0];
        death.systemsToStop = new ParticleSystem[0];
        death.playOnDeath = new AudioClip[0];
        death.explosion = Make("Explosion", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        return death;
    }

    static GameObject GameCamera()
    {
        var cam = Root("Main Camera", "MainCamera", typeof(Camera), typeof(CameraShake), typeof(CameraShakeQualityWrapper), typeof(CameraZoomControl));
        cam.GetComponent<Camera>().orthographicSize = 1152;
        return cam;
    }

    /// <summary>
    /// The round's HUD as the game scenes hold it: the "HUD"-tagged canvas with the round's
    /// controllers, its named labels, bars, keypad, menus and streak meter, the ranking panel, the
    /// virtual arrow keys and the world and overlay canvases; the points label prefabs.
    /// </summary>
    static GameObject GameHud()
    {
        var hud = Root("HUD", "HUD", typeof(Canvas), typeof(PauseMenuController), typeof(PostGameMenuController),
            typeof(ProgressBarController), typeof(TimeController), typeof(StateController), typeof(QuestionDisplayController),
            typeof(MathController), typeof(PointsLabelSpawner), typeof(InfoController), typeof(ButtonInputController),
            typeof(FlashMessageController));
        var t = hud.transform;
        Action<Transform, string[]> labels = (parent, names) => { foreach (var n in names) Make(n, parent, typeof(TextMeshProUGUI)); };
        var top = Make("InfoTopPanel", t).transform;
        labels(top, new[] { "InfoClockLabel", "InfoCountdownLabel", "InfoReasonLabel", "InfoSubReasonLabel", "InfoCreditsLabel", "InfoMasteredFractionLabel" });
        foreach (var bar in new[] { "InfoHealthBar", "InfoEnergyBar" }) Make("Fill", Make(bar, top).transform);

        var question = Make("GameQuestionPanel", t).transform;
        labels(question, new[] { "GameQuestionFirstOperandLabel", "GameQuestionSecondOperandLabel", "GameQuestionProcedureLabel", "GameQuestionAnswerLabel", "GameQuestionCorrectLabel" });
        foreach (var n in new[] { "GameQuestionCorrectMeshLine", "GameQuestionFirstOperandGlowMeshLine", "GameQuestionSecondOperandGlowMeshLine", "GameQuestionAnswerGlowMeshLine" })
            Make(n, question, typeof(UIMeshLine));
        var learning = Make("LearningQuestionPanel", t).transform;
        foreach (var part in new[] { "FirstOperand", "SecondOperand", "Procedure", "Equals", "Answer" })
            labels(learning, new[] { "Learning" + part + "Label", "Learning" + part + "PlainTextLabel" });
        var info = Make("LearningInfoPanel", t).transform;
        labels(info, new[] { "LearningPageLabel", "LearningInstructionLabel" });
        Make("LearningNextRoundButton", info, typeof(Button));

        var post = Make("PostGameMenuBlur", t).transform;
        labels(post, new[] { "PostGameCreditsEarnedLabel", "PostGameGamePlayTimeLabel", "PostGamePlayTimeLabel2", "PostGameLearningCardsLabel",
            "PostGameNewlyMasteredLabel", "PostGameMasteredFractionLabel", "PostGameSemiMasteredFractionLabel", "PostGameNewlySemiMasteredLabel", "PostGameLevelLabel" });
        Make("PostGameNextRoundButton", post, typeof(Button));
        Make("PostGameMainMenuButton", post, typeof(Button));
        var pause = Make("PauseMenuBlur", t).transform;
        labels(pause, new[] { "PausedLabel", "PausedResumeButtonLabel", "PausedMainMenuButtonLabel", "PausedLogoutButtonLabel" });
        Make("PausedResumeButton", pause, typeof(Button));
        labels(t, new[] { "PauseDeniedLabel" });
        Make("PauseButton", t, typeof(Button));
        labels(Make("FlashMessage", t).transform, new[] { "FlashMessageLabel" });
        for (int i = 0; i < 10; i++) Make("NumberButton" + i, t, typeof(Button));
        for (int i = 1; i <= 4; i++)
            foreach (var side in new[] { "L", "R" })
            {
                Make("Streak" + i + side, t, typeof(Image));
                Make("Streak" + i + side + "Particles", t, typeof(ParticleSystem));
            }
        foreach (var key in new[] { "Left", "Right", "Down", "Up" })
            Make("FirstImage", Make(key + "VirtualControl", t, typeof(DownStateButton)).transform, typeof(Image));

        Root("RankingPanel", null, typeof(HUDRankingPanelController));
        Root("WorldDisplay", null, typeof(Canvas));
        Root("ScreenOverlayDisplay", null, typeof(Canvas));
        foreach (var n in new[] { "PointsLabel", "PointsLabelWorld" })
        {
            var label = Prefab(n, typeof(TextMeshProUGUI), typeof(Rigidbody2D), typeof(PointsLabelLifespan));
            Resources.Register("Prefabs/" + n, label);
        }
        return hud;
    }

    // ---- Platform ------------------------------------------------------------------------------

    /// <summary>A ground block: its top at its y, 2400 wide around its x, on the Ground layer; it
    /// chains the next block and places an orb pattern. All heights share one top: the stand-in's
    /// box colliders have no slopes.</summary>
    static GameObject PlatformBlock(string name, Transform parent, string start, string end)
    {
        var block = Layer(Make(name, parent), "Ground");
        block.AddComponent<PolygonCollider2D>().points = Square(-1200, -600, 1200, 0);
        var next = block.AddComponent<PlatformSpawnNextBlock>();
        next.startHeight = start;
        next.endHeight = end;
        block.AddComponent<PlatformSpawnObsticles>();
        block.AddComponent<PlatformRobotDistanceDestroyer>();
        return block;
    }

    static GameObject PlatformOrb(string name, Type manager)
    {
        var orb = Prefab(name, typeof(SpriteRenderer));
        Body<CircleCollider2D>(orb, 0, 120);
        Death(orb);
        orb.AddComponent(manager);
        orb.AddComponent<PlatformRobotDistanceDestroyer>();
        return orb;
    }

    static void BuildPlatform()
    {
        GameCamera();
        GameHud();
        var controller = Root("EventController", "EventController", typeof(AudioSource), typeof(PlatformEventController), typeof(PlatformObjectPool));
        var events = controller.GetComponent<PlatformEventController>();
        events.explosions = Clips();
        events.platformDustSpeedControllers = new PlatformDustSpeedController[0];
        var pool = controller.GetComponent<PlatformObjectPool>();
        pool.energyOrb = pool.energyOrbLowQual = PlatformOrb("PlatformGasOrb", typeof(PlatformGasCollisionManager));
        pool.healthOrb = pool.healthOrbLowQual = PlatformOrb("PlatformHealthOrb", typeof(PlatformHealthCollisionManager));
        pool.bombOrb = pool.bombOrbLowQual = PlatformOrb("PlatformBombOrb", typeof(PlatformBombCollisionManager));
        pool.blockAA = PlatformBlock("PlatformBlockAA", prefabs, "A", "A");
        pool.blockAB = PlatformBlock("PlatformBlockAB", prefabs, "A", "B");
        pool.blockBA = PlatformBlock("PlatformBlockBA", prefabs, "B", "A");
        pool.blockBB = PlatformBlock("PlatformBlockBB", prefabs, "B", "B");

        var ground = PlatformBlock("PlatformBlock", null, "A", "A");
        ground.SetActive(false);
        roots.Add(ground);

        var robot = Layer(Root("Robot", "Player", typeof(SpriteRenderer), typeof(AudioSource), typeof(InputState)), "Player");
        robot.transform.position = new Vector3(0, 150, 0);
        Body<CircleCollider2D>(robot, 300, 200);
        Make("JumpSystem", robot.transform, typeof(ParticleSystem));
        robot.AddComponent<PlatformRobotMovement>().jumpClips = Clips();
        Death(robot);

        var station = Prefab("PlatformPowerStation", typeof(SpriteRenderer), typeof(Rigidbody2D));
        station.tag = "PowerStation";
        station.GetComponent<Rigidbody2D>().gravityScale = 0;
        var interactions = station.AddComponent<PlatformPowerStationRobotInteractions>();
        interactions.goodSystems = interactions.goodTriggers = interactions.badSystems = new ParticleSystem[0];
        interactions.badObjects = new[] { Make("Forcefield", station.transform) };
        station.AddComponent<PlatformRobotDistanceDestroyer>();
        // Ahead of the robot, which carries it along.
        var spawner = Make("PlatformMathSpawner", robot.transform, typeof(PlatformMathSpawner));
        spawner.transform.localPosition = new Vector3(6000, 0, 0);
        spawner.GetComponent<PlatformMathSpawner>().prefab = station;

        var asteroid = Root("RollingAsteroid", "RollingAsteroid", typeof(SpriteRenderer));
        asteroid.transform.position = new Vector3(-2900, 400, 0);
        Body<CircleCollider2D>(asteroid, 300, 700);
        asteroid.AddComponent<PlatformRollingAsteroidMovement>();
        asteroid.AddComponent<PlatformRollingAsteroidCollisionManager>();
    }

    static void BuildRacer()
    {
    }

    static void BuildDefender()
    {
    }
}
