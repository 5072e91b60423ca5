using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>Capture The Flag: the lobby, the round on the master with simulated peers, and its rules.</summary>
public class CaptureTheFlagTests
{
    static CTFMultiplayerData Ctf { get { return CTFMultiplayerData.Instance; } }

    /// <summary>The session as the login leaves it: Ada's credentials, student, statistics and store
    /// categories (nothing equipped), a game sprint, Capture The Flag chosen.</summary>
    static void SignedIn(TestBackend server)
    {
        Host.Reset();
        Scenes.Register();
        Scenes.Persistent();
        Host.Step(0.02f);
        server.Use();
        foreach (var field in new[] { "username", "password" })
            typeof(RequestHandler).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(RequestHandler.Instance, field == "username" ? "ada" : "rocket7");
        var data = Data.Instance;
        data.currentStudent = Student.CreateFromJSON("{\"id\":\"1\",\"name\":\"Ada Brooks\",\"is_girl\":true,\"color\":\"Green\"}");
        data.currentStatistics = Statistics.CreateFromJSON("{\"current_grade\":\"3\",\"school_location\":\"Brookside\"}");
        data.currentSprint = Sprint.CreateFromJSON("{\"id\":\"7\",\"type\":\"Sprint::Game\",\"level\":\"1\",\"procedure\":\"+\",\"problems\":[]}");
        data.currentGameType = GameType.CaptureTheFlag;
        // The store as the login loads it: one category per kind, Ada wearing the same item (its images on the server) in each.
        var kinds = new[] { "COLOR", "ICON", "ASTROPATTERN", "BOTPATTERN", "VISOR" };
        Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories").PopulateData(
            kinds.Select((uid, i) => new UnlockableCategory { id = "" + i, uid = uid }).ToArray());
        var item = new Unlockable { id = "u", hex_color = "3C8CFF" };
        foreach (var field in typeof(Unlockable).GetFields().Where(f => f.Name.EndsWith("_url")))
            field.SetValue(item, server.Url + "/images/" + field.Name + ".png");
        Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables").PopulateData(new[] { item });
        Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables").userEquippedUnlockables =
            kinds.Select((uid, i) => new UserEquippedUnlockables { unlockable_id = "u", unlockable_category_id = "" + i }).ToArray();
    }

    static void NoErrors()
    {
        Assert.Empty(Host.Exceptions);
    }

    static PhotonPlayer Peer(string team, string state)
    {
        return PhotonHost.AddPeer(new Hashtable { { "name", "Ben" }, { "team", team }, { "state", state }, { "game_points", 0 },
            { "has_flag", false }, { "is_ready_in_lobby", true }, { "student_id", "2" }, { "grade", "3" }, { "location", "Brookside" },
            { "color", "Blue" }, { "is_girl", "False" }, { "PrimaryColorId", "u" }, { "IconId", "u" }, { "PatternId", "u" }, { "BotPatternId", "u" }, { "VisorId", "u" } });
    }

    [Fact]
    public void LobbyReadyStartsTheRoundAndSpawnsRobotsPerTeam()
    {
        using (var server = new TestBackend())
        {
            SignedIn(server);
            SceneManager.LoadScene("CaptureTheFlagLobby");
            Host.RunUntil(() => PhotonNetwork.room != null, 2f);
            NoErrors();
            Assert.True(PhotonNetwork.room != null);
            var peer = Peer("Z", "connected_to_lobby");
            Host.Run(0.2f);
            ReferenceManager.Instance.Find("LobbyPlayerContainerCTF1").transform.Find("ReadyButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "CaptureTheFlag", 3f));
            Assert.Equal("A", Ctf.GetPlayerCustomString(PhotonNetwork.player, "team"));
            Assert.True(Ctf.GetRoomCustomInt("game_start_time") > PhotonNetwork.ServerTimestamp);

            // Ben's client arrives in the scene on team B.
            Ctf.SetPlayerCustomString(peer, "team", "B");
            Ctf.SetPlayerCustomString(peer, "state", "waiting_to_start_game");
            Assert.True(Host.RunUntil(() => Ctf.GetRoomCustomString("game_state") == "in_game", 6f));
            Assert.Equal(PhotonNetwork.player.ID, Ctf.GetRoomCustomInt("first_player_id"));
            Assert.True(Ctf.GetRoomCustomBool("room_is_ready_to_spawn_players"));
            var robots = GameObject.FindGameObjectsWithTag("Player").Select(r => r.GetComponent<PhotonView>().viewID).OrderBy(id => id);
            Assert.Equal(new[] { 501, 502 }, robots);
            Assert.True(Host.RunUntil(() => PhotonNetwork.room.CustomProperties["ctf_multiplayer_round_id"] is int, 3f));
            NoErrors();
        }
    }
}
