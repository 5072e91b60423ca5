/*
 * Registers builders for the Platform, Racing and Defender scenes, each run through Build. Build
 * sets the shared static fields scene and prefabs to two fresh inactive roots, runs the game's
 * builder, registers every direct child of prefabs as "Prefabs/" plus its name, and finally
 * activates scene. Root and Prefab place objects under those two roots, so they are only
 * meaningful while a builder runs inside Build. Body, Death, Faller and Boundaries give the
 * falling and pooled objects their physics, a reusable DeathScript and the walls that take them
 * back. Each builder then wires the prefab references into the spawners and pools that clone them.
 */
using System;
using Thinksquirrel.CShake;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The single-player games' scenes, "Platform", "Racer" and "Defender": the camera, the round's HUD,
/// the event controller, the player, the spawners and the prefabs they clone. The scene's objects are
/// built under a switched-off root (SceneRoot) and switched on together at the end, so every Awake
/// finds the whole scene. Prefabs are built under another switched-off root and registered as assets
/// (Prefabs/name).
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Both fields are set by Build and read by Root, Prefab and the builders. Each Build call
    /// overwrites them.
    /// </summary>
    static Transform scene, prefabs;

    static partial void RegisterSinglePlayer()
    {
        // Each registration defers the build: Build runs only when Host loads that scene.
        Host.RegisterScene(SceneLoader.SceneName(GameType.Platform), () => Build(BuildPlatform));
        Host.RegisterScene(SceneLoader.SceneName(GameType.Racing), () => Build(BuildRacer));
        Host.RegisterScene(SceneLoader.SceneName(GameType.Defender), () => Build(BuildDefender));
    }

    static void Build(Action build)
    {
        // Two separate inactive roots. Only scene is ever switched on, so the objects under
        // prefabs stay inactive templates.
        scene = SceneRoot().transform;
        prefabs = SceneRoot().transform;
        // The builder must run after both fields are set, because Root and Prefab parent to them.
        build();
        // Only direct children are registered. The orb "PlatformGasOrb", for example, becomes
        // "Prefabs/PlatformGasOrb", and its Explosion child goes along inside it.
        for (int i = 0; i < prefabs.childCount; i++) Resources.Register("Prefabs/" + prefabs.GetChild(i).name, prefabs.GetChild(i).gameObject);
        // The scene is switched on last, once the prefabs are registered and every reference is
        // wired.
        scene.gameObject.SetActive(true);
    }

    /// <summary>An object of the scene, awake when the whole scene is built.</summary>
    static GameObject Root(string name, string tag, params Type[] components)
    {
        var go = Make(name, scene, components);
        // A null tag leaves the object's tag unchanged.
        if (tag != null) go.tag = tag;
        return go;
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        return Make(name, prefabs, components);
    }

    static GameObject Layer(GameObject go, string layer)
    {
        // The layer number is looked up by its name, such as "Ground" or "Player".
        go.layer = LayerMask.NameToLayer(layer);
        return go;
    }

    static AudioClip[] Clips()
    {
        // Each call builds a new one-element array holding the loaded explosion clip.
        return new[] { Resources.Load<AudioClip>("Audio/Effects/Explosion") };
    }

    /// <summary>
    /// Adds a Rigidbody2D with the given gravity and a collider of type T sized from size. A circle
    /// gets radius size/2, a box gets size by size, and a polygon gets a centred square. Size 160,
    /// for example, gives radius 80 or corners at ±80. Other collider types keep their default
    /// shape.
    /// </summary>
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
        // Corners run bottom-left, bottom-right, top-right, top-left.
        return new[] { new Vector2(x0, y0), new Vector2(x1, y0), new Vector2(x1, y1), new Vector2(x0, y1) };
    }

    /// <summary>A DeathScript that keeps its object for reuse (pooled objects), with its explosion.</summary>
    static DeathScript Death(GameObject go)
    {
        var death = go.AddComponent<DeathScript>();
        // The object is kept rather than destroyed, the three lists are empty arrays, and an
        // "Explosion" particle child is created and assigned.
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
        // An orthographic size of 1152 shows 1152 world units above and below the centre, 2304
        // units of height.
        cam.GetComponent<Camera>().orthographicSize = 1152;
        return cam;
    }

    /// <summary>The round's HUD (Scenes.Hud) with what the single-player games add: the virtual arrow
    /// keys of InputState and the world and overlay canvases the points labels go to.</summary>
    static GameObject GameHud()
    {
        var hud = Hud(scene);
        // Depends on Hud having made the direct child "VirtualControls". Unlike the Jetpack scene,
        // the four keys go under it.
        var controls = hud.transform.Find("VirtualControls");
        foreach (var key in new[] { "Left", "Right", "Down", "Up" })
        {
            var control = Make(key + "VirtualControl", controls).transform;
            Make("FirstImage", control, typeof(Image));
            Make("SecondImage", control, typeof(Image));
            control.gameObject.AddComponent<DownStateButton>();
        }
        // Both canvases sit at the scene root, beside the HUD rather than inside it.
        Root("WorldDisplay", null, typeof(Canvas));
        Root("ScreenOverlayDisplay", null, typeof(Canvas));
        return hud;
    }

    // ---- Platform ------------------------------------------------------------------------------

    /// <summary>A ground block: its top at its y, 3400 wide around its x, on the Ground layer; it
    /// chains the next block and places an orb pattern. All heights share one top: the stand-in's
    /// box colliders have no slopes.</summary>
    static GameObject PlatformBlock(string name, Transform parent, string start, string end)
    {
        // The block spans x from -1700 to 1700 and y from -600 to 0, so its top is at local y 0
        // and it is 3400 wide.
        var block = Layer(Make(name, parent), "Ground");
        block.AddComponent<PolygonCollider2D>().points = Square(-1700, -600, 1700, 0);
        var next = block.AddComponent<PlatformSpawnNextBlock>();
        // The start and end heights are the letters "A" or "B".
        next.startHeight = start;
        next.endHeight = end;
        block.AddComponent<PlatformSpawnObsticles>();
        block.AddComponent<PlatformRobotDistanceDestroyer>();
        return block;
    }

    static GameObject PlatformOrb(string name, Type manager)
    {
        var orb = Prefab(name, typeof(SpriteRenderer));
        // A circle with radius 60 and no gravity.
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
        var controller = EventController(scene, typeof(AudioSource), typeof(PlatformEventController), typeof(PlatformObjectPool));
        var events = controller.GetComponent<PlatformEventController>();
        events.explosions = Clips();
        // An empty array, not null.
        events.platformDustSpeedControllers = new PlatformDustSpeedController[0];
        var pool = controller.GetComponent<PlatformObjectPool>();
        // The same prefab serves both quality settings, here and for the other two orbs.
        pool.energyOrb = pool.energyOrbLowQual = PlatformOrb("PlatformGasOrb", typeof(PlatformGasCollisionManager));
        pool.healthOrb = pool.healthOrbLowQual = PlatformOrb("PlatformHealthOrb", typeof(PlatformHealthCollisionManager));
        pool.bombOrb = pool.bombOrbLowQual = PlatformOrb("PlatformBombOrb", typeof(PlatformBombCollisionManager));
        // All four start/end pairs of A and B. Made under prefabs, so they are registered as
        // "Prefabs/PlatformBlockAA" and so on.
        pool.blockAA = PlatformBlock("PlatformBlockAA", prefabs, "A", "A");
        pool.blockAB = PlatformBlock("PlatformBlockAB", prefabs, "A", "B");
        pool.blockBA = PlatformBlock("PlatformBlockBA", prefabs, "B", "A");
        pool.blockBB = PlatformBlock("PlatformBlockBB", prefabs, "B", "B");

        // One live A-to-A block placed in the scene itself, not among the prefabs.
        PlatformBlock("PlatformBlock", scene, "A", "A");
        var start = Layer(Root("PlatformStartGround", null), "Ground");
        // The start ground runs from x -12000 to -1690 with its top at 0, overlapping the first
        // block's left edge at -1700 by 10 units.
        start.AddComponent<PolygonCollider2D>().points = Square(-12000, -600, -1690, 0);

        var robot = Layer(Root("Robot", "Player", typeof(SpriteRenderer), typeof(AudioSource), typeof(InputState)), "Player");
        // On the start ground: the robot runs through the countdown and reaches the first block as it ends.
        robot.transform.position = new Vector3(-8500, 150, 0);
        // Radius 100 and gravity 300. From y 150 the robot's bottom starts 50 units above the
        // ground top and drops onto it.
        Body<CircleCollider2D>(robot, 300, 200);
        Make("JumpSystem", robot.transform, typeof(ParticleSystem));
        robot.AddComponent<PlatformRobotMovement>().jumpClips = Clips();
        Death(robot);
        // The agent-store looks: pattern, visor and icon from the equipped unlockables.
        Make("Booster", robot.transform, typeof(ParticleSystem));
        foreach (var part in new[] { "pattern", "Visor", "Icon" }) Make(part, robot.transform, typeof(SpriteRenderer));
        robot.AddComponent<PlatformRobotVisualManager>();

        var station = Prefab("PlatformPowerStation", typeof(SpriteRenderer), typeof(Rigidbody2D));
        station.tag = "PowerStation";
        station.GetComponent<Rigidbody2D>().gravityScale = 0;
        var interactions = station.AddComponent<PlatformPowerStationRobotInteractions>();
        // All three fields share one empty array instance.
        interactions.goodSystems = interactions.goodTriggers = interactions.badSystems = new ParticleSystem[0];
        // The only "bad" object is a Forcefield child of the station.
        interactions.badObjects = new[] { Make("Forcefield", station.transform) };
        station.AddComponent<PlatformRobotDistanceDestroyer>();
        // Ahead of the robot, which carries it along.
        var spawner = Make("PlatformMathSpawner", robot.transform, typeof(PlatformMathSpawner));
        spawner.transform.localPosition = new Vector3(6000, 0, 0);
        spawner.GetComponent<PlatformMathSpawner>().prefab = station;

        // Placed at x -11400, 600 units in from the start ground's left end at -12000.
        var asteroid = Root("RollingAsteroid", "RollingAsteroid", typeof(SpriteRenderer));
        asteroid.transform.position = new Vector3(-11400, 400, 0);
        // Radius 350 with gravity 300. Its bottom starts at y 50 and falls onto the ground top at
        // 0.
        Body<CircleCollider2D>(asteroid, 300, 700);
        asteroid.AddComponent<PlatformRollingAsteroidMovement>();
        asteroid.AddComponent<PlatformRollingAsteroidCollisionManager>();
    }

    // ---- Racer and Defender -------------------------------------------------------------------

    /// <summary>A falling object that a "Boundary" wall below the screen takes back into its pool.</summary>
    static GameObject Faller<T>(string name, string tag, float size, params Type[] components) where T : Collider2D
    {
        var go = Prefab(name, typeof(SpriteRenderer), typeof(AudioSource));
        if (tag != null) go.tag = tag;
        // The collider is sized from size and has no gravity, and the DeathScript keeps the object
        // for reuse.
        Body<T>(go, 0, size);
        Death(go);
        var boundary = go.AddComponent<DestroyOnTargetContact>();
        boundary.tag = "Boundary";
        boundary.instantDestroy = false;
        // The caller's extra components are added last, after the body and the DeathScript exist.
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>The walls around the play area that take fallen and stray objects back.</summary>
    static void Boundaries(float width, float height)
    {
        // Four walls, each 400 thick, outside the ±width by ±height area: bottom, top, left and
        // right. With (3000, 2500), for example, the bottom wall spans x -3000 to 3000 and y -2900
        // to -2500.
        foreach (var box in new[] { new Rect(-width, -height - 400, 2 * width, 400), new Rect(-width, height, 2 * width, 400),
            new Rect(-width - 400, -height, 400, 2 * height), new Rect(width, -height, 400, 2 * height) })
        {
            // Each wall is a scene object tagged "Boundary".
            var wall = Root("Boundary", "Boundary");
            wall.AddComponent<PolygonCollider2D>().points = Square(box.xMin, box.yMin, box.xMax, box.yMax);
        }
    }

    static MathObjectSpawner MathSpawner(string name, Transform parent, GameObject prefab, float y)
    {
        // The spawner is tagged "Spawner" and placed at x 0 and the given y. The same
        // MathObjectSpawner is returned so callers can set more fields.
        var spawner = Make(name, parent, typeof(MathObjectSpawner));
        spawner.tag = "Spawner";
        spawner.transform.position = new Vector3(0, y, 0);
        spawner.GetComponent<MathObjectSpawner>().prefab = prefab;
        return spawner.GetComponent<MathObjectSpawner>();
    }

    static void BuildRacer()
    {
        // The camera is kept so the spawners below can be parented to it.
        var cam = GameCamera();
        GameHud();
        EventController(scene, typeof(RacerEventController));
        Boundaries(3000, 2500);

        var ship = Layer(Root("RacerShip", "Player", typeof(SpriteRenderer), typeof(AudioSource), typeof(InputState)), "Player");
        ship.transform.position = new Vector3(0, -600, 0);
        Body<PolygonCollider2D>(ship, 0, 160);
        // One Bubble renderer is shared by the movement and the collision controller.
        var bubble = Make("Bubble", ship.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        var movement = ship.AddComponent<RacerShipMovement>();
        movement.bubble = bubble;
        movement.wooshClips = Clips();
        var crash = ship.AddComponent<RacerShipCollisionController>();
        crash.bubble = bubble;
        crash.explosionClips = Clips();
        crash.explosions = Make("Explosions", ship.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        crash.miniExplosions = Make("MiniExplosions", ship.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        var flasher = Make("Flash", ship.transform, typeof(SpriteRenderer), typeof(FlashingObject));
        var disabler = ship.AddComponent<PlayerDisabler>();
        // The Flash child is the only flashing object, and the damage systems list is empty.
        disabler.flashingObjects = new[] { flasher };
        disabler.NonLoopingDamageSystems = new ParticleSystem[0];
        ship.AddComponent<RacerPowerupManager>().windParticles = Make("Wind", ship.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        foreach (var part in new[] { "Pattern", "Icon" }) Make(part, ship.transform, typeof(SpriteRenderer));
        var boost = Make("MainBoost", ship.transform).transform;
        foreach (var part in new[] { "BoosterO", "Booster" }) Make(part, boost, typeof(ParticleSystem));
        ship.AddComponent<RacerPatternAndIconDisplayController>();
        ship.AddComponent<RacerPlayerVisualManager>();

        // Dodged asteroids pay once they are past the ship.
        var asteroid = Faller<CircleCollider2D>("RacerAsteroid", null, 160, typeof(RacerLittleDefeatedPositionTrigger));
        // Both asteroid kinds report at y -900, with the ship at -600.
        asteroid.GetComponent<RacerLittleDefeatedPositionTrigger>().y = -900;
        var tracker = Faller<CircleCollider2D>("RacerTrackerAsteroid", null, 160, typeof(RacerTrackerAsteroidMovement), typeof(RacerLittleDefeatedPositionTrigger));
        tracker.GetComponent<RacerLittleDefeatedPositionTrigger>().y = -900;
        // The opponent is on the "Obsticles" layer, with a 160 square polygon collider.
        var opponent = Layer(Faller<PolygonCollider2D>("RacerSpaceshipOpponent", null, 160, typeof(RacerSpaceshipOpponentMovement)), "Obsticles");
        opponent.AddComponent<RacerSpaceShipOpponentCollision>().bubble = Make("Bubble", opponent.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        var spawner = Make("RacerAsteroidSpawner", cam.transform, typeof(RacerSpawner));
        spawner.tag = "Spawner";
        // A child of the camera at local y 1400, so the spawner moves with the camera.
        spawner.transform.localPosition = new Vector3(0, 1400, 0);
        var racer = spawner.GetComponent<RacerSpawner>();
        racer.prefab = asteroid;
        racer.trackerPrefab = tracker;
        racer.spaceshipPrefab = opponent;
        // Health and wind pickups are built inline and also registered as prefabs.
        racer.healthPrefab = Faller<CircleCollider2D>("RacerHealth", null, 160, typeof(RacerHealthCollisionManager));
        racer.windPrefab = Faller<CircleCollider2D>("RacerWind", null, 160, typeof(RacerWindCollisionManager));

        var wave = Layer(Faller<BoxCollider2D>("RacerRadiationWave", null, 1, typeof(RacerQuestionStartedPositionTrigger)), "Radiation");
        // Built with size 1, then the box is widened to 5000 by 200.
        wave.GetComponent<BoxCollider2D>().size = new Vector2(5000, 200);
        // Spawns the radiation wave at y 1400 under the camera, with an interval of 6.
        MathSpawner("RacerMathSpawner", cam.transform, wave, 1400).interval = 6;
    }

    static void BuildDefender()
    {
        GameCamera();
        GameHud();
        EventController(scene, typeof(DefenderEventController));
        Boundaries(3000, 2500);
        var planet = Root("Planet", "Planet");
        // The planet spans x from -3000 to 3000 and y from -1500 to -1100, with its top at -1100.
        planet.AddComponent<PolygonCollider2D>().points = Square(-3000, -1500, 3000, -1100);
        // The target sits at y -1300, halfway down the planet's collider.
        Root("masterAsteriodTargetPosition", null).transform.position = new Vector3(0, -1300, 0);

        var turret = Root("DefenderTurret", null).transform;
        var blaster = Make("DefenderTurretBlaster", turret, typeof(AudioSource), typeof(InputState), typeof(Rigidbody2D), typeof(DefenderTurretRotation));
        // The blaster sits at y -1000, 100 units above the planet's top.
        blaster.transform.position = new Vector3(0, -1000, 0);
        // Kinematic, so physics forces do not move the turret.
        blaster.GetComponent<Rigidbody2D>().isKinematic = true;
        var lasers = blaster.AddComponent<DefenderLaserSpawner>();
        lasers.smallLaserClips = Clips();
        // The same loaded clip is used for both fields.
        lasers.smallLaserPrimary = lasers.bigLaserClip = Clips()[0];
        // Three laser prefabs. Each low-quality field reuses the same prefab.
        lasers.laserPrefab = lasers.laserLowQual = Laser("DefenderLaser", null, typeof(DefenderLaserCollisionManager), typeof(DefenderLaserVisualManager));
        lasers.bombPrefab = lasers.bombPrefabsLowQual = Laser("DefenderBombLaser", "BombLaser", typeof(DefenderLaserCollisionManager), typeof(DefenderLaserVisualManager));
        lasers.superLaserPrefab = lasers.superLaserPrefabLowQual = Laser("DefenderSuperLaser", null, typeof(DefenderSuperLaserCollisionManager), typeof(DefenderSuperLaserVisualManager));
        Make("Fuse", blaster.transform, typeof(ParticleSystem));
        blaster.AddComponent<DefenderTurretVisualManager>().patternRender = Make("Pattern", blaster.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

        var spawner = Root("DefenderAsteroidSpawner", "Spawner", typeof(DefenderSpawner));
        spawner.transform.position = new Vector3(0, 1400, 0);
        var waves = spawner.GetComponent<DefenderSpawner>();
        // Four asteroid-style prefabs, each shared with its low-quality field.
        waves.prefab = waves.prefabLowQual = Asteroid("DefenderAsteroid", "Asteroid");
        waves.healthPrefab = waves.healthPrefabLowQual = Asteroid("DefenderHealthAsteroid", "HealthAsteroid");
        waves.bombPrefab = waves.bombPrefabLowQual = Asteroid("DefenderBombAsteroid", "BombAsteroid");
        waves.shipPrefab = waves.shipPrefabLowQual = Asteroid("DefenderSpaceship", "DefenderSpaceship");
        // The math asteroid spawner sits at y 1400 and sets velocity (0, -200) on what it spawns.
        MathSpawner("DefenderMathAsteroidSpawner", scene, Asteroid("DefenderMathsteroid", "Mathsteroid", typeof(RacerQuestionStartedPositionTrigger)), 1400)
            .velocity = new Vector2(0, -200);
    }

    /// <summary>An asteroid (or ship) that crashes into the planet; sized by DefenderAsteroidCrashIntoPlanet's scale.</summary>
    static GameObject Asteroid(string name, string tag, params Type[] components)
    {
        // The collider is made with size 1, so radius 0.5. The 180 scale then makes it 90 in world
        // units.
        var go = Faller<CircleCollider2D>(name, tag, 1, components);
        go.transform.localScale = new Vector3(180, 180, 1);
        go.AddComponent<DefenderAsteroidCrashIntoPlanet>().crashsystem = Make("Crash", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        return go;
    }

    static GameObject Laser(string name, string tag, params Type[] components)
    {
        // A 40 by 40 box. The movement and the laser visuals are added before the caller's
        // components.
        var go = Faller<BoxCollider2D>(name, tag, 40);
        go.AddComponent<DefenderLaserMovement>();
        foreach (var part in new[] { "Laser1", "Laser2" }) Make(part, go.transform, typeof(SpriteRenderer));
        foreach (var part in new[] { "TinyDots", "Lightning" }) Make(part, go.transform, typeof(ParticleSystem));
        foreach (var type in components) go.AddComponent(type);
        return go;
    }
}
