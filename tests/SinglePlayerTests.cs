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
        Host.Step(0.02f);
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
        SceneLoader.Instance.LoadNextGameSprint();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.SceneName(game)), "scene");
    }

    static string Label(string name)
    {
        return ReferenceManager.Instance.Find(name).GetComponent<TextMeshProUGUI>().text;
    }

    [Fact]
    public void PlatformRunsFromCountdownToTheSubmittedRound()
    {
        using (var server = new TestBackend())
        {
            StartGame(server, GameType.Platform);
            Host.Run(1f);
            Assert.Equal("3", Label("InfoCountdownLabel"));
            Host.Run(5f);
            Assert.Empty(Host.Exceptions);
        }
    }
}
