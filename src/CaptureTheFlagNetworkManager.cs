/*
 * Runs one capture-the-flag round over Photon on each client: it gathers scene and HUD references,
 * picks a first player who becomes master client and opens spawning, spawns every arrived player
 * locally, starts the round, and sends the client back out when it disconnects. After a two-second
 * delay, a once-per-second loop updates the waiting banner, decides whether to start or abandon
 * the round, and spawns missing avatars. Shared state lives in Photon room and player custom
 * properties reached through CTFMultiplayerData, such as first_player_id,
 * room_is_ready_to_spawn_players, each player's state and the team scores. Deliberate exits go
 * through PlayerLeaving, which records a reason that OnDisconnectedFromPhoton later turns into a
 * navigation.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using System.Linq;
using JetBrains.Annotations;

public class CaptureTheFlagNetworkManager : Photon.PunBehaviour, PersistentPauseDelegate, IRequestDelegate
{
    public GameObject playerPrefab;

    /// <summary>
    /// Handle to the running SpawnAndStartLoop, kept so the loop and its helpers can stop it once
    /// this client is in game or the round is abandoned.
    /// </summary>
    private Coroutine spawnAndStartCoroutine;
    private bool didSpawnPlayer = false;
    /// <summary>
    /// Guards StartGame so it is started at most once, even though both the loop and
    /// CheckStartOrTerminateGame can request it on later ticks.
    /// </summary>
    private bool startGameRequested = false;

    private CaptureTheFlagEventController captureTheFlagEventController;
    private CaptureTheFlagPowerupSpawner captureTheFlagPowerupSpawner;
    private CaptureTheFlagScoreManager captureTheFlagScoreManager;

    private CaptureTheFlagFlagManager flagManagerA;
    private CaptureTheFlagFlagManager flagManagerB;

    public List<Transform> playerSpawnPositionsTeamA;
    public List<Transform> playerSpawnPositionsTeamB;

    private CaptureTheFlagQuestionButtonController questionButtonControllerCTF;
    private TimeController timeController;
    private InfoController infoController;
    private StateController stateController;
    private CaptureTheFlagPostMultiGameMenuController postMultiGameMenuController;

    private CaptureTheFlagAnnouncementManager announcementManager;

    private bool isLeader = false;

    /// <summary>
    /// Defaults to Error, so a disconnect that did not come through PlayerLeaving ends in logout
    /// with a connection error message.
    /// </summary>
    private LeavingReason leavingReason = LeavingReason.Error;


    private void Awake()
    {
        print("CTFNM Awake()");
        // If Photon is no longer connected, the client returns to the dashboard before any
        // references are looked up; Start checks the same condition, so no coroutine runs with
        // unset fields.
        PhotonNetwork.RecoverFromSceneLoad();

        if (!PhotonNetwork.connected)
        {
            Singleton<SceneLoader>.Instance.NavigateToDashboard("disconnected from game round");
            return;
        }

        GameObject hud = GameObject.FindGameObjectWithTag("HUD");
        flagManagerA = ReferenceManager.Instance.Find("CaptureTheFlagFlagA").GetComponent<CaptureTheFlagFlagManager>();
        flagManagerB = ReferenceManager.Instance.Find("CaptureTheFlagFlagB").GetComponent<CaptureTheFlagFlagManager>();
        
        Singleton<JavaScriptCommunicator>.Instance.CacheStep("CaptureTheFlag Network Manager Awake");
        captureTheFlagEventController = GameObject.FindGameObjectWithTag("EventController").GetComponent<CaptureTheFlagEventController>();
        captureTheFlagPowerupSpawner = ReferenceManager.Instance.Find("CaptureTheFlagPowerupSpawner").GetComponent<CaptureTheFlagPowerupSpawner>();

        captureTheFlagScoreManager = ReferenceManager.Instance.Find("CTFScoreManager").GetComponent<CaptureTheFlagScoreManager>();

        // The question, time, info, state and post-game controllers all come from the HUD object,
        // so they stay null if no object carries the HUD tag.
        if (hud != null)
        {
            questionButtonControllerCTF = hud.GetComponent<CaptureTheFlagQuestionButtonController>();
            timeController = hud.GetComponent<TimeController>();
            infoController = hud.GetComponent<InfoController>();
            stateController = hud.GetComponent<StateController>();
            postMultiGameMenuController = hud.GetComponent<CaptureTheFlagPostMultiGameMenuController>();
        }
        else
        {
            Debug.LogError("we are trying to get components of HUD but it is not null");
        }
              
        announcementManager = GameObject.FindObjectOfType<CaptureTheFlagAnnouncementManager>();

        if (announcementManager == null)
        {
            Debug.LogError("announcementManager is null");
        }

        print("CTFNM Awake() Done");
    }

    private void Start()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }

        // Spawning and starting happen in coroutines rather than here, so they can wait on timers
        // and on property changes from other clients.
        StartCoroutine(StartDelay());
    }


    IEnumerator StartDelay()
    {
        //let all the scenes load.  
        yield return new WaitForSeconds(2.0f);
        // Marks this player as arrived but not yet spawned; the loop keeps running until this
        // state becomes in_game.
        Singleton<CTFMultiplayerData>.Instance.SetPlayerCustomString(PhotonNetwork.player, "state", "waiting_to_spawn_player");
        AttemptToSetMyselfFirstPlayer();
        // The coroutine handle is stored so SpawnAndStartLoop, SpawnNonSpawnedPlayers and
        // CheckStartOrTerminateGame can stop this same loop.
        spawnAndStartCoroutine = StartCoroutine(SpawnAndStartLoop());

    }

    private void AttemptToSetMyselfFirstPlayer()
    {
        print("CTFNM AttemptToSetMyselfFirstPlayer()");
        int firstPlayerID = Singleton<CTFMultiplayerData>.Instance.GetRoomCustomInt("first_player_id");
        List<PhotonPlayer> allPlayers = new List<PhotonPlayer>(PhotonNetwork.playerList);

        // Claims the first-player slot only when the stored id matches nobody currently in the
        // room, for example when no one has claimed it yet or the claimer has left; the id just
        // read is passed along with this client's own id.
        if (!allPlayers.Exists(x => x.ID == firstPlayerID))
        {
            print("CTFNM AttemptToSetMyselfFirstPlayer() Set First Player");
            Singleton<CTFMultiplayerData>.Instance.SetRoomCustomInt("first_player_id", PhotonNetwork.player.ID, firstPlayerID, true);
        }

        print("CTFNM AttemptToSetMyselfFirstPlayer() DONE");

    }

    private void CheckIfIAmFirstPlayer()
    {
        print("CTFNM CheckIfIAmFirstPlayer()");
        // Runs on every client after first_player_id changes, but acts only on the chosen client:
        // if it is already master it opens spawning directly, otherwise it requests the master
        // role and OnMasterClientSwitched opens spawning once the switch arrives.
        if (Singleton<CTFMultiplayerData>.Instance.GetRoomCustomInt("first_player_id") == PhotonNetwork.player.ID)
        {
            if (PhotonNetwork.isMasterClient)
            {
                print("CTFNM CheckIfIAmFirstPlayer() already master");
                Singleton<CTFMultiplayerData>.Instance.SetRoomCustomBool("room_is_ready_to_spawn_players", true);
            }
            else
            {
                print("CTFNM CheckIfIAmFirstPlayer() set to master ");
                PhotonNetwork.SetMasterClient(PhotonNetwork.player);
            }
        }
        print("CTFNM CheckIfIAmFirstPlayer() DONE ");
    }


    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        print("CTFNM OnPhotonCustomRoomPropertiesChanged()");
        // first_player_id is only rechecked when that key changed, but flags and scores are
        // refreshed on every room property update.
        if (propertiesThatChanged.ContainsKey("first_player_id"))
        {
            CheckIfIAmFirstPlayer();
        }
        flagManagerA.Refresh();
        flagManagerB.Refresh();
        int teamAScore = Singleton<CTFMultiplayerData>.Instance.GetRoomCustomInt("game_points_team_A");
        int teamBScore = Singleton<CTFMultiplayerData>.Instance.GetRoomCustomInt("game_points_team_B");

        // The room score is compared with the local score manager, and AddScore is called once per
        // team per callback however large the gap is; a room score of 3 against a local score of 1
        // still triggers only one call here.
        if (teamAScore > captureTheFlagScoreManager.scoreTeamA)
        {
            captureTheFlagScoreManager.AddScore("A");
        }

        if (teamBScore > captureTheFlagScoreManager.scoreTeamB)
        {
            captureTheFlagScoreManager.AddScore("B");
        }
        print("CTFNM OnPhotonCustomRoomPropertiesChanged() DONE");
    }

    private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        print("CTFNM OnMasterClientSwitched()");
        // Whichever client becomes master, by the first-player request or by Photon after a leave
        // or pause hand-off, sets the ready flag that SpawnNonSpawnedPlayers waits for.
        if (newMasterClient == PhotonNetwork.player)
        {
            print("CTFNM OnMasterClientSwitched() I AM NEW MASTER");
            Singleton<CTFMultiplayerData>.Instance.SetRoomCustomBool("room_is_ready_to_spawn_players", true);
        }
    }

    IEnumerator SpawnAndStartLoop()
    {
        print("CTFNM SpawnAndStartLoop()");
        //this loop will try to spawn each non spawned player that has arrived in the game scene
        while (true)
        {
            yield return new WaitForSeconds(1.0f);

            print("...");

            // While this client is not yet in game, each tick refreshes the waiting banner and
            // checks whether to start or abandon the round.
            if (Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(PhotonNetwork.player, "state") != "in_game")
            {
                print("CTFNM SpawnAndStartLoop() Not yet in game");
                SetWaitingMessage();
                CheckStartOrTerminateGame();

                // A one-player test round requests the start at once, without waiting for the
                // countdown or for other players.
                if (Singleton<CTFMultiplayerData>.Instance.onePlayerTestRound && !startGameRequested)
                {
                    print("CTFNM SpawnAndStartLoop() Start Game");
                    startGameRequested = true;
                    StartCoroutine(StartGame());
                }
            }

            // Once this client is in game and every player is ready, the loop stops itself, since
            // no more spawning is needed.
            if (Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(PhotonNetwork.player, "state") == "in_game"
                && Singleton<CTFMultiplayerData>.Instance.AllPlayersAreReadyToStartGame())
            {

                print("CTFNM SpawnAndStartLoop() ALL PLAYERS SPAWNED STOP COROUTINE");
                StopCoroutine(spawnAndStartCoroutine);
            }
            SpawnNonSpawnedPlayers();
        }
        print("CTFNM SpawnAndStartLoop()");

    }

    private void SetWaitingMessage()
    {
        // The countdown is clamped with Mathf.Max, so a start time already in the past shows 0
        // instead of a negative number.
        string waitingMessage = "<size=30>" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("WaitingForPlayers").ToUpper() + "..." + Mathf.Max(0, Singleton<CTFMultiplayerData>.Instance.SecondsUntilStart());
        string joinedPlayersMessage = "\n<size=30> <color=#ffffff>" + Singleton<CTFMultiplayerData>.Instance.NumberOfPlayersArrivedInGameScene() + "/" + Singleton<CTFMultiplayerData>.Instance.NumberOfPlayersInRoom() + " PLAYERS JOINED";
        captureTheFlagEventController.UpdateCountdownDisplay(waitingMessage + joinedPlayersMessage);

    }


    private void SpawnNonSpawnedPlayers()
    {
        print("CTFNM SpawnNonSpawnedPlayers()");
        // Nothing is spawned until the master client has set room_is_ready_to_spawn_players.
        if (!Singleton<CTFMultiplayerData>.Instance.GetRoomCustomBool("room_is_ready_to_spawn_players"))
        {
            return;
        }

        List<int> playerIDs = new List<int>();

        GameObject[] playersArray = GameObject.FindGameObjectsWithTag("Player");

        // When there are at least as many Player-tagged objects as room members, everyone is
        // spawned; the loop is stopped only if this client is already in game, so it keeps polling
        // for the start otherwise.
        if (playersArray.Count() >= PhotonNetwork.playerList.Count())
        {
            if (Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(PhotonNetwork.player, "state") == "in_game")
            {
                StopCoroutine(spawnAndStartCoroutine);
            }
            return;
        }

        foreach (GameObject gameObject in playersArray)
        {
            if (gameObject.GetComponent<CaptureTheFlagPlayerManager>() != null && gameObject.GetComponent<CaptureTheFlagPlayerManager>().controllingPlayer != null)
            {
                playerIDs.Add(gameObject.GetComponent<CaptureTheFlagPlayerManager>().controllingPlayer.ID);
            }
            else
            {
                // If any Player-tagged object has no CaptureTheFlagPlayerManager or no controlling
                // player yet, the whole pass is abandoned and retried on the next one-second tick,
                // so the spawned-id list is never incomplete.
                return;
            }
        }

        foreach (PhotonPlayer p in PhotonNetwork.playerList)
        {
            print("CTFNM player: "+p.ID);
            print("CTFNM already spawned?: "+ playerIDs.Contains(p.ID));
            print("CTFNMin game scene?: "+ Singleton<CTFMultiplayerData>.Instance.PlayerIsInGameScene(p));
            // Only players that lack an avatar and have reached the game scene are spawned; the
            // rest are tried again on later ticks.
            if (!playerIDs.Contains(p.ID) && Singleton<CTFMultiplayerData>.Instance.PlayerIsInGameScene(p))
            {
                SpawnPlayer(p);
            }
        }
        print("CTFNM SpawnNonSpawnedPlayers() DONE");
        return;
    }

    private void SpawnPlayer(PhotonPlayer player)
    {
        print("CTFNM SpawnPlayer");

        //double check the player is not already spawned
        GameObject[] playersArray = GameObject.FindGameObjectsWithTag("Player");
        List<GameObject> players = new List<GameObject>(playersArray);
        // Every avatar's view id is 500 plus its player id, so player 3 always gets 503; matching
        // on that id keeps a second avatar from being created for the same player.
        if (players.Exists(x => x.GetComponent<PhotonView>().viewID == 500 + player.ID))
        {
            return;
        }

        Vector3 spawnPosition = GetSpawnPosition(player);
        // Each client instantiates every player's avatar locally rather than through the network,
        // and the fixed view id assigned below lets the copies on different clients share one
        // PhotonView id.
        GameObject spawnedPlayer = Instantiate(playerPrefab, spawnPosition, Quaternion.identity);
        spawnedPlayer.name = "CaptureTheFlagPlayer (pid:" + player.ID + ")";
       
        //scaling player size
        spawnedPlayer.transform.localScale = new Vector3(Singleton<CaptureTheFlagGlobalVariables>.Instance.playerScale, Singleton<CaptureTheFlagGlobalVariables>.Instance.playerScale, Singleton<CaptureTheFlagGlobalVariables>.Instance.playerScale);

        //we have arrived and spawned, now wait for the game to start
        if (player == PhotonNetwork.player)
        {

            // Only this client's own player state is advanced here; other players set theirs when
            // their own clients spawn them.
            Singleton<CTFMultiplayerData>.Instance.SetPlayerCustomString(player, "state", "waiting_to_start_game");
        }

        // The view id must be set before SetupControllingPlayer and before the next spawn check,
        // which finds avatars by this id.
        spawnedPlayer.GetComponent<PhotonView>().viewID = 500 + player.ID;
        spawnedPlayer.GetComponent<CaptureTheFlagPlayerManager>().SetupControllingPlayer(player);
        print("CTFNM SpawnPlayer DONE ");
    }

    private void CheckStartOrTerminateGame()   //only called while not yet in game
    {
        print("CTFNM CheckStartOrTerminateGame()");
        int secondsUntilStart = Singleton<CTFMultiplayerData>.Instance.SecondsUntilStart();

        // Outside one-player test rounds, the round is abandoned as soon as any team has no
        // players, and the loop stops so no start is attempted afterwards.
        if (Singleton<CTFMultiplayerData>.Instance.AnyTeamsHave0Players() && !Singleton<CTFMultiplayerData>.Instance.onePlayerTestRound)
        {
            print("CTFNM CheckStartOrTerminateGame() TERMINATE");
            PlayerLeaving(LeavingReason.PlayersNoShow);
            StopCoroutine(spawnAndStartCoroutine);
            return;
        }

        // The game starts when the countdown reaches zero or every player is ready, whichever
        // comes first.
        if(!startGameRequested && (secondsUntilStart <= 0 || Singleton<CTFMultiplayerData>.Instance.AllPlayersAreReadyToStartGame()))
        {
            print("CTFNM CheckStartOrTerminateGame() START GAME");
            startGameRequested = true;
            StartCoroutine(StartGame());
        }
    }


    IEnumerator StartGame()
    {
        print("CTFNM  StartGame()");
        int hasNotSpawneWait = 3;
        // Waits up to three times two seconds, six seconds in all, for this client's avatar to
        // exist; without one the client is sent out as KickedOut.
        while (!Singleton<CTFMultiplayerData>.Instance.HasSpawnedPlayer(PhotonNetwork.player) && hasNotSpawneWait > 0)
        {
            yield return new WaitForSeconds(2.0f);
            hasNotSpawneWait--;
        }

        if (Singleton<CTFMultiplayerData>.Instance.HasSpawnedPlayer(PhotonNetwork.player))
        {
            print("CTFNM  HasSpawnedPlayer ()");
            int serverTimeStamp = PhotonNetwork.ServerTimestamp;
            int gameStartTime = Singleton<CTFMultiplayerData>.Instance.GetRoomCustomInt("game_start_time");
            // The start time and server timestamp are in milliseconds, and integer division
            // truncates toward zero: 12500 ms ahead gives 12 seconds and 1500 ms behind gives -1,
            // and that many seconds are then added to the local UTC time.
            int unitTillGameStart = (Singleton<CTFMultiplayerData>.Instance.GetRoomCustomInt("game_start_time") - PhotonNetwork.ServerTimestamp) / 1000;

            System.DateTime serverTimeMinusUnityTime = System.DateTime.UtcNow;
            System.DateTime gameStartUnityTime = serverTimeMinusUnityTime.AddSeconds(unitTillGameStart);
            //SET THIS ROUND TO REGISTER YOU IN GAME, SET YOUR STATE TO IN GAME TOO
            Singleton<CTFMultiplayerData>.Instance.SetRoomCustomString("game_state", "in_game", string.Empty);
            // Setting this player's state to in_game ends the waiting branch of SpawnAndStartLoop
            // on the next tick.
            Singleton<CTFMultiplayerData>.Instance.SetPlayerCustomString(PhotonNetwork.player, "state", "in_game");

            captureTheFlagEventController.SetRoundSeconds(Singleton<CaptureTheFlagGlobalVariables>.Instance.roundLengthSeconds);
            captureTheFlagEventController.StartGame(gameStartUnityTime);
            // Only the master client submits the round, and it registers itself as the request
            // delegate first so RequestSuccess or RequestError is called back here.
            if (PhotonNetwork.isMasterClient)
            {
                Singleton<RequestHandler>.Instance.del = this;
                Singleton<RequestHandler>.Instance.SubmitCtfMultiplayerRound();
            }

        }
        else
        {
            print("CTFNM  NOT HasSpawnedPlayer ()");
            PlayerLeaving(LeavingReason.KickedOut);
        }

        print("CTFNM  StartGame() DONE");
    }


    //when the round was submitted
    [UsedImplicitly]
    public void RequestSuccess(string responseText = "")
    {
        // The response is decoded as JSON whose id, team_1_id and team_2_id fields arrive as
        // strings; they are parsed and stored as room properties so every client can read the
        // round and team ids.
        System.Collections.Hashtable table = (System.Collections.Hashtable)easy.JSON.JsonDecode(responseText);
        Singleton<CTFMultiplayerData>.Instance.SetRoomCustomInt("ctf_multiplayer_round_id", int.Parse(((string)table["id"])));
        Singleton<CTFMultiplayerData>.Instance.SetRoomCustomInt("ctf_multiplayer_team1_id", int.Parse(((string)table["team_1_id"])));
        Singleton<CTFMultiplayerData>.Instance.SetRoomCustomInt("ctf_multiplayer_team2_id", int.Parse(((string)table["team_2_id"])));
    }

    //when submitting the round failed
    [UsedImplicitly]
    public void RequestError(string error, int statusCode)
    {
        Singleton<JavaScriptCommunicator>.Instance.CacheStep("CTF got failure from request");
        // A failed round submission ends the session with the Error reason, which leads to logout.
        PlayerLeaving(LeavingReason.Error);
    }

    [UsedImplicitly]
    public void PauseMenuToggled(bool isOpen)
    {
    }


    public void PlayerLeaving(LeavingReason leavingReason)
    {
        // The event controller is prepared before the reason is recorded and Photon disconnects;
        // OnDisconnectedFromPhoton then reads the reason to decide where to go.
        captureTheFlagEventController.PrepareForDisconnect();
        this.leavingReason = leavingReason;
        PhotonNetwork.Disconnect();
    }

    [UsedImplicitly]
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {

    }

    void OnApplicationPause(bool paused)
    {
        // A pausing master hands the role to the first other player, so the room keeps a
        // responsive master; the new master then also sets the spawn-ready flag.
        if (paused && PhotonNetwork.isMasterClient && PhotonNetwork.otherPlayers.Any())
        {
            PhotonNetwork.SetMasterClient(PhotonNetwork.otherPlayers[0]);
        }
    }

    public Vector3 GetSpawnPosition(PhotonPlayer player)
    {
        // Any team value other than A, including a missing one, spawns at a team B position;
        // Random.Range with integers excludes the upper bound, so each list needs at least one
        // entry.
        if (Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "team") == "A")
        {
            int i = Random.Range(0, playerSpawnPositionsTeamA.Count);
            return playerSpawnPositionsTeamA[i].position;
        }
        else
        {
            int i = Random.Range(0, playerSpawnPositionsTeamB.Count);
            return playerSpawnPositionsTeamB[i].position;
        }
    }



    void OnPhotonPlayerDisconnected(PhotonPlayer photonPlayer)
    {
        Singleton<JavaScriptCommunicator>.Instance.CacheStep("OnDisconnectedFromPhoton" + photonPlayer.ID);
        //fix issue where the first player has left the arena, and has not come back
        if (photonPlayer.ID == Singleton<CTFMultiplayerData>.Instance.GetRoomCustomInt("first_player_id"))
        {
            Singleton<CTFMultiplayerData>.Instance.SetRoomCustomInt("first_player_id", PhotonNetwork.player.ID, photonPlayer.ID, true);
        }

         // The leaver's data is saved and the ranking refreshed only while the round is not over.
         if (!captureTheFlagEventController.gameOver)
        {
            Singleton<CTFMultiplayerData>.Instance.SavePlayerData(photonPlayer);
            captureTheFlagEventController.RefreshRankingPanel();
        }

        //destroy the other player
        foreach (GameObject p in GameObject.FindGameObjectsWithTag("Player"))
        {
            // Removes the leaver's locally spawned avatar, found by its controlling player's id.
            if (p.GetComponent<CaptureTheFlagPlayerManager>() != null && p.GetComponent<CaptureTheFlagPlayerManager>().controllingPlayer.ID == photonPlayer.ID)
            {
                    Destroy(p);
            }
        }

        //if all the players of a team have left during the game, leave the round
        if (Singleton<CTFMultiplayerData>.Instance.AnyTeamsHave0PlayersInGameScene() && captureTheFlagEventController.gameStarted && !captureTheFlagEventController.gameOver && !Singleton<CTFMultiplayerData>.Instance.onePlayerTestRound)
        {
            PlayerLeaving(LeavingReason.OthersQuit);

        }

    }

    public void OnDisconnectedFromPhoton()
    {

        print("I Disconnected");

        // The offline player list is cleared before leaving the scene, whatever the reason.
        Singleton<CTFMultiplayerData>.Instance.EmptyOfflinePlayersList();

        Singleton<JavaScriptCommunicator>.Instance.CacheStep("OnDisconnectedFromPhoton");

        if (leavingReason == LeavingReason.PlayersNoShow)
        {
            Singleton<SceneLoader>.Instance.NavigateToDashboard("Other players did not show up in game round!");
        }
        else if (leavingReason == LeavingReason.OthersQuit)
        {
            Singleton<SceneLoader>.Instance.NavigateToDashboard("Other team quit the round");
        }
        else if (leavingReason == LeavingReason.KickedOut)
        {
            Singleton<SceneLoader>.Instance.NavigateToDashboard("could not connect to game round");
        }
        else if (leavingReason == LeavingReason.MainMenu)
        {
            Singleton<SceneLoader>.Instance.NavigateToDashboard(string.Empty);
        }
        else if (leavingReason == LeavingReason.Error)
        {
            // Error and Logout both log out; only Error also shows a connection error message.
            Singleton<SceneLoader>.Instance.Logout(false);
            Singleton<PersistentUIController>.Instance.ShowError("A connection error has occurred");
        }

        else if (leavingReason == LeavingReason.Logout)
        {
            Singleton<SceneLoader>.Instance.Logout(false);
        }
    }

   

    public void OnGameOver()
    {
        // Deactivates every avatar, the score and event controllers, both flags and the question
        // panel, so nothing keeps reacting after the round ends; the null checks cover references
        // that were never found in Awake.
        foreach(CaptureTheFlagPlayerManager p in GameObject.FindObjectsOfType<CaptureTheFlagPlayerManager>())
        {
            p.gameObject.SetActive(false);
        }

        Singleton<JavaScriptCommunicator>.Instance.CacheStep("CaptureTheFlagEventController.GameOverAction");

        if (captureTheFlagScoreManager != null)
        {
            captureTheFlagScoreManager.gameObject.SetActive(false);
        }

        if (captureTheFlagEventController != null)
        {
            captureTheFlagEventController.gameObject.SetActive(false);
        }
        if (flagManagerA != null)
        {
            flagManagerA.gameObject.SetActive(false);
        }
        if (flagManagerB != null)
        {
            flagManagerB.gameObject.SetActive(false);
        }
                
        GameObject gameQuestionPanel = ReferenceManager.Instance.Find("GameQuestionPanel");
        if (gameQuestionPanel != null)
        {            
            gameQuestionPanel.SetActive(false);
        }
    }

    public void PlayerScoredPoints(PhotonPlayer player, int points)
    {
        // Points for this client are applied directly, while points for any other player are sent
        // by RPC to that player's client alone, so each client credits only its own player.
        if (player.ID == PhotonNetwork.player.ID)
        {
            PlayerScoredPointsRPC(points);
        }
        else
        {
            photonView.RPC("PlayerScoredPointsRPC", player, points);
        }
    }

    [PunRPC]
    public void PlayerScoredPointsRPC(int points)
    {
        // Credits always go to the event controller's own controlling player on the client that
        // runs this method.
        captureTheFlagEventController.EarnCreditsFromObject(captureTheFlagEventController.controllingPlayer, points);
    }
}
