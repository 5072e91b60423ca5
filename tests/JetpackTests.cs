/*
 * Plays Jetpack Party multiplayer flows from the local player's side, with the login "cleo" as the
 * local client while PhotonHost adds, removes and speaks for simulated peers. EnterLobby signs in
 * and reaches the lobby through the dashboard. Lobby opens a class room and adds peers, ToGame
 * readies everyone and waits for the game scene, Arrive makes peers report in and spawn, and
 * StartRound chains these for a two-player game. Tests then inspect scene objects, MultiplayerData
 * and the RPCs the local client sent, via PhotonHost.Sent. The last test calls MultiplayerData
 * directly in a joined room with no scene.
 */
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
    /// <summary>
    /// ok is set only on success, so EnterLobby can end its wait on either reply and still fail on
    /// an error.
    /// </summary>
    class Answer : IRequestDelegate
    {
        public bool done, ok;
        public void RequestSuccess(string responseText = "") { done = ok = true; }
        public void RequestError(string error, int statusCode) { done = true; }
    }

    static string Text(string name) { return ReferenceManager.Instance.Find(name).GetComponent<TextMeshProUGUI>().text; }

    /// <summary>
    /// Lobby slots are numbered from 1, LobbyPlayerContainer1 to LobbyPlayerContainer4, and read by
    /// child label name.
    /// </summary>
    static string Slot(int i, string label) { return ReferenceManager.Instance.Find("LobbyPlayerContainer" + i).transform.Find(label).GetComponent<TextMeshProUGUI>().text; }

    static void Click(string name) { ReferenceManager.Instance.Find(name).GetComponent<Button>().onClick.Invoke(); }

    /// <summary>A classmate's lobby properties, as PhotonLobby sets them on every client.</summary>
    static Hashtable Props(string name)
    {
        string studentId = (System.Array.IndexOf(new[] { "Ada", "Ben", "Cleo", "Dev" }, name) + 1).ToString();
        return new Hashtable { { "name", name }, { "grade", "2" }, { "location", "Springfield" }, { "color", "Blue" }, { "is_girl", "False" },
            { "PrimaryColorId", "2" }, { "IconId", "7" }, { "PatternId", "12" }, { "VisorId", "10" }, { "student_id", studentId }, { "sprint_id", "0" },
            { "arrived_in_game_scene", false }, { "countdown_leader", false }, { "average_fps", 30 } };
    }

    /// <summary>Cleo signs in, picks an addition round of Jetpack Party on the dashboard and plays: its lobby opens.</summary>
    static void EnterLobby(TestBackend server)
    {
        Host.Reset();
        Scenes.Register();
        Scenes.Persistent();
        Host.Step(1f / 60f);
        server.Use();
        var answer = new Answer();
        RequestHandler.Instance.del = answer;
        RequestHandler.Instance.SignIn("cleo", "nova5");
        // The wait ends on success or error. Requiring ok as well makes a failed sign-in fail
        // here.
        Assert.True(Host.RunUntil(() => answer.done) && answer.ok);
        Data.Instance.currentStudent.finished_walkthrough = true;
        SceneLoader.Instance.NavigateToDashboard();
        Assert.True(Host.RunUntil(() => ReferenceManager.Instance.Find("DashboardHud") != null && Text("DashboardProfileCreditsLabel") != ""));
        Host.Run(0.5f);
        Click("MissionAdditionButton");
        Click("MissionJetpackPartyButton");
        Click("DashboardPlayButton");
        // The lobby scene alone is not enough. The Photon connection must be up before a room can
        // be chosen.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "JetpackPartyLobby" && PhotonNetwork.connected));
    }

    [Fact]
    public void LobbyFillsTheSlotsAsClassmatesComeAndGoAndStartsWhenAllAreReady()
    {
        using (var server = new TestBackend())
        {
            EnterLobby(server);
            Host.Run(0.5f);
            // Before a room is chosen nobody in the class is counted. After joining, the local
            // player alone makes "1 online".
            Assert.Equal("0 online in your class", Text("SchoolPlayerCountLabel"));
            Assert.True(ReferenceManager.Instance.Find("ChooseClassButton").GetComponent<Button>().interactable);

            Click("ChooseClassButton");
            Assert.True(Host.RunUntil(() => PhotonNetwork.room != null && Text("SchoolPlayerCountLabel") == "1 online in your class"));
            // A class room carries a scope property of the form "class_" plus an id. The public
            // test expects "public" instead.
            Assert.Equal("class_1", PhotonNetwork.room.CustomProperties["scope"]);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.Equal("Waiting on 1 more player to join...", Text("JetpackPartySubTitleLabel"));

            // Peers fill slots in join order after the local player, and one step lets the slots
            // redraw.
            var ben = PhotonHost.AddPeer(Props("Ben"));
            var ada = PhotonHost.AddPeer(Props("Ada"));
            Host.Step(1f / 60f);
            Assert.Contains("Cleo", Slot(1, "NameLabel"));
            Assert.Contains("Ben", Slot(2, "NameLabel"));
            Assert.Contains("Ada", Slot(3, "NameLabel"));
            // Ada leaves before anyone is ready. Her slot shows "-", and only Ben's ready flag is
            // set.
            PhotonHost.RemovePeer(ada);
            ben.SetCustomProperties(new Hashtable { { "is_ready_in_lobby", true } });
            Host.Step(1f / 60f);
            Assert.Equal("-", Slot(3, "NameLabel"));
            // Readiness is listed in join order. Cleo is not yet ready and Ben is, so one player
            // is still being waited on.
            Assert.Equal(new[] { false, true }, MultiplayerData.Instance.CaptureTheFlagOrderedPlayers().Select(p => p.isReadyInLobby));
            Assert.Equal("Waiting on 1 more player to be ready", Text("JetpackPartySubTitleLabel"));

            // Cleo readies through her own slot's handler. With all ready, the start closes the
            // room so no one else joins, then loads the game with two players.
            ReferenceManager.Instance.Find("LobbyPlayerContainer1").GetComponent<PhotonLobbyPlayerContainer>().ReadyButtonClicked();
            Assert.Equal("Starting...", Text("JetpackPartySubTitleLabel"));
            Assert.False(PhotonNetwork.room.IsOpen);
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "JetpackParty"));
            Assert.Equal(2, PhotonNetwork.playerList.Length);
            Assert.Empty(Host.Exceptions);
        }
    }

    /// <summary>
    /// The network manager is found through the EventController tag. It exists only in the game
    /// scene.
    /// </summary>
    static JetpackPartyNetworkManager Network() { return GameObject.FindGameObjectWithTag("EventController").GetComponent<JetpackPartyNetworkManager>(); }

    static string Row(string panel, int i) { return ReferenceManager.Instance.Find(panel).transform.Find("Row" + i + "/NameLabel").GetComponent<TextMeshProUGUI>().text; }

    /// <summary>Cleo opens a class room and the classmates named join it.</summary>
    static PhotonPlayer[] Lobby(TestBackend server, int roundSeconds, params string[] names)
    {
        EnterLobby(server);
        MultiplayerData.Instance.roundTimeSeconds = roundSeconds;
        Click("ChooseClassButton");
        Assert.True(Host.RunUntil(() => PhotonNetwork.room != null));
        return names.Select(name => PhotonHost.AddPeer(Props(name))).ToArray();
    }

    /// <summary>Everyone gets ready; the countdown leader sends them all to the game scene.</summary>
    static void ToGame(params PhotonPlayer[] peers)
    {
        // Peers set their ready flags first, then the local player readies. When the local player
        // is not master, the test sets the master's countdown_leader flag itself to start the
        // countdown.
        foreach (var peer in peers) peer.SetCustomProperties(new Hashtable { { "is_ready_in_lobby", true } });
        ReferenceManager.Instance.Find("LobbyPlayerContainer1").GetComponent<PhotonLobbyPlayerContainer>().ReadyButtonClicked();
        if (!PhotonNetwork.isMasterClient) PhotonNetwork.masterClient.SetCustomProperties(new Hashtable { { "countdown_leader", true } });
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "JetpackParty"));
        // Half a second in the game scene lets its objects start before peers arrive.
        Host.Run(0.5f);
    }

    /// <summary>The peers arrive in the game scene and fly in their astronauts.</summary>
    static void Arrive(params PhotonPlayer[] peers)
    {
        foreach (var peer in peers)
        {
            // Each peer reports its arrival by RPC and then spawns its astronaut. The x position
            // is 300 times the peer's id, so astronauts don't overlap.
            PhotonHost.PeerRPC(peer, Scenes.JetpackEventView, "SomePlayerIsInGameSceneRPC", peer);
            PhotonHost.PeerInstantiate(peer, "JetpackPartyPlayer", new Vector3(300 * peer.ID, 0, 0), Quaternion.identity);
        }
    }

    /// <summary>Cleo and Ben get ready in a class lobby and arrive in the game; Cleo, the master, starts the round.</summary>
    static PhotonPlayer StartRound(TestBackend server, int roundSeconds)
    {
        var ben = Lobby(server, roundSeconds, "Ben")[0];
        ToGame(ben);
        Arrive(ben);
        // The round counts as started only when the network manager reaches GameInProgress.
        Assert.True(Host.RunUntil(() => Network().multiplayerGameState == MultiplayerGameState.GameInProgress));
        return ben;
    }

    /// <summary>
    /// Counts the RPCs with this method name that the local client has sent so far, which is how
    /// tests check that something happened exactly once.
    /// </summary>
    static int Sent(string method) { return PhotonHost.Sent.Count(s => s.method == method); }

    /// <summary>
    /// Types the value for the blank of the current problem key by key. Blank 1 is the first
    /// operand, blank 2 the second, and any other the answer. For a wrong answer the value is moved
    /// by one while keeping its digit count, so 19 becomes 18 and 12 becomes 13.
    /// </summary>
    static void TypeAnswer(bool right)
    {
        var problem = GameObject.FindGameObjectWithTag("HUD").GetComponent<QuestionDisplayController>().currentProblem;
        int value = problem.blank_position == 1 ? problem.first_operand : problem.blank_position == 2 ? problem.second_operand : problem.answer;
        if (!right) value += value % 10 == 9 ? -1 : 1;
        foreach (char digit in value.ToString())
        {
            // Alpha0 plus the digit picks the number key, for example '7' gives Alpha7. Each press
            // and release takes its own frame so the input is read once.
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
            var data = MultiplayerData.Instance;
            // As master, the local client creates the round on the server. The id is broadcast to
            // peers, and the round holds student ids 2 and 3, those of Ben and Cleo.
            Assert.True(Host.RunUntil(() => !string.IsNullOrEmpty(data.multiplayerRound.id)));
            Assert.Contains(PhotonHost.Sent, s => s.method == "MasterSubmitedMultiplayerRoundRPC" && (string)s.args[0] == data.multiplayerRound.id);
            Assert.Equal(new[] { 2, 3 }, new[] { data.multiplayerRound.student_1_id, data.multiplayerRound.student_2_id });
            var players = GameObject.FindGameObjectsWithTag("Player");
            Assert.Equal(2, players.Length);
            var me = players.Single(p => p.GetComponent<PhotonView>().isLocal);

            // The master's spawner sends pickups in; Cleo flies into a diamond, Ben reports fifty.
            // (Pickups crossing the screen may have been caught or lost before.)
            Assert.True(Host.RunUntil(() => GameObject.FindGameObjectsWithTag("Diamond").Length > 0, 30f));
            var diamond = GameObject.FindGameObjectsWithTag("Diamond")[0];
            int before = data.GetMyPhotonPlayer().gamePoints;
            // Both are moved to a spot far from everything else with zero velocity, so in 0.2 s
            // they overlap and only this diamond is collected, adding exactly one point.
            me.transform.position = diamond.transform.position = new Vector3(5000, 5000, 0);
            diamond.GetComponent<Rigidbody2D>().velocity = me.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            Host.Run(0.2f);
            Assert.Equal(before + 1, data.GetMyPhotonPlayer().gamePoints);
            PhotonHost.PeerRPC(ben, Scenes.JetpackEventView, "SomePlayerUpdatedDiamondsRPC", ben, 50);
            Host.Step(1f / 60f);
            // Ben's reported 50 puts him above Cleo in the ranking.
            Assert.StartsWith("Ben: <b><color=#A6E9FF>50", Row("RankingPanel", 1));
            Assert.StartsWith("Cleo", Row("RankingPanel", 2));

            // A solar flare: the right answer raises the shield, so the eruption leaves her diamonds.
            var state = GameObject.FindGameObjectWithTag("HUD").GetComponent<StateController>();
            Assert.True(Host.RunUntil(() => state.inMathProblem, 30f));
            Host.Run(1f);
            TypeAnswer(true);
            Assert.True(me.transform.Find("Bubble").gameObject.activeSelf);
            // Twelve seconds lets the eruption pass. With the shield up, some diamonds remain.
            Host.Run(12f);
            Assert.True(data.GetMyPhotonPlayer().gamePoints > 0);
            // The next flare: a wrong answer leaves her unshielded and the eruption takes every diamond.
            Assert.True(Host.RunUntil(() => state.inMathProblem, 30f));
            Host.Run(1f);
            TypeAnswer(false);
            Assert.False(me.transform.Find("Bubble").gameObject.activeSelf);
            Assert.True(Host.RunUntil(() => data.GetMyPhotonPlayer().gamePoints == 0, 12f));

            // The master's spawner has pooled asteroids and diamond clusters by now.
            var pools = Resources.FindObjectsOfTypeAll<PhotonNetworkPoolMember>().Select(p => p.poolname).ToList();
            Assert.Contains("Asteroid", pools);
            Assert.Contains("DiamondCluster", pools);

            // Ben leaves: he quits the ranking and, alone, Cleo's round is over.
            PhotonHost.RemovePeer(ben);
            Host.Step(1f / 60f);
            Assert.Contains("QUIT", Row("RankingPanel", 2));
            Assert.True(Host.RunUntil(() => ReferenceManager.Instance.Find("PostMultMenuBlur").activeSelf, 30f));
            // Once alone, the local client leaves Photon and its summary shows first place.
            Assert.False(PhotonNetwork.connected);
            Assert.Equal("1<size=-10>st", Text("PostMultiPlaceLabel"));
            Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions));
        }
    }

    [Fact]
    public void SummaryAfterTheClockPlacesTheScoresSubmitsAllAndGoesToTheMainMenu()
    {
        using (var server = new TestBackend())
        {
            // A one-second round ends almost at once, leaving up to 40 s for the summary to
            // appear.
            var ben = StartRound(server, 1);
            PhotonHost.PeerRPC(ben, Scenes.JetpackEventView, "SomePlayerUpdatedDiamondsRPC", ben, 50);
            Assert.True(Host.RunUntil(() => ReferenceManager.Instance.Find("PostMultMenuBlur").activeSelf, 40f));
            Assert.Equal(1, Sent("NewGameOverRPC"));
            // Ben's 50 beats Cleo's own score, so she places 2nd. The game-over RPC goes out once.
            Assert.Equal("2<size=-10>nd", Text("PostMultiPlaceLabel"));
            Assert.Equal("<sprite=0> " + Data.Instance.currentSprint.points, Text("PostMultiCreditsEarnedLabel"));
            Assert.StartsWith("Ben: <b><color=#A6E9FF>50", Row("PostMultiRankingPanel", 1));
            var round = MultiplayerData.Instance.multiplayerRound;
            int mine = MultiplayerData.Instance.GetMyPhotonPlayer().gamePoints;
            // Scores follow the round's student order, Ben first and Cleo second, with -1 in the
            // two unused seats.
            Assert.Equal(new[] { 50, mine, -1, -1 }, new[] { round.student_1_score, round.student_2_score, round.student_3_score, round.student_4_score });

            // Main menu waits for the sprint, the master's round update and the stats (an error would go to the login).
            Host.Run(1f);
            Click("PostMultiMainMenuButton");
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name != "JetpackParty", 20f));
            Assert.Equal("Dashboard", SceneManager.GetActiveScene().name);
            Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions));
        }
    }

    [Fact]
    public void WhenTheMasterLeavesCleoTakesOverTheSpawnerOnceHoweverManyLeave()
    {
        using (var server = new TestBackend())
        {
            var peers = Lobby(server, 180, "Ben", "Ada", "Dev");
            // Ben becomes master before the game. The local client then has no spawner, so no pool
            // members exist until he leaves.
            PhotonNetwork.SetMasterClient(peers[0]);
            Host.Step(1f / 60f);
            ToGame(peers);
            Arrive(peers);
            Assert.True(Host.RunUntil(() => GameObject.FindGameObjectsWithTag("Player").Length == 4));
            // Ben, as master, starts the game and shares round id "77". Cleo adopts the id instead
            // of creating a round.
            PhotonHost.PeerRPC(peers[0], Scenes.JetpackEventView, "StartGameRPC", 180);
            PhotonHost.PeerRPC(peers[0], Scenes.JetpackEventView, "MasterSubmitedMultiplayerRoundRPC", "77");
            Host.Run(1f);
            Assert.Equal("77", MultiplayerData.Instance.multiplayerRound.id);
            Assert.Equal(0, Resources.FindObjectsOfTypeAll<PhotonNetworkPoolMember>().Length);

            // Two peers leave, master first. Cleo takes over as master and the spawner starts
            // once. 7 s later, the pool members plus sent Unhide RPCs fall in the 8 to 11 range,
            // and the game goes on.
            PhotonHost.RemovePeer(peers[0]);
            PhotonHost.RemovePeer(peers[2]);
            Assert.True(PhotonNetwork.isMasterClient);
            Host.Run(7f);
            int spawned = Resources.FindObjectsOfTypeAll<PhotonNetworkPoolMember>().Length + PhotonHost.Sent.Count(s => s.method.StartsWith("Unhide"));
            Assert.InRange(spawned, 8, 11);
            Assert.Equal(MultiplayerGameState.GameInProgress, Network().multiplayerGameState);
            Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions));
        }
    }

    [Fact]
    public void NoShowsAreKickedAndTheRoundStartsOnceOrEveryoneGoesBackToTheDashboard()
    {
        using (var server = new TestBackend())
        {
            var peers = Lobby(server, 180, "Ben", "Ada");
            ToGame(peers);
            // Only Ben reports arriving. After 21 s the peer that never arrived is kicked and
            // marked as quit, leaving two players.
            PhotonHost.PeerRPC(peers[0], Scenes.JetpackEventView, "SomePlayerIsInGameSceneRPC", peers[0]);
            Host.Run(21f);
            Assert.Equal(2, PhotonNetwork.playerList.Length);
            Assert.True(MultiplayerData.Instance.GetPhotonPlayerWrapper(3).didQuit);
            // Ben's second arrival report must not start the game again. StartGameRPC and the
            // round submission are each sent only once.
            PhotonHost.PeerRPC(peers[0], Scenes.JetpackEventView, "SomePlayerIsInGameSceneRPC", peers[0]);
            Host.Run(3f);
            Assert.Equal(1, Sent("StartGameRPC"));
            Assert.True(Host.RunUntil(() => Sent("MasterSubmitedMultiplayerRoundRPC") == 1));
            Host.Run(1f);
            Assert.Equal(1, Sent("MasterSubmitedMultiplayerRoundRPC"));
        }
        using (var server = new TestBackend())
        {
            ToGame(Lobby(server, 180, "Ben"));
            // With no peer arriving, the round is abandoned. Everyone goes back to the dashboard
            // with a connection error and no start.
            Host.Run(21f);
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Dashboard"));
            Assert.Equal("There were connection difficulties starting your round", Text("PersistentErrorLabel"));
            Assert.Equal(0, Sent("StartGameRPC"));
        }
        using (var server = new TestBackend())
        {
            // The master never shows: of those here, Cleo runs faster than Ada, so she steps up and starts.
            var peers = Lobby(server, 180, "Ben", "Ada");
            PhotonNetwork.SetMasterClient(peers[0]);
            // Ada's average_fps is set to 0 while Cleo keeps 30, so Cleo is the faster one when
            // the absent master is replaced.
            peers[1].SetCustomProperties(new Hashtable { { "average_fps", 0 } });
            Host.Step(1f / 60f);
            ToGame(peers);
            PhotonHost.PeerRPC(peers[1], Scenes.JetpackEventView, "SomePlayerIsInGameSceneRPC", peers[1]);
            // 23 s covers the wait for the master. Cleo then becomes master and starts the round
            // once.
            Host.Run(23f);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.Equal(1, Sent("StartGameRPC"));
            Assert.Equal(MultiplayerGameState.GameInProgress, Network().multiplayerGameState);
        }
    }

    [Fact]
    public void PublicSearchOpensAPublicRoomThatStartsOnceFullReadyOrNot()
    {
        using (var server = new TestBackend())
        {
            EnterLobby(server);
            Click("ChoosePublicButton");
            Assert.True(Host.RunUntil(() => PhotonNetwork.room != null));
            Assert.Equal("public", PhotonNetwork.room.CustomProperties["scope"]);
            // A public room is sized at 4. The subtitle counts readiness over that full size, so
            // with three in it three are still waited on.
            Assert.Equal(4, PhotonNetwork.room.MaxPlayers);
            PhotonHost.AddPeer(Props("Ben"));
            PhotonHost.AddPeer(Props("Ada"));
            Host.Step(1f / 60f);
            Assert.Equal("Waiting on 3 more players to be ready", Text("JetpackPartySubTitleLabel"));
            PhotonHost.AddPeer(Props("Dev"));
            Host.Step(1f / 60f);
            // The fourth join fills the room. It closes and the local player becomes countdown
            // leader, though no one marked ready.
            Assert.False(PhotonNetwork.room.IsOpen);
            Assert.True((bool)PhotonNetwork.player.CustomProperties["countdown_leader"]);
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "JetpackParty"));
        }
    }

    [Fact]
    public void MultiplayerDataOrdersPlayersKeepsReadyFlagsAndFillsTheRound()
    {
        // No scene is loaded here. The local player takes Ada's properties and joins a room, then
        // Ben and Cleo are added as peers.
        Host.Reset();
        PhotonNetwork.player.SetCustomProperties(Props("Ada"));
        PhotonHost.JoinRoom();
        var ben = PhotonHost.AddPeer(Props("Ben"));
        var cleo = PhotonHost.AddPeer(Props("Cleo"));
        var data = MultiplayerData.Instance;
        // After one ready flag is set, a quit with true drops Ben's readiness, so the ready count
        // returns to 0.
        data.AddPlayer();
        data.SetPlayerReady(ben);
        data.AddPlayer();
        Assert.Equal(1, data.NumberOfPlayersReadyInLobby());
        data.PlayerQuit(ben, true);
        Assert.Equal(0, data.NumberOfPlayersReadyInLobby());

        // Ada and Cleo both get 5 diamonds and Ben none. Each of the three orderings is checked
        // for these players.
        data.SetPlayerJetpackPartyDiamonds(PhotonNetwork.player, 5);
        data.SetPlayerJetpackPartyDiamonds(cleo, 5);
        Assert.Equal(new[] { "Cleo", "Ada", "Ben" }, data.JetpackPartyOrderedPlayers().Select(p => p.name));
        Assert.Equal(new[] { "Cleo", "Ben", "Ada" }, data.OrderedPlayers().Select(p => p.name));
        Assert.Equal(new[] { "Ada", "Ben", "Cleo" }, data.CaptureTheFlagOrderedPlayers().Select(p => p.name));

        data.CreateMultiplayerRound();
        var round = data.multiplayerRound;
        // Round seats follow OrderedPlayers, Cleo, Ben and Ada, giving student ids 3, 2 and 1,
        // with -1 in the fourth seat.
        Assert.Equal(new[] { 3, 2, 1, -1 }, new[] { round.student_1_id, round.student_2_id, round.student_3_id, round.student_4_id });
        data.SetPlayerScore(1, 4);
        data.SetPlayerScore(3, 9);
        Assert.False(data.GetPhotonPlayerWrapper(ben).didQuit);
        // The quit with true earlier did not mark Ben as quit. The round scores then come out as
        // 5, 4 and 5 by seat.
        data.UpdateMultiplayerRoundScores();
        Assert.Equal(new[] { 5, 4, 5, -1 }, new[] { round.student_1_score, round.student_2_score, round.student_3_score, round.student_4_score });

        // Any client marks who arrived; a quitter who never arrives does not hold the start.
        data.SetPlayerArrivedInGameScene(ben);
        data.SetPlayerArrivedInGameScene(PhotonNetwork.player);
        Assert.True((bool)ben.CustomProperties["arrived_in_game_scene"]);
        Assert.False(data.RoomIsFullOfReadyPlayers());
        // Cleo never arrived. Once she quits, the room counts as full of ready players with just
        // Ada and Ben, who did arrive.
        data.PlayerQuit(cleo, false);
        Assert.True(data.RoomIsFullOfReadyPlayers());
    }
}
