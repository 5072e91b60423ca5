/*
 * Keeps the local view of a Photon room for multiplayer rounds as a list of wrappers around the
 * room's players, with their lobby readiness, quit state and game points. AddPlayer rebuilds that
 * list from PhotonNetwork.playerList and carries readiness over from a snapshot. Scene arrival,
 * countdown leadership and forced disconnects travel as boolean custom properties on each player.
 * Index-based getters read players in descending ID order, and CreateMultiplayerRound and
 * UpdateMultiplayerRoundScores use them to fill four student slots of multiplayerRound, so both
 * need to see the same list. ResetComponent restores round limits according to
 * multiplayerGameType.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using System.Collections;

public class MultiplayerData : Singleton<MultiplayerData> {
    public MultiplayerRound multiplayerRound;
    public int roundTimeSeconds = 180;
    public int maxRoundPlayers = 4;
    public int minRoundPlayers = 2;
    public int minTeamPlayerCountCTF = 1;
    public int playersOnline;
    public int classPlayersOnline;
    /// <summary>
    /// Separate from multiplayerGameType, which is the value ResetComponent and Start branch on.
    /// </summary>
    public GameType gameType = GameType.JetpackParty;
    public GameType multiplayerGameType;
    public bool onePlayerTestRound;
    public bool onlyCreateRound;
    public string CTFNameTeamA;
    public string CTFNameTeamB;
    public Color CTFColorTeamA;
    public Color CTFColorTeamB;
    public bool simulateSlave;

    public List<PhotonPlayerWrapper> playersList = new List<PhotonPlayerWrapper>();
    /// <summary>
    /// Snapshot of the ready wrappers, taken by SavePlayersData just before AddPlayer rebuilds
    /// playersList.
    /// </summary>
    public List<PhotonPlayerWrapper> readyPlayers = new List<PhotonPlayerWrapper>();



    public void ResetComponent()
	{
        multiplayerRound = new MultiplayerRound();
		roundTimeSeconds = 180;
        playersOnline = 0;
        classPlayersOnline = 0;
        // Lowers the minimum to 1, below the field's initial 2; maxRoundPlayers keeps its old
        // value for any game type other than the two below.
        minRoundPlayers = 1;
        if(multiplayerGameType == GameType.JetpackParty)
        {
            maxRoundPlayers = 4;
        }
        else if(multiplayerGameType == GameType.CaptureTheFlag)
        {
            roundTimeSeconds = CaptureTheFlagGlobalVariables.Instance.roundLengthSeconds;
            maxRoundPlayers = 8;
        }
    }

    public override void Awake()
    {
        base.Awake();
	}

    void Start()
	{
        if(multiplayerGameType == GameType.CaptureTheFlag)
        {
            roundTimeSeconds = CaptureTheFlagGlobalVariables.Instance.roundLengthSeconds;
        }
    }

    public override void OnApplicationQuit()
    {
        base.OnApplicationQuit();

    }
    public void ClearPlayersList()
    {
        // Assigns a new list instead of clearing the old one, so any caller still holding the old
        // list keeps its contents.
        playersList = new List<PhotonPlayerWrapper>();
    }

    void SavePlayersData()
    {
        this.readyPlayers = new List<PhotonPlayerWrapper>();
        foreach (PhotonPlayerWrapper wrappedPlayer in this.playersList)
        {
            if(wrappedPlayer.isReadyInLobby)
            {
                this.readyPlayers.Add(wrappedPlayer);
            }
        }
    }

    public void SetPlayerReady(PhotonPlayer player)
    {
        print("Multi Data: player ready: " + player.ID);
        // Returns null for a player not in playersList, and the assignment below then throws.
        PhotonPlayerWrapper wrappedPlayer = GetPhotonPlayerWrapper(player);
        wrappedPlayer.isReadyInLobby = true;
    }

    public void SetPlayerUnReady(PhotonPlayer player)
    {
        GetPhotonPlayerWrapper(player).isReadyInLobby = false;
    }

    public void SetPlayerCountDownLeader(PhotonPlayer player)
    {
        ExitGames.Client.Photon.Hashtable playerProperties = player.CustomProperties;

        // Removes the key first so that Add never meets an existing key, then writes the whole
        // table back through SetCustomProperties; the two methods below follow the same steps for
        // their own flags.
        playerProperties.Remove("countdown_leader");
        playerProperties.Add("countdown_leader", true);
        player.SetCustomProperties(playerProperties, null, false);
    }

	public void SetPlayerArrivedInGameScene(PhotonPlayer player)
	{
		ExitGames.Client.Photon.Hashtable playerProperties = player.CustomProperties;

		playerProperties.Remove ("arrived_in_game_scene");
		playerProperties.Add ("arrived_in_game_scene", true);
		player.SetCustomProperties (playerProperties, null, false);
	}

    public void SetPlayerShouldDisconnect(PhotonPlayer player)
    {
        ExitGames.Client.Photon.Hashtable playerProperties = player.CustomProperties;

        playerProperties.Remove("should_disconnect");
        playerProperties.Add("should_disconnect", true);
        player.SetCustomProperties(playerProperties, null, false);
    }

    public void SetPlayerJetpackPartyDiamonds(PhotonPlayer player, int diamonds)
    {
        PhotonPlayerWrapper wrapper = GetPhotonPlayerWrapper(player);
        wrapper.gamePoints = diamonds;

    }

    public void SetPlayerCaptureTheFlagDiamonds(PhotonPlayer player, int diamonds)
    {
        PhotonPlayerWrapper wrapper = GetPhotonPlayerWrapper(player);
        wrapper.gamePoints = diamonds;
    }

    public void SetPlayerScore(int index, int diamonds)
    {
        if (index >= this.playersList.Count)
        {
            return;
        }
        // The index is into OrderedPlayers, which sorts by descending ID: with IDs 3, 7 and 5,
        // index 0 is ID 7 and index 2 is ID 3. Indexes past the end return early, and a negative
        // one would make ElementAt throw.
        PhotonPlayerWrapper wrapper = this.OrderedPlayers().ElementAt(index);
        wrapper.gamePoints = diamonds;

        //in case another player has exited the game
        if (wrapper.didQuit && wrapper.gamePoints >= 0)
        {
            // A score of 0 or more revives a quit player, while the -1 that PlayerQuit sets with
            // resetPoints keeps them marked as quit.
            wrapper.didQuit = false;
        }
    }

    public void PlayerQuit(PhotonPlayer player, bool resetPoints)
    {
        PhotonPlayerWrapper wrapper = GetPhotonPlayerWrapper(player);
        if (resetPoints)
        {
            wrapper.gamePoints = -1;
        }
        wrapper.didQuit = true;
    }

    public PhotonPlayerWrapper GetPhotonPlayerWrapper(PhotonPlayer player)
    {
        foreach (PhotonPlayerWrapper wrappedPlayer in this.playersList)
        {
            if (wrappedPlayer.photonPlayer == player)
            {
                return wrappedPlayer;
            }
        }
        // With no match null is returned.
        return null;
    }

    public PhotonPlayerWrapper GetMyPhotonPlayer()
    {
        return GetPhotonPlayerWrapper(PhotonNetwork.player);
    }

    /// <summary>
    /// Matches by ID rather than by the player object, unlike the overload above.
    /// </summary>
    public PhotonPlayerWrapper GetPhotonPlayerWrapper(int ID)
    {
        foreach (PhotonPlayerWrapper wrappedPlayer in this.playersList)
        {
            if (wrappedPlayer.photonPlayer.ID == ID)
            {
                return wrappedPlayer;
            }
        }
        return null;
    }


    /// <summary>
    /// Out-of-range indexes give -1, which CreateMultiplayerRound stores for empty slots;
    /// GetPlayerStudentId and GetPlayerScore do the same.
    /// </summary>
    public int GetPlayerSprintId(int index)
    {
        if (index >= this.playersList.Count)
        {
            return -1;
        }
        PhotonPlayerWrapper wrapper = this.OrderedPlayers().ElementAt(index);
        return wrapper.sprint_id;
    }

    public int GetPlayerStudentId(int index)
    {
        if (index >= this.playersList.Count)
        {
            return -1;
        }
        PhotonPlayerWrapper wrapper = this.OrderedPlayers().ElementAt(index);
        return wrapper.student_id;
    }

    public int GetPlayerScore(int index)
    {
        if (index >= this.playersList.Count)
        {
            return -1;
        }
        PhotonPlayerWrapper wrapper = this.OrderedPlayers().ElementAt(index);
        return wrapper.gamePoints;
    }

    public string GetPlayerName(PhotonPlayer player)
    {
        return this.GetPhotonPlayerWrapper(player).name;
    }

    public void AddPlayer(PhotonPlayer player = null)
	{
        // Wrappers are recreated for every player in the room, so readiness is saved first and
        // copied back by ID; only readiness is carried over from the old wrappers.
        SavePlayersData();
        ClearPlayersList();

        foreach (PhotonPlayer playerInRoom in PhotonNetwork.playerList)
        {
            PhotonPlayerWrapper wrappedPlayer = new PhotonPlayerWrapper(playerInRoom);
            if (readyPlayers.Exists(p => p.ID == wrappedPlayer.ID))
            {
                wrappedPlayer.isReadyInLobby = true;
            }
            playersList.Add(wrappedPlayer);
        }
	}

	public void RemovePlayer(PhotonPlayer player)
	{
        for (int i = 0; i < this.playersList.Count; ++i)
        {
            PhotonPlayerWrapper wrappedPlayer = this.playersList[i];
            // Removes only the first wrapper with a matching ID and returns at once, so the loop
            // never continues over the changed list.
            if (wrappedPlayer.photonPlayer.ID == player.ID) {
                this.playersList.Remove(wrappedPlayer);
                return;
            }
        }
    }

    public bool ContainsPlayer(PhotonPlayer player)
    {
        foreach (PhotonPlayerWrapper wrappedPlayer in this.playersList)
        {
            if (wrappedPlayer.photonPlayer == player)
            {
                return true;
            }
        }
        return false;
    }

    public int NumberOfPlayersReadyInLobby()
	{
		int readyCount = 0;
        foreach(PhotonPlayerWrapper wrappedPlayer in this.playersList) {
            // Players who quit are left out even if they were ready.
            readyCount = (wrappedPlayer.isReadyInLobby && !wrappedPlayer.didQuit) ? readyCount + 1 : readyCount;
        }
		return readyCount;
	}

	public int NumberOfPlayersArrivedInGameScene()
	{
		int count = 0;
        foreach (PhotonPlayerWrapper wrappedPlayer in this.playersList)
        {
            // Every listed player must carry arrived_in_game_scene as a bool; an absent or
            // non-bool value makes the cast throw.
            count = (bool)wrappedPlayer.photonPlayer.CustomProperties ["arrived_in_game_scene"] ? count + 1 : count;
        }
		return count;
	}

	public bool HasCountdownLeader()
	{
		foreach (PhotonPlayerWrapper wrappedPlayer in this.playersList)
		{
			if ((bool)wrappedPlayer.photonPlayer.CustomProperties ["countdown_leader"]) {
				return true;
			}
		}
		return false;
	}


	public ArrayList ConnectedPlayersInGameScene()
	{
		ArrayList playerIDs = new ArrayList ();
		// Reads the whole Photon room rather than playersList, and the sort below puts the arrived
		// players' IDs in ascending order.
		foreach (PhotonPlayer player in PhotonNetwork.playerList) 
		{
			if ((bool)player.CustomProperties ["arrived_in_game_scene"]) {
				playerIDs.Add (player.ID);
			}
		}
		playerIDs.Sort ();
		// With nobody arrived, the list holds one string, "10000", instead of being empty, so its
		// element type differs from the int IDs returned otherwise.
		if (playerIDs.Count == 0)
		{
			playerIDs.Add ("10000");
		}
		return playerIDs;
	}

	public void DeletePlayersNotInGameScene(bool clearScore)
	{
		foreach (PhotonPlayerWrapper player in this.playersList)
		{
			Debug.Log("Should boot his ass" + player.photonPlayer.ID);
			if (!(bool)player.photonPlayer.CustomProperties ["arrived_in_game_scene"]) {
				Debug.Log("Booting his ass" + player.photonPlayer.ID);
                // Only the master client flags the player, logs the kick and closes their
                // connection; every client marks the player as quit locally, with -1 points when
                // clearScore is set. The wrapper stays in playersList.
                if (PhotonNetwork.isMasterClient)
				{
                    Debug.Log("Booted his ass" + player.photonPlayer.ID);
                    SetPlayerShouldDisconnect(player.photonPlayer);
                    string LOG_MESSAGE = "kicking player: " + player.photonPlayer.ID;
                    JavaScriptCommunicator.Instance.CacheStep(LOG_MESSAGE);
                    PhotonNetwork.CloseConnection(player.photonPlayer);
                }
				PlayerQuit(player.photonPlayer, clearScore);
			}
		}
	}

    public int NumberOfPlayers()
    {
        return playersList.Count;
    }

    public int NumberOfPlayersWhoDidntQuit()
	{
		int count = 0;
        foreach (PhotonPlayerWrapper player in this.playersList) {
            count = !player.didQuit ? count + 1 : count;
        }
        return count;
	}


	public void CreateMultiplayerRound()
	{
		MultiplayerRound newMultiplayerRound = new MultiplayerRound();

		// With two players, slots 3 and 4 get -1 for both ids from the getters.
		newMultiplayerRound.student_1_sprint_id = GetPlayerSprintId(0);
		newMultiplayerRound.student_1_id = GetPlayerStudentId(0);

		newMultiplayerRound.student_2_sprint_id = GetPlayerSprintId(1);
		newMultiplayerRound.student_2_id = GetPlayerStudentId(1);

		newMultiplayerRound.student_3_sprint_id = GetPlayerSprintId(2);
		newMultiplayerRound.student_3_id = GetPlayerStudentId(2);

		newMultiplayerRound.student_4_sprint_id = GetPlayerSprintId(3);
		newMultiplayerRound.student_4_id = GetPlayerStudentId(3);

		multiplayerRound = newMultiplayerRound;
    }

    public void UpdateMultiplayerRoundScores()
    {
        // Reads scores in the same ID order as CreateMultiplayerRound, so slot n's score lines up
        // with its ids only while playersList has the same members.
        multiplayerRound.student_1_score = GetPlayerScore(0);
        multiplayerRound.student_2_score = GetPlayerScore(1);
        multiplayerRound.student_3_score = GetPlayerScore(2);
        multiplayerRound.student_4_score = GetPlayerScore(3);
    }

    public void SetMultiplayerRoundID(string id)
    {
        multiplayerRound.id = id;
    }

    public void PrintCurrentPlayers()
    {
        print("PrintCurrentPlayers");
        foreach (PhotonPlayerWrapper wrappedPlayer in this.JetpackPartyOrderedPlayers())
        {
            print(wrappedPlayer.name + ": " + wrappedPlayer.color + ": " + wrappedPlayer.gamePoints);
        }
    }


    public IOrderedEnumerable<PhotonPlayerWrapper> JetpackPartyOrderedPlayers()
    {
        // Highest points first, with ties broken by higher ID: points 8 (ID 1), 5 (ID 4) and 5 (ID
        // 2) come out in that order.
        return this.playersList.OrderByDescending(o => o.gamePoints).ThenByDescending(o => o.ID);
    }


    public IOrderedEnumerable<PhotonPlayerWrapper> CaptureTheFlagOrderedPlayers()
    {
        return this.playersList.OrderBy(o => o.ID);
    }

    public IOrderedEnumerable<PhotonPlayerWrapper> OrderedPlayers()
    {
        return this.playersList.OrderByDescending(o => o.ID);
    }

    public bool RoomIsFullOfReadyPlayers()
    {
        // True when every player who hasn't quit has arrived in the game scene, since the left
        // side counts a subset of the right; with no players it is 0 >= 0, which is true.
        return this.playersList.Where(p => !p.didQuit && (bool)p.photonPlayer.CustomProperties["arrived_in_game_scene"]).Count() >= NumberOfPlayersWhoDidntQuit();
    }
}
