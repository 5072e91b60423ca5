using System.Collections;
using UnityEngine;

/// <summary>
/// This is basically a different version of the old HUDEventController to suit the needs
/// of the Jetpack Party, with multiplayer logic and no permission to access a lot of the old HUDEventController functionality
/// </summary>
public class JetpackPartyEventController : MonoBehaviour, IEventController
{
    #region Classes

    /* Classes */

    #endregion

    #region Instances

    /* Classes - In Game */

    // World display
    private Canvas worldDisplay;

    // Points label spawner
    private PointsLabelSpawner pointsLabelSpawner;

    // Pause menu controller (classes)
    private PauseMenuController pauseMenuController;

    // Post game controller (classes)
    private PostGameMenuController postGameMenuController;
    private PostMultiGameMenuController postMultiGameMenuController;

    // Progress bar controller (classes)
    private ProgressBarController progressBarController;

    // Time controller (classes)
    private TimeController timeController;

    // Flash message controller (classes)
    private FlashMessageController flashMessageController;

    // State controller (classes)
    private StateController stateController;

    // Question display controller (classes)
    private QuestionDisplayController questionDisplayController;

    // Button input controller (classes)
    private ButtonInputController buttonInputController;

    // Info controller (classes)
    private InfoController infoController;

    // Math controller (classes)
    private MathController mathController;

    // Ranking panel controller (classes)
    private HUDRankingPanelController rankingPanelController;

    // Reference to other game components
    private JetpackPartyFlareSpawner jetpackPartyFlareSpawner;
    private JetpackPartyAsteroidSpawner jetpackPartyAsteroidSpawner;
    private SolarFlareController solarFlareContainer;

    // Current problem
    private Problem currentProblem;

    // Reference to network manager
    private JetpackPartyNetworkManager jetpackPartyNetworkManager;

    // Camera shake
    private CameraShakeQualityWrapper cameraShakeQualityWrapper;

    // Single instance start time
    private System.DateTime startTime;

    // Server says how many diamonds i have, this is that count
    private int myDiamonds = 0;

    /* Instances - Player */

    // Player
    public GameObject player;

    // Player Movement Scripts
    public JetpackPartyPowerupManager playerPowerups;
    public JetpackPartyPlayerMovement playerMovement;

    /* Instances - Inputs */

    // Virtual joystick
    public InputState inputState;

    #endregion

    #region variables

    /* Variables */

    // Recent math points/ attempts
    private int recentMathPoints;
    private Attempt recentAttempt;

    // Have I sent my done with game flag to the server
    private bool gameEnding = false;

    // Solar flares
    private bool endGameOnNextFlare;

    #endregion

    #region Setup Methods

    /* Setup Methods */

    // Awake
    void Awake()
    {
        // Set up all of the game instances
        GameObject firstCanvas = GameObject.FindGameObjectWithTag("HUD");

        // Set up all class instances
        pauseMenuController = firstCanvas.GetComponent<PauseMenuController>();
        postGameMenuController = firstCanvas.GetComponent<PostGameMenuController>();
        postMultiGameMenuController = firstCanvas.GetComponent<PostMultiGameMenuController>();
        progressBarController = firstCanvas.GetComponent<ProgressBarController>();
        timeController = firstCanvas.GetComponent<TimeController>();
        flashMessageController = firstCanvas.GetComponent<FlashMessageController> ();
        stateController = firstCanvas.GetComponent<StateController>();
        questionDisplayController = firstCanvas.GetComponent<QuestionDisplayController>();
        buttonInputController = firstCanvas.GetComponent<ButtonInputController>();
        infoController = firstCanvas.GetComponent<InfoController>();
        // Replaces the default countdown text with a waiting-for-players message.
        infoController.countdownDefaultText = "<size=30>" + LocalizationManager.Instance.GetCurrentTranslation("WaitingForPlayers") + "...";
        mathController = firstCanvas.GetComponent<MathController>();
        rankingPanelController = ReferenceManager.Instance.Find("RankingPanel").GetComponent<HUDRankingPanelController>();

        jetpackPartyFlareSpawner = this.GetComponent<JetpackPartyFlareSpawner>();
        jetpackPartyAsteroidSpawner = ReferenceManager.Instance.Find("JetpackPartySpawner").GetComponent<JetpackPartyAsteroidSpawner>();
        solarFlareContainer = ReferenceManager.Instance.Find("FlareSunContainer").GetComponent<SolarFlareController>();

        pointsLabelSpawner = firstCanvas.GetComponent<PointsLabelSpawner>();

        // Set the correct game mode
        mathController.gameMode = GameMode.Game;

        // Set world display
        worldDisplay = ReferenceManager.Instance.Find("WorldDisplay").GetComponent<Canvas>();

        jetpackPartyNetworkManager = this.GetComponent<JetpackPartyNetworkManager>();
        cameraShakeQualityWrapper = Camera.main.GetComponent<CameraShakeQualityWrapper>();

        JavaScriptCommunicator.Instance.CacheStep("JetpackPartyEventController Awake() Finished");
    }

    // Start
    void Start()
    {
        // Log
        JavaScriptCommunicator.Instance.CacheStep("JetpackPartyEventController Start()");

        // Count clock down
        timeController.countDirectionIsDown = true;

        // Hide game controls
        infoController.HideEnergyBar();
        infoController.HideHealthBar();
        infoController.SetReasonLabels
        (
            "" + LocalizationManager.Instance.GetCurrentTranslation("DeployYourShield"),
            "" + LocalizationManager.Instance.GetCurrentTranslation("Solarflareincoming")
        );

        // Show new or practice
        questionDisplayController.ShowGameTestDisplay();

        // Hide buttons
        buttonInputController.SetNumberButtonsVisible(false);

        // Play game song
        AudioManager.Instance.PlayGameSong(GameType.JetpackParty);

        // Set sprint game type
        Data.Instance.SetSprintGameType("Jetpack Party");
    }

    // Set seconds for round
    public void SetRoundSeconds(int seconds)
    {
        timeController.roundLengthSeconds = seconds;
    }

    // Start single instance
    public void StartGame(System.DateTime startTime)
    {
        JavaScriptCommunicator.Instance.CacheStep("JetpackPartyEventController StartGame Start");

        // hold onto network sent time
        this.startTime = startTime;

        // Start the countdown
        timeController.StartInitialCountdown("<size=\"100\"> " + LocalizationManager.Instance.GetCurrentTranslation("CollectDiamonds"));

        JavaScriptCommunicator.Instance.CacheStep("JetpackPartyEventController StartGame Done");
    }

    public void UpdateCountdownDisplay (string text)
    {
        // Display number
        infoController.SetCountdownLabel(text);
    }

    // Countdown over
    public void InitialCountdownOver()
    {
        // The round clock runs from the network-sent start time, so every player counts from the
        // same moment.
        StartRound();
    }

    // Start round (after initial countdown
    private void StartRound()
    {
        // Start regular clock
        timeController.StartClock(startTime);

        // Let state controller know round started
        stateController.RoundBegan();

        // Tell Data about the round
        Data.Instance.StartRound(startTime);

        // Tell spawner to start looking for new problems to put out there
        jetpackPartyFlareSpawner.StartProblem();
    }

    #endregion

    #region Question Methods

    /* Questions */

    // Question Started
    public void QuestionStarted()
    {
        // Don't  start  any  question  if  state  is  not  RoundInProgress
        if (jetpackPartyNetworkManager.multiplayerGameState != MultiplayerGameState.GameInProgress)
            return;

        // Movement is frozen while the question is open; MathProblemAnswered turns it back on.
        playerMovement.Disable();

        // Send input state
        buttonInputController.SetActivated(false);
        // The digits are shown at once but stay non-interactive until ShowDigits enables them 0.6
        // s later, so a stray tap cannot answer early.
        buttonInputController.SetNumberButtonsVisible(true);
        buttonInputController.SetNumberButtonsInteractable(false);
        buttonInputController.SetActivated(false);

        // Show digits after a delay
        StartCoroutine(ShowDigits());

        // Get next problem from the un asked problem set
        currentProblem = mathController.GetNextProblem();

        // Start math countdown warning sound sequence
        infoController.WarningTimeDisplay();

        // Inform state controller question started
        stateController.QuestionStarted();

        // Send next problem to question display controller
        questionDisplayController.QuestionStarted(currentProblem);

        // Start question countdown
        timeController.StartMathCountdown();

        // Hide virtual keys
        inputState.SetVirtualKeyVisibility(false);
    }

    public void NumberEntered(int number)
    {
        // if we are in a math problem and the problem has not been answered already
        if (stateController.inMathProblem && !stateController.inMathProblemAnswered)
        {
            // Play click sound
            AudioManager.Instance.PlayRandomClick();

            // Update text in question display controller
            questionDisplayController.AnswerUpdated(mathController.currentAttemptedAnswer + number.ToString());

            // Send event to math controller
            mathController.NumberEntered(number);
        }
    }

    // Question Right
    public void QuestionRight()
    {
        // Don't  evaluate  any  question  if  state  is  not  RoundInProgress
        if (jetpackPartyNetworkManager.multiplayerGameState != MultiplayerGameState.GameInProgress) 
            return;

        // No time
        timeController.isEnabled = false;

        // Update that you asked a question
        stateController.QuestionAnswered(true);

        // Have display correct feedback
        questionDisplayController.QuestionAnsweredCorrect();

        // Send the math problem answered
        StartCoroutine(MathProblemAnswered(0.3f, 0.3f));

        // Good audio feedback
        AudioManager.Instance.PlayGameStreak(System.Convert.ToInt32(System.Math.Floor((float)(stateController.streakPercent / 25))));

        // The shield is raised only on a correct answer; FlareErupting hits anyone without it.
        playerPowerups.ShowBubble();
    }

    // Question Wrong
    public void QuestionWrong()
    {
        // Don't  evaluate  any  question  if  state  is  not  RoundInProgress
        if (jetpackPartyNetworkManager.multiplayerGameState != MultiplayerGameState.GameInProgress) 
            return;

        // No time
        timeController.isEnabled = false;

        // Update that you asked a question
        stateController.QuestionAnswered(false);

        // Have display correct feedback
        questionDisplayController.QuestionAnsweredIncorrect();

        // Send the math problem answered
        StartCoroutine(MathProblemAnswered(1.0f, 3.0f));

        // Play wrong clip
        AudioManager.Instance.PlayGameLargeFailure();
    }

    // Send when round is over
    IEnumerator MathProblemAnswered(float pauseSpeed, float waitTime)
    {
        // remove virtual keys from screen, inputState
        inputState.SetVirtualKeyVisibility(true);

        playerMovement.Enable();

        // Hide numbers
        buttonInputController.SetNumberButtonsVisible(false);

        // Tell math controller that the problem was answered
        mathController.SubmitAttempt();

        // Get score
        mathController.CalculateScore(stateController.streakPercent / 25);

        // Clear the current answer
        mathController.ResetAnswer();

        // Wait
        yield return new WaitForSeconds(waitTime);

        // have time again?
        timeController.isEnabled = true;

        // End math countdown
        timeController.EndMathCountdown();

        // Safe time display
        infoController.SafeTimeDisplay();

        // Move to waiting state
        stateController.QuestionEnded();

        // Blank question display
        questionDisplayController.QuestionEnded();

        // Show feedback under player
        SpawnMathProblemPointsLabel(recentMathPoints, recentAttempt);

        // Update mastered fraction in the statscontroller, from info Controller
        infoController.UpdateMasteredFraction();
    }

    // Enable pause menu
    public void Pause()
    {
        pauseMenuController.ShowPauseMenu();
    }

    // Disable pause menu
    public void UnPause()
    {
        pauseMenuController.HidePauseMenu();
    }

    // Main Menu
    public void MainMenuPressed()
    {
        jetpackPartyNetworkManager.PlayerLeaving(LeavingReason.MainMenu);
    }

    public void LogoutPressed()
    {
        jetpackPartyNetworkManager.PlayerLeaving(LeavingReason.Logout);
    }

    // Turn off all of the game objects to make a clean close
    public void PrepareForDisconnect()
    {
        // Disable asteroid spawner
        jetpackPartyAsteroidSpawner.isActive = false;
        // The spawner is stopped and deactivated before its own Disable is called.
        jetpackPartyAsteroidSpawner.StopAllCoroutines();
        jetpackPartyAsteroidSpawner.gameObject.SetActive(false);
        jetpackPartyAsteroidSpawner.Disable();

        GameObject[] players = GameObject.FindGameObjectsWithTag ("Player");
        foreach (GameObject a_player in players) 
        {
            JetpackPartyPowerupManager jetpackPowerupManager = a_player.GetComponent<JetpackPartyPowerupManager> ();
            if (jetpackPowerupManager != null) {
                // The powerup manager is turned off before its player object is deactivated.
                jetpackPowerupManager.active = false;
            }

            a_player.SetActive (false);
        }
    }
        
    public void GameEnding()
    {
        gameEnding = true;
    }

    public bool IsGameEnding()
    {
        return gameEnding;
    }
        
    // Server says game is over
    public void GameOver()
    {
        // While a flare is running, game over is deferred until FlareOver, so the shield and flare
        // sequence can finish before the round closes.
        if (jetpackPartyFlareSpawner.flareInProgress) {
            endGameOnNextFlare = true;
        } else {
            jetpackPartyNetworkManager.GameOverAction();
        }
    }

    public void GameOverAction() {
        // Disconnect from game, so nobody else can respawn
        PrepareForDisconnect();

        JavaScriptCommunicator.Instance.CacheStep("JetpackPartyEventController.GameOverAction");

        // Stop initial countdown
        timeController.StopInitialCountdown();

        // Hide buttons and clock
        infoController.HideAll();

        // Hide number buttons, stop question countdown
        buttonInputController.SetNumberButtonsVisible(false);

        // Remove virtual keys
        inputState.SetVirtualKeyVisibility(false);

        // Show clock, text and correct/incorrect
        stateController.RoundEnd();

        // Slow it down
        timeController.SetSpeed(0f, 0.5f);

        // Send Data the final time
        Data.Instance.EndRound(timeController.GameplaySeconds());

        // Show post game menu
        postMultiGameMenuController.ShowPostMultiMenu();
    }

    public bool IsGameOver() {
        // Relies on the MultiplayerGameState enum order: every state at or after
        // AllPlayersDoneGame counts as over.
        return jetpackPartyNetworkManager.multiplayerGameState >= MultiplayerGameState.AllPlayersDoneGame;
    }

    public void PrepareToChangeScenes()
    {
        jetpackPartyNetworkManager.PrepareToChangeScenes();
    }

    public void FlareOver()
    {
        // Flare is over, remove the shield
        playerPowerups.HideBubble();

        // If flares need to end the game
        if (endGameOnNextFlare) {
            // Finishes a game-over that GameOver put off because it arrived mid-flare.
            jetpackPartyNetworkManager.GameOverAction();
        }
    }

    public void StartFlare()
    {
        // Animate the sun, and have the flares come out and point at the player
        solarFlareContainer.Play();
    }

    #endregion

    #region Yeet Methods

    // For the first time show all the points
    public void TotalCreditsUpdated(int points)
    {
        // This function is to show the credits for a single game instance
        infoController.SetCredits(points);
    }

    // Earn credits for destroying an asteroid
    public void EarnCreditsFromObject(GameObject obj, int weight)
    {
        // No points after death
        if (jetpackPartyNetworkManager.multiplayerGameState != MultiplayerGameState.GameInProgress) 
            return;

        // Calculate multilped credits
        float credits = stateController.streakPercent / 25 * weight;

        // Ensure no zero point results
        credits = credits == 0 ? 1 : credits;

        // Give player credits
        Data.Instance.AddCredits((int)credits);
        SpawnSmallPointsLabel((int)credits, obj);

        // Play a sound
        AudioManager.Instance.PlayGameRandomMallet();

        // Update label
        infoController.SetCredits(Data.Instance.CurrentCredits());

        // Diamonds grow by the raw weight, not by the streak-scaled credits.
        AddMyDiamonds(weight);
    }

    public void LittleObjectBeatPlayer()
    {
        // 25% of diamonds
        PlayerDamaged(PhotonNetwork.player, player.transform.position, 25f);
    }

    public void BigObjectBeatPlayer()
    {
        JavaScriptCommunicator.Instance.CacheStep("JetpackPartyEventController.BigObjectBeatPlayer");

        // 100% of diamonds
        if ((PhotonNetwork.player != null) && (player != null)) {
            PlayerDamaged(PhotonNetwork.player, player.transform.position, 100f);
        }
    }

    public void PlayerDamaged(PhotonPlayer player, Vector3 lossPosition, float percentOfDiamondsLost)
    {
        // Disable(true) differs from the plain Disable used while a question is open.
        playerMovement.Disable(true);

        // Shake camera
        cameraShakeQualityWrapper.LittleShake();

        // Remove coins from player, and spawn them as objects in the game
        // So they can be collected
        if (myDiamonds > 0) 
        {
            // Integer truncation rounds the loss down, e.g. 7 diamonds at 25% loses (int)1.75 = 1
            // and keeps 6; a single diamond at 25% loses nothing.
            int myDiamondsLost = (int)(myDiamonds * (percentOfDiamondsLost / 100));
            // The new count goes to the network manager rather than into myDiamonds; myDiamonds
            // only changes when ServerUpdatedDiamondCount reports it back.
            jetpackPartyNetworkManager.ChangedMyDiamondCount(myDiamonds - myDiamondsLost);
            jetpackPartyNetworkManager.SpawnDiamondsAroundMyPlayer(myDiamondsLost, lossPosition);
        }


        playerPowerups.ExplodePlayer();
    }

    public void FlareErupting()
    {
        // Player without a shield is hit by the flare
        if (!playerPowerups.BubbleIsActive()) {
            // A flare hit costs 100% of diamonds, like a big asteroid.
            BigObjectBeatPlayer();
        }
    }

    // Display math problem results
    public void DisplayMathProblemResults(int points, Attempt attempt)
    {
        // Update points for later
        recentMathPoints = points;
        recentAttempt = attempt;
    }

    // Points label, no learning because this is not learning, is not a feature of jetpack game
    public void SpawnMathProblemPointsLabel(int points, Attempt attempt)
    {
        // No points after death
        if (!IsGameOver()) {
            pointsLabelSpawner.SpawnMathProblemLabels(player, worldDisplay, points, attempt, 0, -30);
        }
    }

    public void SpawnSmallPointsLabel(int points, GameObject asteroid)
    {
        // No points after death
        if (!IsGameOver()) {
            pointsLabelSpawner.SpawnLittleLabelOnObject(asteroid, worldDisplay, points, 0, -100);
        }
    }

    // Add health
    public void AddHealth(float h)
    {
        // No health gained in jetpack game
    }

    // Update streak sound and animations
    public void StreakSet()
    {
        // Set bar in upper left hand corner
        progressBarController.SetPercent(stateController.streakPercent);
    }

    // Time updated, you really don't care unless you want to countdown for time
    public void TimeUpdated(string formattedTime)
    {
        // Clock updates are ignored outside an active game, so the display freezes once the game
        // ends.
        if (jetpackPartyNetworkManager.multiplayerGameState == MultiplayerGameState.GameInProgress) {
            // Receive formatted time and update clock
            infoController.SetClock(formattedTime);
        }
    }

    // Enable the number buttons after a short delay
    IEnumerator ShowDigits()
    {
        // Realtime wait, so a slowed or paused timescale does not hold back the keypad.
        yield return new WaitForSecondsRealtime(0.6f);

        buttonInputController.SetActivated(true);
        buttonInputController.SetNumberButtonsInteractable(true);
    }

    // MultiplayerController's Start() will call this so we can get
    // an instance to the right child component. Additionally, EventController needs
    // to know which was it is in (so we can grab the right values for the database)
    public void SetCurrentMathObject(GameObject currentMathObject)
    {
    }

    #endregion

    #region Information Methods

    /* Information Setters */

    // Send my score
    public void AddMyDiamonds(int count)
    {
        // Adds to the last server-confirmed count, so two pickups arriving before the server
        // replies both build on the same base value.
        jetpackPartyNetworkManager.ChangedMyDiamondCount(myDiamonds + count);
    }

    // Singleton Player Updated rankings
    public void UpdateRanking()
    {
        // Looked up again in case the panel was missing at Awake; if it is still null it is
        // reported, and then UpdateBoard throws anyway.
        if (rankingPanelController == null) {
            rankingPanelController = ReferenceManager.Instance.Find("RankingPanel").GetComponent<HUDRankingPanelController>();
        }

        if (rankingPanelController == null) {
            JavaScriptCommunicator.Instance.ReportError("EventController.UpdateRanking() has null rankingPanelController");
        }

        rankingPanelController.UpdateBoard(true);
    }

    // Place the server vision fo the diamond count in the State OtherPlayer, diamonds in the game
    // for js to display
    public void ServerUpdatedDiamondCount(int count)
    {
        // This object receives updates from us, and the server (singleton)
        myDiamonds = count;
    }

    #endregion

    #region Public Methods

    /* Methods */

    // Server sends seconds
    public void UpdateCurrentGameSeconds(double seconds)
    {
        timeController.CorrectClockTime(seconds);
    }

    // For the multiplayer post game menu, to show the ui
    public void SetMaster(bool isMaster)
    {
        // Only the master client's post-game menu shows master options.
        postMultiGameMenuController.isMaster = isMaster;
    }

    public bool CanChangeTime()
    {
        return (stateController.roundStarted);
    }

    // Return current seconds as shown at bottom of HUD.  Used by state controller
    public double GetCurrentRoundSeconds()
    {
        return timeController.GameplaySeconds();
    }

    // Used by SocialManger
    public double SecondsSinceStartTime()
    {
        return timeController.SecondsSinceStartTime();
    }

    // Update game panel, depreciated
    public void GamespeedChanged()
    {
    }

    // The factor to adjust agent speed and jump AI agent by.
    public float GetStreakSpeedFactor()
    {
        // Streak has no effect on speed in this mode.
        return 0.0f;
    }

    public void LearningNextTouched()
    {
        // This game has no learning mode, so these entry points are not meant to be called.
        throw new System.Exception("LearningNextTouched () should not be implemented in the party game");
    }

    public void LearningBackTouched()
    {
        throw new System.Exception("LearningBackTouched () should not be implemented in the party game");
    }

    public void NextRoundPressed()
    {
        MonoBehaviour.print("NEXT ROUND PRESSED");
    }

    public void ShowMessage (string text)
    {
    }

    #endregion
}
