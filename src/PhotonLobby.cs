using System.Collections;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Jetpack Party lobby, beside PhotonLobbyHUDController on "PhotonLobbyHUD". It connects to Photon with
/// the lobby version, joins a random room of the chosen scope (the class or the public) or creates one,
/// and keeps MultiplayerData's player list and ready flags in step with the room. When the room is full,
/// or at least two players are in and all are ready, the master closes the room and makes itself
/// countdown leader; every client that sees a leader counts down and loads the game scene.
/// </summary>
public class PhotonLobby : MonoBehaviour, IRequestDelegate
{
    public float startCountdownSeconds = 3f;

    private PhotonLobbyHUDController hud;
    private string scope;
    private bool connectedToPhoton;
    private bool startingGame;
    private bool statusSent;

    private void Start()
    {
        hud = GetComponent<PhotonLobbyHUDController>();
        MultiplayerData data = MultiplayerData.Instance;
        data.ClearPlayersList();
        // Non-masters create the round when the master's id arrives (MasterSubmitedMultiplayerRoundRPC).
        data.multiplayerRound = null;
        if (data.onePlayerTestRound)
        {
            data.maxRoundPlayers = 1;
        }

        // The player properties both games share. Every one the lobby HUD shows is read as a string,
        // is_girl too (the game's astronaut parses it back). The game-scene flags start false on every
        // player, as they are cast to bool.
        Hashtable properties = CTFMultiplayerData.Instance.GetDefaultCustomProperties();
        properties["is_girl"] = Data.Instance.currentStudent.is_girl.ToString();
        properties["arrived_in_game_scene"] = false;
        properties["countdown_leader"] = false;
        properties["should_disconnect"] = false;
        PhotonNetwork.player.SetCustomProperties(properties);

        hud.SetInitialPlayerHash(properties);
        hud.ShowChooseButtons();

        RequestHandler.Instance.del = this;
        RequestHandler.Instance.GetPlayersOnline();

        PhotonNetwork.ConnectUsingSettings(URLs.photonLobbyVersion);
    }

    public void StartClassSearch()
    {
        StartSearch("class", "class_" + Data.Instance.currentStatistics.course_id);
    }

    public void StartPublicSearch()
    {
        StartSearch("public", "public");
    }

    private void StartSearch(string statusScope, string roomScope)
    {
        if (scope != null)
        {
            return;
        }
        scope = roomScope;
        hud.SetSubtitle("Searching for players...");
        RequestHandler.Instance.del = this;
        statusSent = true;
        RequestHandler.Instance.UpdateMultiplayerStatus("online", statusScope);
        JoinRoom();
    }

    /// <summary>
    /// Both ready buttons of a slot may call this; setting the property twice changes nothing.
    /// </summary>
    public void PlayerReady()
    {
        Hashtable properties = new Hashtable();
        properties.Add("is_ready_in_lobby", true);
        PhotonNetwork.player.SetCustomProperties(properties);
        RefreshRoom();
    }

    // Players online refresh the counts; once this player's status is online they are asked again,
    // now counting this player. Without counts the scope buttons are still offered.
    public void RequestSuccess(string responseText = "")
    {
        if (startingGame)
        {
            return;
        }
        if (statusSent)
        {
            statusSent = false;
            RequestHandler.Instance.del = this;
            RequestHandler.Instance.GetPlayersOnline();
            return;
        }
        hud.RefreshPlayerCounts();
    }

    public void RequestError(string error, int statusCode)
    {
        RequestSuccess();
    }

    private void OnJoinedLobby()
    {
        connectedToPhoton = true;
        JoinRoom();
    }

    private void JoinRoom()
    {
        if (!connectedToPhoton || scope == null)
        {
            return;
        }
        MultiplayerData data = MultiplayerData.Instance;
        if (data.onlyCreateRound || data.onePlayerTestRound)
        {
            CreateRoom();
        }
        else
        {
            Hashtable expected = new Hashtable();
            expected.Add("scope", scope);
            PhotonNetwork.JoinRandomRoom(expected, (byte)data.maxRoundPlayers);
        }
    }

    private void OnPhotonRandomJoinFailed(object[] codeAndMessage)
    {
        CreateRoom();
    }

    private void CreateRoom()
    {
        RoomOptions options = new RoomOptions();
        options.MaxPlayers = (byte)MultiplayerData.Instance.maxRoundPlayers;
        options.CustomRoomProperties = new Hashtable();
        options.CustomRoomProperties.Add("scope", scope);
        options.CustomRoomPropertiesForLobby = new string[] { "scope" };
        PhotonNetwork.CreateRoom(null, options, TypedLobby.Default);
    }

    private void OnJoinedRoom()
    {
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

    /// <summary>
    /// Rebuilds the player list from the room, takes the ready flags from the players' properties (so
    /// a late joiner sees who was ready before), shows the slots and decides the start.
    /// </summary>
    private void RefreshRoom()
    {
        if (PhotonNetwork.room == null || startingGame)
        {
            return;
        }
        MultiplayerData data = MultiplayerData.Instance;
        data.AddPlayer();
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (true.Equals(player.CustomProperties["is_ready_in_lobby"]))
            {
                data.SetPlayerReady(player);
            }
        }
        int players = data.NumberOfPlayers();
        int ready = data.NumberOfPlayersReadyInLobby();
        hud.RefreshPlayers();
        hud.SetSubtitle(players, ready);

        if (data.HasCountdownLeader())
        {
            startingGame = true;
            StartCoroutine(StartGameCountdown());
        }
        else if (PhotonNetwork.isMasterClient
            && (players >= data.maxRoundPlayers || (players >= Mathf.Max(2, data.minRoundPlayers) && ready >= players)))
        {
            PhotonNetwork.room.IsOpen = false;
            data.SetPlayerCountDownLeader(PhotonNetwork.player);
            RefreshRoom();
        }
    }

    private IEnumerator StartGameCountdown()
    {
        hud.DisableReadyButtons();
        hud.SetSubtitle("Starting...");
        yield return new WaitForSecondsRealtime(startCountdownSeconds);
        SceneManager.LoadScene(SceneLoader.SceneName(GameType.JetpackParty));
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
