using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>The Jetpack Party lobby, a round with simulated peers, the summary after it, and their rules.</summary>
public class JetpackTests
{
    class Answer : IRequestDelegate
    {
        public bool done, ok;
        public void RequestSuccess(string responseText = "") { done = ok = true; }
        public void RequestError(string error, int statusCode) { done = true; }
    }

    static void Request(System.Action<RequestHandler> send)
    {
        var answer = new Answer();
        RequestHandler.Instance.del = answer;
        send(RequestHandler.Instance);
        Assert.True(Host.RunUntil(() => answer.done) && answer.ok);
    }

    static string Text(string name) { return ReferenceManager.Instance.Find(name).GetComponent<TextMeshProUGUI>().text; }

    static string Slot(int i, string label) { return ReferenceManager.Instance.Find("LobbyPlayerContainer" + i).transform.Find(label).GetComponent<TextMeshProUGUI>().text; }

    static void Click(string name) { ReferenceManager.Instance.Find(name).GetComponent<Button>().onClick.Invoke(); }

    /// <summary>A classmate's lobby properties, as PhotonLobby sets them on every client.</summary>
    static Hashtable Props(string studentId, string name)
    {
        return new Hashtable { { "name", name }, { "grade", "2" }, { "location", "Springfield" }, { "color", "Blue" }, { "is_girl", "False" },
            { "PrimaryColorId", "2" }, { "IconId", "7" }, { "PatternId", "12" }, { "VisorId", "10" }, { "student_id", studentId }, { "sprint_id", "0" },
            { "arrived_in_game_scene", false }, { "countdown_leader", false }, { "average_fps", 30 } };
    }

    /// <summary>Ada signs in, picks Jetpack Party on the dashboard and her round opens its lobby.</summary>
    static void EnterLobby(TestBackend server)
    {
        Host.Reset();
        Scenes.Register();
        Scenes.Persistent();
        Host.Step(1f / 60f);
        server.Use();
        Request(r => r.SignIn("ada", "rocket7"));
        Request(r => r.GetStats());
        // What DashboardMissionController does for the Jetpack Party mission.
        Data.Instance.currentGameType = GameType.JetpackParty;
        MultiplayerData.Instance.maxRoundPlayers = 4;
        MultiplayerData.Instance.multiplayerGameType = GameType.JetpackParty;
        URLs.photonLobbyVersion = URLs.photonLobbyVersionNumber + ".jpp";
        SceneLoader.Instance.LoadArcadeSprint(GameMode.Game, MathProcedure.Addition);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "JetpackPartyLobby" && PhotonNetwork.connected), SceneManager.GetActiveScene().name + string.Join("\n", Host.Exceptions));
    }

    [Fact]
    public void LobbyFillsTheSlotsAsClassmatesComeAndGoAndStartsWhenAllAreReady()
    {
        using (var server = new TestBackend())
        {
            EnterLobby(server);
            Host.Run(0.5f);
            Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions));
            Assert.Equal("0 online in your class", Text("SchoolPlayerCountLabel"));
            Assert.True(ReferenceManager.Instance.Find("ChooseClassButton").GetComponent<Button>().interactable);

            Click("ChooseClassButton");
            Assert.True(Host.RunUntil(() => PhotonNetwork.room != null && Text("SchoolPlayerCountLabel") == "1 online in your class"));
            Assert.Equal("class_1", PhotonNetwork.room.CustomProperties["scope"]);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.Equal("Waiting on 1 more player to join...", Text("JetpackPartySubTitleLabel"));

            var ben = PhotonHost.AddPeer(Props("2", "Ben"));
            var cleo = PhotonHost.AddPeer(Props("3", "Cleo"));
            Host.Step(1f / 60f);
            Assert.Contains("Ada", Slot(1, "NameLabel"));
            Assert.Contains("Ben", Slot(2, "NameLabel"));
            Assert.Contains("Cleo", Slot(3, "NameLabel"));
            PhotonHost.RemovePeer(cleo);
            ben.SetCustomProperties(new Hashtable { { "is_ready_in_lobby", true } });
            Host.Step(1f / 60f);
            Assert.Equal("-", Slot(3, "NameLabel"));
            Assert.Equal(new[] { false, true }, MultiplayerData.Instance.CaptureTheFlagOrderedPlayers().Select(p => p.isReadyInLobby));
            Assert.Equal("Waiting on 1 more player to be ready", Text("JetpackPartySubTitleLabel"));

            ReferenceManager.Instance.Find("LobbyPlayerContainer1").GetComponent<PhotonLobbyPlayerContainer>().ReadyButtonClicked();
            Assert.Equal("Starting...", Text("JetpackPartySubTitleLabel"));
            Assert.False(PhotonNetwork.room.IsOpen);
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "JetpackParty"));
            Assert.Equal(2, PhotonNetwork.playerList.Length);
            Assert.Empty(Host.Exceptions);
        }
    }
}
