using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Post-round screen for a multiplayer round: shows team results and mastery progress, then submits
/// results in a fixed chain before leaving the scene.
/// </summary>
public class CaptureTheFlagPostMultiGameMenuController : MonoBehaviour, IRequestDelegate {

  private GameObject postMultiMenu;
  private TextMeshProUGUI postMultiCreditsEarnedLabel;
  private TextMeshProUGUI postMultiLearningCardsLabel;
  private TextMeshProUGUI postMultiNewlyMasteredLabel;
  private TextMeshProUGUI postMultiMasteredFractionLabel;
  private TextMeshProUGUI postMultiSemiMasteredFractionLabel;
  private TextMeshProUGUI postMultiNewlySemiMasteredLabel;
  private TextMeshProUGUI postMultiLevelLabel;
  private TextMeshProUGUI postMultiLevelTeam1;
  private TextMeshProUGUI postMultiLevelTeam2;
  private TextMeshProUGUI postMultiLevelTeamSubText1;
  private TextMeshProUGUI postMultiLevelTeamSubText2;
  private Image backgroundTeam1;
  private Image backgroundTeam2;
  private GameObject crown;
  private Button postMultiMainMenuButton;
  private Button postMultiNextRoundButton;
  private CaptureTheFlagHUDAvatarPanel postMultiTeamPanel1Avatar1;
  private CaptureTheFlagHUDAvatarPanel postMultiTeamPanel1Avatar2;
  private CaptureTheFlagHUDAvatarPanel postMultiTeamPanel1Avatar3;
  private CaptureTheFlagHUDAvatarPanel postMultiTeamPanel1Avatar4;
  private CaptureTheFlagHUDAvatarPanel postMultiTeamPanel2Avatar1;
  private CaptureTheFlagHUDAvatarPanel postMultiTeamPanel2Avatar2;
  private CaptureTheFlagHUDAvatarPanel postMultiTeamPanel2Avatar3;
  private CaptureTheFlagHUDAvatarPanel postMultiTeamPanel2Avatar4;

  private CaptureTheFlagScoreManager scoreManager;
  /// <summary>
  /// Set only after the last request in the chain (GetStats) succeeds; both exit coroutines wait on
  /// it so no scene change happens mid-submission.
  /// </summary>
  private bool finishedWithRequests = false;

  /// <summary>
  /// Requests run in the order SubmitSprint, UpdateMultiplayerRound, GetStats; RequestSuccess
  /// advances through them.
  /// </summary>
  private enum RequestType { SubmitSprint, GetStats, UpdateMultiplayerRound };
  /// <summary>
  /// Left at its default, SubmitSprint, which matches the first request sent from
  /// ShowPostMultiMenu.
  /// </summary>
  private RequestType requestType;

  JetpackPartyNetworkManager jetpackPartyNetworkManager;
  CaptureTheFlagNetworkManager captureTheFlagNetworkManager;

  private IEventController eventController;

  void Awake(){
    postMultiMenu = ReferenceManager.Instance.Find ("PostMultMenuBlur");

    postMultiCreditsEarnedLabel = ReferenceManager.Instance.Find ("PostMultiCreditsEarnedLabel").GetComponent<TextMeshProUGUI> ();
    postMultiLevelTeam1 = ReferenceManager.Instance.Find ("TeamLabel1").GetComponent<TextMeshProUGUI> ();
    postMultiLevelTeam2 = ReferenceManager.Instance.Find ("TeamLabel2").GetComponent<TextMeshProUGUI> ();
    backgroundTeam1 = ReferenceManager.Instance.Find ("BackgroundTeam1").GetComponent<Image> ();
    backgroundTeam2 = ReferenceManager.Instance.Find ("BackgroundTeam2").GetComponent<Image> ();
    postMultiLevelTeamSubText1 = ReferenceManager.Instance.Find ("TeamSubText1").GetComponent<TextMeshProUGUI> ();
    postMultiLevelTeamSubText2 = ReferenceManager.Instance.Find ("TeamSubText2").GetComponent<TextMeshProUGUI> ();
    crown = ReferenceManager.Instance.Find ("PostMultiCrown");

    scoreManager = ReferenceManager.Instance.Find ("CTFScoreManager").GetComponent<CaptureTheFlagScoreManager> ();

    postMultiLearningCardsLabel = ReferenceManager.Instance.Find ("PostMultiLearningCardsLabel").GetComponent<TextMeshProUGUI> ();
    postMultiNewlyMasteredLabel = ReferenceManager.Instance.Find ("PostMultiNewlyMasteredLabel").GetComponent<TextMeshProUGUI> ();
    postMultiMasteredFractionLabel = ReferenceManager.Instance.Find ("PostMultiMasteredFractionLabel").GetComponent<TextMeshProUGUI> ();
    postMultiSemiMasteredFractionLabel = ReferenceManager.Instance.Find ("PostMultiSemiMasteredFractionLabel").GetComponent<TextMeshProUGUI> ();
    postMultiNewlySemiMasteredLabel = ReferenceManager.Instance.Find ("PostMultiNewlySemiMasteredLabel").GetComponent<TextMeshProUGUI> ();
    postMultiLevelLabel = ReferenceManager.Instance.Find ("PostMultiLevelLabel").GetComponent<TextMeshProUGUI> ();

    postMultiNextRoundButton = ReferenceManager.Instance.Find ("PostMultiNextRoundButton").GetComponent<Button> ();
    postMultiMainMenuButton = ReferenceManager.Instance.Find ("PostMultiMainMenuButton").GetComponent<Button> ();

    // Both lookups need an object tagged EventController; if none exists the GetComponent call
    // throws before the null checks run.
    captureTheFlagNetworkManager = GameObject.FindGameObjectWithTag ("EventController").GetComponent<CaptureTheFlagNetworkManager>();
    if(captureTheFlagNetworkManager == null){
      Debug.LogError("captureTheFlagNetworkManager is assigned null");
    }
    eventController = GameObject.FindGameObjectWithTag ("EventController").GetComponent (typeof(IEventController)) as IEventController;
    if (eventController == null) {
      Debug.LogError ("eventController is assigned null");
    }

    postMultiTeamPanel1Avatar1 = ReferenceManager.Instance.Find("PostMultiTeamPanel1Avatar1").GetComponent<CaptureTheFlagHUDAvatarPanel>();
    postMultiTeamPanel1Avatar2 = ReferenceManager.Instance.Find("PostMultiTeamPanel1Avatar2").GetComponent<CaptureTheFlagHUDAvatarPanel>();
    postMultiTeamPanel1Avatar3 = ReferenceManager.Instance.Find("PostMultiTeamPanel1Avatar3").GetComponent<CaptureTheFlagHUDAvatarPanel>();
    postMultiTeamPanel1Avatar4 = ReferenceManager.Instance.Find("PostMultiTeamPanel1Avatar4").GetComponent<CaptureTheFlagHUDAvatarPanel>();
    postMultiTeamPanel2Avatar1 = ReferenceManager.Instance.Find("PostMultiTeamPanel2Avatar1").GetComponent<CaptureTheFlagHUDAvatarPanel>();
    postMultiTeamPanel2Avatar2 = ReferenceManager.Instance.Find("PostMultiTeamPanel2Avatar2").GetComponent<CaptureTheFlagHUDAvatarPanel>();
    postMultiTeamPanel2Avatar3 = ReferenceManager.Instance.Find("PostMultiTeamPanel2Avatar3").GetComponent<CaptureTheFlagHUDAvatarPanel>();
    postMultiTeamPanel2Avatar4 = ReferenceManager.Instance.Find("PostMultiTeamPanel2Avatar4").GetComponent<CaptureTheFlagHUDAvatarPanel>();
  }

  /// <summary>
  /// The menu starts hidden and only opens through ShowPostMultiMenu.
  /// </summary>
  void Start(){
    postMultiMenu.SetActive (false);

    postMultiNextRoundButton.onClick.AddListener (() => { NextTouched (); });
    postMultiMainMenuButton.onClick.AddListener (() => { MainMenuTouched (); });
  }

  /// <summary>
  /// Fills the board and labels, then starts the request chain; the chain starts only when there is
  /// a current sprint.
  /// </summary>
  public void ShowPostMultiMenu(){
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi Shown");
    Singleton<PersistentUIController>.Instance.ClosePauseMenu (true);
    postMultiMenu.SetActive (true);
    RefreshCTFScoreBoard ();
    Singleton<CTFMultiplayerData>.Instance.CreateCtfMultiplayerRoundTeams ();

    if (Singleton<Data>.Instance.currentSprint != null) {
      postMultiCreditsEarnedLabel.text = "<sprite=0> " + Singleton<Data>.Instance.currentSprint.points.ToString();
      postMultiLevelLabel.text = Singleton<Data>.Instance.currentSprint.StrigifiedProcedure (StringCase.Upper) + "\n" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("Level") + Singleton<Data>.Instance.currentSprint.level;

      int masteredTotal = Singleton<Data>.Instance.currentSprint.MasteredTotal ();
      int semiMasteredTotal = Singleton<Data>.Instance.currentSprint.SemiMasteredTotal ();
      int masteredSinceLoad = Singleton<Data>.Instance.currentSprint.MasteredSinceLoad ();
      int semiMasteredSinceLoad = Singleton<Data>.Instance.currentSprint.SemiMasteredSinceLoad ();

      // Shown as mastered out of the total problem count, for example 7/20.
      postMultiMasteredFractionLabel.text = masteredTotal.ToString () + "/" + Singleton<Data>.Instance.currentStatistics.total_problems_count;
      // Semi-mastered total includes mastered cards, so mastered is subtracted: with 10 semi and 7
      // mastered this shows 3/20.
      postMultiSemiMasteredFractionLabel.text = (semiMasteredTotal - masteredTotal).ToString () + "/" + Singleton<Data>.Instance.currentStatistics.total_problems_count;

      postMultiNewlyMasteredLabel.text = masteredSinceLoad.ToString ();
      postMultiNewlySemiMasteredLabel.text = semiMasteredSinceLoad.ToString ();

      // Learning cards awarded: +2 when something was mastered and at least two cards remain
      // unmastered, +1 when exactly one remains, otherwise +0. With 20 problems: 17 mastered gives
      // +2, 19 gives +1, 20 gives +0.
      if (Singleton<Data>.Instance.currentSprint.MasteredSinceLoad () > 0 && Singleton<Data>.Instance.currentSprint.MasteredTotal () < Singleton<Data>.Instance.currentStatistics.total_problems_count - 1) {
        postMultiLearningCardsLabel.text = "+2";
      } else if (Singleton<Data>.Instance.currentSprint.MasteredSinceLoad () > 0 && Singleton<Data>.Instance.currentSprint.MasteredTotal () < Singleton<Data>.Instance.currentStatistics.total_problems_count) {
        postMultiLearningCardsLabel.text = "+1";
      } else {
        postMultiLearningCardsLabel.text = "+0";
      }

      // The handler keeps one delegate, so it is set again before each request so the reply comes
      // back here.
      Singleton<RequestHandler>.Instance.del = this;
      Singleton<RequestHandler>.Instance.SubmitSprint ();
    }
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi Shown DONE");
  }

  public void HidePostMultiMenu(){
    postMultiMenu.SetActive (false);
  }

  /// <summary>
  /// The left panel always holds the winner: when team B has more points the names, colours, scores
  /// and avatar teams are swapped. On a draw A stays left and no crown is shown.
  /// </summary>
  void RefreshCTFScoreBoard(){
    int pointsScore = Singleton<CTFMultiplayerData>.Instance.GetRoomCustomInt ("game_points");
    int Team1Score = Singleton<CTFMultiplayerData>.Instance.GetRoomCustomInt ("game_points_team_A");
    int Team2Score = Singleton<CTFMultiplayerData>.Instance.GetRoomCustomInt ("game_points_team_B");
    string Team1Name = Singleton<CTFMultiplayerData>.Instance.GetRoomCustomString ("team_A_name");
    string Team2Name = Singleton<CTFMultiplayerData>.Instance.GetRoomCustomString ("team_B_name");
    Color team1Color = Singleton<CTFMultiplayerData>.Instance.GetTeamColor ("A");
    Color team2Color = Singleton<CTFMultiplayerData>.Instance.GetTeamColor ("B");

    if (Team1Score > Team2Score) {
      
      postMultiLevelTeam1.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Team").ToUpper() + " " + Team1Name;
      postMultiLevelTeam2.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Team").ToUpper() + " " + Team2Name;

      backgroundTeam1.color = team1Color;
      backgroundTeam2.color = team2Color;

      postMultiLevelTeamSubText1.text = "Score : " + Team1Score + " (" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("Won").ToUpper() + ")";
      postMultiLevelTeamSubText2.text = "Score : " + Team2Score + " (" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Lost").ToUpper() + ")";

      crown.SetActive (true);

      postMultiTeamPanel1Avatar1.playerTeam = "A";
      postMultiTeamPanel1Avatar2.playerTeam = "A";
      postMultiTeamPanel1Avatar3.playerTeam = "A";
      postMultiTeamPanel1Avatar4.playerTeam = "A";
      postMultiTeamPanel2Avatar1.playerTeam = "B";
      postMultiTeamPanel2Avatar2.playerTeam = "B";
      postMultiTeamPanel2Avatar3.playerTeam = "B";
      postMultiTeamPanel2Avatar4.playerTeam = "B";

    } else if (Team2Score > Team1Score) {
      postMultiLevelTeam1.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Team").ToUpper() + " " + Team2Name;
      postMultiLevelTeam2.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Team").ToUpper() + " " + Team1Name;

      backgroundTeam1.color = team2Color;
      backgroundTeam2.color = team1Color;

      postMultiLevelTeamSubText1.text = "Score : " + Team2Score + " (" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("Won").ToUpper() + ")";
      postMultiLevelTeamSubText2.text = "Score : " + Team1Score + " (" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Lost").ToUpper() + ")";

      crown.SetActive (true);

      postMultiTeamPanel1Avatar1.playerTeam = "B";
      postMultiTeamPanel1Avatar2.playerTeam = "B";
      postMultiTeamPanel1Avatar3.playerTeam = "B";
      postMultiTeamPanel1Avatar4.playerTeam = "B";
      postMultiTeamPanel2Avatar1.playerTeam = "A";
      postMultiTeamPanel2Avatar2.playerTeam = "A";
      postMultiTeamPanel2Avatar3.playerTeam = "A";
      postMultiTeamPanel2Avatar4.playerTeam = "A";
    } else {
      postMultiLevelTeam1.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Team").ToUpper() + " " + Team1Name;
      postMultiLevelTeam2.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Team").ToUpper() + " " + Team2Name;

      backgroundTeam1.color = team1Color;
      backgroundTeam2.color = team2Color;

      postMultiLevelTeamSubText1.text = "Score : " + Team1Score + " (" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("Draw").ToUpper() + ")";
      postMultiLevelTeamSubText2.text = "Score : " + Team2Score + " (" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Draw").ToUpper() + ")";

      crown.SetActive (false);

      postMultiTeamPanel1Avatar1.playerTeam = "A";
      postMultiTeamPanel1Avatar2.playerTeam = "A";
      postMultiTeamPanel1Avatar3.playerTeam = "A";
      postMultiTeamPanel1Avatar4.playerTeam = "A";
      postMultiTeamPanel2Avatar1.playerTeam = "B";
      postMultiTeamPanel2Avatar2.playerTeam = "B";
      postMultiTeamPanel2Avatar3.playerTeam = "B";
      postMultiTeamPanel2Avatar4.playerTeam = "B";
    }

    // Refresh after playerTeam is set so each avatar panel draws the team just assigned.
    postMultiTeamPanel1Avatar1.Refresh();
    postMultiTeamPanel1Avatar2.Refresh();
    postMultiTeamPanel1Avatar3.Refresh();
    postMultiTeamPanel1Avatar4.Refresh();
    postMultiTeamPanel2Avatar1.Refresh();
    postMultiTeamPanel2Avatar2.Refresh();
    postMultiTeamPanel2Avatar3.Refresh();
    postMultiTeamPanel2Avatar4.Refresh();
  }

  /// <summary>
  /// Each success sends the next request in the chain; GetStats is last and marks the chain
  /// finished.
  /// </summary>
  public void RequestSuccess(string responseText = ""){
    if (requestType == RequestType.SubmitSprint) {
      Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi Submitted Sprints");
      requestType = RequestType.UpdateMultiplayerRound;
      Singleton<RequestHandler>.Instance.del = this;
      Singleton<RequestHandler>.Instance.SubmitCtfMultiplayerRoundUpdateTeam1 ();
    } else if (requestType == RequestType.UpdateMultiplayerRound) {
      Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi Updated Multiplayer Round");
      requestType = RequestType.GetStats;
      Singleton<RequestHandler>.Instance.del = this;
      Singleton<RequestHandler>.Instance.GetStats ();
    } else if (requestType == RequestType.GetStats) {
      Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi Got Stats");
      finishedWithRequests = true;
    }
  }

  /// <summary>
  /// Any failed request in the chain sends the player to login with the error, so
  /// finishedWithRequests stays false.
  /// </summary>
  public void RequestError(string ErrorString, int statusCode){
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi Request Error");
    Singleton<SceneLoader>.Instance.GoToLoginWithError(ErrorString);
  }


  /// <summary>
  /// Both buttons are disabled first so a second tap can't start a second exit coroutine.
  /// </summary>
  public void NextTouched(){
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi Next Touched");
    postMultiNextRoundButton.interactable = false;
    postMultiMainMenuButton.interactable = false;
    StartCoroutine (StartNextGame ());
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi Next Touched DONE");
  }

  private IEnumerator StartNextGame(){
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post MultiStartNextGame");
    Singleton<PersistentUIController>.Instance.SetLoadingText ("Saving and Moving to Next");
    Singleton<PersistentUIController>.Instance.StartIndicator ();

    // Leaves only when the requests are done and Photon has disconnected; Disconnect is repeated
    // while still connected. If a request fails this loop never ends, but the error path has
    // already moved to another scene.
    while(!finishedWithRequests || PhotonNetwork.connected){
      if (PhotonNetwork.connected) {
        PhotonNetwork.Disconnect ();
      }
      yield return new WaitForSeconds (0.2f);
    }

    // Lets the event controller prepare for the scene change before the next sprint loads.
    eventController.PrepareToChangeScenes();
    Singleton<SceneLoader>.Instance.LoadNextGameSprint ();
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post MultiStartNextGame DONE");
  }

  public void MainMenuTouched(){
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi Main Menu Touched");

    postMultiNextRoundButton.interactable = false;
    postMultiMainMenuButton.interactable = false;
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi Main Menu interactable set false: starting coroutines");

    // The error reports only record the state here; the coroutine still starts. StartCoroutine
    // does not run on an inactive object.
    if (this.gameObject == null) {
      Singleton<JavaScriptCommunicator>.Instance.ReportError ("PostMultiGameMenuController GO Null");
    }

    if (!this.gameObject.activeInHierarchy) {
      Singleton<JavaScriptCommunicator>.Instance.ReportError ("PostMultiGameMenuController GO Not Active!");
    }
    StartCoroutine (StartMainMenuProcess ());
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi Main Menu Touched DONE");
  }

  private IEnumerator StartMainMenuProcess(){
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi StartMainMenuProcess Started");
    Singleton<PersistentUIController>.Instance.SetLoadingText ("Saving and moving to Main Menu");
    Singleton<PersistentUIController>.Instance.StartIndicator ();
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi StartMainMenuProcess Indicator Set");

    // Same wait as StartNextGame, polling every 0.5 s instead of 0.2 s.
    while(!finishedWithRequests || PhotonNetwork.connected){
      if (PhotonNetwork.connected) {
        PhotonNetwork.Disconnect ();
      }
      yield return new WaitForSeconds (0.5f);
    }
    Singleton<JavaScriptCommunicator>.Instance.CacheStep ("Post Multi StartMainMenuProcess submitted, nagivating to dash");
    eventController.PrepareToChangeScenes();
    Singleton<SceneLoader>.Instance.NavigateToDashboard (string.Empty);
  }
}
