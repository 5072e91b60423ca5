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

    static JetpackPartyNetworkManager Network() { return GameObject.FindGameObjectWithTag("EventController").GetComponent<JetpackPartyNetworkManager>(); }

    static string Row(string panel, int i) { return ReferenceManager.Instance.Find(panel).transform.Find("Row" + i + "/NameLabel").GetComponent<TextMeshProUGUI>().text; }

    /// <summary>Ada and Ben get ready in a class lobby and arrive in the game; the round starts.</summary>
    static PhotonPlayer StartRound(TestBackend server, int roundSeconds)
    {
        EnterLobby(server);
        MultiplayerData.Instance.roundTimeSeconds = roundSeconds;
        Click("ChooseClassButton");
        Assert.True(Host.RunUntil(() => PhotonNetwork.room != null));
        var ben = PhotonHost.AddPeer(Props("2", "Ben"));
        ben.SetCustomProperties(new Hashtable { { "is_ready_in_lobby", true } });
        ReferenceManager.Instance.Find("LobbyPlayerContainer1").GetComponent<PhotonLobbyPlayerContainer>().ReadyButtonClicked();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "JetpackParty"));
        Host.Run(0.5f);
        PhotonHost.PeerRPC(ben, Scenes.JetpackEventView, "SomePlayerIsInGameSceneRPC", ben);
        PhotonHost.PeerInstantiate(ben, "JetpackPartyPlayer", new Vector3(600, 0, 0), Quaternion.identity);
        Assert.True(Host.RunUntil(() => Network().multiplayerGameState == MultiplayerGameState.GameInProgress));
        return ben;
    }

    static void TypeAnswer(int? answer = null)
    {
        var problem = (Problem)typeof(MathController).GetField("currentProblem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(GameObject.FindGameObjectWithTag("HUD").GetComponent<MathController>());
        int value = answer ?? (problem.blank_position == 1 ? problem.first_operand : problem.blank_position == 2 ? problem.second_operand : problem.answer);
        foreach (char digit in value.ToString())
        {
            Input.PressKey(KeyCode.Alpha0 + (digit - '0'));
            Host.Step(1f / 60f);
            Input.ReleaseKey(KeyCode.Alpha0 + (digit - '0'));
            Host.Step(1f / 60f);
        }
    }

    [Fact]
    public void RoundWithAPeerSpawnsScoresShieldsAndEndsWhenThePeerLeaves()
    {
        using (var server = new TestBackend())
        {
            var ben = StartRound(server, 180);
            Assert.True(Host.Exceptions.Count == 0, "AFTERSTART " + string.Join("\n", Host.Exceptions));
            var data = MultiplayerData.Instance;
            Assert.True(Host.RunUntil(() => !string.IsNullOrEmpty(data.multiplayerRound.id)));
            Assert.Contains(PhotonHost.Sent, s => s.method == "MasterSubmitedMultiplayerRoundRPC" && (string)s.args[0] == data.multiplayerRound.id);
            Assert.Equal(new[] { 2, 1 }, new[] { data.multiplayerRound.student_1_id, data.multiplayerRound.student_2_id });
            var players = GameObject.FindGameObjectsWithTag("Player");
            Assert.Equal(2, players.Length);
            var me = players.Single(p => p.GetComponent<PhotonView>().isLocal);

            // The master's spawner sends pickups in; Ada flies into a diamond, Ben reports seven.
            Assert.True(Host.RunUntil(() => GameObject.FindGameObjectsWithTag("Diamond").Length > 0, 30f));
            var diamond = GameObject.FindGameObjectsWithTag("Diamond")[0];
            diamond.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            diamond.transform.position = me.transform.position;
            Host.Run(0.2f);
            Assert.Equal(1, data.GetMyPhotonPlayer().gamePoints);
            PhotonHost.PeerRPC(ben, Scenes.JetpackEventView, "SomePlayerUpdatedDiamondsRPC", ben, 7);
            Host.Step(1f / 60f);
            Assert.StartsWith("Ben: <b><color=#A6E9FF>7", Row("RankingPanel", 1));
            Assert.StartsWith("Ada", Row("RankingPanel", 2));

            // A solar flare: the right answer raises the shield, so the eruption takes nothing.
            var state = GameObject.FindGameObjectWithTag("HUD").GetComponent<StateController>();
            Assert.True(Host.RunUntil(() => state.inMathProblem && GameObject.FindGameObjectWithTag("HUD").GetComponent<ButtonInputController>() != null, 30f));
            Host.Run(1f);
            TypeAnswer();
            Assert.True(me.transform.Find("Bubble").gameObject.activeSelf);
            Host.Run(12f);
            Assert.Equal(1, data.GetMyPhotonPlayer().gamePoints);

            // Ben leaves: he quits the ranking and, alone, Ada's round is over.
            PhotonHost.RemovePeer(ben);
            Host.Step(1f / 60f);
            Assert.Contains("QUIT", Row("RankingPanel", 2));
            Assert.True(Host.RunUntil(() => ReferenceManager.Instance.Find("PostMultMenuBlur").activeSelf, 30f));
            Assert.False(PhotonNetwork.connected);
            Assert.Equal("1<size=-10>st", Text("PostMultiPlaceLabel"));
            Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions));
        }
    }
}
