/*
 * Drives the dashboard's mission picker: one row of buttons chooses a math procedure and another
 * chooses a game type. Each choice is mirrored onto highlight markers, a localized title and
 * description, a demo image and the profile panel on the same object. Awake caches every widget
 * plus the shared statistics; Start locks the procedures the student has not reached, selects the
 * current one and then wires the buttons. The chosen game type lives in
 * Data.Instance.currentGameType, which GameTypeChanged writes and SetGameType reads back. The
 * selected procedure is kept locally and compared against statistics to choose between arcade and
 * level play, which other code reads through the two public getters.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SyneZa;
using UnityEngine.UI.ProceduralImage;
using UnityEngine.Events;

public class DashboardMissionController : MonoBehaviour {
    /// <summary>
    /// Demo images assigned in the Inspector; SetGameType shows the one that matches the chosen
    /// game type.
    /// </summary>
    public Sprite missionPlatformDemoSprite;
    public Sprite missionRacerDemoSprite;
    public Sprite missionDefenderDemoSprite;
    public Sprite missionJetpackPartyDemoSprite;
    public Sprite missionCaptureTheFlagDemoSprite;
    private enum SelectionMode { Character, Robot };

    private Button missionAdditionButton;
    private Button missionSubtractionButton;
    private Button missionMultiplicationButton;
    private Button missionDivisionButton;
    private UIMeshLine missionAdditionMeshLine;
    private UIMeshLine missionSubtractionMeshLine;
    private UIMeshLine missionMultiplicationMeshLIne;
    private UIMeshLine missionDivisionMeshLIne;
    private UIMeshLine missionRacerMeshLine;
    private UIMeshLine missionPlatformMeshLine;
    private UIMeshLine missionDefenderMeshLine;
    private UIMeshLine missionJetpackPartyMeshLine;
    /// <summary>
    /// Unlike the other markers this one is a ProceduralImage, but SetGameType toggles it the same
    /// way, through its enabled flag.
    /// </summary>
    private ProceduralImage missionCaptureTheFlagMeshLine;
    private Button missionRacerButton;
    private Button missionPlatformButton;
    private Button missionDefenderButton;
    private Button missionJetpackPartyButton;
    private Button missionCaptureTheFlagButton;
    private TextMeshProUGUI missionTitle;
    private TextMeshProUGUI missionDescription;
    private Image missionDemoImage;
    /// <summary>
    /// Shared progress record; it may be null or not yet loaded when Start runs, and UpdateStats
    /// replaces it later.
    /// </summary>
    private Statistics statistics;
    private Student student;
    private DashboardProfilePanelController profilePanelController;
    /// <summary>
    /// Holds the enum's default value until Start or a button press sets it; read by
    /// UpdateProfilePanelSelectedProcedure and GetSelectedProcedure.
    /// </summary>
    private MathProcedure selectedProcedure;
    private GameType gameType;
    private SelectionMode selectionMode;
    /// <summary>
    /// Recomputed on every procedure refresh and left untouched while statistics is null, so it
    /// keeps its last value, false at first.
    /// </summary>
    private bool shouldPlayArcadeMode;

    private void Awake() {
        // Every widget is looked up by its scene object name through ReferenceManager, so renaming
        // an object in the scene needs the matching string changed here.
        missionAdditionButton = ReferenceManager.Instance.Find ("MissionAdditionButton").GetComponent<Button>();
        missionSubtractionButton = ReferenceManager.Instance.Find("MissionSubtractionButton").GetComponent<Button>();
        missionMultiplicationButton = ReferenceManager.Instance.Find("MissionMultiplicationButton").GetComponent<Button>();
        missionDivisionButton = ReferenceManager.Instance.Find("MissionDivisionButton").GetComponent<Button>();
        missionAdditionMeshLine = ReferenceManager.Instance.Find ("MissionAdditionMeshLIne").GetComponent<UIMeshLine>();
        missionSubtractionMeshLine = ReferenceManager.Instance.Find("MissionSubtractionMeshLIne").GetComponent<UIMeshLine>();
        missionMultiplicationMeshLIne = ReferenceManager.Instance.Find("MissionMultiplicationMeshLIne").GetComponent<UIMeshLine>();
        missionDivisionMeshLIne = ReferenceManager.Instance.Find("MissionDivisionMeshLIne").GetComponent<UIMeshLine>();
        missionRacerMeshLine = ReferenceManager.Instance.Find("MissionRacerMeshLine").GetComponent<UIMeshLine>();
        missionPlatformMeshLine = ReferenceManager.Instance.Find("MissionPlatformMeshLine").GetComponent<UIMeshLine>();
        missionDefenderMeshLine = ReferenceManager.Instance.Find("MissionDefenderMeshLine").GetComponent<UIMeshLine>();
        missionJetpackPartyMeshLine = ReferenceManager.Instance.Find("MissionJetpackPartyMeshLine").GetComponent<UIMeshLine>();
        missionCaptureTheFlagMeshLine = ReferenceManager.Instance.Find("MissionCaptureTheFlagMeshLine").GetComponent<ProceduralImage>();
        missionRacerButton = ReferenceManager.Instance.Find("MissionRacerButton").GetComponent<Button>();
        missionPlatformButton = ReferenceManager.Instance.Find("MissionPlatformButton").GetComponent<Button>();
        missionDefenderButton = ReferenceManager.Instance.Find("MissionDefenderButton").GetComponent<Button>();
        missionJetpackPartyButton = ReferenceManager.Instance.Find("MissionJetpackPartyButton").GetComponent<Button>();
        missionCaptureTheFlagButton = ReferenceManager.Instance.Find("MissionCaptureTheFlagButton").GetComponent<Button>();
        missionTitle = ReferenceManager.Instance.Find("MissionTitle").GetComponent<TextMeshProUGUI>();
        missionDescription = ReferenceManager.Instance.Find("MissionDescription").GetComponent<TextMeshProUGUI>();
        missionDemoImage = ReferenceManager.Instance.Find("MissionDemoImage").GetComponent<Image>();
        // Cached once here; only UpdateStats refreshes statistics afterwards, so a later change to
        // Data.Instance.currentStatistics is not seen until it is called.
        statistics = Data.Instance.currentStatistics;
        student = Data.Instance.currentStudent;
        profilePanelController = gameObject.GetComponent<DashboardProfilePanelController> ();
    }

    private void Start() {
        // Locking and auto-selecting a procedure need loaded statistics; without them the
        // procedure buttons stay as the scene left them, and UpdateStats can do this step later.
        if (statistics != null && statistics.IsLoaded()) {
            SetCurrentProcedurePanel();
            UpdateProfilePanelSelectedProcedure();
        }
        SetListers();
        // SetGameType also calls UpdateProfilePanelSelectedProcedure, which skips the profile
        // panel update while statistics are still null.
        SetGameType();
    }

    /// <summary>
    /// Procedure buttons only change the local selection, while game type buttons go through
    /// GameTypeChanged so the shared game type and the multiplayer settings change too.
    /// </summary>
    private void SetListers(){
        missionAdditionButton.GetComponent<Button> ().onClick.AddListener(() => {
            SetSelectedProcedure(MathProcedure.Addition);
        });
        missionSubtractionButton.GetComponent<Button> ().onClick.AddListener(() => {
            SetSelectedProcedure(MathProcedure.Subtraction);
        });
        missionMultiplicationButton.GetComponent<Button> ().onClick.AddListener(() => {
            SetSelectedProcedure(MathProcedure.Multiplication);
        });
        missionDivisionButton.GetComponent<Button> ().onClick.AddListener(() => {
            SetSelectedProcedure(MathProcedure.Division);
        });
        missionRacerButton.GetComponent<Button>().onClick.AddListener(() => {
            GameTypeChanged(GameType.Racing);
        });
        missionDefenderButton.GetComponent<Button> ().onClick.AddListener(() => {
            GameTypeChanged(GameType.Defender);
        });
        missionPlatformButton.GetComponent<Button>().onClick.AddListener(() => {
            GameTypeChanged(GameType.Platform);
        });
        missionJetpackPartyButton.GetComponent<Button> ().onClick.AddListener(() => {
            GameTypeChanged(GameType.JetpackParty);
        });
        missionCaptureTheFlagButton.GetComponent<Button> ().onClick.AddListener(() => {
            GameTypeChanged(GameType.CaptureTheFlag);
        });
    }

    /// <summary>
    /// Unlike Start, this checks neither null nor IsLoaded: Data.Instance.currentStatistics must
    /// already be set, because SetCurrentProcedurePanel dereferences it.
    /// </summary>
    public void UpdateStats() {
        statistics = Data.Instance.currentStatistics;
        SetCurrentProcedurePanel();
        UpdateProfilePanelSelectedProcedure();
        SetGameType();
    }

    private void GameTypeChanged(GameType gameType) {
        // Written to shared data first because SetGameType reads the type back from there rather
        // than from this argument.
        Data.Instance.currentGameType = gameType;
        SetGameType();
        // Only the two multiplayer modes touch MultiplayerData and the lobby version; choosing any
        // other mode leaves whatever the last multiplayer choice set.
        if (gameType == GameType.JetpackParty) {
            MultiplayerData.Instance.maxRoundPlayers = 4;
            MultiplayerData.Instance.multiplayerGameType = gameType;
            // Appending a mode suffix to the base version number gives each multiplayer mode its
            // own lobby version string: the base plus ".jpp" here and plus ".ctf" below.
            URLs.photonLobbyVersion = URLs.photonLobbyVersionNumber + ".jpp"; 

        }
        else if(gameType == GameType.CaptureTheFlag){
			MultiplayerData.Instance.maxRoundPlayers = 8;
			MultiplayerData.Instance.multiplayerGameType = gameType;
            URLs.photonLobbyVersion = URLs.photonLobbyVersionNumber + ".ctf"; 
        }
    }

    /// <summary>
    /// Exactly one game type marker is enabled for each of the five handled types. An unhandled
    /// value leaves the markers, texts and image unchanged but still refreshes the profile panel.
    /// </summary>
    private void SetGameType() {
        gameType = Data.Instance.currentGameType;
        switch (gameType) {
        case GameType.Racing:
            missionRacerMeshLine.enabled = true;
            missionDefenderMeshLine.enabled = false;
            missionPlatformMeshLine.enabled = false;
            missionJetpackPartyMeshLine.enabled = false;
            missionCaptureTheFlagMeshLine.enabled = false;
            missionTitle.text = LocalizationManager.Instance.GetCurrentTranslation("SpaceRacerTitle");
            missionDescription.text = LocalizationManager.Instance.GetCurrentTranslation("SpaceRacerTitleDesc");
            missionDemoImage.sprite = missionRacerDemoSprite;
            break;
        case GameType.Defender:
            missionRacerMeshLine.enabled = false;
            missionDefenderMeshLine.enabled = true;
            missionPlatformMeshLine.enabled = false;
            missionJetpackPartyMeshLine.enabled = false;
            missionCaptureTheFlagMeshLine.enabled = false;
            missionTitle.text = LocalizationManager.Instance.GetCurrentTranslation("EarthDefenderTitle");
            missionDescription.text = LocalizationManager.Instance.GetCurrentTranslation("EarthDefenderDesc");
            missionDemoImage.sprite = missionDefenderDemoSprite;
            break;
        case GameType.Platform:
            missionRacerMeshLine.enabled = false;
            missionDefenderMeshLine.enabled = false;
            missionPlatformMeshLine.enabled = true;
            missionJetpackPartyMeshLine.enabled = false;
            missionCaptureTheFlagMeshLine.enabled = false;
            missionTitle.text = LocalizationManager.Instance.GetCurrentTranslation("MoonWalkerTitle");
            missionDescription.text = LocalizationManager.Instance.GetCurrentTranslation("MoonWalkerDesc");
            missionDemoImage.sprite = missionPlatformDemoSprite;
            break;
        case GameType.JetpackParty:
            missionRacerMeshLine.enabled = false;
            missionDefenderMeshLine.enabled = false;
            missionPlatformMeshLine.enabled = false;
            missionJetpackPartyMeshLine.enabled = true;
            missionCaptureTheFlagMeshLine.enabled = false;
            missionTitle.text = LocalizationManager.Instance.GetCurrentTranslation("JetpackpartyTitle");
            missionDescription.text = LocalizationManager.Instance.GetCurrentTranslation("JetpackpartyDesc");
            missionDemoImage.sprite = missionJetpackPartyDemoSprite;
            break;
        case GameType.CaptureTheFlag: 
            missionRacerMeshLine.enabled = false;
            missionDefenderMeshLine.enabled = false;
            missionPlatformMeshLine.enabled = false;
            missionJetpackPartyMeshLine.enabled = false;
            missionCaptureTheFlagMeshLine.enabled = true;
            missionTitle.text = LocalizationManager.Instance.GetCurrentTranslation("CaptureTheFlagTitle");
            missionDescription.text = LocalizationManager.Instance.GetCurrentTranslation("CaptureTheFlagDesc");
            missionDemoImage.sprite = missionCaptureTheFlagDemoSprite;
            break;
        }

        // Runs after the switch so the profile panel sees the new game type; the procedure refresh
        // then redoes the procedure markers and the arcade decision.
        profilePanelController.UpdateGameType ();
        UpdateProfilePanelSelectedProcedure ();
    }

    private void SetCurrentProcedurePanel() {
        // Procedures after the current one are locked by clearing their image, greying their label
        // and disabling the button. For example, current Subtraction locks Multiplication and
        // Division and leaves Addition and Subtraction selectable, while Division and Done lock
        // nothing. Addition is never locked, and this method only locks and never unlocks.
        switch (statistics.GetCurrentProcedure()) {
        case MathProcedure.Addition:
            missionDivisionButton.GetComponentInChildren<ProceduralImage>().color = Color.clear;
            missionDivisionButton.GetComponentInChildren<TextMeshProUGUI>().color = BMColor.GreyAlpha();
            missionDivisionButton.interactable = false;
            missionMultiplicationButton.GetComponentInChildren<ProceduralImage>().color = Color.clear;
            missionMultiplicationButton.GetComponentInChildren<TextMeshProUGUI>().color = BMColor.GreyAlpha();
            missionMultiplicationButton.interactable = false;
            missionSubtractionButton.GetComponentInChildren<ProceduralImage>().color = Color.clear;
            missionSubtractionButton.GetComponentInChildren<TextMeshProUGUI>().color = BMColor.GreyAlpha();
            missionSubtractionButton.interactable = false;
            break;
        case MathProcedure.Subtraction:
            missionDivisionButton.GetComponentInChildren<ProceduralImage>().color = Color.clear;
            missionDivisionButton.GetComponentInChildren<TextMeshProUGUI>().color = BMColor.GreyAlpha();
            missionDivisionButton.interactable = false;
            missionMultiplicationButton.GetComponentInChildren<ProceduralImage>().color = Color.clear;
            missionMultiplicationButton.GetComponentInChildren<TextMeshProUGUI>().color = BMColor.GreyAlpha();
            missionMultiplicationButton.interactable = false;
            break;
        case MathProcedure.Multiplication:
            missionDivisionButton.GetComponentInChildren<ProceduralImage>().color = Color.clear;
            missionDivisionButton.GetComponentInChildren<TextMeshProUGUI>().color = BMColor.GreyAlpha();
            missionDivisionButton.interactable = false;
            break;
        case MathProcedure.Division: /* No op */ break;
        case MathProcedure.Done: /* No op */ break;
        }

        // Preselects the student's current procedure, which also updates the procedure markers and
        // the profile panel.
        SetSelectedProcedure(statistics.GetCurrentProcedure());
    }

    private void SetSelectedProcedure(MathProcedure newProcedure) {
		selectedProcedure = newProcedure;
        UpdateProfilePanelSelectedProcedure();
    }

    private void UpdateProfilePanelSelectedProcedure() {
		// Exactly one of the four markers lights for a selected procedure, and Done lights none.
		// These lines run even when statistics is null, so the markers still follow the selection.
		missionAdditionMeshLine.enabled = selectedProcedure == MathProcedure.Addition;
		missionSubtractionMeshLine.enabled = selectedProcedure == MathProcedure.Subtraction;
		missionMultiplicationMeshLIne.enabled = selectedProcedure == MathProcedure.Multiplication;
		missionDivisionMeshLIne.enabled = selectedProcedure == MathProcedure.Division;
        if (statistics == null) {
            return;
        }
        // Compares the enums' underlying values, so a procedure declared before the current one
        // counts as already passed. For example, with current Multiplication, selecting Addition
        // gives arcade mode and the label "ARCADE". Selecting Multiplication itself shows the
        // current level number instead.
        if (selectedProcedure < statistics.GetCurrentProcedure()) {
            shouldPlayArcadeMode = true;
			profilePanelController.UpdateProcedureAndLevel(selectedProcedure, "ARCADE");
		} else {
			shouldPlayArcadeMode = false;
			profilePanelController.UpdateProcedureAndLevel(selectedProcedure, statistics.current_level.ToString());
		}
    }

    /// <summary>
    /// Returns the result of the last refresh, so it is only meaningful after statistics was
    /// available to UpdateProfilePanelSelectedProcedure.
    /// </summary>
    public bool ShouldPlayArcadeMode() {
        return shouldPlayArcadeMode;
    }

	public MathProcedure GetSelectedProcedure() {
		return selectedProcedure;
	}
}
