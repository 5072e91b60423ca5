using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The single-player games, Platform, Racer and Defender, played from their scenes, and their rules.</summary>
public class SinglePlayerTests
{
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
        Assert.True(Host.RunUntil(() => reply.result != null), "sign in");
        Assert.Equal("ok", reply.result);
        reply.result = null;
        RequestHandler.Instance.GetStats();
        Assert.True(Host.RunUntil(() => reply.result != null), "stats");
        Assert.Equal("ok", reply.result);
        Data.Instance.currentGameType = game;
        SceneLoader.Instance.LoadArcadeSprint(GameMode.Game, MathProcedure.Addition);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.SceneName(game)), "scene " + SceneManager.GetActiveScene().name + string.Join("\n", Host.Exceptions));
    }

    static void NoErrors()
    {
        Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions.Take(3)));
    }

    static string Label(string name)
    {
        return ReferenceManager.Instance.Find(name).GetComponent<TextMeshProUGUI>().text;
    }

    static T Hud<T>()
    {
        return GameObject.FindGameObjectWithTag("HUD").GetComponent<T>();
    }

    /// <summary>What the blank of the shown problem holds (rounds of addition).</summary>
    static string Blank()
    {
        string a = Label("GameQuestionFirstOperandLabel"), b = Label("GameQuestionSecondOperandLabel"), c = Label("GameQuestionAnswerLabel");
        return (a == "" ? int.Parse(c) - int.Parse(b) : b == "" ? int.Parse(c) - int.Parse(a) : int.Parse(a) + int.Parse(b)).ToString();
    }

    /// <summary>Waits for the next question and types its answer, or a wrong first digit, on the keyboard.</summary>
    static void Answer(bool right)
    {
        var state = Hud<StateController>();
        Assert.True(Host.RunUntil(() => state.inMathProblem && !state.inMathProblemAnswered, 60f), "no question");
        Host.Run(0.7f);
        string digits = right ? Blank() : ((Blank()[0] - '0' + 1) % 10).ToString();
        foreach (char c in digits)
        {
            Input.PressKey(KeyCode.Alpha0 + (c - '0'));
            Host.Step(1f / 60f);
            Input.ReleaseKey(KeyCode.Alpha0 + (c - '0'));
        }
        Assert.True(state.inMathProblemAnswered);
    }

    /// <summary>Plays on, answering wrong, to the end of the round: the post-game menu is up, the attempts
    /// are kept, and its main-menu button leaves for the dashboard once the sprint is submitted.</summary>
    static void EndOfRound(int attempts)
    {
        var state = Hud<StateController>();
        var menu = ReferenceManager.Instance.Find("PostGameMenuBlur");
        while (!menu.activeInHierarchy)
        {
            Assert.True(Host.RunUntil(() => menu.activeInHierarchy || (state.inMathProblem && !state.inMathProblemAnswered), 120f), "no end");
            if (!menu.activeInHierarchy)
            {
                Answer(false);
                attempts++;
            }
        }
        Assert.Equal(attempts, Data.Instance.NumberOfAttempts());
        Assert.Equal("<sprite=0> " + Data.Instance.CurrentCredits(), Label("PostGameCreditsEarnedLabel"));
        // The student reads the summary for a second while the sprint is sent (time stands still).
        Host.RunUntil(() => false, 1f);
        ReferenceManager.Instance.Find("PostGameMainMenuButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.DashboardScene), "not submitted");
    }

    static Vector3 Fill(string bar)
    {
        return ReferenceManager.Instance.Find(bar).transform.Find("Fill").localScale;
    }

    /// <summary>Starts the game and plays through its countdown to the round's start.</summary>
    static void Countdown(TestBackend server, GameType game)
    {
        StartGame(server, game);
        UnityEngine.Random.InitState(7);
        Host.Run(0.5f);
        Assert.Equal("3", Label("InfoCountdownLabel"));
        Host.Run(4.5f);
        Assert.True(Hud<StateController>().roundStarted);
        Assert.Equal("", Label("InfoCountdownLabel"));
        Assert.Equal(1f, Fill("InfoHealthBar").x);
    }

    [Fact]
    public void PlatformRunsFromCountdownToTheSubmittedRound()
    {
        using (var server = new TestBackend())
        {
            Countdown(server, GameType.Platform);
            var robot = GameObject.FindGameObjectWithTag("Player");
            Input.PressKey(KeyCode.UpArrow);
            Host.Run(0.2f);
            Input.ReleaseKey(KeyCode.UpArrow);
            Assert.True(robot.transform.position.y > 200);
            Assert.True(Host.RunUntil(() => Data.Instance.CurrentCredits() > 0, 20f), "no orb collected");
            Assert.True(GameObject.Find("PlatformBlock(Clone)") != null);
            Assert.True(Fill("InfoEnergyBar").x < 1f);

            Answer(true);
            var station = GameObject.FindGameObjectWithTag("PowerStation");
            Assert.False(station.transform.Find("Forcefield").gameObject.activeSelf);
            Answer(false);
            Assert.True(GameObject.FindGameObjectsWithTag("PowerStation").Last().transform.Find("Forcefield").gameObject.activeSelf);
            var asteroid = GameObject.FindGameObjectWithTag("RollingAsteroid").GetComponent<PlatformRollingAsteroidMovement>();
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
            Application.logMessageReceived += (message, stack, type) => log.Add(message);
            var ship = GameObject.FindGameObjectWithTag("Player");
            Input.PressKey(KeyCode.RightArrow);
            Host.Run(2f);
            Input.ReleaseKey(KeyCode.RightArrow);
            Assert.True(ship.transform.position.x > 100);
            Assert.True(Host.RunUntil(() => Data.Instance.CurrentCredits() > 0, 30f), "no asteroid dodged");

            Answer(false);
            Assert.True(Host.RunUntil(() => log.Any(m => m.StartsWith("Big beat player")), 30f), "the radiation missed " + string.Join(" | ", log));
            Answer(true);
            Assert.True(ship.transform.Find("Bubble").GetComponent<SpriteRenderer>().enabled);
            EndOfRound(2);
            Assert.Contains(log, m => m.StartsWith("Lil beat player"));
            Assert.Contains("EV: Game Over", log);
            NoErrors();
        }
    }

    /// <summary>Points the mouse at a world position.</summary>
    static void Aim(Vector3 target)
    {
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
            Aim(new Vector3(-1000, 0, 0));
            Host.Step(1f / 60f);
            Assert.InRange(turret.transform.eulerAngles.z, 44.9f, 45.1f);
            Input.PressKey(KeyCode.Space);
            Assert.True(Host.RunUntil(() =>
            {
                var asteroid = GameObject.FindGameObjectsWithTag("Asteroid").FirstOrDefault(a => !a.GetComponent<DeathScript>().dying);
                if (asteroid != null) Aim(asteroid.transform.position);
                return Data.Instance.CurrentCredits() > 0;
            }, 30f), "no asteroid shot");
            Input.ReleaseKey(KeyCode.Space);
            Assert.True(GameObject.Find("DefenderLaser(Clone)") != null);

            Answer(true);
            var mathsteroid = GameObject.FindGameObjectWithTag("Mathsteroid");
            Assert.True(Host.RunUntil(() => mathsteroid.GetComponent<DeathScript>().dying, 5f), "the super laser missed");
            Assert.True(GameObject.Find("DefenderSuperLaser(Clone)") != null);
            Answer(false);
            Assert.Equal(DefenderTurretLockMode.Free, turret.GetComponent<DefenderTurretRotation>().lockMode);
            Assert.True(Host.RunUntil(() => Fill("InfoHealthBar").x <= 0.75f, 30f), "the mathsteroid missed the planet");
            EndOfRound(2);
            Assert.False(turret.activeInHierarchy);
            NoErrors();
        }
    }
}
