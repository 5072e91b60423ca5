/*
 * Keeps the shared state and helpers for a Photon-based capture-the-flag round. It reads and
 * writes player and room custom properties, assigns teams, counts players by lobby or scene state,
 * and decides when the lobby may start. Players are keyed by Photon ID, and team assignment,
 * roster order and end-of-round slots all follow ascending ID order. Players who leave are
 * snapshotted by SavePlayerData so later rosters still include them until EmptyOfflinePlayersList
 * clears the list. Room keys written by SetDefaultRoomCustomProperties, such as game_start_time
 * and the team scores, are read later by SetRoomStartTime, SecondsUntilStart and
 * CreateCtfMultiplayerRoundTeams, so the room has to be initialised first.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>
/// Reached through its Singleton&lt;&gt; instance, so every caller shares one departed-player list
/// and one pair of round-result records.
/// </summary>
public class CTFMultiplayerData : Singleton<CTFMultiplayerData> {
		public bool onePlayerTestRound;

    public bool onlyCreateRound;
    /// <summary>
    /// Starts at 8, and ResetComponent sets it back to 8; no other field is reset there.
    /// </summary>
    public int maxRoundPlayers = 8;
    public int minRoundPlayers = 2;


        public int minTeamPlayerCountCTF = 1; // The minimum per team to start CTF


        public GameType multiplayerGameType;

        public bool simulateSlave;

        public int testDelayCTFLobbyTransition;
        /// <summary>
        /// Snapshots of players taken by SavePlayerData. Roster builders merge them with the live
        /// player list so departed players keep their slot and score.
        /// </summary>
        List<CaptureTheFlagPhotonPlayerData> PlayersWhoQuit = new List<CaptureTheFlagPhotonPlayerData>();

        /// <summary>
        /// Both records are replaced with fresh instances by CreateCtfMultiplayerRoundTeams, so
        /// these initial objects only matter before that call.
        /// </summary>
        public CtfMultiplayerRoundTeam ctfMultiplayerRoundTeam1 = new CtfMultiplayerRoundTeam();
        public CtfMultiplayerRoundTeam ctfMultiplayerRoundTeam2 = new CtfMultiplayerRoundTeam();

        /// <summary>
        /// Restores only maxRoundPlayers. Every other field keeps its current value, including the
        /// departed-player list.
        /// </summary>
        public void ResetComponent() {

            maxRoundPlayers = 8;

        }

        /// <summary>
        /// Adds nothing beyond the Singleton base setup, and OnApplicationQuit below likewise only
        /// defers to the base.
        /// </summary>
        public override void Awake() {

            base.Awake();

           

        }

        public override void OnApplicationQuit ()  {
           


            base.OnApplicationQuit();

        }

        /// <summary>
        /// Builds the initial per-player property set: identity and school data from Data.Instance,
        /// a zeroed score, cleared lobby and flag flags, the starting frame rate, and five equipped
        /// cosmetic IDs, one per category UID.
        /// </summary>
        public ExitGames.Client.Photon.Hashtable GetDefaultCustomProperties() {
            // Resources.Load returns null when no asset exists at this path, and the cosmetic
            // lookups below would then throw.
            AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");

            ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();


            h.Add("name", Data.Instance.currentStudent.ShortName());
            h.Add("grade", Data.Instance.currentStatistics.current_grade);
            h.Add("location", Data.Instance.currentStatistics.school_location);
            h.Add("color", Data.Instance.currentStudent.color);
            h.Add("is_girl", Data.Instance.currentStudent.is_girl);
            // "Z" matches neither "A" nor "B", so every team count and team roster skips this
            // player until SetMyTeam assigns a real team.
            h.Add("team", "Z");
            h.Add("game_points", 0);
            h.Add("is_ready_in_lobby", false);
            h.Add("has_flag", false);
            h.Add("student_id", Data.Instance.currentStudent.id);
            h.Add("sprint_id", Data.Instance.currentSprint.id);
            // "connected_to_lobby" is not one of the three states the in-scene checks accept, so a
            // new player does not count as arrived.
            h.Add("state", "connected_to_lobby");
            h.Add("average_fps", QualityController.Instance.StartingFPS());
            h.Add("PrimaryColorId", agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("COLOR"));
            h.Add("IconId", agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ICON"));
            h.Add("PatternId", agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ASTROPATTERN"));
            h.Add("BotPatternId", agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("BOTPATTERN"));
            h.Add("VisorId", agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("VISOR"));
            return h;
        }
        /// <summary>
        /// Sends a one-key update. The other custom properties of the player stay as they were.
        /// </summary>
        public void SetPlayerCustomBool(PhotonPlayer player, string prop, bool val){
 

            ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
            h.Add(prop, val);
            player.SetCustomProperties(h);
        }

        /// <summary>
        /// Same one-key update as the bool setter, for an int value that GetPlayerCustomInt and
        /// GetTeamPlayerAtIndexField can read back.
        /// </summary>
        public void SetPlayerCustomInt(PhotonPlayer player, string prop, int val){
            ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
                        h.Remove(prop);
            h.Add(prop, val);
            player.SetCustomProperties(h);
        }

        public void SetPlayerCustomString(PhotonPlayer player, string prop, string val){
            ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
            h.Remove(prop);
            h.Add(prop, val);
            player.SetCustomProperties(h);

        }


        /// <summary>
        /// A missing key reads as false. A stored value that is not a bool makes the unboxing cast
        /// throw InvalidCastException.
        /// </summary>
        public bool GetPlayerCustomBool(PhotonPlayer player, string prop){

            if (player.CustomProperties[prop] != null) {

                return (bool)player.CustomProperties[prop];
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// A missing key returns -1, so a stored -1 cannot be told apart from a missing one. A
        /// non-int value, such as a long, makes the cast throw.
        /// </summary>
        public int GetPlayerCustomInt(PhotonPlayer player, string prop){

            if (player.CustomProperties[prop] != null) {

                return (int)player.CustomProperties[prop];
            }
            else {
                return -1;
            }



        }

        /// <summary>
        /// A missing key returns the literal string "NULL", not null. Team and state comparisons
        /// therefore fail quietly instead of throwing.
        /// </summary>
        public string GetPlayerCustomString(PhotonPlayer player, string prop){

            if (player.CustomProperties[prop] != null) {

                return (string)player.CustomProperties[prop];
            }
            else {
                return "NULL";
            }

        }

        /// <summary>
        /// Alternates teams by the local player's position in ascending-ID order. For IDs 3, 5 and
        /// 9 the positions are 0, 1 and 2, giving A, B and A. It also copies the room's team-name
        /// keys into this player's myTeamName and opponentTeamName.
        /// </summary>
        public void SetMyTeam() {

            // If the local ID is not in the list, MyOrderedIndex returns -1. In C#, -1 % 2 is -1,
            // not 0, so that case falls to team B.
            if (MyOrderedIndex() % 2 == 0) {
                SetPlayerCustomString(PhotonNetwork.player, "team", "A");
                SetPlayerCustomString(PhotonNetwork.player, "myTeamName", GetRoomCustomString("team_A_name"));
                SetPlayerCustomString(PhotonNetwork.player, "opponentTeamName", GetRoomCustomString("team_B_name"));
            }
            else {
                SetPlayerCustomString(PhotonNetwork.player, "team", "B");
                SetPlayerCustomString(PhotonNetwork.player, "myTeamName", GetRoomCustomString("team_B_name"));
                SetPlayerCustomString(PhotonNetwork.player, "opponentTeamName", GetRoomCustomString("team_A_name"));
            }

            return;
        }

        /// <summary>
        /// Resets the room to its lobby state: no start time, flags not picked up, scores zero. It
        /// also publishes eight view IDs allocated by this client under allocated_view_id_1 to
        /// allocated_view_id_8.
        /// </summary>
        public void SetDefaultRoomCustomProperties(){

            // game_start_time is set to 0 here because SetRoomStartTime only succeeds while the
            // room still holds 0 under that key.
            ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable
            {
                { "game_start_time", 0 },
                { "game_state", "in_lobby" },
                { "master_established", false },
                { "first_player_id", -1 },
                { "flag_A_picked_up", false },
                { "flag_B_picked_up", false },
                { "game_points", 0 },
                { "game_points_team_A", 0 },
                { "game_points_team_B", 0 },

				{ "allocated_view_id_1", PhotonNetwork.AllocateViewID() },
                { "allocated_view_id_2", PhotonNetwork.AllocateViewID() },
				{ "allocated_view_id_3", PhotonNetwork.AllocateViewID() },
				{ "allocated_view_id_4", PhotonNetwork.AllocateViewID() },
				{ "allocated_view_id_5", PhotonNetwork.AllocateViewID() },
				{ "allocated_view_id_6", PhotonNetwork.AllocateViewID() },
				{ "allocated_view_id_7", PhotonNetwork.AllocateViewID() },
                { "allocated_view_id_8", PhotonNetwork.AllocateViewID() }
            };



            // Dereferences PhotonNetwork.room, so the client must already be inside a room.
            PhotonNetwork.room.SetCustomProperties(h);



            
        }


        /// <summary>
        /// With checkAndSwap, Photon applies val only if the server still holds expected for this
        /// key, which lets one of several racing clients win. Without it the value is written
        /// unconditionally.
        /// </summary>
        public void SetRoomCustomString(string prop, string val, string expected = "", bool checkAndSwap = false){

            if (checkAndSwap) {

                ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();

                if (h.ContainsKey(prop)) {
                    h.Remove(prop);
                }

                h.Add(prop, val);


                ExitGames.Client.Photon.Hashtable h2 = new ExitGames.Client.Photon.Hashtable();


                if (h2.ContainsKey(prop)) {
                    h2.Remove(prop);
                }
                
                h2.Add(prop, expected);

                // The second table holds the expected values. If the server's current value
                // differs, Photon rejects the change and the property stays as it was.
                PhotonNetwork.room.SetCustomProperties(h, h2);
            }
            else {
                ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
                h.Add(prop, val);
                PhotonNetwork.room.SetCustomProperties(h);
            }


        }

        /// <summary>
        /// A direct cast: a stored non-string value throws, and a null value comes back as null
        /// instead of a sentinel.
        /// </summary>
        public string GetRoomCustomString(string prop){

            return (string)PhotonNetwork.room.CustomProperties[prop];

        }

        /// <summary>
        /// Same conditional or unconditional write as SetRoomCustomString, here with an int and a
        /// default expected value of 0.
        /// </summary>
        public void SetRoomCustomInt(string prop, int val, int expected = 0, bool checkAndSwap = false){




            if (checkAndSwap) {

                ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
                h.Add(prop, val);

                ExitGames.Client.Photon.Hashtable h2 = new ExitGames.Client.Photon.Hashtable();
                h2.Add(prop, expected);


                PhotonNetwork.room.SetCustomProperties(h, h2);
            }
            else {


                ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
                h.Add(prop, val);
                PhotonNetwork.room.SetCustomProperties(h);
            }       

        }

        /// <summary>
        /// Bool form of the same write. The default expected value is false, so a swap from an
        /// unset-to-false flag to true succeeds once.
        /// </summary>
        public void SetRoomCustomBool(string prop, bool val, bool expected = false, bool checkAndSwap = false){

            if (checkAndSwap) {

                ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();

                if (h.ContainsKey(prop)) {
                    h.Remove(prop);
                }

                h.Add(prop, val);


                ExitGames.Client.Photon.Hashtable h2 = new ExitGames.Client.Photon.Hashtable();


                if (h2.ContainsKey(prop)) {
                    h2.Remove(prop);
                }
                
                h2.Add(prop, expected);

                PhotonNetwork.room.SetCustomProperties(h, h2);
            }
            else {
                ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
                h.Add(prop, val);
                PhotonNetwork.room.SetCustomProperties(h);
            }



        }

        /// <summary>
        /// Unlike the player getters there is no null check. The stored value must be a boxed int,
        /// or the unboxing cast throws.
        /// </summary>
        public int GetRoomCustomInt(string prop){

            return (int)PhotonNetwork.room.CustomProperties[prop];

        }

        /// <summary>
        /// Despite the name, it stores the moment the countdown ends: the server timestamp plus
        /// 30000 ms. For example, at a timestamp of 100000 the value stored is 130000.
        /// </summary>
        public void SetRoomStartTime() {

            int start_time = PhotonNetwork.ServerTimestamp;
            int end_time = start_time + 30000;


            ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
            h.Add("game_start_time", end_time);

            ExitGames.Client.Photon.Hashtable h2 = new ExitGames.Client.Photon.Hashtable();
            h2.Add("game_start_time", 0);

            // Checked against 0, so only the first caller after SetDefaultRoomCustomProperties
            // sets the time. Later calls are rejected by the server and the original end time
            // stays.
            PhotonNetwork.room.SetCustomProperties(h, h2);

        }

        /// <summary>
        /// The stored value must be a boxed double. An int stored under the key makes this cast
        /// throw.
        /// </summary>
        public double GetRoomCustomDouble(string prop){

            return (double)PhotonNetwork.room.CustomProperties[prop];

        }

        /// <summary>
        /// Room form of GetPlayerCustomBool: a missing key reads as false.
        /// </summary>
        public bool GetRoomCustomBool(string prop){

            if (PhotonNetwork.room.CustomProperties[prop] != null) {
                return (bool)PhotonNetwork.room.CustomProperties[prop];
            } else {
                return false;
            }

        }

        /// <summary>
        /// Milliseconds left until game_start_time, integer-divided by 1000. For example, (130000 -
        /// 125500) / 1000 = 4. The result goes negative once the time has passed, and -500 ms
        /// truncates to 0.
        /// </summary>
        public int SecondsUntilStart(){

            return (GetRoomCustomInt("game_start_time") - PhotonNetwork.ServerTimestamp) / 1000;  

        }

        /// <summary>
        /// Sorts the array from PhotonNetwork.playerList in place by ascending ID and returns that
        /// same array.
        /// </summary>
        public PhotonPlayer[] OrderedPlayers(){

            PhotonPlayer[] players = PhotonNetwork.playerList;

            Array.Sort(players, delegate(PhotonPlayer pp1, PhotonPlayer pp2) {
                return (pp1.ID.CompareTo(pp2.ID));
            });

            return players;

        }

        /// <summary>
        /// Applies the same ascending-ID sort and returns only the IDs. MyOrderedIndex and
        /// SetMyTeam rely on this order.
        /// </summary>
        public int[] OrderedPlayersIDs(){

            PhotonPlayer[] players = PhotonNetwork.playerList;

            Array.Sort(players, delegate(PhotonPlayer pp1, PhotonPlayer pp2) {
                return (pp1.ID.CompareTo(pp2.ID));
            });

            return players.ToList().ConvertAll(player => player.ID).ToArray();

        }

        /// <summary>
        /// Position of the local player in ascending-ID order, or -1 when its ID is absent.
        /// </summary>
        public int MyOrderedIndex(){



            int index = Array.IndexOf(OrderedPlayersIDs(), PhotonNetwork.player.ID);

            return index;
        }

        public int NumberOfPlayersInRoom(){

            return PhotonNetwork.playerList.Length;

        }


        /// <summary>
        /// Counts players whose is_ready_in_lobby is true. Players without the key read as false
        /// and are not counted.
        /// </summary>
        public int NumberOfPlayersReadyInLobby(){

            int count = 0;

            PhotonPlayer[] players = PhotonNetwork.playerList;

            for (int i=0; i<players.Length; i++) {
                if (GetPlayerCustomBool(players[i], "is_ready_in_lobby") == true) {
                    count++;
                }
            }



            return count;
        }

        /// <summary>
        /// A player counts as arrived in any of three states: waiting_to_spawn_player,
        /// waiting_to_start_game or in_game.
        /// </summary>
        public int NumberOfPlayersArrivedInGameScene() {
            
            int count = 0;

            PhotonPlayer[] players = PhotonNetwork.playerList;

            for (int i=0; i<players.Length; i++) {
                string state = GetPlayerCustomString(players[i], "state");
                if (state == "waiting_to_spawn_player" || state == "waiting_to_start_game" || state == "in_game") {
                    count++;
                }
            }

            return count;

        }

        /// <summary>
        /// Per-player form of the same three-state test. A missing state reads as "NULL" and yields
        /// false.
        /// </summary>
        public bool PlayerIsInGameScene(PhotonPlayer player) {
            
            string state = GetPlayerCustomString(player, "state");
            if (state == "waiting_to_spawn_player" || state == "waiting_to_start_game" || state == "in_game") {
                return true;
            } else
                return false;
       
        }


        /// <summary>
        /// Builds one team's roster from online members plus saved departed members, then sorts by
        /// ascending ID. Online players are added first, so a departed snapshot is skipped when the
        /// same ID is already present.
        /// </summary>
        public CaptureTheFlagPhotonPlayerData[] AllOnlineAndOfflineOrderedPlayersForTeam(string team) {

            List<CaptureTheFlagPhotonPlayerData> allPlayers = new List<CaptureTheFlagPhotonPlayerData>();

            PhotonPlayer[] photonPlayers = PhotonNetwork.playerList;

            foreach (PhotonPlayer player in photonPlayers) {
                if (GetPlayerCustomString(player, "team") == team) {
                    allPlayers.Add(new CaptureTheFlagPhotonPlayerData(player));
                }
            }

            // The ID check also drops a second snapshot of a player saved twice, because the first
            // one is already in allPlayers.
            foreach (var _player in PlayersWhoQuit) {
                if (_player.team == team)
                    if (!allPlayers.Select(x => x.ID).Contains(_player.ID))
                        allPlayers.Add(_player);
            }
    
            CaptureTheFlagPhotonPlayerData[] ordered = allPlayers.ToArray();

            Array.Sort(ordered, delegate(CaptureTheFlagPhotonPlayerData pp1, CaptureTheFlagPhotonPlayerData pp2) {
                return (pp1.ID.CompareTo(pp2.ID));
            });

            return ordered;                
        }

        /// <summary>
        /// Builds the same merged roster for both teams, plus players still on team "Z", sorted by
        /// ascending ID.
        /// </summary>
        public CaptureTheFlagPhotonPlayerData[] AllOnlineAndOfflineOrderedPlayers() {

            List<CaptureTheFlagPhotonPlayerData> allPlayers = new List<CaptureTheFlagPhotonPlayerData>();

            PhotonPlayer[] photonPlayers = PhotonNetwork.playerList;

            foreach (PhotonPlayer player in photonPlayers) {
                allPlayers.Add(new CaptureTheFlagPhotonPlayerData(player));
            }

            foreach (var _player in PlayersWhoQuit) {
                if (!allPlayers.Select(x => x.ID).Contains(_player.ID))
                    allPlayers.Add(_player);
            }
    
            CaptureTheFlagPhotonPlayerData[] ordered = allPlayers.ToArray();

            Array.Sort(ordered, delegate(CaptureTheFlagPhotonPlayerData pp1, CaptureTheFlagPhotonPlayerData pp2) {
                return (pp1.ID.CompareTo(pp2.ID));
            });

            return ordered;                
        }

        /// <summary>
        /// Counts raw list entries. A player saved twice counts twice here, although the roster
        /// builders list them once.
        /// </summary>
        public int NumberOfPlayersWhoLeft() {
            return PlayersWhoQuit.Count;
        }

        /// <summary>
        /// Takes a CaptureTheFlagPhotonPlayerData snapshot at call time and appends it. Nothing
        /// stops a duplicate entry for the same player.
        /// </summary>
        public void SavePlayerData(PhotonPlayer player) {
            CaptureTheFlagPhotonPlayerData saved = new CaptureTheFlagPhotonPlayerData(player);
            PlayersWhoQuit.Add(saved);
        }

        /// <summary>
        /// Replaces the list with a new empty one, so later rosters contain only online players.
        /// </summary>
        public void EmptyOfflinePlayersList() {
            PlayersWhoQuit = new List<CaptureTheFlagPhotonPlayerData>();
        }

        /// <summary>
        /// True only when the ID was saved as departed and is no longer in the room. A player who
        /// rejoined with the same ID returns false.
        /// </summary>
        public bool CheckIfPlayerQuit(int playerID) {



            List<PhotonPlayer> playersInRoomList = PhotonNetwork.playerList.ToList();

            // returns true if the player isn't in the room, but did exist earlier.
            return PlayersWhoQuit.Exists(x => x.ID == playerID) && !playersInRoomList.Exists(x => x.ID == playerID);
        }


        /// <summary>
        /// Scans objects tagged "Player" for a CaptureTheFlagPlayerManager whose controllingPlayer
        /// has the same ID. Objects without the component or without a controller are skipped.
        /// </summary>
        public bool HasSpawnedPlayer(PhotonPlayer player) { 

            foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Player").ToList()) {

                if (obj.GetComponent<CaptureTheFlagPlayerManager>() != null && obj.GetComponent<CaptureTheFlagPlayerManager>().controllingPlayer != null) {
                    if (obj.GetComponent<CaptureTheFlagPlayerManager>().controllingPlayer.ID.Equals(player.ID)) {
                        return true;
                    }
                } 
            }

            return false;

        }


        /// <summary>
        /// Picks the lobby text by room size. An empty room shows SearchingInCTF and an odd count
        /// shows WaitingForPlayers. With 2 players both must be ready, with 4 only 3 must be ready,
        /// and 6 or more shows Starting at once.
        /// </summary>
        public string GetLobbyStatusLabelText(){

    
            if (NumberOfPlayersInRoom() == 0) {
                return LocalizationManager.Instance.GetCurrentTranslation("SearchingInCTF");
            } else {
                if (NumberOfPlayersInRoom()%2 == 1) {
                    return LocalizationManager.Instance.GetCurrentTranslation("WaitingForPlayers");

                } else {

                    if (NumberOfPlayersInRoom() == 2) {
                        // For example, 2 players with 1 ready gives 2 - 1 = 1, so the text asks
                        // for one more ready player.
                        int missingNumberOfPlayers = 2 - NumberOfPlayersReadyInLobby();
                        if (missingNumberOfPlayers > 0) {

                            return Copy.WaitingForMorePlayersToBeReady(missingNumberOfPlayers);

                        } else {

                            return LocalizationManager.Instance.GetCurrentTranslation("Starting");

                        }
                    }
                    else if (NumberOfPlayersInRoom() == 4) {
                        // The target is 3, not 4. With 4 players and 3 ready, 3 - 3 = 0 gives
                        // Starting.
                        int missingNumberOfPlayers = 3 - NumberOfPlayersReadyInLobby();
                        if (missingNumberOfPlayers > 0) {

                            return Copy.WaitingForMorePlayersToBeReady(missingNumberOfPlayers);

                        } else {

                            return LocalizationManager.Instance.GetCurrentTranslation("Starting");

                        }
                    }
                    else if (NumberOfPlayersInRoom() >= 6) {

                        return LocalizationManager.Instance.GetCurrentTranslation("Starting");
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Follows the same size and readiness rules as GetLobbyStatusLabelText, so the label shows
        /// Starting exactly when this returns true.
        /// </summary>
        public bool ShouldStartGame(){

    
            if (NumberOfPlayersInRoom() == 0) {
                return false;
            } else {
                if (NumberOfPlayersInRoom()%2 == 1) {
                    return false;

                } else {

                    if (NumberOfPlayersInRoom() == 2) {
                        int missingNumberOfPlayers = 2 - NumberOfPlayersReadyInLobby();
                        if (missingNumberOfPlayers > 0) {

                            return false;
                        } else {
                            return true;
                        }
                    }
                    else if (NumberOfPlayersInRoom() == 4) {
                        int missingNumberOfPlayers = 3 - NumberOfPlayersReadyInLobby();
                        if (missingNumberOfPlayers > 0) {

                            return false;
                        } else {
                            return true;
                        }
                    }
                    else if (NumberOfPlayersInRoom() >= 6) {

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Any team other than "A", including "Z" or "NULL", uses team B's color. An unparseable or
        /// missing color falls back to white.
        /// </summary>
        public Color GetTeamColor(string team){

            string colorString = string.Empty;

            if (team == "A") {
                colorString = GetRoomCustomString("team_A_color");
            } else {
                colorString = GetRoomCustomString("team_B_color");
            }


            Color color;

            // The room stores the hex without "#", so it is prefixed before parsing. For example,
            // "FF0000" becomes "#FF0000", which parses as red.
            if (ColorUtility.TryParseHtmlString("#" + colorString, out color)){

                return color;

            }else{

                return Color.white;

            }


        }

        public string GetTeam(PhotonPlayer player){
            return GetPlayerCustomString(player, "team");
        }

        /// <summary>
        /// Every value other than "A" maps to "A", so an unassigned player ("Z") is treated as the
        /// opponent of team A.
        /// </summary>
        public string GetOpponentTeam(PhotonPlayer player){

                if (GetPlayerCustomString(player, "team") == "A" ){
                    return "B";
                } else {
                    return "A";
                }

        }

        /// <summary>
        /// Reads the player's own team color. It falls back to yellow, unlike GetTeamColor's white,
        /// when the stored value does not parse.
        /// </summary>
        public Color GetMyTeamColor(PhotonPlayer player){

            string colorString = string.Empty;

                if (GetTeam(player) == "A") {
                   colorString = GetRoomCustomString("team_A_color");
                } else {
                    colorString = GetRoomCustomString("team_B_color");
                }

            Color color;
            if (ColorUtility.TryParseHtmlString("#" + colorString, out color)){

                return color;

            }

            return Color.yellow;


        }

        /// <summary>
        /// Reads the other team's color, with green as the fallback when parsing fails.
        /// </summary>
        public Color GetOpponentTeamColor(PhotonPlayer player){

            string colorString = string.Empty;

                if (GetTeam(player) == "A") {
                   colorString = GetRoomCustomString("team_B_color");
                } else {
                    colorString = GetRoomCustomString("team_A_color");
                }


            Color color;
            if (ColorUtility.TryParseHtmlString("#" + colorString, out color)){

                return color;

            }

            return Color.green;


        }

        /// <summary>
        /// Wraps the localized team name in a rich-text color tag. If no name is stored, the null
        /// name concatenates as empty, leaving an empty colored tag.
        /// </summary>
        public string GetMyTeamColoredName(PhotonPlayer player)
        {
            return "<color=#" + ColorUtility.ToHtmlStringRGB(GetMyTeamColor(player)) + ">" + GetMyTeamName(player) + "</color>";
        }

        public string GetOpponentTeamColoredName(PhotonPlayer player)
        {
            return "<color=#" + ColorUtility.ToHtmlStringRGB(GetOpponentTeamColor(player)) + ">" + GetOpponentTeamName(player) + "</color>";
        }

        /// <summary>
        /// Matches nameKey against the player's raw myTeamName key. Any other key, even an unknown
        /// one, gets the opponent's name and color. A null nameKey throws, because Equals is called
        /// on it.
        /// </summary>
        public string GetTeamColoredNameByNameKey(PhotonPlayer player, string nameKey)
        {
            if (nameKey.Equals(GetMyTeamNameKey(player)))
            {
                return "<color=#" + ColorUtility.ToHtmlStringRGB(GetMyTeamColor(player)) + ">" + GetMyTeamName(player) + "</color>";
            }

            return "<color=#" + ColorUtility.ToHtmlStringRGB(GetOpponentTeamColor(player)) + ">" + GetOpponentTeamName(player) + "</color>";
        }

        public string GetTeamNameByNameKey(PhotonPlayer player, string nameKey)
        {
            if (nameKey.Equals(GetMyTeamNameKey(player))) 
                return GetMyTeamName(player);

            return GetOpponentTeamName(player);
        }

        /// <summary>
        /// Looks up myTeamName and passes the stored key through the localization manager. Returns
        /// null when the player has no such property.
        /// </summary>
        public string GetMyTeamName(PhotonPlayer player)
        {
            object t1;
            if (player.CustomProperties.TryGetValue("myTeamName", out t1))
            {
                var returnValue = LocalizationManager.Instance.GetCurrentTranslation(t1.ToString());
                return returnValue;
            }

            return null;
        }

        /// <summary>
        /// Raw, untranslated key. This is what GetTeamColoredNameByNameKey and GetTeamNameByNameKey
        /// compare against.
        /// </summary>
        public string GetMyTeamNameKey(PhotonPlayer player)
        {
             object t1;
            if (player.CustomProperties.TryGetValue("myTeamName", out t1))
            {
                return t1.ToString();
            }

            return null;
        }

        /// <summary>
        /// Opponent form of GetMyTeamName, based on the opponentTeamName property written by
        /// SetMyTeam.
        /// </summary>
        public string GetOpponentTeamName(PhotonPlayer player)
        {
            object t1;
            if (player.CustomProperties.TryGetValue("opponentTeamName", out t1))
            {
                var returnValue = LocalizationManager.Instance.GetCurrentTranslation(t1.ToString());
                return returnValue;
            }

            return null;
        }

        public string GetOpponentTeamNameKey(PhotonPlayer player)
        {
            object t1;
            if (player.CustomProperties.TryGetValue("opponentTeamName", out t1))
            {
                return t1.ToString();
            }

            return null;
        }

        /// <summary>
        /// Counts only players currently in the room; departed snapshots are ignored.
        /// </summary>
        public int NumberOfPlayersOnlineOnTeam(string team){

            return PhotonNetwork.playerList.ToList().Where(x => GetPlayerCustomString(x, "team") == team).Count();

           



        }

        /// <summary>
        /// Same team filter combined with the three in-scene states used by
        /// NumberOfPlayersArrivedInGameScene.
        /// </summary>
        public int NumberOfPlayersInGameSceneOnTeam(string team){ 

            return PhotonNetwork.playerList.ToList().Where(x => GetPlayerCustomString(x, "team") == team).Where(y => 
                GetPlayerCustomString(y, "state") == "waiting_to_spawn_player" ||
                GetPlayerCustomString(y, "state") == "waiting_to_start_game" ||
                 GetPlayerCustomString(y, "state") == "in_game").Count();


        }

        /// <summary>
        /// True when either team has nobody online. Players still on "Z" do not count toward either
        /// team.
        /// </summary>
        public bool AnyTeamsHave0Players(){

            return NumberOfPlayersOnlineOnTeam("A") == 0 || NumberOfPlayersOnlineOnTeam("B") == 0;
        }

        /// <summary>
        /// Logs both team counts through print before testing them, so each count is computed
        /// twice.
        /// </summary>
        public bool AnyTeamsHave0PlayersInGameScene(){

            print("AnyTeamsHave0PlayersInGameScene");
            print("NumberOfPlayersInGameSceneOnTeam(\"A\")" + NumberOfPlayersInGameSceneOnTeam("A"));
            print("NumberOfPlayersInGameSceneOnTeam(\"B\")" + NumberOfPlayersInGameSceneOnTeam("B"));

            return NumberOfPlayersInGameSceneOnTeam("A") == 0 || NumberOfPlayersInGameSceneOnTeam("B") == 0;
        }

        /// <summary>
        /// Only waiting_to_start_game and in_game count; waiting_to_spawn_player does not. An empty
        /// player list gives 0 == 0 and returns true.
        /// </summary>
        public bool AllPlayersAreReadyToStartGame(){

            return  PhotonNetwork.playerList.ToList().Count ==  PhotonNetwork.playerList.ToList().Where(y => 
                GetPlayerCustomString(y, "state") == "waiting_to_start_game" ||
                 GetPlayerCustomString(y, "state") == "in_game").Count();

        }

        /// <summary>
        /// Builds the two end-of-round records from room properties and merged rosters. Team A
        /// fills record 1 and team B fills record 2.
        /// </summary>
        public void CreateCtfMultiplayerRoundTeams() {
            ctfMultiplayerRoundTeam1 = new CtfMultiplayerRoundTeam();
            ctfMultiplayerRoundTeam2 = new CtfMultiplayerRoundTeam();

            // The team IDs are read as room ints and stored as strings. They must already be set
            // as ints, or GetRoomCustomInt throws.
            ctfMultiplayerRoundTeam1.id = GetRoomCustomInt("ctf_multiplayer_team1_id").ToString();
            ctfMultiplayerRoundTeam2.id = GetRoomCustomInt("ctf_multiplayer_team2_id").ToString();




            // Slots 1 to 4 take roster positions 0 to 3 in ascending-ID order, departed players
            // included. For a team of 2, slots 3 and 4 hold -1 for both IDs and scores.
            ctfMultiplayerRoundTeam1.student_1_sprint_id = GetTeamPlayerAtIndexField("A", 0, "sprint_id");
            ctfMultiplayerRoundTeam1.student_1_id = GetTeamPlayerAtIndexField("A", 0, "student_id");
            ctfMultiplayerRoundTeam1.student_2_sprint_id = GetTeamPlayerAtIndexField("A", 1, "sprint_id");
            ctfMultiplayerRoundTeam1.student_2_id = GetTeamPlayerAtIndexField("A", 1, "student_id");
            ctfMultiplayerRoundTeam1.student_3_sprint_id = GetTeamPlayerAtIndexField("A", 2, "sprint_id");
            ctfMultiplayerRoundTeam1.student_3_id = GetTeamPlayerAtIndexField("A", 2, "student_id");
            ctfMultiplayerRoundTeam1.student_4_sprint_id = GetTeamPlayerAtIndexField("A", 3, "sprint_id");
            ctfMultiplayerRoundTeam1.student_4_id = GetTeamPlayerAtIndexField("A", 3, "student_id");

            ctfMultiplayerRoundTeam1.student_1_score = GetTeamPlayerAtIndexField("A", 0, "game_points");
            ctfMultiplayerRoundTeam1.student_2_score = GetTeamPlayerAtIndexField("A", 1, "game_points");
            ctfMultiplayerRoundTeam1.student_3_score = GetTeamPlayerAtIndexField("A", 2, "game_points");
            ctfMultiplayerRoundTeam1.student_4_score = GetTeamPlayerAtIndexField("A", 3, "game_points");

            ctfMultiplayerRoundTeam2.student_1_sprint_id = GetTeamPlayerAtIndexField("B", 0, "sprint_id");
            ctfMultiplayerRoundTeam2.student_1_id = GetTeamPlayerAtIndexField("B", 0, "student_id");
            ctfMultiplayerRoundTeam2.student_2_sprint_id = GetTeamPlayerAtIndexField("B", 1, "sprint_id");
            ctfMultiplayerRoundTeam2.student_2_id = GetTeamPlayerAtIndexField("B", 1, "student_id");
            ctfMultiplayerRoundTeam2.student_3_sprint_id = GetTeamPlayerAtIndexField("B", 2, "sprint_id");
            ctfMultiplayerRoundTeam2.student_3_id = GetTeamPlayerAtIndexField("B", 2, "student_id");
            ctfMultiplayerRoundTeam2.student_4_sprint_id = GetTeamPlayerAtIndexField("B", 3, "sprint_id");
            ctfMultiplayerRoundTeam2.student_4_id = GetTeamPlayerAtIndexField("B", 3, "student_id");

            ctfMultiplayerRoundTeam2.student_1_score = GetTeamPlayerAtIndexField("B", 0, "game_points");
            ctfMultiplayerRoundTeam2.student_2_score = GetTeamPlayerAtIndexField("B", 1, "game_points");
            ctfMultiplayerRoundTeam2.student_3_score = GetTeamPlayerAtIndexField("B", 2, "game_points");
            ctfMultiplayerRoundTeam2.student_4_score = GetTeamPlayerAtIndexField("B", 3, "game_points");

            ctfMultiplayerRoundTeam1.total_score = GetRoomCustomInt("game_points_team_A");
            ctfMultiplayerRoundTeam2.total_score = GetRoomCustomInt("game_points_team_B");

            // Uses >= on both sides, so a tie marks both teams as won. For example, 5 to 5 gives
            // true and true, while 7 to 3 gives true and false.
            ctfMultiplayerRoundTeam1.won_game = ctfMultiplayerRoundTeam1.total_score >= ctfMultiplayerRoundTeam2.total_score;
            ctfMultiplayerRoundTeam2.won_game = ctfMultiplayerRoundTeam2.total_score >= ctfMultiplayerRoundTeam1.total_score;



        }

        /// <summary>
        /// Rebuilds the merged, ID-ordered roster for one team and returns one numeric field of the
        /// player at index.
        /// </summary>
        public int GetTeamPlayerAtIndexField(string team, int index, string key) {

            List<CaptureTheFlagPhotonPlayerData> allPlayers = new List<CaptureTheFlagPhotonPlayerData>();

            PhotonPlayer[] photonPlayers = PhotonNetwork.playerList;

            foreach (PhotonPlayer player in photonPlayers) {
                if (GetPlayerCustomString(player, "team") == team) {
                    allPlayers.Add(new CaptureTheFlagPhotonPlayerData(player));
                }
            }

            foreach (var _player in PlayersWhoQuit) {
                if (_player.team == team)
                    if (!allPlayers.Select(x => x.ID).Contains(_player.ID))
                        allPlayers.Add(_player);
            }
    
            var ordered = allPlayers.OrderBy(x => x.ID);

            // An index past the end of the roster returns -1 instead of throwing.
            if (index >= ordered.Count()) {
                return -1;
            }

            var team_player = ordered.ElementAt(index);

            int val = -1;

            // sprint_id and student_id are parsed from text, so a non-numeric value throws
            // FormatException here.
            if (key == "sprint_id") {
                val = int.Parse(ordered.ElementAt(index).sprint_id);
            }

            if (key == "student_id") {
                val = int.Parse(ordered.ElementAt(index).student_id);
            }

            if (key == "game_points") {
                val = (int)ordered.ElementAt(index).game_points;
            }

            // A key other than the three handled above leaves val at -1.
            return val;
        }

}
