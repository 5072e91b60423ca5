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
        // TEMP until the quality section lands on main.
        var q = new GameObject("QualitySection");
        UnityEngine.Object.DontDestroyOnLoad(q);
        foreach (var n in new[] { "HighQualityButton", "MedQualityButton", "LowQualityButton" })
            Scenes.Make(n, q.transform, typeof(UnityEngine.UI.Button), typeof(UnityEngine.UI.ProceduralImage.ProceduralImage));
        Scenes.Make("QualityFPSLabel", q.transform, typeof(TextMeshProUGUI));
        Scenes.Make("QualitySpeedLabel", q.transform, typeof(TextMeshProUGUI));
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

    /// <summary>The end of the round: the post-game menu is up and its main-menu button leaves for the
    /// dashboard once the sprint is submitted.</summary>
    static void EndOfRound(int attempts)
    {
        Assert.True(Host.RunUntil(() => ReferenceManager.Instance.Find("PostGameMenuBlur").activeInHierarchy, 90f), "no post-game menu");
        Assert.Equal(attempts, Data.Instance.NumberOfAttempts());
        Assert.Equal("<sprite=0> " + Data.Instance.CurrentCredits(), Label("PostGameCreditsEarnedLabel"));
        ReferenceManager.Instance.Find("PostGameMainMenuButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.DashboardScene), "not submitted");
    }

    [Fact]
    public void PlatformRunsFromCountdownToTheSubmittedRound()
    {
        using (var server = new TestBackend())
        {
            StartGame(server, GameType.Platform);
            Host.Run(0.5f);
            Assert.Equal("3", Label("InfoCountdownLabel"));
            Host.Run(4.5f);
            Assert.True(Hud<StateController>().roundStarted);
            var robot = GameObject.FindGameObjectWithTag("Player");
            Assert.True(robot.transform.position.x > 0);
            Answer(true);
            var station = GameObject.FindGameObjectWithTag("PowerStation");
            Assert.False(station.transform.Find("Forcefield").gameObject.activeSelf);
            Answer(false);
            NoErrors();
            EndOfRound(2);
            NoErrors();
        }
    }
}
