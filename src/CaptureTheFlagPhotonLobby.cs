using System.Collections;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Capture the Flag lobby, beside PhotonLobbyHUDController on "CTFLobbyHUD". It connects with the lobby
/// version, joins a random room or creates one (the creator sets the room defaults and two team names
/// and colours), and shows the room. When CTFMultiplayerData.ShouldStartGame holds, the start time is
/// set by compare-and-swap, so one client wins; every client that sees it picks its team by its place
/// in the room and loads the game scene, which counts down to that time.
/// </summary>
public class CaptureTheFlagPhotonLobby : MonoBehaviour
{
    // Team name keys (translated, they read Blue, Purple, Green) and their colours, hex without '#'.
    private static readonly string[] teamNames = { "Blue", "Purple", "Green" };
    private static readonly string[] teamColors = { "3C8CFF", "9B59FF", "3CDC6E" };

    private PhotonLobbyHUDController hud;
    private CTFMultiplayerData ctfData;
    private bool startingGame;

    private void Start()
    {
        hud = GetComponent<PhotonLobbyHUDController>();
        ctfData = CTFMultiplayerData.Instance;
        ctfData.EmptyOfflinePlayersList();
        MultiplayerData.Instance.ClearPlayersList();

        // The lobby HUD reads every shown property as a string; StartGame gives is_girl back to the
        // game as the bool it reads.
        Hashtable properties = ctfData.GetDefaultCustomProperties();
        properties["is_girl"] = Data.Instance.currentStudent.is_girl.ToString();
        PhotonNetwork.player.SetCustomProperties(properties);

        hud.SetInitialPlayerHash(properties);
        hud.ShowChooseButtons();
        hud.DisplayInitialPlayerCTF();
        hud.SetSubtitle(ctfData.GetLobbyStatusLabelText());

        PhotonNetwork.ConnectUsingSettings(URLs.photonLobbyVersion);
    }

    /// <summary>
    /// The ready state lives in the player's properties, so players who join later see it too.
    /// </summary>
    public void PlayerReady()
    {
        ctfData.SetPlayerCustomBool(PhotonNetwork.player, "is_ready_in_lobby", true);
        RefreshRoom();
    }

    private void OnJoinedLobby()
    {
        if (ctfData.onlyCreateRound || ctfData.onePlayerTestRound)
        {
            CreateRoom();
        }
        else
        {
            PhotonNetwork.JoinRandomRoom(null, (byte)ctfData.maxRoundPlayers);
        }
    }

    private void OnPhotonRandomJoinFailed(object[] codeAndMessage)
    {
        CreateRoom();
    }

    private void CreateRoom()
    {
        RoomOptions options = new RoomOptions();
        options.MaxPlayers = (byte)(ctfData.onePlayerTestRound ? 1 : ctfData.maxRoundPlayers);
        PhotonNetwork.CreateRoom(null, options, TypedLobby.Default);
    }

    private void OnJoinedRoom()
    {
        if (PhotonNetwork.isMasterClient && PhotonNetwork.room.CustomProperties["game_state"] == null)
        {
            ctfData.SetDefaultRoomCustomProperties();
            int teamA = Random.Range(0, teamNames.Length);
            int teamB = (teamA + Random.Range(1, teamNames.Length)) % teamNames.Length;
            Hashtable teams = new Hashtable();
            teams.Add("team_A_name", teamNames[teamA]);
            teams.Add("team_A_color", teamColors[teamA]);
            teams.Add("team_B_name", teamNames[teamB]);
            teams.Add("team_B_color", teamColors[teamB]);
            PhotonNetwork.room.SetCustomProperties(teams);
            if (ctfData.onePlayerTestRound)
            {
                ctfData.SetRoomStartTime();
            }
        }
        RefreshRoom();
    }

    private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        RefreshRoom();
    }

    private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        RefreshRoom();
    }

    private void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        RefreshRoom();
    }

    private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        RefreshRoom();
    }

    private void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        RefreshRoom();
    }

    /// <summary>
    /// Once a start time is in the room every client starts. Until then the players, their ready
    /// flags, the status and the teams are shown, and the start is tried.
    /// </summary>
    private void RefreshRoom()
    {
        if (PhotonNetwork.room == null || startingGame)
        {
            return;
        }
        object startTime = PhotonNetwork.room.CustomProperties["game_start_time"];
        if (startTime is int && (int)startTime != 0)
        {
            startingGame = true;
            StartCoroutine(StartGame());
            return;
        }

        MultiplayerData data = MultiplayerData.Instance;
        data.AddPlayer();
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (ctfData.GetPlayerCustomBool(player, "is_ready_in_lobby"))
            {
                data.SetPlayerReady(player);
            }
        }
        hud.RefreshPlayers();
        hud.SetSubtitle(ctfData.GetLobbyStatusLabelText());
        if (ctfData.GetRoomCustomString("team_B_color") != null)
        {
            hud.SetTeamA(ctfData.GetTeamColor("A"), LocalizationManager.Instance.GetCurrentTranslation(ctfData.GetRoomCustomString("team_A_name")));
            hud.SetTeamB(ctfData.GetTeamColor("B"), LocalizationManager.Instance.GetCurrentTranslation(ctfData.GetRoomCustomString("team_B_name")));
        }

        if (ctfData.ShouldStartGame())
        {
            ctfData.SetRoomStartTime();
        }
    }

    private IEnumerator StartGame()
    {
        hud.DisableReadyButtons();
        hud.SetSubtitle(LocalizationManager.Instance.GetCurrentTranslation("Starting"));
        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.room.IsOpen = false;
        }
        // The teams alternate along the room's players in id order.
        ctfData.SetMyTeam();
        ctfData.SetPlayerCustomBool(PhotonNetwork.player, "is_girl", Data.Instance.currentStudent.is_girl);
        yield return new WaitForSecondsRealtime(ctfData.testDelayCTFLobbyTransition);
        SceneManager.LoadScene(SceneLoader.SceneName(GameType.CaptureTheFlag));
    }

    private void OnDisconnectedFromPhoton()
    {
        if (!startingGame)
        {
            SceneLoader.Instance.NavigateToDashboard("You lost connection to the multiplayer lobby");
        }
    }

    // Leaving the lobby any other way than into the game leaves the room too.
    private void OnDestroy()
    {
        if (!startingGame && PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
    }
}
