/*
 * Drives Capture The Flag through the simulated engine, mostly against a TestBackend. Helpers
 * build on one another: SignedIn resets the host and signs in, ToArena goes through the lobby into
 * the arena, and Playing waits until the local robot takes input. The round's shared state lives
 * in room and player custom properties read through CTFMultiplayerData. A second player is added
 * as a simulated peer with PhotonHost, and the local client starts as master. Tests advance
 * simulated time with Host.Run and RunUntil, press keys and buttons, and then check properties,
 * sent RPCs, credits and scene changes. Every test ends by requiring that no exception was
 * recorded.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>Capture The Flag: the lobby, the round on the master with simulated peers, and its rules.</summary>
public class CaptureTheFlagTests
{
    static CTFMultiplayerData Ctf { get { return CTFMultiplayerData.Instance; } }

    /// <summary>
    /// Receives RequestHandler callbacks. A success sets done, which the helpers poll with
    /// RunUntil, and any error fails the test at once.
    /// </summary>
    class Reply : IRequestDelegate
    {
        public bool done;
        public void RequestSuccess(string responseText = "") { done = true; }
        public void RequestError(string error, int statusCode) { Assert.Fail(error); }
    }

    /// <summary>Ada signed in through RequestHandler (student, statistics, store) and her mastery maps loaded
    /// as the dashboard loads them, a game sprint with
    /// known problems or one from the server, Capture The Flag chosen.</summary>
    static void SignedIn(TestBackend server, bool serverSprint)
    {
        // Every run starts from a reset host with the scenes registered. One 0.02 s step is taken
        // before the backend is switched in and RequestHandler.Instance is used.
        Host.Reset();
        Scenes.Register();
        Scenes.Persistent();
        Host.Step(0.02f);
        server.Use();
        var reply = new Reply();
        RequestHandler.Instance.del = reply;
        RequestHandler.Instance.SignIn("ada", "rocket7");
        Assert.True(Host.RunUntil(() => reply.done, 10f));
        // The same Reply serves every request, so done must be cleared before each call; otherwise
        // RunUntil would return at once on the previous success.
        reply.done = false;
        // Statistics for the + procedure are fetched before the sprint is built, because
        // SetCurrentStats below reads data.currentStatistics.
        RequestHandler.Instance.GetHeatmapStats("+");
        Assert.True(Host.RunUntil(() => reply.done, 10f));
        var data = Data.Instance;
        // Every problem reads 2 + 3 = _ (answer 5).
        var problems = Enumerable.Range(1, 6).Select(i => "{\"id\":\"" + i + "\",\"first_operand\":2,\"procedure\":\"+\",\"second_operand\":3,"
            + "\"answer\":5,\"blank_position\":3,\"level\":1}");
        // Six problems with ids 1 to 6, all with operand 2 and answer 5. The battery test relies
        // on this: NumberButton4 is always wrong and NumberButton5 always right.
        data.currentSprint = Sprint.CreateFromJSON("{\"id\":\"7\",\"type\":\"Sprint::Game\",\"level\":\"1\",\"procedure\":\"+\",\"problems\":["
            + string.Join(",", problems) + "]}");
        data.currentSprint.SetCurrentStats(data.currentStatistics);
        // Only the game-over test passes serverSprint, adding this backend request with its own 5
        // s bound.
        if (serverSprint)
        {
            reply.done = false;
            RequestHandler.Instance.GetAdditionSprint();
            Assert.True(Host.RunUntil(() => reply.done, 5f));
        }
        data.currentGameType = GameType.CaptureTheFlag;
    }

    /// <summary>
    /// Adds a second player already ready in the lobby, with team Z (neither A nor B) and
    /// student_id "2". Every peer made here gets the same student and sprint ids.
    /// </summary>
    static PhotonPlayer Peer()
    {
        // Ben wears what Ada wears.
        var properties = new Hashtable { { "name", "Ben" }, { "team", "Z" }, { "state", "connected_to_lobby" }, { "game_points", 0 },
            { "has_flag", false }, { "is_ready_in_lobby", true }, { "student_id", "2" }, { "sprint_id", "9" }, { "grade", "3" }, { "location", "Brookside" },
            { "color", "Blue" }, { "is_girl", "False" } };
        // The five appearance keys are copied from the local player, so the peer's robot is
        // dressed with the same values.
        foreach (var key in new[] { "PrimaryColorId", "IconId", "PatternId", "BotPatternId", "VisorId" }) properties[key] = PhotonNetwork.player.CustomProperties[key];
        return PhotonHost.AddPeer(properties);
    }

    /// <summary>From the lobby (Ben ready, Ada clicks ready) to the arena, Ben's client arriving there on team B.</summary>
    static PhotonPlayer ToArena(TestBackend server, bool serverSprint = false)
    {
        SignedIn(server, serverSprint);
        // Loading the lobby joins a room within 2 s. The peer is added only after that, and 0.2 s
        // of frames pass with it present before the local ready button is clicked.
        SceneManager.LoadScene("CaptureTheFlagLobby");
        Assert.True(Host.RunUntil(() => PhotonNetwork.room != null, 2f));
        var peer = Peer();
        Host.Run(0.2f);
        ReferenceManager.Instance.Find("LobbyPlayerContainerCTF1").transform.Find("ReadyButton").GetComponent<Button>().onClick.Invoke();
        // With both players ready, the lobby must switch to the CaptureTheFlag scene within 3 s.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "CaptureTheFlag", 3f));
        // Ben's client did what SetMyTeam does there: team B.
        Ctf.SetPlayerCustomString(peer, "team", "B");
        // The team names come from the room, so they are read after the lobby has set team_A_name
        // and team_B_name. The peer gets B's name as its own and A's as its opponent's.
        Ctf.SetPlayerCustomString(peer, "myTeamName", Ctf.GetRoomCustomString("team_B_name"));
        Ctf.SetPlayerCustomString(peer, "opponentTeamName", Ctf.GetRoomCustomString("team_A_name"));
        Ctf.SetPlayerCustomBool(peer, "is_girl", false);
        Ctf.SetPlayerCustomString(peer, "state", "waiting_to_start_game");
        return peer;
    }

    /// <summary>The round running: robots spawned, countdown over, the round posted.</summary>
    static PhotonPlayer Playing(TestBackend server, bool serverSprint = false)
    {
        var peer = ToArena(server, serverSprint);
        // The 15 s bound covers the start countdown. The robot must exist before its input manager
        // can be checked, hence the double Robot call.
        Assert.True(Host.RunUntil(() => Robot(PhotonNetwork.player) != null && Robot(PhotonNetwork.player).GetComponent<CaptureTheFlagInputStateManager>().isEnabled, 15f));
        return peer;
    }

    static GameObject Robot(PhotonPlayer player)
    {
        // Robots are matched by PhotonView ID 500 plus actor number, so actor 1 owns view 501 and
        // actor 2 view 502. This gives null while that player's robot has not spawned.
        return GameObject.FindGameObjectsWithTag("Player").FirstOrDefault(r => r.GetComponent<PhotonView>().viewID == 500 + player.ID);
    }

    static string Label(string name)
    {
        return ReferenceManager.Instance.Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    [Fact]
    public void LobbyReadyStartsTheRoundAndSpawnsRobotsPerTeam()
    {
        using (var server = new TestBackend())
        {
            var peer = ToArena(server);
            // The local player, with the lower actor number, lands on team A.
            Assert.Equal("A", Ctf.GetPlayerCustomString(PhotonNetwork.player, "team"));
            // On arrival the shared start time still lies ahead of the server clock; the state
            // turns to in_game within 6 s.
            Assert.True(Ctf.GetRoomCustomInt("game_start_time") > PhotonNetwork.ServerTimestamp);
            Assert.True(Host.RunUntil(() => Ctf.GetRoomCustomString("game_state") == "in_game", 6f));
            Assert.Equal(PhotonNetwork.player.ID, Ctf.GetRoomCustomInt("first_player_id"));
            Assert.True(Ctf.GetRoomCustomBool("room_is_ready_to_spawn_players"));
            var robots = GameObject.FindGameObjectsWithTag("Player").Select(r => r.GetComponent<PhotonView>().viewID).OrderBy(id => id);
            // There is one robot per player, views 501 and 502.
            Assert.Equal(new[] { 501, 502 }, robots);
            // Team A's robot spawns left of x = 0 and team B's to the right.
            Assert.True(Robot(peer).transform.position.x > 0 && Robot(PhotonNetwork.player).transform.position.x < 0);
            // The wait ends once ctf_multiplayer_round_id is stored in the room as an int.
            Assert.True(Host.RunUntil(() => PhotonNetwork.room.CustomProperties["ctf_multiplayer_round_id"] is int, 3f));
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void CarryingTheEnemyFlagHomeScoresForTheTeam()
    {
        using (var server = new TestBackend())
        {
            var peer = Playing(server);
            var robot = Robot(PhotonNetwork.player);
            Input.PressKey(KeyCode.RightArrow);
            Host.Run(1f);
            // After 1 s of right arrow, the first item streamed for view 501 is a Vector3 position
            // whose x lies more than 500 units right of -Scenes.CtfBaseX.
            Assert.True(PhotonHost.WritePass()[501][0] is Vector3 streamed && streamed.x > -Scenes.CtfBaseX + 500f);
            // Holding right reaches flag B. The player's has_flag and the room's flag_B_picked_up
            // are then set, and the robot's FlagIcon shows.
            Assert.True(Host.RunUntil(() => Ctf.GetPlayerCustomBool(PhotonNetwork.player, "has_flag"), 10f));
            Assert.True(Ctf.GetRoomCustomBool("flag_B_picked_up"));
            Assert.True(robot.transform.Find("RobotPlayer/FlagIcon").gameObject.activeSelf);
            Input.ReleaseKey(KeyCode.RightArrow);
            Input.PressKey(KeyCode.LeftArrow);
            // Turning back left carries the flag home until team A's score reaches 1, within 12 s.
            Assert.True(Host.RunUntil(() => Ctf.GetRoomCustomInt("game_points_team_A") == 1, 12f));
            Input.ReleaseKey(KeyCode.LeftArrow);
            Host.Run(0.5f);
            // Half a second after the goal, the flag is released in both the room and the player's
            // properties.
            Assert.False(Ctf.GetRoomCustomBool("flag_B_picked_up") || Ctf.GetPlayerCustomBool(PhotonNetwork.player, "has_flag"));
            Assert.Equal(1, Ctf.GetPlayerCustomInt(PhotonNetwork.player, "game_points"));
            // The pickup and the goal each credit the scorer 20 (no streak yet).
            Assert.Equal(40, Data.Instance.CurrentCredits());
            Assert.Contains("1", Label("TeamAScoreLabel"));
            Assert.Equal("GOAL", ReferenceManager.Instance.Find("GoalManagerTeamA").GetComponent<CaptureTheFlagGoalManager>().baseTagText.text);
            // The team name and the bar text are both upper-cased, so the match ignores case.
            string team = Ctf.GetMyTeamName(PhotonNetwork.player).ToUpper();
            Assert.Contains(Object.FindObjectsOfType<CaptureTheFlagAnnouncementBar>(), b => b.notificationText.text.ToUpper().Contains(team));
            Assert.Empty(Host.Exceptions);
        }
    }

    static void Press(string name)
    {
        ReferenceManager.Instance.Find(name).GetComponent<Button>().onClick.Invoke();
    }

    [Fact]
    public void BatteryQuestionsLockMovementUntilAnsweredRight()
    {
        using (var server = new TestBackend())
        {
            Playing(server);
            var movement = Robot(PhotonNetwork.player).GetComponent<CaptureTheFlagPlayerMovement>();
            // Opening a question locks movement locally within 1 s, and the lock is sent to the
            // other clients as DisableMovementRPC.
            Press("QuestionButton");
            Host.Run(1f);
            Assert.True(movement.IsDisabled());
            Assert.Contains(PhotonHost.Sent, s => s.method == "DisableMovementRPC" && Equals(s.target, PhotonTargets.Others));
            Assert.Equal("2", Label("GameQuestionFirstOperandLabel"));
            // Every problem is 2 + 3, so 4 is wrong and the lock still holds 4 s later.
            Press("NumberButton4");
            Host.Run(4f);
            Assert.True(movement.IsDisabled());

            // Still locked, the next question comes when the battery (15 s) runs down.
            var state = GameObject.FindGameObjectWithTag("HUD").GetComponent<StateController>();
            // After the wrong answer no question is open; the next one must open within 12 s.
            Assert.False(state.inMathProblem);
            Assert.True(Host.RunUntil(() => state.inMathProblem, 12f));
            Host.Run(1f);
            Assert.True(movement.IsDisabled());
            int credits = Data.Instance.CurrentCredits();
            // Answering 5 lifts the lock within 1 s and adds credits. Two attempts are counted:
            // the wrong one and this one.
            Press("NumberButton5");
            Host.Run(1f);
            Assert.False(movement.IsDisabled());
            Assert.True(Data.Instance.CurrentCredits() > credits);
            Assert.Equal(2, Data.Instance.NumberOfAttempts());

            // A right answer recharges the battery for 15 s.
            Host.Run(13f);
            // Worked timing: answer at t, then 1 s and 13 s bring this to t + 14, still free; 2 s
            // more passes t + 15 and the lock returns.
            Assert.False(movement.IsDisabled());
            Host.Run(2f);
            Assert.True(movement.IsDisabled());
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void SpeedPowerupAnnouncementQueueAndRanking()
    {
        using (var server = new TestBackend())
        {
            var peer = Playing(server);
            // Of the eight HUD avatar slots, the local player is in the first and the peer in the
            // fifth.
            var names = Enumerable.Range(1, 8).Select(i => ReferenceManager.Instance.Find("PlayerAvatar" + i).transform.Find("NameLabel")
                .GetComponent<TMPro.TextMeshProUGUI>().text).ToList();
            Assert.Contains("Ada", names[0]);
            Assert.Contains("Ben", names[4]);

            // Jumping at the power-up in the air: faster for 3 s, 20 credits, back after 10 s.
            var robot = Robot(PhotonNetwork.player);
            var powerup = Object.FindObjectOfType<CaptureTheFlagSpeedPowerupManager>();
            Input.PressKey(KeyCode.RightArrow);
            // Run right past x = -300 (at most 3 s), then jump so the robot meets the power-up in
            // the air; its sprite hides once taken.
            Assert.True(Host.RunUntil(() => robot.transform.position.x > -300f, 3f));
            Input.PressKey(KeyCode.UpArrow);
            Assert.True(Host.RunUntil(() => !powerup.spriteRenderer.enabled, 2f));
            Input.ReleaseKey(KeyCode.UpArrow);
            // The power-up is the round's first credit for the local player, so the total is
            // exactly 20.
            Assert.Equal(20, Data.Instance.CurrentCredits());
            var boost = robot.transform.Find("SpeedPowerupSystem").GetComponent<ParticleSystem>();
            Host.Run(0.5f);
            // Half a second after pickup the boost particles play and horizontal speed exceeds
            // 1000; at 3.5 s they have stopped.
            Assert.True(boost.isPlaying && robot.GetComponent<Rigidbody2D>().velocity.x > 1000f);
            Host.Run(3f);
            Assert.False(boost.isPlaying);
            Host.Run(6f);
            // At 0.5 + 3 + 6 = 9.5 s after pickup the power-up is still hidden, and it must
            // reappear within the next 2 s.
            Assert.False(powerup.spriteRenderer.enabled);
            Assert.True(Host.RunUntil(() => powerup.spriteRenderer.enabled, 2f));
            Input.ReleaseKey(KeyCode.RightArrow);

            // Ben's announcements: three bars at most, the fourth waits for the first to fade.
            var manager = Object.FindObjectOfType<CaptureTheFlagAnnouncementManager>();
            foreach (var key in new[] { "NotificationFlagPick", "NotificationFlagReturn", "NotificationGoalScore", "NotificationFlagPick" })
                PhotonHost.PeerRPC(peer, 2, "DisplayAnnouncementRPC", key, Ctf.GetMyTeamNameKey(peer), Ctf.GetOpponentTeamNameKey(peer), 3f, peer.ID);
            Assert.Equal(3, manager.announcementPool.Count(b => b.activeSelf));
            Assert.Single(manager.waitingAnnouncements);
            // By 6.5 s the first three bars have gone and the queued fourth, shown once a bar was
            // free, is still up.
            Host.Run(6.5f);
            Assert.Empty(manager.waitingAnnouncements);
            Assert.Single(manager.announcementPool, b => b.activeSelf);
            Assert.Empty(Host.Exceptions);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GameOverSubmitsTheRoundAndTeamsThenMovesOn(bool next)
    {
        using (var server = new TestBackend())
        {
            ToArena(server, true);
            // The round clock counts on the wall clock from the shared start time (30 s after the
            // lobby's start), which the simulated frames outrun: this round ends 4 wall seconds from now.
            CaptureTheFlagGlobalVariables.Instance.roundLengthSeconds = 4 - Ctf.SecondsUntilStart();
            var menu = ReferenceManager.Instance.Find("PostMultMenuBlur");
            // The post-round menu must appear within 40 s, and a second later the EventController
            // is switched off.
            Assert.True(Host.RunUntil(() => menu.activeSelf, 40f));
            Host.Run(1f);
            Assert.False(ReferenceManager.Instance.Find("EventController").activeSelf);
            // No team scored, so the first team's subtitle reads DRAW.
            Assert.Contains("DRAW", Label("TeamSubText1").ToUpper());
            var team1 = Ctf.ctfMultiplayerRoundTeam1;
            // The round's team 1 report carries the team id the room holds, as a string.
            Assert.Equal(Ctf.GetRoomCustomInt("ctf_multiplayer_team1_id").ToString(), team1.id);
            var sprint = Data.Instance.currentSprint;
            Press(next ? "PostMultiNextRoundButton" : "PostMultiMainMenuButton");
            // Both leave the room first; Next plays the server's next sprint: a round through the lobby, or a test.
            Assert.True(Host.RunUntil(() => !PhotonNetwork.connected, 5f));
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name != "CaptureTheFlag", 10f));
            Host.Run(0.5f);
            string type = Data.Instance.currentSprint.type;
            Assert.Equal(!next ? SceneLoader.DashboardScene : type == "Sprint::Game" ? "CaptureTheFlagLobby" : "Test", SceneManager.GetActiveScene().name);
            // Next must replace Data.Instance.currentSprint and Main Menu must keep the same
            // object; the inequality checks both cases.
            Assert.True(next != (Data.Instance.currentSprint == sprint));
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void MasterHandsOverOnPauseAndAnEmptiedTeamEndsTheRound()
    {
        using (var server = new TestBackend())
        {
            var peer = Playing(server);
            var robot = Robot(PhotonNetwork.player);
            // Pausing the network manager makes the local client hand master to the peer within
            // 0.1 s.
            Host.Send(ReferenceManager.Instance.Find("EventController").GetComponent<CaptureTheFlagNetworkManager>(), "OnApplicationPause", true);
            Host.Run(0.1f);
            Assert.Equal(peer, PhotonNetwork.masterClient);

            // Ben's client now runs the physics: here the robot only follows what it streams.
            Input.PressKey(KeyCode.RightArrow);
            Host.Run(1f);
            // While not master, local input is sent to the master as TransmitInputStateRPC.
            Assert.Contains(PhotonHost.Sent, s => s.method == "TransmitInputStateRPC" && Equals(s.target, PhotonTargets.MasterClient));
            var at = robot.transform.position;
            PhotonHost.ReadView(501, peer, at + new Vector3(5000f, 0f, 0f), new Vector3(40f, 40f, 0f), new Vector2(1000f, 0f), true, 350f, true);
            Host.Run(0.2f);
            // The robot moves more than 4000 units in 0.2 s, so it follows the streamed state from
            // the peer rather than local physics.
            Assert.True(robot.transform.position.x > at.x + 4000f);
            Input.ReleaseKey(KeyCode.RightArrow);

            // Removing the peer returns master to the local client and marks slot 5 as QUIT. With
            // team B empty, the dashboard loads within 5 s.
            PhotonHost.RemovePeer(peer);
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.Contains("QUIT", ReferenceManager.Instance.Find("PlayerAvatar5").transform.Find("NameLabel").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.DashboardScene, 5f));
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void ACountdownThatEndsBeforeTheRobotsSpawnStartsTheRoundOnce()
    {
        using (var server = new TestBackend())
        {
            // Ben is the first player, so Ada's client waits for him to let the robots spawn; that comes
            // only after the countdown has run out.
            var peer = ToArena(server);
            // With the peer recorded as first player, the local client waits for the peer to allow
            // spawning. No robot appears even 2 s after the countdown has passed zero.
            Ctf.SetRoomCustomInt("first_player_id", peer.ID);
            Assert.True(Host.RunUntil(() => Ctf.SecondsUntilStart() < -2, 40f));
            Assert.Null(Robot(PhotonNetwork.player));
            // Spawning is allowed only now. The round id must appear within 5 s and be unchanged 6
            // s later, so the late spawn after the expired countdown starts the round once.
            Ctf.SetRoomCustomBool("room_is_ready_to_spawn_players", true);
            Assert.True(Host.RunUntil(() => PhotonNetwork.room.CustomProperties["ctf_multiplayer_round_id"] is int, 5f));
            var round = PhotonNetwork.room.CustomProperties["ctf_multiplayer_round_id"];
            Host.Run(6f);
            Assert.Equal(round, PhotonNetwork.room.CustomProperties["ctf_multiplayer_round_id"]);
            Assert.Equal("CaptureTheFlag", SceneManager.GetActiveScene().name);
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void MasterDecidesStompsReturnsAndCreditsTheScorer()
    {
        using (var server = new TestBackend())
        {
            var peer = Playing(server);
            var ada = Robot(PhotonNetwork.player);
            var ben = Robot(peer);
            Input.PressKey(KeyCode.RightArrow);
            // Holding right alone reaches flag B within 5 s here.
            Assert.True(Host.RunUntil(() => Ctf.GetPlayerCustomBool(PhotonNetwork.player, "has_flag"), 5f));
            Input.ReleaseKey(KeyCode.RightArrow);
            Host.Run(1f);

            // Ben drops onto Ada's head: she loses the flag where she stands, Ben earns 50 on his client.
            ben.transform.position = ada.transform.position + new Vector3(0f, 700f, 0f);
            float x = 0f;
            // x is updated on every poll, so it ends as the position where the local robot lost
            // the flag.
            Assert.True(Host.RunUntil(() => { x = ada.transform.position.x; return !Ctf.GetPlayerCustomBool(PhotonNetwork.player, "has_flag"); }, 2f));
            Assert.False(Ctf.GetRoomCustomBool("flag_B_picked_up"));
            // The stomp's 50 points go to the peer as a PlayerScoredPointsRPC addressed to the
            // peer, and the stomped robot's RobotPlayer is hidden.
            Assert.Contains(PhotonHost.Sent, m => m.method == "PlayerScoredPointsRPC" && m.target == peer && (int)m.args[0] == 50);
            Assert.False(ada.transform.Find("RobotPlayer").gameObject.activeSelf);

            // Ben stands on his dropped flag and takes it home; Ada comes back at her base.
            var flagB = ReferenceManager.Instance.Find("CaptureTheFlagFlagB");
            // The dropped flag lies within 50 units of where it was lost. The peer, still at that
            // spot, returns it to its base at x = Scenes.CtfBaseX within 2 s.
            Assert.InRange(flagB.transform.position.x, x - 50f, x + 50f);
            Assert.True(Host.RunUntil(() => flagB.GetComponent<CaptureTheFlagFlagManager>().onBase, 2f));
            Assert.Equal(Scenes.CtfBaseX, flagB.transform.position.x);
            Host.Run(3f);
            // Three seconds later the local robot shows again on its own side, left of x = 0.
            Assert.True(ada.transform.Find("RobotPlayer").gameObject.activeSelf && ada.transform.position.x < 0f);

            // Ben takes Ada's flag to his base: the goal, its credits and its announcement are Ben's.
            PhotonHost.Sent.Clear();
            ben.transform.position = ReferenceManager.Instance.Find("CaptureTheFlagFlagA").transform.position + new Vector3(0f, 100f, 0f);
            Assert.True(Host.RunUntil(() => Ctf.GetPlayerCustomBool(peer, "has_flag"), 2f));
            // Placing the peer, now carrying flag A, at x = Scenes.CtfBaseX scores team B's point
            // within 2 s.
            ben.transform.position = new Vector3(Scenes.CtfBaseX, 240f, 0f);
            Assert.True(Host.RunUntil(() => Ctf.GetRoomCustomInt("game_points_team_B") == 1, 2f));
            Assert.Contains(PhotonHost.Sent, m => m.method == "PlayerScoredPointsRPC" && m.target == peer && (int)m.args[0] == 800);
            Assert.Contains(PhotonHost.Sent, m => m.method == "DisplayAnnouncementRPC" && (string)m.args[0] == "NotificationGoalScore"
                && (string)m.args[1] == Ctf.GetMyTeamNameKey(peer));
            // The local credits stay at 20, from her own earlier flag pickup only; the goal's 800
            // went to the peer.
            Assert.Equal(20, Data.Instance.CurrentCredits());
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void RoomRulesTeamsStartReadinessAndTheReport()
    {
        // This test runs without a backend or scene flow: it joins a room directly and applies the
        // default room properties.
        Host.Reset();
        Scenes.Register();
        Scenes.Persistent();
        PhotonHost.JoinRoom();
        Ctf.SetDefaultRoomCustomProperties();
        Ctf.SetPlayerCustomString(PhotonNetwork.player, "team", "Z");
        var ben = Peer();
        // Traced readiness: 1 of 2 players ready gives false, 2 of 2 true, 3 of 3 false, 3 of 4
        // true and 2 of 4 false.
        Assert.False(Ctf.ShouldStartGame());
        Ctf.SetPlayerCustomBool(PhotonNetwork.player, "is_ready_in_lobby", true);
        Assert.True(Ctf.ShouldStartGame());
        var cleo = Peer();
        Assert.False(Ctf.ShouldStartGame());
        var dev = Peer();
        Ctf.SetPlayerCustomBool(dev, "is_ready_in_lobby", false);
        Assert.True(Ctf.ShouldStartGame());
        Ctf.SetPlayerCustomBool(ben, "is_ready_in_lobby", false);
        Assert.False(Ctf.ShouldStartGame());

        // Teams alternate along the actor numbers; a leaver stays in the report once.
        Ctf.SetMyTeam();
        // SetMyTeam puts the local player, the lowest actor number, on A. The peers' teams are
        // then set by hand to B, A and B in actor order.
        Assert.Equal("A", Ctf.GetPlayerCustomString(PhotonNetwork.player, "team"));
        foreach (var (p, team, points) in new[] { (ben, "B", 2), (cleo, "A", 1), (dev, "B", 0) })
        {
            Ctf.SetPlayerCustomString(p, "team", team);
            Ctf.SetPlayerCustomBool(p, "is_girl", false);
            Ctf.SetPlayerCustomInt(p, "game_points", points);
        }
        Ctf.SetPlayerCustomString(PhotonNetwork.player, "student_id", "1");
        Ctf.SetPlayerCustomString(PhotonNetwork.player, "sprint_id", "8");
        Ctf.SetPlayerCustomInt(PhotonNetwork.player, "game_points", 0);
        // The first peer's data is saved before it is removed, so it stays in team B's list, ahead
        // of the later peer by actor number, and is reported as quit.
        Ctf.SavePlayerData(ben);
        PhotonHost.RemovePeer(ben);
        Assert.Equal(new[] { ben.ID, dev.ID }, Ctf.AllOnlineAndOfflineOrderedPlayersForTeam("B").Select(p => p.ID));
        Assert.True(Ctf.CheckIfPlayerQuit(ben.ID));
        Ctf.SetRoomCustomInt("game_points_team_A", 1);
        Ctf.SetRoomCustomInt("game_points_team_B", 2);
        Ctf.SetRoomCustomInt("ctf_multiplayer_team1_id", 11);
        Ctf.SetRoomCustomInt("ctf_multiplayer_team2_id", 12);
        Ctf.CreateCtfMultiplayerRoundTeams();
        var a = Ctf.ctfMultiplayerRoundTeam1;
        var b = Ctf.ctfMultiplayerRoundTeam2;
        // Worked report: team A (id 11) lists the local player (student 1, sprint 8) and the
        // second peer (student 2, 1 point), with -1 for the empty third slot. It lost 1 to 2,
        // while team B (id 12) won, led by the departed first peer with 2 points and sprint 9.
        Assert.Equal(("11", 1, 8, 1, 2, -1, false), (a.id, a.student_1_id, a.student_1_sprint_id, a.student_2_score, a.student_2_id, a.student_3_id, a.won_game));
        Assert.Equal(("12", 2, 2, 9, true), (b.id, b.student_1_score, b.student_1_id, b.student_1_sprint_id, b.won_game));
        Assert.Empty(Host.Exceptions);
    }
}
