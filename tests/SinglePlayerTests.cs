/*
 * Plays the Platform, Racer and Defender scenes through the game's own scene loading, keyboard and
 * mouse input and HUD against the test backend, and calls the event controllers directly to check
 * their rules. StartGame resets the host, signs ada in, loads her statistics and opens an arcade
 * addition round in the chosen game's scene. Countdown and Open then seed Unity's random generator
 * with 7 and run the five-second countdown, so random draws repeat between runs. Answer reads the
 * shown problem from the HUD labels and types an answer, and EndOfRound answers wrong until the
 * post-game menu appears, then leaves for the dashboard.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The single-player games, Platform, Racer and Defender, played from their scenes, and their rules.</summary>
public class SinglePlayerTests
{
    /// <summary>
    /// Records the last answer as "ok" or as the status and error text, so a failed assertion shows
    /// why.
    /// </summary>
    class Reply : IRequestDelegate
    {
        public string result;
        public void RequestSuccess(string responseText = "") { result = "ok"; }
        public void RequestError(string error, int statusCode) { result = "error " + statusCode + ": " + error; }
    }

    /// <summary>Signs ada in on the server stand-in, fetches her statistics and opens her next round in the game's scene.</summary>
    static void StartGame(TestBackend server, GameType game)
    {
        Host.Reset();
        Scenes.Register();
        Scenes.Persistent();
        Host.Run(0.1f);
        server.Use();
        var reply = new Reply();
        RequestHandler.Instance.del = reply;
        RequestHandler.Instance.SignIn("ada", "rocket7");
        // Each wait uses RunUntil's default limit; result is cleared before the stats request so
        // its wait does not see the sign-in's answer.
        Assert.True(Host.RunUntil(() => reply.result != null), "sign in");
        Assert.Equal("ok", reply.result);
        reply.result = null;
        RequestHandler.Instance.GetStats();
        Assert.True(Host.RunUntil(() => reply.result != null), "stats");
        Assert.Equal("ok", reply.result);
        // The game type is set before LoadArcadeSprint, and the wait checks that the scene named
        // for that type opened.
        Data.Instance.currentGameType = game;
        SceneLoader.Instance.LoadArcadeSprint(GameMode.Game, MathProcedure.Addition);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.SceneName(game)), "scene");
    }

    static void NoErrors()
    {
        // The failure message lists at most three of the logged exceptions.
        Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions.Take(3)));
    }

    static string Label(string name)
    {
        return ReferenceManager.Instance.Find(name).GetComponent<TextMeshProUGUI>().text;
    }

    static T Hud<T>()
    {
        // Looked up by tag on every call, so it finds the HUD of the scene now loaded.
        return GameObject.FindGameObjectWithTag("HUD").GetComponent<T>();
    }

    /// <summary>What the blank of the shown problem holds (rounds of addition).</summary>
    static string Blank()
    {
        // An addition problem shows one empty label at most: an empty operand is the answer minus
        // the other operand, and an empty answer is the sum; "" + 4 = 9 gives 5.
        string a = Label("GameQuestionFirstOperandLabel"), b = Label("GameQuestionSecondOperandLabel"), c = Label("GameQuestionAnswerLabel");
        return (a == "" ? int.Parse(c) - int.Parse(b) : b == "" ? int.Parse(c) - int.Parse(a) : int.Parse(a) + int.Parse(b)).ToString();
    }

    /// <summary>Waits for the next question and types its answer, or a wrong first digit, on the keyboard.</summary>
    static void Answer(bool right)
    {
        var state = Hud<StateController>();
        // Waits up to 60 s for a problem not yet answered, then 0.7 s more before typing.
        Assert.True(Host.RunUntil(() => state.inMathProblem && !state.inMathProblemAnswered, 60f), "no question");
        Host.Run(0.7f);
        // A wrong answer is one digit, the correct first digit plus one with 9 wrapping to 0: for
        // 12 it types "2", for 9 it types "0"; a single digit never matches, since a one-digit
        // answer differs and a longer one has more digits.
        string digits = right ? Blank() : ((Blank()[0] - '0' + 1) % 10).ToString();
        foreach (char c in digits)
        {
            // KeyCode.Alpha0 to Alpha9 are consecutive, so adding the digit picks its key; each
            // key is held for one frame.
            Input.PressKey(KeyCode.Alpha0 + (c - '0'));
            Host.Step(1f / 60f);
            Input.ReleaseKey(KeyCode.Alpha0 + (c - '0'));
        }
        // The digits typed must have closed the problem.
        Assert.True(state.inMathProblemAnswered);
    }

    /// <summary>Plays on, answering wrong, to the end of the round: the post-game menu is up, the attempts
    /// are kept, and its main-menu button leaves for the dashboard once the sprint is submitted.</summary>
    static void EndOfRound(int attempts)
    {
        var state = Hud<StateController>();
        var menu = ReferenceManager.Instance.Find("PostGameMenuBlur");
        // Each pass waits up to 120 s for either the menu or the next unanswered problem, and only
        // a problem is answered and counted.
        while (!menu.activeInHierarchy)
        {
            Assert.True(Host.RunUntil(() => menu.activeInHierarchy || (state.inMathProblem && !state.inMathProblemAnswered), 120f), "no end");
            if (!menu.activeInHierarchy)
            {
                Answer(false);
                attempts++;
            }
        }
        // The expected count is the caller's earlier attempts passed in plus the wrong answers
        // typed here.
        Assert.Equal(attempts, Data.Instance.NumberOfAttempts());
        Assert.Equal("<sprite=0> " + Data.Instance.CurrentCredits(), Label("PostGameCreditsEarnedLabel"));
        // The student reads the summary for a second while the sprint is sent (time stands still).
        Host.RunUntil(() => false, 1f);
        ReferenceManager.Instance.Find("PostGameMainMenuButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        // Reaching the dashboard is what shows the round was submitted.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.DashboardScene), "not submitted");
    }

    /// <summary>The part shows the image the server serves for the equipped unlockable.</summary>
    static bool Equipped(GameObject owner, string part)
    {
        var sprite = owner.transform.Find(part).GetComponent<SpriteRenderer>().sprite;
        // The part counts as equipped only once its texture has more than 8 bytes of raw data with
        // 'P' as the second byte.
        return sprite != null && sprite.texture.GetRawTextureData().Length > 8 && sprite.texture.GetRawTextureData()[1] == 'P';
    }

    static void Click(string button)
    {
        ReferenceManager.Instance.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    static Vector3 Fill(string bar)
    {
        // The Fill child's x scale is the bar's fraction, 1 when full.
        return ReferenceManager.Instance.Find(bar).transform.Find("Fill").localScale;
    }

    /// <summary>Starts the game and plays through its countdown to the round's start.</summary>
    static void Countdown(TestBackend server, GameType game)
    {
        StartGame(server, game);
        UnityEngine.Random.InitState(7);
        Host.Run(0.5f);
        // At 0.5 s the countdown shows 3; by 5 s the round has started, the label is cleared,
        // health is full and no credits are earned yet.
        Assert.Equal("3", Label("InfoCountdownLabel"));
        Host.Run(4.5f);
        Assert.True(Hud<StateController>().roundStarted);
        Assert.Equal("", Label("InfoCountdownLabel"));
        Assert.Equal(1f, Fill("InfoHealthBar").x);
        Assert.Equal(0, Data.Instance.CurrentCredits());
    }

    [Fact]
    public void PlatformRunsFromCountdownToTheSubmittedRound()
    {
        using (var server = new TestBackend())
        {
            Countdown(server, GameType.Platform);
            var robot = GameObject.FindGameObjectWithTag("Player");
            // All three parts must show the backend's images within 5 s.
            Assert.True(Host.RunUntil(() => Equipped(robot, "pattern") && Equipped(robot, "Visor") && Equipped(robot, "Icon"), 5f), "no looks");
            Input.PressKey(KeyCode.UpArrow);
            Host.Run(0.2f);
            Input.ReleaseKey(KeyCode.UpArrow);
            // 0.2 s of the up arrow lifts the robot above y 200.
            Assert.True(robot.transform.position.y > 200);
            // An orb gives credits within 20 s, and by then a block has spawned and some energy is
            // used.
            Assert.True(Host.RunUntil(() => Data.Instance.CurrentCredits() > 0, 20f), "no orb collected");
            Assert.True(GameObject.Find("PlatformBlock(Clone)") != null);
            Assert.True(Fill("InfoEnergyBar").x < 1f);

            // A right answer turns off the power station's forcefield; after a wrong one the last
            // station's forcefield is on.
            Answer(true);
            var station = GameObject.FindGameObjectWithTag("PowerStation");
            Assert.False(station.transform.Find("Forcefield").gameObject.activeSelf);
            Answer(false);
            Assert.True(GameObject.FindGameObjectsWithTag("PowerStation").Last().transform.Find("Forcefield").gameObject.activeSelf);
            var asteroid = GameObject.FindGameObjectWithTag("RollingAsteroid").GetComponent<PlatformRollingAsteroidMovement>();
            // Two answers were typed above; at the end the asteroid is rolling over the robot.
            EndOfRound(2);
            Assert.True(asteroid.isRollingOverPlayer);
            NoErrors();
        }
    }

    [Fact]
    public void RacerRunsFromCountdownToTheSubmittedRound()
    {
        using (var server = new TestBackend())
        {
            Countdown(server, GameType.Racing);
            var log = new System.Collections.Generic.List<string>();
            // The log is captured from here on, so the beat and game-over messages of this round
            // can be checked.
            Application.logMessageReceived += (message, stack, type) => log.Add(message);
            var ship = GameObject.FindGameObjectWithTag("Player");
            Assert.True(Host.RunUntil(() => Equipped(ship, "Pattern") && Equipped(ship, "Icon"), 5f), "no looks");
            Input.PressKey(KeyCode.RightArrow);
            Host.Run(2f);
            Input.ReleaseKey(KeyCode.RightArrow);
            // Two seconds of the right arrow move the ship past x 100, and dodging an asteroid
            // earns credits within 30 s.
            Assert.True(ship.transform.position.x > 100);
            Assert.True(Host.RunUntil(() => Data.Instance.CurrentCredits() > 0, 30f), "no asteroid dodged");

            // A wrong answer sends the big beat at the ship; a right one shows its bubble.
            Answer(false);
            Assert.True(Host.RunUntil(() => log.Any(m => m.StartsWith("Big beat player")), 30f), "the radiation missed");
            Answer(true);
            Assert.True(ship.transform.Find("Bubble").GetComponent<SpriteRenderer>().enabled);
            EndOfRound(2);
            // The round must also have logged the little beat and the game-over event.
            Assert.Contains(log, m => m.StartsWith("Lil beat player"));
            Assert.Contains("EV: Game Over", log);
            NoErrors();
        }
    }

    /// <summary>Points the mouse at a world position.</summary>
    static void Aim(Vector3 target)
    {
        // h is half the camera's height in world units and w half its width; the formula maps
        // world (0,0) to the screen's center and (w,h) to its top-right corner.
        float h = Camera.main.orthographicSize, w = h * Screen.width / Screen.height;
        Input.mousePosition = new Vector3((target.x / w + 1) / 2 * Screen.width, (target.y / h + 1) / 2 * Screen.height, 0);
    }

    [Fact]
    public void DefenderRunsFromCountdownToTheSubmittedRound()
    {
        using (var server = new TestBackend())
        {
            Countdown(server, GameType.Defender);
            var turret = GameObject.Find("DefenderTurretBlaster");
            Assert.True(Host.RunUntil(() => Equipped(turret, "Pattern"), 5f), "no looks");
            // Aiming far to the left turns the turret to about 45 degrees after one frame.
            Aim(new Vector3(-1000, 0, 0));
            Host.Step(1f / 60f);
            Assert.InRange(turret.transform.eulerAngles.z, 44.9f, 45.1f);
            Input.PressKey(KeyCode.Space);
            // Space stays held while each frame re-aims at the first asteroid not already dying,
            // until a shot earns credits within 30 s.
            Assert.True(Host.RunUntil(() =>
            {
                var asteroid = GameObject.FindGameObjectsWithTag("Asteroid").FirstOrDefault(a => !a.GetComponent<DeathScript>().dying);
                if (asteroid != null) Aim(asteroid.transform.position);
                return Data.Instance.CurrentCredits() > 0;
            }, 30f), "no asteroid shot");
            Input.ReleaseKey(KeyCode.Space);
            Assert.True(GameObject.Find("DefenderLaser(Clone)") != null);

            Answer(true);
            // Paused as the problem closes, while the speed fades back up: time stands until Resume.
            Assert.True(Host.RunUntil(() => !Hud<StateController>().inMathProblem, 5f));
            Host.Run(0.05f);
            // 0.05 s after the problem closes the time scale lies strictly between 0.01 and 0.99.
            Assert.InRange(Time.timeScale, 0.01f, 0.99f);
            Click("PauseButton");
            Host.Run(1f);
            Assert.Equal(0f, Time.timeScale);
            Click("PausedResumeButton");
            Assert.True(Host.RunUntil(() => Time.timeScale == 1f, 2f));
            var mathsteroid = GameObject.FindGameObjectWithTag("Mathsteroid");
            // After the right answer the super laser destroys the mathsteroid within 5 s.
            Assert.True(Host.RunUntil(() => mathsteroid.GetComponent<DeathScript>().dying, 5f), "the super laser missed");
            Assert.True(GameObject.Find("DefenderSuperLaser(Clone)") != null);
            float health = Fill("InfoHealthBar").x;
            // After a wrong answer the turret is free again, and the mathsteroid reaches the
            // planet within 30 s, taking at least a quarter of the bar.
            Answer(false);
            Assert.Equal(DefenderTurretLockMode.Free, turret.GetComponent<DefenderTurretRotation>().lockMode);
            Assert.True(Host.RunUntil(() => mathsteroid.GetComponent<DeathScript>().dying, 30f), "the mathsteroid missed the planet");
            Assert.True(Fill("InfoHealthBar").x <= health - 0.25f);
            EndOfRound(2);
            // The turret is inactive once the round has ended.
            Assert.False(turret.activeInHierarchy);
            NoErrors();
        }
    }

    /// <summary>Opens the game's scene for ada's round and plays the countdown.</summary>
    static T Open<T>(TestBackend server, GameType game) where T : Component
    {
        StartGame(server, game);
        // Same seed and countdown as Countdown without its checks; the event controller sits on
        // the object tagged EventController.
        UnityEngine.Random.InitState(7);
        Host.Run(5f);
        Assert.True(Hud<StateController>().roundStarted);
        return GameObject.FindGameObjectWithTag("EventController").GetComponent<T>();
    }

    /// <summary>The credits one object earns at each streak and weight.</summary>
    static int[] Credits(IEventController events, params int[] streakAndWeight)
    {
        // Arguments come in pairs of streak percent and weight, one result entry per pair.
        var earned = new int[streakAndWeight.Length / 2];
        for (int i = 0; i < earned.Length; i++)
        {
            // The streak is set on the HUD's StateController before each call, and the credits
            // earned are the difference across it.
            Hud<StateController>().streakPercent = streakAndWeight[2 * i];
            int before = Data.Instance.CurrentCredits();
            events.EarnCreditsFromObject(GameObject.FindGameObjectWithTag("HUD"), streakAndWeight[2 * i + 1]);
            earned[i] = Data.Instance.CurrentCredits() - before;
        }
        // The credits label shows the running total padded to five digits, 14 as "00014".
        Assert.Equal("<sprite=0> " + Data.Instance.CurrentCredits().ToString("D5"), Label("InfoCreditsLabel"));
        return earned;
    }

    [Fact]
    public void CreditsGrowWithTheStreakQuarterAndWeightAndAreAtLeastOne()
    {
        using (var server = new TestBackend())
        {
            // Platform: streaks 1 and 24 at weight 1 earn 1, 50 earns 2, and 100 at weight 2 earns
            // 10.
            Assert.Equal(new[] { 1, 1, 2, 10 }, Credits(Open<PlatformEventController>(server, GameType.Platform), 1, 1, 24, 1, 50, 1, 100, 2));
            // Racer: streaks 1 and 26 at weight 1 earn 1, 50 at weight 2 earns 3, 100 at weight 2
            // earns 6.
            Assert.Equal(new[] { 1, 1, 3, 6 }, Credits(Open<RacerEventController>(server, GameType.Racing), 1, 1, 26, 1, 50, 2, 100, 2));
            // Defender: streak 1 earns 1, 26 earns 3, 50 earns 6, all at weight 1, and 100 at
            // weight 2 earns 24; each Open resets the host, so credits do not carry over between
            // games.
            Assert.Equal(new[] { 1, 3, 6, 24 }, Credits(Open<DefenderEventController>(server, GameType.Defender), 1, 1, 26, 1, 50, 1, 100, 2));
            NoErrors();
        }
    }

    [Fact]
    public void PlatformHealthAndEnergyStayUnderFullAndTheAsteroidRunsOverAnEmptyRobot()
    {
        using (var server = new TestBackend())
        {
            var events = Open<PlatformEventController>(server, GameType.Platform);
            var state = Hud<StateController>();
            var asteroid = GameObject.FindGameObjectWithTag("RollingAsteroid").GetComponent<PlatformRollingAsteroidMovement>();
            // Adding 30 to full health and energy keeps them at 100 and a full bar.
            events.AddHealth(30);
            events.AddEnergy(30);
            Assert.Equal(100f, events.GetHealth());
            Assert.Equal(1f, Fill("InfoEnergyBar").x);
            state.streakPercent = 51;
            events.LittleObjectBeatPlayer();
            // A little hit at streak 51 takes 15 health and 5 streak, leaving 85 and 46.
            Assert.Equal(new[] { 85f, 46f }, new[] { events.GetHealth(), state.streakPercent });
            events.BigObjectBeatPlayer();
            // A big hit and 59 more leave 1, so the big hit took 25 (85 − 25 − 59 = 1); at 1 the
            // asteroid waits, at 0.5 it rolls.
            events.AddHealth(-59);
            Assert.Equal(1f, events.GetHealth());
            Assert.False(asteroid.isRollingOverPlayer);
            events.AddHealth(-0.5f);
            Assert.True(asteroid.isRollingOverPlayer);
            // The asteroid reaching the robot ends the game and opens the post-game menu.
            Assert.True(Host.RunUntil(() => events.IsGameOver(), 10f), "the asteroid missed");
            Assert.True(Host.RunUntil(() => ReferenceManager.Instance.Find("PostGameMenuBlur").activeInHierarchy, 5f));

            // The answer's label shows the points it earned.
            var attempt = new Attempt(Data.Instance.currentSprint.problems[0]) { correct = true, weight = 2 };
            events.DisplayMathProblemResults(12, attempt);
            // One frame lets the points label appear.
            Host.Step(0.01f);
            Assert.Contains(GameObject.FindObjectsOfType<PointsLabelLifespan>(), l => l.GetComponent<TextMeshProUGUI>().text == "<sprite=0> 12");
        }
    }

    [Fact]
    public void RacerAndDefenderHealthEndsTheRoundAtZeroWhateverTheHit()
    {
        using (var server = new TestBackend())
        {
            var racer = Open<RacerEventController>(server, GameType.Racing);
            var state = Hud<StateController>();
            // In Racer a little hit at streak 26 takes 10, leaving 16; adding 50 to full health
            // keeps the bar full.
            state.streakPercent = 26;
            racer.LittleObjectBeatPlayer();
            Assert.Equal(16, state.streakPercent);
            racer.AddHealth(50);
            Assert.Equal(1f, Fill("InfoHealthBar").x);
            // Three big hits leave the round going; the fourth ends it and removes the player.
            for (int i = 0; i < 3; i++) racer.BigObjectBeatPlayer();
            Assert.False(racer.IsGameOver());
            racer.BigObjectBeatPlayer();
            Assert.True(racer.IsGameOver());
            Assert.False(GameObject.FindGameObjectWithTag("Player") != null);

            var defender = Open<DefenderEventController>(server, GameType.Defender);
            // In Defender 25 more health and a little hit leave the bar at 0.95.
            defender.GotHealth(25);
            defender.LittleObjectBeatPlayer();
            Assert.Equal(0.95f, Fill("InfoHealthBar").x, 3);
            for (int i = 0; i < 3; i++) defender.BigObjectBeatPlayer();
            Assert.False(defender.IsGameOver());
            // A shot spaceship takes the last 20.
            defender.GotHealth(-25);
            // Game over removes the turret.
            Assert.True(defender.IsGameOver());
            Assert.False(GameObject.Find("DefenderTurretBlaster") != null);
            NoErrors();
        }
    }

    [Fact]
    public void BlocksChainAtTheirEndHeightAndTheTurretFiresMoreLasersOnAStreak()
    {
        using (var server = new TestBackend())
        {
            Open<PlatformEventController>(server, GameType.Platform);
            // After 3 s more than three blocks have spawned a next block.
            Host.Run(3f);
            var chained = GameObject.FindObjectsOfType<PlatformSpawnNextBlock>().Where(b => b.spawnedObject != null).ToArray();
            Assert.True(chained.Length > 3);
            Assert.True(chained.Select(b => b.spawnedObject.GetComponent<PlatformSpawnNextBlock>()).Any(b => b.startHeight == "B"));
            // Each next block starts at the height where its spawner ended, and at least one
            // starts at "B".
            Assert.All(chained, b => Assert.Equal(b.endHeight, b.spawnedObject.GetComponent<PlatformSpawnNextBlock>().startHeight));

            Open<DefenderEventController>(server, GameType.Defender);
            var lasers = GameObject.Find("DefenderTurretBlaster").GetComponent<DefenderLaserSpawner>();
            var fired = new System.Collections.Generic.List<int>();
            foreach (int streak in new[] { 26, 51, 76 })
            {
                // SetFactor takes the streak: at 26, 51 and 76 one press fires 1, 3 and 5 lasers,
                // with 0.2 s between presses.
                lasers.SetFactor(streak);
                int before = GameObject.FindObjectsOfType<DefenderLaserMovement>().Length;
                Input.PressKey(KeyCode.Space);
                Host.Step(1f / 60f);
                Input.ReleaseKey(KeyCode.Space);
                fired.Add(GameObject.FindObjectsOfType<DefenderLaserMovement>().Length - before);
                Host.Run(0.2f);
            }
            Assert.Equal(new[] { 1, 3, 5 }, fired);
            // Held for three frames, within the cooldown: one bomb of three.
            lasers.AddBombs(3);
            Input.PressKey(KeyCode.Space);
            Host.Step(1f / 60f);
            Host.Step(1f / 60f);
            Host.Step(1f / 60f);
            Input.ReleaseKey(KeyCode.Space);
            // Exactly one object carries the bomb laser's name.
            Assert.Single(GameObject.FindObjectsOfType<Transform>(), t => t.name == "DefenderBombLaser(Clone)");
            NoErrors();
        }
    }
}
