/*
 * Runs one networked round on Photon. After the scene settles, each client broadcasts once a
 * second that it has arrived. When every player has arrived, the client spawns its own player, and
 * the master client broadcasts the start with the round length and submits a round record through
 * RequestHandler. A 20-second fallback does one of three things: starts with whoever arrived,
 * hands mastership to the arrived player with the highest average FPS, or leaves. Most incoming
 * RPCs wait in coroutines until the scene is initialized and are dropped once players are leaving,
 * by comparing multiplayerGameState in enum order. Leaving stores a reason and then disconnects,
 * and OnDisconnectedFromPhoton reads that reason to choose the next screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// IRequestDelegate is how RequestHandler reports back to RequestSuccess and RequestError after
/// CreateAndSaveMultiplayerRound sets this object as its delegate.
/// </summary>
public class JetpackPartyNetworkManager : Photon.PunBehaviour, PersistentPauseDelegate, IRequestDelegate {
    // public
    public GameObject playerPrefabCTF;
        public GameObject playerPrefabJPP;

    // private
    private GameObject playerPrefab;
    /// <summary>
    /// Coroutine handles are kept so they can be stopped later. They stay null until started, which
    /// is why each stop call checks for null first.
    /// </summary>
    private Coroutine readyPingRoutine, makeSureOthersConnectedRoutine, masterSendCurrentTimeRoutine;
    /// <summary>
    /// Both the everyone-arrived path and the timeout path may spawn the local player, and this
    /// flag keeps it to a single PhotonNetwork.Instantiate.
    /// </summary>
    private bool didSpawnPlayer;
    private JetpackPartyEventController jetpackPartyEventController;
    private JetpackPartyAsteroidSpawner jetpackPartyAsteroidSpawner;
    /// <summary>
    /// Holds the listeners that MasterChanged calls in order. Duplicates are not filtered, so a
    /// subscriber added twice is called twice.
    /// </summary>
    private ArrayList subscribers = new ArrayList();
    /// <summary>
    /// Defaults to Error, so a disconnect that does not go through PlayerLeaving ends in the final
    /// branch of OnDisconnectedFromPhoton: the dashboard plus a "You lost connection" error.
    /// </summary>
    private LeavingReason leavingReason = LeavingReason.Error;
    /// <summary>
    /// Checks throughout use &lt; and &gt;= on this enum, so the declared order of its members
    /// decides which RPCs are accepted or ignored.
    /// </summary>
    public MultiplayerGameState multiplayerGameState = MultiplayerGameState.MovingFromLobbyToGame;

    private void Awake () {
        JavaScriptCommunicator.Instance.CacheStep("Jetpack Party Network Manager Awake");
        jetpackPartyEventController = GameObject.FindGameObjectWithTag("EventController").GetComponent<JetpackPartyEventController>();
        jetpackPartyAsteroidSpawner = ReferenceManager.Instance.Find("JetpackPartySpawner").GetComponent<JetpackPartyAsteroidSpawner>();
    }
    
    private void Start () {
        // Any game type other than JetpackParty uses the CTF prefab.
        if (Data.Instance.currentGameType == GameType.JetpackParty) {
            playerPrefab = playerPrefabJPP;
        }
        else {
            playerPrefab = playerPrefabCTF;
        }

        StartCoroutine(SetSceneInitialized());
    }

    private IEnumerator SetSceneInitialized () {
        // RPC coroutines that arrive before this point spin each frame until the state reaches
        // GameInitialized, which happens just below.
        yield return new WaitForEndOfFrame();

        multiplayerGameState = MultiplayerGameState.GameInitialized;

        readyPingRoutine = StartCoroutine(ReadyPing());
        // The ready ping and the timeout run side by side. StopCoroutines cancels both once the
        // room is full or the player leaves.
        makeSureOthersConnectedRoutine = StartCoroutine(MakeSureOthersConnectedWithin10Seconds());

        JavaScriptCommunicator.Instance.CacheStep("Jetpack Party Network Manager Starting DONE");
    }

    private IEnumerator ReadyPing () {
        JavaScriptCommunicator.Instance.CacheStep("JPP Pinging ready to start game");
        // Waits 40 frame ends before the first ping. After that it sends every real-time second to
        // All, including this client, so the sender's own arrival is also recorded through
        // SomePlayerIsInGameSceneRPC.
        for (int i = 0; i < 40; i++) {
            yield return new WaitForEndOfFrame();
        }

        while(true) {
            yield return new WaitForSecondsRealtime(1f);

            photonView.RPC("SomePlayerIsInGameSceneRPC", PhotonTargets.All, new object [] { PhotonNetwork.player });
        }
    }

    private IEnumerator MakeSureOthersConnectedWithin10Seconds () {
        multiplayerGameState = MultiplayerGameState.WaitingForPlayersInGame;

        JavaScriptCommunicator.Instance.CacheStep("MakeSureOthersConnectedWithin10Seconds Waiting For Other Players");

        // Waits 20 real-time seconds. The counter drops before it is shown, so the display reads
        // 19, 18, … down to 0.
        int i = 20;
        while(i > 0) {
            yield return new WaitForSecondsRealtime(1f);
            i--;
            jetpackPartyEventController.UpdateCountdownDisplay("<size=30>" + LocalizationManager.Instance.GetCurrentTranslation("WaitingForPlayers").ToUpper() + "..." + i.ToString());
        }

        JavaScriptCommunicator.Instance.CacheStep("MakeSureOthersConnectedWithin10Seconds Done Waiting");
        
        // Acts only if StartGameRPC has not already moved the state to GameInProgress or beyond.
        if (multiplayerGameState < MultiplayerGameState.GameInProgress) {
            JavaScriptCommunicator.Instance.CacheStep("MakeSureOthersConnectedWithin10Seconds Other players did not join game in time");
            // With at least two arrivals, players who never reached the scene are dropped and the
            // round goes ahead. Otherwise this client leaves with PlayersNoShow.
            if (MultiplayerData.Instance.NumberOfPlayersArrivedInGameScene() > 1) {
                MultiplayerData.Instance.DeletePlayersNotInGameScene(true);

                // If other players didn't start the game in time, spawn you
                if (!didSpawnPlayer) {
                    JavaScriptCommunicator.Instance.CacheStep("MakeSureOthersConnectedWithin10Seconds did not spawn player, spawn him!");
                    // Spawns at a random x and y between -1000 and 1000, with z at 0.
                    PhotonNetwork.Instantiate(playerPrefab.name, new Vector3(Random.value * 2000 - 1000, Random.value * 2000 - 1000, 0), Quaternion.identity, 0);
                    didSpawnPlayer = true;
                    JavaScriptCommunicator.Instance.CacheStep("MakeSureOthersConnectedWithin10Seconds did player spawned!");
                }

                // The master starts the round itself. A non-master first checks whether the master
                // actually arrived.
                if (PhotonNetwork.isMasterClient) {
                    JavaScriptCommunicator.Instance.CacheStep("MakeSureOthersConnectedWithin10Seconds Master StartGameRPC!");
                    photonView.RPC("StartGameRPC", PhotonTargets.All, new object [] { MultiplayerData.Instance.roundTimeSeconds } );
                    JavaScriptCommunicator.Instance.CacheStep("MakeSureOthersConnectedWithin10Seconds Master StartGameRPC DONE!");
                    CreateAndSaveMultiplayerRound();
                    JavaScriptCommunicator.Instance.CacheStep("MakeSureOthersConnectedWithin10Seconds CreatedAndSavedMultiRound!");
                }
                else {
                    bool foundMaster = false;
                    foreach (PhotonPlayer player in PhotonNetwork.playerList) {
                        // Every player's custom properties must hold arrived_in_game_scene as a
                        // bool, because the unboxing cast fails on a missing or differently typed
                        // value.
                        if (player.IsMasterClient && (bool)player.CustomProperties["arrived_in_game_scene"]) {
                            foundMaster = true;
                        }
                    }

                    // With fewer than two players still in the room, a round cannot run, so this
                    // client leaves.
                    if (PhotonNetwork.playerList.Length < 2) {
                        PlayerLeaving(LeavingReason.PlayersNoShow);
                    }
                    else if (!foundMaster) {
                        // if master is not here, step up
                        int maxFPS = 0;
                        // Defaults to the local player and switches only for an arrived player
                        // whose average_fps is strictly higher than the best so far. With FPS
                        // values 30, 45, 45, the first 45 wins. If nobody is above 0, the local
                        // player is requested as master.
                        PhotonPlayer masterCandidate = PhotonNetwork.player;
                        foreach (PhotonPlayer player in PhotonNetwork.playerList) {
                            if ((bool)player.CustomProperties["arrived_in_game_scene"] && (int)player.CustomProperties["average_fps"] > maxFPS) {
                                maxFPS = (int)player.CustomProperties["average_fps"];
                                masterCandidate = player;
                            }
                        }
                        PhotonNetwork.SetMasterClient(masterCandidate);
                    }
                }
            }
            else {
                JavaScriptCommunicator.Instance.CacheStep("MakeSureOthersConnectedWithin10Seconds PlayerLeaving!");
                PlayerLeaving(LeavingReason.PlayersNoShow);
            }

            JavaScriptCommunicator.Instance.CacheStep("MakeSureOthersConnectedWithin10Seconds DONE!");
        }
    }

    private IEnumerator MasterSendCurrentTimeRoutine () {
        // Sends the elapsed round seconds once, 15 real-time seconds after starting. StartGameRPC
        // and MasterChanged restart it, and each restart cancels any pending run first.
        yield return new WaitForSecondsRealtime(15);
        photonView.RPC("UpdateTimeRPC", PhotonTargets.All, new object[] { jetpackPartyEventController.SecondsSinceStartTime() });
    }

    public void OnDisconnectedFromPhoton() {
        // Set before anything else, so NewGameOverRPC and IsDisconnectedFromPhoton treat this
        // client as gone from this point on.
        multiplayerGameState = MultiplayerGameState.DisconnectedFromPhoton;
        JavaScriptCommunicator.Instance.CacheStep("Leaving JPP Game because " + leavingReason.ToString());
        jetpackPartyEventController.PrepareForDisconnect();

        if (leavingReason == LeavingReason.GameOver) {
            jetpackPartyEventController.GameOverAction();
        }
        else if (leavingReason == LeavingReason.Logout) {
            SceneLoader.Instance.Logout(false);
        }
        else if (leavingReason == LeavingReason.MainMenu) {
            SceneLoader.Instance.NavigateToDashboard(string.Empty);
        }
        else if (leavingReason == LeavingReason.PlayersNoShow) {
            SceneLoader.Instance.NavigateToDashboard("There were connection difficulties starting your round");
        }
        else {
            SceneLoader.Instance.NavigateToDashboard(string.Empty);
            PersistentUIController.Instance.ShowError("You lost connection");
        }

        JavaScriptCommunicator.Instance.CacheStep("Left JPP");
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer other) {
        JavaScriptCommunicator.Instance.CacheStep("JPP OnPhotonPlayerDisconnected Start");
        // Once this client is leaving, other players dropping out no longer change its data or
        // ranking.
        if (multiplayerGameState >= MultiplayerGameState.PlayersLeaving) {
            return;
        }

        JavaScriptCommunicator.Instance.CacheStep("JPP OnPhotonPlayerDisconnected Step 2");

        // A quit is recorded only while the game is not ending, so players who drop during the
        // game-over phase keep their standing.
        if (!jetpackPartyEventController.IsGameEnding()) {
            MultiplayerData.Instance.PlayerQuit(other, true);
        }

        JavaScriptCommunicator.Instance.CacheStep("JPP OnPhotonPlayerDisconnected Step 3");
        jetpackPartyEventController.UpdateRanking();
        JavaScriptCommunicator.Instance.CacheStep("JPP OnPhotonPlayerDisconnected Step 4");

        // Runs on each remaining client. Only the client that is master after the drop calls
        // MasterChanged, so subscribers are notified on that client alone.
        if (PhotonNetwork.isMasterClient) {
            MasterChanged();
        }
        JavaScriptCommunicator.Instance.CacheStep("JPP OnPhotonPlayerDisconnected Step 5");

        // A round in progress ends when fewer than two players remain in the room.
        if (multiplayerGameState == MultiplayerGameState.GameInProgress && PhotonNetwork.playerList.Length < 2) {
            jetpackPartyEventController.GameOver();
        }
        JavaScriptCommunicator.Instance.CacheStep("JPP OnPhotonPlayerDisconnected Done");
    }

    public void PauseMenuToggled (bool isOpen) {}

    public void LeaveRoom () {
        JavaScriptCommunicator.Instance.CacheStep("JPP leave room");
        PhotonNetwork.LeaveRoom(true);
    }

    public void ChangedMyDiamondCount (int diamonds) {
        if (multiplayerGameState >= MultiplayerGameState.PlayersLeaving) {
            return;
        }

        // The local copy is written here right away and written again when this client receives
        // its own SomePlayerUpdatedDiamondsRPC.
        MultiplayerData.Instance.SetPlayerJetpackPartyDiamonds(PhotonNetwork.player, diamonds);
        photonView.RPC("SomePlayerUpdatedDiamondsRPC", PhotonTargets.All, new object [] { PhotonNetwork.player, diamonds });
    }

    public void SpawnDiamondsAroundMyPlayer (int count, Vector3 lossPosition) {
        if (multiplayerGameState >= MultiplayerGameState.PlayersLeaving) {
            return;
        }
        
        // Only the master client receives the request and performs the diamond spawn.
        photonView.RPC("SomePlayerSpawnsDiamondsRPC", PhotonTargets.MasterClient, new object [] { lossPosition, count });
    }

    public void Disconnect () {
        JavaScriptCommunicator.Instance.CacheStep("JPP disconnect");
        // When already offline, calls the disconnect handler directly so navigation to the next
        // screen still happens.
        if (PhotonNetwork.connected) {
            PhotonNetwork.Disconnect();
        }
        else {
            OnDisconnectedFromPhoton();
        }
    }

    public bool Connected() {
        JavaScriptCommunicator.Instance.CacheStep("JPP connected");
        return PhotonNetwork.connected;
    }

    public void GameOverAction () {
        if (PhotonNetwork.isMasterClient) {
            // Scores are sent for four fixed slots, 0 to 3, so the master's values overwrite every
            // client's copy.
            photonView.RPC("NewGameOverRPC", PhotonTargets.All, new object[] {   MultiplayerData.Instance.GetPlayerScore(0),
                                                                                 MultiplayerData.Instance.GetPlayerScore(1),
                                                                                 MultiplayerData.Instance.GetPlayerScore(2),
                                                                                 MultiplayerData.Instance.GetPlayerScore(3)});
        }
    }

    [PunRPC]
    public void NewGameOverRPC (
        int player0score,
        int player1score,
        int player2score,
        int player3score) {

        // A game-over that arrives after this client has disconnected is ignored.
        if (multiplayerGameState >= MultiplayerGameState.DisconnectedFromPhoton) {
            return;
        }
        
        // The master's periodic time broadcast is cancelled before final scores are applied.
        if (masterSendCurrentTimeRoutine != null) {
            StopCoroutine(masterSendCurrentTimeRoutine);
        }
        
        MultiplayerData.Instance.SetPlayerScore(0, player0score);
        MultiplayerData.Instance.SetPlayerScore(1, player1score);
        MultiplayerData.Instance.SetPlayerScore(2, player2score);
        MultiplayerData.Instance.SetPlayerScore(3, player3score);

        jetpackPartyEventController.UpdateRanking();

        StartCoroutine(DelayedLeaveAfterGameOver());
    }

    private IEnumerator DelayedLeaveAfterGameOver () {
        yield return new WaitForEndOfFrame();
        // Leaves after the end of the frame plus one real-time second, so the ranking refreshed
        // above is on screen for a frame or more.
        yield return new WaitForSecondsRealtime(1f);
        PlayerLeaving(LeavingReason.GameOver);
    }

    public void PlayerLeaving (LeavingReason leavingReason) {
        JavaScriptCommunicator.Instance.CacheStep("JPP player leaving");
        jetpackPartyEventController.PrepareForDisconnect();

        // The reason must be stored before Disconnect, because OnDisconnectedFromPhoton reads it.
        // The parameter shadows the field, hence this.
        this.leavingReason = leavingReason;
        // Stops only the ready ping and the timeout. The master time routine is cancelled
        // elsewhere.
        StopCoroutines();
        PhotonNetwork.Disconnect();
    }

    public void MasterChangeSubscribe(IMasterChangeSubscriber subscriber) {
        subscribers.Add(subscriber);
    }

    public bool IsDisconnectedFromPhoton () {
        return multiplayerGameState >= MultiplayerGameState.DisconnectedFromPhoton;
    }

    // RPCs

    [PunRPC]
    public void SomePlayerIsInGameSceneRPC (PhotonPlayer player) {
        // The name property is read only for the log line.
        JavaScriptCommunicator.Instance.CacheStep("JPP player here: " + player.customProperties["name"]);
        StartCoroutine(SomePlayerIsInGameSceneRPCCoroutine(player));
    }

    private IEnumerator SomePlayerIsInGameSceneRPCCoroutine (PhotonPlayer player) {
        while (multiplayerGameState < MultiplayerGameState.GameInitialized) {
            yield return new WaitForEndOfFrame();
        }
        
        MultiplayerData.Instance.SetPlayerArrivedInGameScene(player);
        
        JavaScriptCommunicator.Instance.CacheStep("JPP Some player is in game (" + MultiplayerData.Instance.NumberOfPlayers().ToString() +  "/" + MultiplayerData.Instance.NumberOfPlayersArrivedInGameScene().ToString() + ")");

        // Every client pings each second, so this branch can run many times. didSpawnPlayer and
        // the state check below keep the spawn and the start to one each, and StopCoroutines ends
        // this client's own pings.
        if (MultiplayerData.Instance.RoomIsFullOfReadyPlayers()) {
            JavaScriptCommunicator.Instance.CacheStep("Everyone is here - start game");
            StopCoroutines();

            if (!didSpawnPlayer) {
                JavaScriptCommunicator.Instance.CacheStep("JPP did not spawn player, spawn him!");
                PhotonNetwork.Instantiate(playerPrefab.name, new Vector3(Random.value * 2000 - 1000, Random.value * 2000 - 1000, 0), Quaternion.identity, 0);
                didSpawnPlayer = true;
                JavaScriptCommunicator.Instance.CacheStep("spawned!");
            }

            // The state moves to GameInProgress only once StartGameRPC is processed, so a repeated
            // arrival before then can broadcast the start again.
            if (PhotonNetwork.isMasterClient && multiplayerGameState < MultiplayerGameState.GameInProgress) {
                // If eveyone is here, start the game
                photonView.RPC("StartGameRPC", PhotonTargets.All, new object [] { MultiplayerData.Instance.roundTimeSeconds} );
                CreateAndSaveMultiplayerRound();
            }

            // Asteroid spawning is switched on for every client once the room is full.
            jetpackPartyAsteroidSpawner.enabled = true;
            JavaScriptCommunicator.Instance.CacheStep("JPP Some player is in game equal players, waiting for game to stary");
        }
    }

    [PunRPC]
    public void StartGameRPC (int roundTimeSeconds) {
        StartCoroutine(StartGameRPCCouroutine(roundTimeSeconds));
    }

    private IEnumerator StartGameRPCCouroutine (int roundTimeSeconds) {
        while (multiplayerGameState < MultiplayerGameState.GameInitialized) {
            yield return new WaitForEndOfFrame();
        }

        // The start is skipped for a client already leaving, but the master-role handling below
        // still runs.
        if (multiplayerGameState < MultiplayerGameState.PlayersLeaving) {
            JavaScriptCommunicator.Instance.CacheStep("JPP StartGameRPC Begin");
            multiplayerGameState = MultiplayerGameState.GameInProgress;
            jetpackPartyEventController.SetRoundSeconds(roundTimeSeconds);
            JavaScriptCommunicator.Instance.CacheStep("JPP StartGameRPC SetRoundSeconds: ");
            // The start is scheduled 8 seconds ahead on this client's UTC clock, so each client
            // counts from its own time of receipt.
            jetpackPartyEventController.StartGame(System.DateTime.UtcNow.AddSeconds(8f));
            JavaScriptCommunicator.Instance.CacheStep("JPP StartGameRPC StartGame");
            jetpackPartyEventController.UpdateRanking();
            JavaScriptCommunicator.Instance.CacheStep("JPP StartGameRPC UpdateRanking");
        }
        
        if (PhotonNetwork.isMasterClient) {
            jetpackPartyEventController.SetMaster(true);
        
            if (masterSendCurrentTimeRoutine != null) {
                StopCoroutine(masterSendCurrentTimeRoutine);
            }
            
            // The master ends the round at once if fewer than two players remain who did not quit,
            // unless the round allows only one player.
            if (MultiplayerData.Instance.NumberOfPlayersWhoDidntQuit() < 2 && MultiplayerData.Instance.maxRoundPlayers > 1) {
                GameOverAction();
            }
            // The time broadcast is restarted even when GameOverAction was just called.
            // NewGameOverRPC cancels it again on arrival.
            masterSendCurrentTimeRoutine = StartCoroutine(MasterSendCurrentTimeRoutine());
        }
        else {
            jetpackPartyEventController.SetMaster(false);
        }
    }

    [PunRPC]
    public void SomePlayerUpdatedDiamondsRPC (PhotonPlayer player, int diamonds) {
        StartCoroutine(SomePlayerUpdatedDiamondsRPCCoroutine(player, diamonds));
    }

    private IEnumerator SomePlayerUpdatedDiamondsRPCCoroutine (PhotonPlayer player, int diamonds) {
        while (multiplayerGameState < MultiplayerGameState.GameInitialized) {
            yield return new WaitForEndOfFrame();
        }

        if (multiplayerGameState < MultiplayerGameState.PlayersLeaving) {    
            MultiplayerData.Instance.SetPlayerJetpackPartyDiamonds(player, diamonds);
            // Only this client's own count is pushed to the event controller. Other players'
            // counts update the ranking only.
            if (player == PhotonNetwork.player) {
                jetpackPartyEventController.ServerUpdatedDiamondCount(diamonds);
            }
            jetpackPartyEventController.UpdateRanking();
        }
    }

    [PunRPC]
    public void SomePlayerSpawnsDiamondsRPC (Vector3 position, int count) {
        StartCoroutine(SomePlayerSpawnsDiamondsRPCCoroutine(position, count));
    }

    private IEnumerator SomePlayerSpawnsDiamondsRPCCoroutine (Vector3 position, int count) {
        while (multiplayerGameState < MultiplayerGameState.GameInitialized) {
            yield return new WaitForEndOfFrame();
        }

        if (multiplayerGameState < MultiplayerGameState.PlayersLeaving) {
            jetpackPartyAsteroidSpawner.SpawnDiamondsAroundPosition(position, count);
        }
    }

    [PunRPC]
    public void MasterSubmitedMultiplayerRoundRPC (string id) {
        StartCoroutine(MasterSubmitedMultiplayerRoundRPCCoroutine(id));
    }

    private IEnumerator MasterSubmitedMultiplayerRoundRPCCoroutine (string id) {
        while (multiplayerGameState < MultiplayerGameState.GameInitialized) {
            yield return new WaitForEndOfFrame();
        }

        JavaScriptCommunicator.Instance.CacheStep("JPP master submitted multiplayer round");
        // A round record is created from the broadcast ID only when this client has none yet.
        if (multiplayerGameState < MultiplayerGameState.PlayersLeaving && MultiplayerData.Instance.multiplayerRound == null) {
            MultiplayerData.Instance.CreateMultiplayerRound();
            MultiplayerData.Instance.SetMultiplayerRoundID(id);
        }
    }

    [PunRPC]
    public void UpdateTimeRPC (double roundSeconds) {
        // No state guard here, so a late time update still reaches the event controller.
        jetpackPartyEventController.UpdateCurrentGameSeconds(roundSeconds);
    }
    
    public void PrepareToChangeScenes () {
        JavaScriptCommunicator.Instance.CacheStep("JPP DestroyPhotonObjectsOnLoad");
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        
        // Each tagged player and the event controller are moved under a newly created empty
        // GameObject of their own.
        foreach (GameObject player in players) {
            GameObject temp = new GameObject();
            player.transform.SetParent(temp.transform);
        }

        GameObject temp1 = new GameObject();
        jetpackPartyEventController.transform.SetParent(temp1.transform);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {}

    private void MasterChanged () {
        // Subscribers run first. Then this client's master role and time broadcast are updated.
        foreach(IMasterChangeSubscriber subscriber in subscribers) {
            subscriber.MasterChanged();
        }

        if (PhotonNetwork.isMasterClient) {
            jetpackPartyEventController.SetMaster(true);
        
            if (masterSendCurrentTimeRoutine != null) {
                StopCoroutine(masterSendCurrentTimeRoutine);
            }
            masterSendCurrentTimeRoutine = StartCoroutine(MasterSendCurrentTimeRoutine());
        }
        else {
            jetpackPartyEventController.SetMaster(false);
        }

        // A new master that takes over with no round time left ends the game right away.
        if (PhotonNetwork.isMasterClient && jetpackPartyEventController.GetCurrentRoundSeconds() <= 0) {
            GameOverAction();
        }
    }

    public void CreateAndSaveMultiplayerRound () {
        JavaScriptCommunicator.Instance.CacheStep("JPP create multiplayer round");
        MultiplayerData.Instance.CreateMultiplayerRound();
        // Overwrites RequestHandler's delegate, so the reply comes back to RequestSuccess or
        // RequestError here.
        RequestHandler.Instance.del = this;
        RequestHandler.Instance.SubmitMultiplayerRound();
    }

    public void RequestSuccess(string responseText = "") {
        JavaScriptCommunicator.Instance.CacheStep("JPP got success from request");
        // The response body is used as the round ID. It is broadcast to all, including this
        // client, whose own handler then skips creation because a round already exists.
        MultiplayerData.Instance.SetMultiplayerRoundID(responseText);
        photonView.RPC("MasterSubmitedMultiplayerRoundRPC", PhotonTargets.All, new object [] { responseText } );
    }

    public void RequestError(string error, int statusCode) {
        JavaScriptCommunicator.Instance.CacheStep("JPP got failure from request");
        // Any submission failure makes this client leave with Error, which later shows the
        // lost-connection message.
        PlayerLeaving(LeavingReason.Error);
    }
    
    private void OnApplicationPause (bool paused) {
        // Pausing the application leaves the round with MainMenu, which navigates to the
        // dashboard.
        if (paused) {
            PlayerLeaving(LeavingReason.MainMenu);
        }
    }
    
    private void StopCoroutines() {
        if (readyPingRoutine != null) {
            StopCoroutine(readyPingRoutine);
        }
        if (makeSureOthersConnectedRoutine != null) {
            StopCoroutine(makeSureOthersConnectedRoutine);
        }
    }
}
