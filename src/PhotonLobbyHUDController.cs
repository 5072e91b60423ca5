/*
 * Drives the multiplayer lobby screen. At wake it looks up its panels, labels and player slots by
 * name, and it switches between the scope-choice, waiting and player panels. It also writes each
 * player's custom properties into up to eight slot containers. A lobby component on the same
 * object starts class or public searches when a scope button is pressed, and other code feeds this
 * controller player lists, online counts, team names and ready counts through its public methods.
 * The slot containers are fetched once, in Awake, for the game type current then, and later calls
 * read that type again from shared game data to decide which slots and panels to touch.
 * SetInitialPlayerHash has to run before ShowPlayers or DisplayInitialPlayer, which read the
 * stored hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PhotonLobbyHUDController : MonoBehaviour {
    private GameObject chooseScopePanel;
    private GameObject waitingPanel;
    private Button chooseClassButton;
    private Button choosePublicButton;
    private GameObject playerPanelContainer;
    private GameObject playerPanelContainerCTF;
    /// <summary>
    /// Slot containers for positions 0 to 7 in order. Jetpack Party fetches only the first four,
    /// Capture the Flag fetches all eight, and any other game type leaves them all null.
    /// </summary>
    private PhotonLobbyPlayerContainer lobbyPlayerContainer1;
    private PhotonLobbyPlayerContainer lobbyPlayerContainer2;
    private PhotonLobbyPlayerContainer lobbyPlayerContainer3;
    private PhotonLobbyPlayerContainer lobbyPlayerContainer4;
    private PhotonLobbyPlayerContainer lobbyPlayerContainer5;
    private PhotonLobbyPlayerContainer lobbyPlayerContainer6;
    private PhotonLobbyPlayerContainer lobbyPlayerContainer7;
    private PhotonLobbyPlayerContainer lobbyPlayerContainer8;
    /// <summary>
    /// Shows the local player while waiting for a Capture the Flag room, and is fetched only for
    /// that game type.
    /// </summary>
    private PhotonLobbyPlayerContainer waitingLobbyPlayerContainer;
    private TextMeshProUGUI jetpackPartySubTitleLabel;
    private TextMeshProUGUI schoolPlayerCountLabel;
    private TextMeshProUGUI worldPlayerCountLabel;
    private Image gameTypeLogo;

    private PhotonLobby lobby;
    /// <summary>
    /// Custom properties of the local player, stored by SetInitialPlayerHash so
    /// DisplayInitialPlayer can fill the first slot from them.
    /// </summary>
    private Hashtable initialPlayerHash;

    /// <summary>
    /// Although these four are public, Awake reassigns them from name lookups, so any values set in
    /// the inspector are replaced.
    /// </summary>
    public TextMeshProUGUI nameTeamA;
    public TextMeshProUGUI nameTeamB;
    public Image nameGradientA;
    public Image nameGradientB;
    /// <summary>
    /// Set in the inspector; Awake picks one of them for the game type logo.
    /// </summary>
    public Sprite jppLogo;
    public Sprite ctfLogo;

    private void Awake() {
        chooseScopePanel = ReferenceManager.Instance.Find("ChooseScopePanel");
        waitingPanel = ReferenceManager.Instance.Find("WaitingPanel");
        chooseClassButton = ReferenceManager.Instance.Find("ChooseClassButton").GetComponent<Button>();
        choosePublicButton = ReferenceManager.Instance.Find("ChoosePublicButton").GetComponent<Button>();
        playerPanelContainer = ReferenceManager.Instance.Find("PlayerPanelContainer");
        playerPanelContainerCTF = ReferenceManager.Instance.Find("PlayerPanelContainerCTF");
        // Must run before anything touches the slot containers. It fetches only the set that
        // matches the current game type.
        SetLobbyPlayerContainers();

        jetpackPartySubTitleLabel = ReferenceManager.Instance.Find("JetpackPartySubTitleLabel").GetComponent<TextMeshProUGUI>();

        schoolPlayerCountLabel = ReferenceManager.Instance.Find("SchoolPlayerCountLabel").GetComponent<TextMeshProUGUI>();
        worldPlayerCountLabel = ReferenceManager.Instance.Find("WorldPlayerCountLabel").GetComponent<TextMeshProUGUI>();

        nameTeamA = ReferenceManager.Instance.Find("NameTeamA").GetComponent<TextMeshProUGUI>();
        nameTeamB = ReferenceManager.Instance.Find("NameTeamB").GetComponent<TextMeshProUGUI>();

        nameGradientA = ReferenceManager.Instance.Find("NameGradientA").GetComponent<Image>();
        nameGradientB = ReferenceManager.Instance.Find("NameGradientB").GetComponent<Image>();
        gameTypeLogo = ReferenceManager.Instance.Find("GameTypeLogo").GetComponent<Image>();

        lobby = GetComponent<PhotonLobby>();

        // Both scope buttons start disabled, and RefreshPlayerCounts is the only method here that
        // enables them again.
        choosePublicButton.interactable = false;
        chooseClassButton.interactable = false;

        // Needs both buttons resolved above to register its listeners; lobby is read only when a
        // button is clicked.
        SetListeners();

        // Jetpack Party gets jppLogo, and every other game type, Capture the Flag included, gets
        // ctfLogo.
        gameTypeLogo.sprite = Data.Instance.currentGameType == GameType.JetpackParty ? jppLogo :
            (Data.Instance.currentGameType == GameType.CaptureTheFlag ? ctfLogo : ctfLogo);
    }

    private void SetLobbyPlayerContainers() {
        if (Data.Instance.currentGameType == GameType.JetpackParty) {
            lobbyPlayerContainer1 = ReferenceManager.Instance.Find("LobbyPlayerContainer1").GetComponent<PhotonLobbyPlayerContainer>();
            lobbyPlayerContainer2 = ReferenceManager.Instance.Find("LobbyPlayerContainer2").GetComponent<PhotonLobbyPlayerContainer>();
            lobbyPlayerContainer3 = ReferenceManager.Instance.Find("LobbyPlayerContainer3").GetComponent<PhotonLobbyPlayerContainer>();
            lobbyPlayerContainer4 = ReferenceManager.Instance.Find("LobbyPlayerContainer4").GetComponent<PhotonLobbyPlayerContainer>();
        } else if (Data.Instance.currentGameType == GameType.CaptureTheFlag) {

            // Capture the Flag also has a separate waiting slot, which DisplayInitialPlayerCTF
            // fills.
            waitingLobbyPlayerContainer = ReferenceManager.Instance.Find("WaitingLobbyPlayerContainerCTF").GetComponent<PhotonLobbyPlayerContainer>();

            lobbyPlayerContainer1 = ReferenceManager.Instance.Find("LobbyPlayerContainerCTF1").GetComponent<PhotonLobbyPlayerContainer>();
            lobbyPlayerContainer2 = ReferenceManager.Instance.Find("LobbyPlayerContainerCTF2").GetComponent<PhotonLobbyPlayerContainer>();
            lobbyPlayerContainer3 = ReferenceManager.Instance.Find("LobbyPlayerContainerCTF3").GetComponent<PhotonLobbyPlayerContainer>();
            lobbyPlayerContainer4 = ReferenceManager.Instance.Find("LobbyPlayerContainerCTF4").GetComponent<PhotonLobbyPlayerContainer>();
            lobbyPlayerContainer5 = ReferenceManager.Instance.Find("LobbyPlayerContainerCTF5").GetComponent<PhotonLobbyPlayerContainer>();
            lobbyPlayerContainer6 = ReferenceManager.Instance.Find("LobbyPlayerContainerCTF6").GetComponent<PhotonLobbyPlayerContainer>();
            lobbyPlayerContainer7 = ReferenceManager.Instance.Find("LobbyPlayerContainerCTF7").GetComponent<PhotonLobbyPlayerContainer>();
            lobbyPlayerContainer8 = ReferenceManager.Instance.Find("LobbyPlayerContainerCTF8").GetComponent<PhotonLobbyPlayerContainer>();
        }
    }

    /// <summary>
    /// Each button gets two listeners. UnityEvent calls them in the order they were added, so the
    /// player panel is shown and the first slot filled before the lobby starts its class or public
    /// search. Calling this method again adds a second copy of each listener.
    /// </summary>
    public void SetListeners() {
        chooseClassButton.onClick.AddListener(() => { ShowPlayers(); });
        choosePublicButton.onClick.AddListener(() => {
                ShowPlayers();
        });
        chooseClassButton.onClick.AddListener(() => { lobby.StartClassSearch(); });
        choosePublicButton.onClick.AddListener(() => { lobby.StartPublicSearch(); });
    }

    /// <summary>
    /// Keeps the reference itself, so later changes to the same table show up the next time
    /// DisplayInitialPlayer runs.
    /// </summary>
    public void SetInitialPlayerHash(Hashtable playerHash) {
        initialPlayerHash = playerHash;
    }

    /// <summary>
    /// Puts the screen in its pre-room state. Jetpack Party shows the scope choice, while Capture
    /// the Flag skips it and shows the waiting panel; for other game types nothing changes.
    /// </summary>
    public void ShowChooseButtons() {
        if (Data.Instance.currentGameType == GameType.JetpackParty) {
            chooseScopePanel.SetActive(true);
            playerPanelContainer.SetActive(false);
            playerPanelContainerCTF.SetActive(false);
            waitingPanel.SetActive(false);
        } else if (Data.Instance.currentGameType == GameType.CaptureTheFlag) {
            waitingPanel.SetActive(true);
            chooseScopePanel.SetActive(false);
            playerPanelContainer.SetActive(false);
            playerPanelContainerCTF.SetActive(false);
        }
    }

    /// <summary>
    /// This helper and the next each leave exactly one of the four panels active. RefreshPlayers
    /// picks between them from the room's player count.
    /// </summary>
    private void ShowRoomPanelCTF() {
        waitingPanel.SetActive(false);
        chooseScopePanel.SetActive(false);
        playerPanelContainer.SetActive(false);
        playerPanelContainerCTF.SetActive(true);
    }

    private void ShowRoomWaitingPanelCTF() {
        waitingPanel.SetActive(true);
        chooseScopePanel.SetActive(false);
        playerPanelContainer.SetActive(false);
        playerPanelContainerCTF.SetActive(false);
    }

    /// <summary>
    /// Only the scope panel and the Jetpack Party player panel are touched here; the waiting and
    /// CTF panels keep their current state. DisplayInitialPlayer needs initialPlayerHash to be set
    /// first.
    /// </summary>
    public void ShowPlayers() {
            chooseScopePanel.SetActive(false);
            playerPanelContainer.SetActive(true);

        DisplayInitialPlayer();
    }

    /// <summary>
    /// Redraws every slot from the ordered player list. For example, with 3 players and
    /// maxRoundPlayers of 8, slots 0 to 2 get players and slots 3 to 7 are cleared.
    /// </summary>
    public void RefreshPlayers() {
        if (Data.Instance.currentGameType == GameType.CaptureTheFlag) {
            // For Capture the Flag, the room panel appears as soon as the network player list has
            // anyone in it; otherwise the waiting panel shows.
            if (PhotonNetwork.playerList.Length > 0) {
                ShowRoomPanelCTF();
            } else {
                ShowRoomWaitingPanelCTF();
            }
        }
        // The same ordering from MultiplayerData is used whatever the game type, and slot i gets
        // the i-th player in that order.
        IOrderedEnumerable<PhotonPlayerWrapper> players = MultiplayerData.Instance.CaptureTheFlagOrderedPlayers();
        // Slot indices past 7 match no case in SetPlayer or ClearPlayer and are ignored.
        for (int i = 0; i < MultiplayerData.Instance.maxRoundPlayers; i++) {
            if (i < players.Count()) {
                PhotonPlayerWrapper player = players.ElementAt(i);
                SetPlayer(player, i);
            } else {
                ClearPlayer(i);
            }
        }
    }

    /// <summary>
    /// Each label reads as the count, a space, then the translated suffix for class or world.
    /// </summary>
    public void RefreshPlayerCounts() {
        schoolPlayerCountLabel.text = MultiplayerData.Instance.classPlayersOnline.ToString() + " " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("playerOnlineClass");
        worldPlayerCountLabel.text = MultiplayerData.Instance.playersOnline.ToString() + " " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("playerOnlineWorld");
        // The class button ends up enabled in every branch; only the public button varies. It is
        // off during school hours when 5 or more class players are online. For example, 7 class
        // players in school hours disable it, 4 leave it enabled, and outside school hours it is
        // enabled whatever the count.
        if (Data.Instance.currentStatistics.in_school_hours && MultiplayerData.Instance.classPlayersOnline < 5) {
            choosePublicButton.interactable = true;
            chooseClassButton.interactable = true;
        } else if (Data.Instance.currentStatistics.in_school_hours && MultiplayerData.Instance.classPlayersOnline >= 5) {
            choosePublicButton.interactable = false;
            chooseClassButton.interactable = true;
        } else {
            choosePublicButton.interactable = true;
            chooseClassButton.interactable = true;
        }
    }

    /// <summary>
    /// Keeps the team colour's RGB but fixes the gradient's alpha at 0.4, so even a fully
    /// transparent colour still gives a tinted gradient.
    /// </summary>
    public void SetTeamA(Color color, string text) {
        nameTeamA.text = text;
        nameGradientA.color = new Color(color.r, color.g, color.b, 0.4f);
    }

    public void SetTeamB(Color color, string text) {
        nameTeamB.text = text;
        nameGradientB.color = new Color(color.r, color.g, color.b, 0.4f);
    }

    /// <summary>
    /// Fills slot 0 from the stored local hash as the local player, not ready, and blanks the other
    /// slots so no earlier entries remain.
    /// </summary>
    public void DisplayInitialPlayer() {
        SetPlayer(initialPlayerHash, 0, false, true);

        lobbyPlayerContainer2.Clear();
        lobbyPlayerContainer3.Clear();
        lobbyPlayerContainer4.Clear();

        // Slots 5 to 8 are cleared only for Capture the Flag, the only game type that fetched
        // them.
        if (Data.Instance.currentGameType == GameType.CaptureTheFlag) {
            lobbyPlayerContainer5.Clear();
            lobbyPlayerContainer6.Clear();
            lobbyPlayerContainer7.Clear();
            lobbyPlayerContainer8.Clear();
        }

    }

    /// <summary>
    /// Reads the same fields as SetPlayer but writes them into the CTF waiting container, with
    /// ready false and local true. It needs initialPlayerHash and a Capture the Flag game type.
    /// </summary>
    public void DisplayInitialPlayerCTF() {
        string name = (string)initialPlayerHash["name"];
        string grade = (string)initialPlayerHash["grade"];
        string school = (string)initialPlayerHash["location"];
        string color = (string)initialPlayerHash["color"];
        // Convert.ToBoolean on a string accepts "true" or "false" in any case and returns false
        // for null; any other text throws a FormatException.
        bool isGirl = Convert.ToBoolean((string)initialPlayerHash["is_girl"]) == true;

        string primaryColorId = (string)initialPlayerHash["PrimaryColorId"];
        Debug.Log("PhotonLobbyHUDController.SetPlayer color =" + primaryColorId);
        string iconId = (string)initialPlayerHash["IconId"];
        string patternId = (string)initialPlayerHash["PatternId"];
        string visorId = (string)initialPlayerHash["VisorId"];
        string studentId = (string)initialPlayerHash["student_id"];

        waitingLobbyPlayerContainer.Set(name, grade, school, color, isGirl, false, true);
        waitingLobbyPlayerContainer.SetupPlayerAvatar(studentId, primaryColorId, iconId, patternId, visorId, false, isGirl);
    }

    /// <summary>
    /// The three SetPlayer overloads narrow down in turn. The first goes from list and index to a
    /// wrapper, the second from the wrapper to its Photon custom properties plus ready and local
    /// flags, and the third writes the hash into the slot.
    /// </summary>
    private void SetPlayer(List<PhotonPlayerWrapper> players, int i) {
        PhotonPlayerWrapper player = players[i];
        SetPlayer(player, i);
    }

    private void SetPlayer(PhotonPlayerWrapper player, int i) {
        Hashtable hash = player.photonPlayer.CustomProperties;
        // A player counts as local when its Photon player equals PhotonNetwork.player. That flag
        // decides whether the slot can show the ready button.
        SetPlayer(hash, i, player.isReadyInLobby, player.photonPlayer.Equals(PhotonNetwork.player));
    }

    private void SetPlayer(Hashtable hash, int i, bool isReady, bool isLocal) {
        // Each value is cast straight to string, so a property stored as another type throws
        // InvalidCastException.
        string name = (string)hash["name"];
        string grade = (string)hash["grade"];
        string school = (string)hash["location"];
        string color = (string)hash["color"];
        bool isGirl = Convert.ToBoolean((string)hash["is_girl"]) == true;

        string primaryColorId = (string)hash["PrimaryColorId"];
        Debug.Log("PhotonLobbyHUDController.SetPlayer color =" + primaryColorId);
        string iconId = (string)hash["IconId"];
        string patternId = (string)hash["PatternId"];
        string visorId = (string)hash["VisorId"];
        string studentId = (string)hash["student_id"];

        // Index i picks the slot container: 0 to 7 map to containers 1 to 8, and any other value
        // does nothing.
        switch (i) {
            case 0:
                lobbyPlayerContainer1.Set(name, grade, school, color, isGirl, isReady, isLocal);
                lobbyPlayerContainer1.SetupPlayerAvatar(studentId, primaryColorId, iconId, patternId, visorId, isLocal, isGirl);
                break;
            case 1:
                lobbyPlayerContainer2.Set(name, grade, school, color, isGirl, isReady, isLocal);
                lobbyPlayerContainer2.SetupPlayerAvatar(studentId, primaryColorId, iconId, patternId, visorId, isLocal, isGirl);
                break;
            case 2:
                lobbyPlayerContainer3.Set(name, grade, school, color, isGirl, isReady, isLocal);
                lobbyPlayerContainer3.SetupPlayerAvatar(studentId, primaryColorId, iconId, patternId, visorId, isLocal, isGirl);
                break;
            case 3:
                lobbyPlayerContainer4.Set(name, grade, school, color, isGirl, isReady, isLocal);
                lobbyPlayerContainer4.SetupPlayerAvatar(studentId, primaryColorId, iconId, patternId, visorId, isLocal, isGirl);
                break;
            case 4:
                lobbyPlayerContainer5.Set(name, grade, school, color, isGirl, isReady, isLocal);
                lobbyPlayerContainer5.SetupPlayerAvatar(studentId, primaryColorId, iconId, patternId, visorId, isLocal, isGirl);
                break;
            case 5:
                lobbyPlayerContainer6.Set(name, grade, school, color, isGirl, isReady, isLocal);
                lobbyPlayerContainer6.SetupPlayerAvatar(studentId, primaryColorId, iconId, patternId, visorId, isLocal, isGirl);
                break;
            case 6:
                lobbyPlayerContainer7.Set(name, grade, school, color, isGirl, isReady, isLocal);
                lobbyPlayerContainer7.SetupPlayerAvatar(studentId, primaryColorId, iconId, patternId, visorId, isLocal, isGirl);
                break;
            case 7:
                lobbyPlayerContainer8.Set(name, grade, school, color, isGirl, isReady, isLocal);
                lobbyPlayerContainer8.SetupPlayerAvatar(studentId, primaryColorId, iconId, patternId, visorId, isLocal, isGirl);
                break;
        }
    }

    /// <summary>
    /// Uses the same index mapping as SetPlayer.
    /// </summary>
    private void ClearPlayer(int i) {
        switch (i) {
            case 0:
                lobbyPlayerContainer1.Clear();
                break;
            case 1:
                lobbyPlayerContainer2.Clear();
                break;
            case 2:
                lobbyPlayerContainer3.Clear();
                break;
            case 3:
                lobbyPlayerContainer4.Clear();
                break;
            case 4:
                lobbyPlayerContainer5.Clear();
                break;
            case 5:
                lobbyPlayerContainer6.Clear();
                break;
            case 6:
                lobbyPlayerContainer7.Clear();
                break;
            case 7:
                lobbyPlayerContainer8.Clear();
                break;
        }
    }

    public void SetSubtitle(int numberOfPlayers, int numberOfPlayersReady) {
        // With one player, Jetpack Party waits for 1 more and Capture the Flag for 3 more, without
        // looking at ready counts.
        if (numberOfPlayers == 1) {
            if (Data.Instance.currentGameType == GameType.JetpackParty) {
                SetSubtitle("Waiting on 1 more player to join...");
            } else if (Data.Instance.currentGameType == GameType.CaptureTheFlag) {
                SetSubtitle("Waiting on 3 more player to join...");
            }
        } else if (numberOfPlayers > 1 && numberOfPlayers < 4) {
            if (Data.Instance.currentGameType == GameType.JetpackParty) {
                // For example, 3 players with 1 ready gives 2 and the text "Waiting on 2 more
                // players to be ready". When all are ready the result is 0 or less and the text is
                // "Starting...".
                var waitingForNumberPlayers = numberOfPlayers - numberOfPlayersReady;
                SetSubtitle(waitingForNumberPlayers <= 0 ? "Starting..." : "Waiting on " + waitingForNumberPlayers + " more player" + (waitingForNumberPlayers != 1 ? "s" : string.Empty) + " to be ready");
            } else if (Data.Instance.currentGameType == GameType.CaptureTheFlag) {
                // Counts up toward 4 players. For example, 2 joined gives "Waiting on 2 more
                // player to join...".
                int waterPlayer = 4 - numberOfPlayers;
                SetSubtitle("Waiting on " + waterPlayer + " more player to join...");
            }
        } else {
            // This branch also catches 0 players, because only 1 player and 2 to 3 players are
            // handled above.
            if (Data.Instance.currentGameType == GameType.JetpackParty) {
                SetSubtitle("Starting...");
            } else if (Data.Instance.currentGameType == GameType.CaptureTheFlag) {
                // With an even player count, the subtitle changes only when exactly 4, 6 or 8
                // players are ready; any other ready count leaves the previous text in place.
                if (numberOfPlayers % 2 == 0) {
                    if (numberOfPlayersReady == 4) {
                        var waitingForNumberPlayers = numberOfPlayers - numberOfPlayersReady;
                        SetSubtitle(waitingForNumberPlayers <= 0 ? "Starting..." : "Waiting on " + waitingForNumberPlayers + " more player" + (waitingForNumberPlayers != 1 ? "s" : string.Empty) + " to be ready");
                    }
                    if (numberOfPlayersReady == 6) {
                        // For example, 6 players all ready gives 6 - 6 - 1 = -1 and "Starting...".
                        // Eight players with 6 ready gives 1 and "Waiting on 1 more player to be
                        // ready".
                        var waitingForNumberPlayers = numberOfPlayers - numberOfPlayersReady - 1;
                        SetSubtitle(waitingForNumberPlayers <= 0 ? "Starting..." : "Waiting on " + waitingForNumberPlayers + " more player" + (waitingForNumberPlayers != 1 ? "s" : string.Empty) + " to be ready");
                    }
                    if (numberOfPlayersReady == 8) {
                        // Eight ready out of 8 gives -2, so "Starting...". Ten players with 8
                        // ready gives 0 and also starts.
                        var waitingForNumberPlayers = numberOfPlayers - numberOfPlayersReady - 2;
                        SetSubtitle(waitingForNumberPlayers <= 0 ? "Starting..." : "Waiting on " + waitingForNumberPlayers + " more player" + (waitingForNumberPlayers != 1 ? "s" : string.Empty) + " to be ready");
                    }
                } else {
                    // An odd count of 5 or more, such as 5 or 7, asks for one more player to join.
                    SetSubtitle("Waiting for 1 more player to join ...");
                }
            }
        }
    }

    /// <summary>
    /// Writes the single subtitle label that both game types use.
    /// </summary>
    public void SetSubtitle(string text) {
        jetpackPartySubTitleLabel.text = text;
    }

    public void DisableReadyButtons() {
        lobbyPlayerContainer1.DisableReadyButton();
        lobbyPlayerContainer2.DisableReadyButton();
        lobbyPlayerContainer3.DisableReadyButton();
        lobbyPlayerContainer4.DisableReadyButton();
        // Slots 5 to 8 are touched only for Capture the Flag, matching what
        // SetLobbyPlayerContainers fetched; EnableReadyButtons below follows the same rule.
        if (Data.Instance.currentGameType == GameType.CaptureTheFlag) {
            lobbyPlayerContainer5.DisableReadyButton();
            lobbyPlayerContainer6.DisableReadyButton();
            lobbyPlayerContainer7.DisableReadyButton();
            lobbyPlayerContainer8.DisableReadyButton();
        }
    }

    public void EnableReadyButtons() {
        lobbyPlayerContainer1.EnableReadyButton();
        lobbyPlayerContainer2.EnableReadyButton();
        lobbyPlayerContainer3.EnableReadyButton();
        lobbyPlayerContainer4.EnableReadyButton();
        if (Data.Instance.currentGameType == GameType.CaptureTheFlag) {
            lobbyPlayerContainer5.EnableReadyButton();
            lobbyPlayerContainer6.EnableReadyButton();
            lobbyPlayerContainer7.EnableReadyButton();
            lobbyPlayerContainer8.EnableReadyButton();
        }
    }
}
