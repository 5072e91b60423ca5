/*
 * Runs one player's side of a networked capture-the-flag round with math questions. Awake gathers
 * HUD and scene references, and Start configures them. After that, the class only reacts to calls
 * for the countdown, questions, digits, answers, credits, clock updates and game over. StartGame
 * stores the round's start time. InitialCountdownOver then starts the clock from that time and
 * activates the controlling player. Answer and clock handlers return early unless Photon is
 * connected and the room's "game_state" string is "in_game". Game over and the menu or logout
 * exits share PrepareForDisconnect, which stops the powerup spawner and deactivates every object
 * tagged "Player".
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class CaptureTheFlagEventController : MonoBehaviour, IEventController
{
    private Canvas worldDisplay;

    private PointsLabelSpawner pointsLabelSpawner;
    private PauseMenuController pauseMenuController;
    private PostGameMenuController postGameMenuController;
    private CaptureTheFlagPostMultiGameMenuController postMultiGameMenuController;
    private ProgressBarController progressBarController;
    private TimeController timeController;
    private FlashMessageController flashMessageController;
    private StateController stateController;
    private QuestionDisplayController questionDisplayController;
    private ButtonInputController buttonInputController;
    private InfoController infoController;
    private MathController mathController;
    private CaptureTheFlagHUDAvatarPanelController rankingPanelController;
    private CaptureTheFlagQuestionButtonController questionButtonControllerCTF;
    private CaptureTheFlagPowerupSpawner captureTheFlagPowerupSpawner;
    private SolarFlareController solarFlareContainer;

    /// <summary>
    /// Set by QuestionStarted from MathController.GetNextProblem and handed to the question
    /// display.
    /// </summary>
    private Problem currentProblem;

    private CaptureTheFlagNetworkManager captureTheFlagNetworkManager;
    private CameraShakeQualityWrapper cameraShakeQualityWrapper;

    /// <summary>
    /// Given by StartGame and reused by StartRound, so the clock and Data's round record both start
    /// from the same moment.
    /// </summary>
    private DateTime startTime;

    /// <summary>
    /// Anchors points labels and receives input activation in StartRound. SetControllingPlayer also
    /// forwards it to the points label spawner.
    /// </summary>
    public GameObject controllingPlayer;
    public CaptureTheFlagPowerupManager controllingPlayerPowerups;
    /// <summary>
    /// QuestionStarted freezes the player through controllingPlayerManager, and QuestionRight
    /// re-enables both this and the manager.
    /// </summary>
    public CaptureTheFlagPlayerMovement controllingPlayerMovement;
    public CaptureTheFlagPlayerManager controllingPlayerManager;
    public CaptureTheFlagIndicatorManager captureTheFlagIndicatorManager;

    /// <summary>
    /// Fetched in Awake. Methods that toggle virtual keys fetch it again if it is still null.
    /// </summary>
    public InputState inputState;

    /// <summary>
    /// Found scene-wide, unlike questionButtonControllerCTF, which is read off the HUD object. This
    /// one receives the question lifecycle calls and gameStarted, while the HUD one receives
    /// gameOver and is disabled on disconnect.
    /// </summary>
    private CaptureTheFlagQuestionButtonController questionController;
    /// <summary>
    /// Cached by DisplayMathProblemResults and consumed at the end of MathProblemAnswered. The
    /// points label therefore appears only once the answer feedback has finished.
    /// </summary>
    private int recentMathPoints;
    private Attempt recentAttempt;

    /// <summary>
    /// Set by GameEnding and exposed only through IsGameEnding.
    /// </summary>
    private bool gameEnding = false;

    private TextMeshProUGUI goalScoreLabel;

    private bool endGameOnNextFlare;

    public bool gameStarted;
    /// <summary>
    /// Checked to block new questions and credit gains.
    /// </summary>
    public bool gameOver;

    /// <summary>
    /// Resolves collaborators before other methods run. Most HUD controllers come from the object
    /// tagged "HUD"; others come from ReferenceManager names or from components on this object. A
    /// missing HUD or InputState is only logged.
    /// </summary>
    private void Awake()
    {
        questionController = FindObjectOfType<CaptureTheFlagQuestionButtonController>();

        // get Hud's controllers
        GameObject HudObject = GameObject.FindGameObjectWithTag("HUD");
        if (HudObject != null)
        {
            pauseMenuController = HudObject.GetComponent<PauseMenuController>();
            postGameMenuController = HudObject.GetComponent<PostGameMenuController>();
            postMultiGameMenuController = HudObject.GetComponent<CaptureTheFlagPostMultiGameMenuController>();
            progressBarController = HudObject.GetComponent<ProgressBarController>();
            timeController = HudObject.GetComponent<TimeController>();
            flashMessageController = HudObject.GetComponent<FlashMessageController>();
            stateController = HudObject.GetComponent<StateController>();
            questionDisplayController = HudObject.GetComponent<QuestionDisplayController>();
            buttonInputController = HudObject.GetComponent<ButtonInputController>();
            infoController = HudObject.GetComponent<InfoController>();
            // The waiting text carries a rich-text size tag and trailing dots, so the countdown
            // label shows a waiting message until a countdown overwrites it.
            infoController.countdownDefaultText = "<size=30>" + LocalizationManager.Instance.GetCurrentTranslation("WaitingForPlayers") + "...";
            mathController = HudObject.GetComponent<MathController>();
            questionButtonControllerCTF = HudObject.GetComponent<CaptureTheFlagQuestionButtonController>();
            pointsLabelSpawner = HudObject.GetComponent<PointsLabelSpawner>();
        }
        else
        {
            Debug.LogError("Hud is null and we are trying to get its components");
        }

        // These names are looked up through ReferenceManager rather than the HUD object.
        rankingPanelController = ReferenceManager.Instance.Find("RankingPanel").GetComponent<CaptureTheFlagHUDAvatarPanelController>();
        goalScoreLabel = ReferenceManager.Instance.Find("GoalScoreLabel").GetComponent<TextMeshProUGUI>();
        captureTheFlagPowerupSpawner = ReferenceManager.Instance.Find("CaptureTheFlagPowerupSpawner").GetComponent<CaptureTheFlagPowerupSpawner>();
        captureTheFlagIndicatorManager = GetComponent<CaptureTheFlagIndicatorManager>();

        // scale label
        infoController.append0sToScore = false;
        pointsLabelSpawner.scaleFactor = 2.5f;

        // configure math
        mathController.gameMode = GameMode.Game;

        // get WorldDisplay
        worldDisplay = ReferenceManager.Instance.Find("WorldDisplay").GetComponent<Canvas>();

        captureTheFlagNetworkManager = GetComponent<CaptureTheFlagNetworkManager>();

        cameraShakeQualityWrapper = Camera.main.GetComponent<CameraShakeQualityWrapper>();

        // Progress markers through JavaScriptCommunicator bracket Awake, Start, StartGame and
        // GameOverAction.
        JavaScriptCommunicator.Instance.CacheStep("CaptureTheFlagEventController Awake() Finished");

        inputState = GetComponent<InputState>();

        if (inputState == null)
        {
            Debug.LogError("inputState is null");
        }
    }

    /// <summary>
    /// Runs after Awake, so the HUD references are in place. It sets the clock to count down and
    /// prepares the HUD for a game. Number buttons stay hidden until a question starts, then music
    /// plays and the ranking board is drawn.
    /// </summary>
    private void Start()
    {
        JavaScriptCommunicator.Instance.CacheStep("CaptureTheFlagEventController Start()");
        timeController.countDirectionIsDown = true;

        infoController.HideHealthBar();

        infoController.SetReasonLabels(LocalizationManager.Instance.GetCurrentTranslation("RechargeBattery"), string.Empty);

        questionDisplayController.ShowGameTestDisplay();

        // hide number buttons
        buttonInputController.SetNumberButtonsVisible(false);

        AudioManager.Instance.PlayGameSong(GameType.CaptureTheFlag);

        Data.Instance.SetSprintGameType("Capture The Flag");

        JavaScriptCommunicator.Instance.CacheStep("CaptureTheFlagEventController Start() End");

        RefreshRankingPanel();
    }

    /// <summary>
    /// Writes straight into the clock's round length. It should be called before the clock starts
    /// to affect this round.
    /// </summary>
    public void SetRoundSeconds(int seconds)
    {
        timeController.roundLengthSeconds = seconds;
    }

    /// <summary>
    /// Only stores the start time and starts the "Start" countdown; gameplay begins when
    /// InitialCountdownOver is called.
    /// </summary>
    public void StartGame(DateTime startTime)
    {
        JavaScriptCommunicator.Instance.CacheStep("CaptureTheFlagEventController StartGame Start");
        this.startTime = startTime;

        timeController.StartInitialCountdown("<size=\"100\"> " + LocalizationManager.Instance.GetCurrentTranslation("Start"));
        JavaScriptCommunicator.Instance.CacheStep("CaptureTheFlagEventController StartGame Done");
    }

    public void UpdateCountdownDisplay(string text)
    {
        infoController.SetCountdownLabel(text);
    }

    /// <summary>
    /// Each call starts its own clearing coroutine. A message set at 0s and a second one set at 2s
    /// are therefore both cleared at 3s by the first coroutine.
    /// </summary>
    public void MessageLabelUpdated(string text)
    {
        goalScoreLabel.text = text;
        StartCoroutine(ResetMessageLabel());
    }

    private IEnumerator ResetMessageLabel()
    {
        // Realtime waiting keeps the 3-second delay independent of Time.timeScale.
        yield return new WaitForSecondsRealtime(3.0f);
        goalScoreLabel.text = string.Empty;
    }

    public void InitialCountdownOver()
    {
        StartRound();
    }

    /// <summary>
    /// Starts gameplay after the countdown.
    /// </summary>
    private void StartRound()
    {
        gameStarted = true;
        // The clock and the Data round are started from the same stored startTime.
        timeController.StartClock(startTime);
        stateController.RoundBegan();
        Data.Instance.StartRound(startTime);
        questionController.gameStarted = true;

        print("EC: Start Round!");

        print("Controlling player null? " + (controllingPlayer == null));

        if (controllingPlayer == null)
        {
            Debug.LogError("Controllig Player is not assigned");
        }
        else
        {
            // Player input is switched on only once the round starts. An unassigned player just
            // logs an error and skips this step.
            controllingPlayer.GetComponent<CaptureTheFlagInputStateManager>().Activate();
        }

        FindObjectOfType<CaptureTheFlagCameraController>().StartZoom();
        captureTheFlagIndicatorManager.ShowBaseIndicator();
    }

    /// <summary>
    /// Ignored while a question is already open, after game over, or when the room is not
    /// "in_game". This prevents a second question from overwriting currentProblem.
    /// </summary>
    public void QuestionStarted()
    {
        if (stateController.inMathProblem || gameOver)
        {
            return;
        }
        if (Singleton<CTFMultiplayerData>.Instance.GetRoomCustomString("game_state") != "in_game") { 
            return;
        }

        // Movement stays off until a right answer re-enables it; only QuestionRight does that in
        // this class.
        controllingPlayerManager.DisableMovement();

        // Buttons are shown but stay inactive and non-interactable. ShowDigits enables them 0.6
        // real seconds later.
        buttonInputController.SetActivated(false);

        buttonInputController.SetNumberButtonsVisible(true);

        buttonInputController.SetNumberButtonsInteractable(false);

        buttonInputController.SetActivated(false);
        StartCoroutine(ShowDigits());

        // load problem
        currentProblem = mathController.GetNextProblem();

        infoController.WarningTimeDisplay();

        stateController.QuestionStarted();
        questionDisplayController.QuestionStarted(currentProblem);
        // The math countdown runs alongside the round clock until MathProblemAnswered calls
        // EndMathCountdown.
        timeController.StartMathCountdown();

        if (inputState == null)
        {
            inputState = GetComponent<InputState>();
        }
        // Virtual keys stay hidden while number buttons are in use, and MathProblemAnswered shows
        // them again.
        inputState.SetVirtualKeyVisibility(false);

        questionController.QuestionStarted();
    }

    /// <summary>
    /// Digits count only while a question is open and unanswered. Later presses are dropped without
    /// a sound.
    /// </summary>
    public void NumberEntered(int number)
    {
        if (stateController.inMathProblem && !stateController.inMathProblemAnswered)
        {
            AudioManager.Instance.PlayRandomClick();

            // display the answer as the math controller keeps track of it
            questionDisplayController.AnswerUpdated(mathController.currentAttemptedAnswer + number.ToString());

            // check to see if the number is correct
            mathController.NumberEntered(number);
        }
    }

    /// <summary>
    /// Requires a Photon connection and an "in_game" room, the same guard used by QuestionWrong and
    /// TimeUpdated.
    /// </summary>
    public void QuestionRight()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }

        if (Singleton<CTFMultiplayerData>.Instance.GetRoomCustomString("game_state") != "in_game")
        {
            return;
        }


        // The clock is paused during answer feedback and re-enabled by MathProblemAnswered after
        // its wait.
        timeController.isEnabled = false;
        stateController.QuestionAnswered(true);
        questionDisplayController.QuestionAnsweredCorrect();
        StartCoroutine(MathProblemAnswered(0.3f, 0.3f));
        // The streak sound level is streakPercent divided by 25 and floored. A streakPercent of 60
        // selects level 2.
        AudioManager.Instance.PlayGameStreak(Convert.ToInt32(Math.Floor((float)(stateController.streakPercent / 25))));
        questionController.QuestionCorrect();

        controllingPlayerManager.EnableMovement();
        controllingPlayerMovement.Enable();
    }

    /// <summary>
    /// Besides the network guards, the wrong-answer path also stops if either this object or the
    /// player is inactive in the hierarchy.
    /// </summary>
    public void QuestionWrong()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }

        if (Singleton<CTFMultiplayerData>.Instance.GetRoomCustomString("game_state") != "in_game")
        {
            // Not in game, so no sound
            return;
        }


        if (!controllingPlayer.gameObject.activeInHierarchy || !this.gameObject.activeInHierarchy)
        {
            return;
        }
        
        timeController.isEnabled = false;
        stateController.QuestionAnswered(false);
        questionDisplayController.QuestionAnsweredIncorrect();
        // A wrong answer keeps the feedback up for 3 seconds, against 0.3 seconds for a right one.
        StartCoroutine(MathProblemAnswered(1f, 3f));
        AudioManager.Instance.PlayGameLargeFailure();
    }

    /// <summary>
    /// Presents the question and answer, then adds time to the clock.
    /// </summary>
    private IEnumerator MathProblemAnswered(float pauseSpeed, float waitTime)
    {
        // we have to restore the virtual key functionality
        if (inputState == null)
        {
            inputState = GetComponent<InputState>();
        }
        inputState.SetVirtualKeyVisibility(true);

        // doing this hides the number buttons when a problem is answered
        buttonInputController.SetNumberButtonsVisible(false);

        // record the attempt using the data singleton
        mathController.SubmitAttempt();

        // The streak bonus passed in is streakPercent / 25 * 10. For example, 50 gives 20.
        mathController.CalculateScore(stateController.streakPercent / 25 * 10);

        mathController.ResetAnswer();

        yield return new WaitForSeconds(waitTime);

        timeController.isEnabled = true;
        timeController.EndMathCountdown();

        infoController.SafeTimeDisplay();

        stateController.QuestionEnded();

        questionDisplayController.QuestionEnded();

        // Uses the values cached by DisplayMathProblemResults, which must be called before the
        // wait ends for the label to show the latest result.
        SpawnMathProblemPointsLabel(recentMathPoints, recentAttempt);

        infoController.UpdateMasteredFraction();

        questionController.QuestionEnded();
    }

    public void Pause()
    {
        pauseMenuController.ShowPauseMenu();
    }

    public void UnPause()
    {
        pauseMenuController.HidePauseMenu();
    }

    public void MainMenuPressed()
    {
        captureTheFlagNetworkManager.PlayerLeaving(LeavingReason.MainMenu);
        PrepareForDisconnect();
    }
    
    public void LogoutPressed()
    {
        captureTheFlagNetworkManager.PlayerLeaving(LeavingReason.Logout);
        PrepareForDisconnect();
    }

    /// <summary>
    /// Shared by the menu, logout and game-over paths. It stops the clock and the powerup spawner,
    /// stopping coroutines before deactivation, and disables question and indicator controllers. It
    /// then clears each tagged player's powerup flag and deactivates the player, including the
    /// controlling one.
    /// </summary>
    public void PrepareForDisconnect()
    {
        timeController.enabled = false;
        captureTheFlagPowerupSpawner.isActive = false;
        captureTheFlagPowerupSpawner.StopAllCoroutines();
        captureTheFlagPowerupSpawner.gameObject.SetActive(false);
        captureTheFlagPowerupSpawner.Disable();
        questionButtonControllerCTF.enabled = false;
        captureTheFlagIndicatorManager.enabled = false;

        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in players)
        {
            CaptureTheFlagPowerupManager powerupController = player.GetComponent<CaptureTheFlagPowerupManager>();
            if (powerupController != null)
            {
                powerupController.active = false;
            }

            player.SetActive(false);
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

    /// <summary>
    /// Tears down locally first, then lets the network manager react. GameOverAction alone skips
    /// that notification.
    /// </summary>
    public void GameOver()
    {
        GameOverAction();
        captureTheFlagNetworkManager.OnGameOver();
    }

    /// <summary>
    /// The order matters. Displays and players are shut down before the HUD is hidden, and the
    /// clock is slowed to zero before gameplay seconds are recorded. The post-game menu is shown
    /// last, over a hidden HUD.
    /// </summary>
    public void GameOverAction() {
        questionButtonControllerCTF.gameOver = true;

        questionDisplayController.HideDisplays();

        PrepareForDisconnect();

        JavaScriptCommunicator.Instance.CacheStep("CaptureTheFlagEventController.GameOverAction");
        timeController.StopInitialCountdown();

        // hide all the HUD things before displaying the post game menu
        infoController.HideAll();

        // hide buttons
        buttonInputController.SetNumberButtonsVisible(false);

        if (inputState == null)
        {
            inputState = GetComponent<InputState>();
        }
        inputState.SetVirtualKeyVisibility(false);

        // allow button press to go back to main menu w/o tapping the skip button (always visible at game start)
        stateController.RoundEnd();

        // set time controller speed back to zero so the time doesn't count down behind the curtain
        timeController.SetSpeed(0, 0.5f);

        // GameplaySeconds is read here, before timeController is disabled on the next line.
        Data.Instance.EndRound(timeController.GameplaySeconds());

        timeController.enabled = false;

        postMultiGameMenuController.ShowPostMultiMenu();
    }

    /// <summary>
    /// Always returns false, so the IsGameOver checks in the label methods never stop a spawn.
    /// </summary>
    public bool IsGameOver()
    {
        return false;
    }

    public void PrepareToChangeScenes()
    {
    }

    public void TotalCreditsUpdated(int points)
    {
        infoController.SetCredits(points);
    }

    public void EarnCreditsFromObject(GameObject obj, int weight)
    {
        print("EarnCreditsFromObject");
        if (gameOver)
        {
            return;
        }

        // Credits are (streakPercent / 25) * weight + 20. With streakPercent 50 and weight 300,
        // that gives 2 * 300 + 20 = 620.
        float points = (float)(stateController.streakPercent / 25) * weight + 20;

        // Object without points sometimes.
        points = !points.Equals(0) ? points : 1;
        Data.Instance.AddCredits((int)points);



        // The label is placed on the controlling player, not on obj.
        SpawnSmallPointsLabel((int)points, controllingPlayer);

        // The HUD total is reread from Data after adding, rather than accumulated here.
        TotalCreditsUpdated(Data.Instance.CurrentCredits());
        print("SPAWNED!!!");
    }



    /// <summary>
    /// A capture uses weight 300, so with no streak it earns 20 credits.
    /// </summary>
    public void ControllingPlayerFlagCaptured(GameObject obj)
    {
        AudioManager.Instance.PlaySmallSuccess();

        EarnCreditsFromObject(controllingPlayer, 300);
    }

    public void LittleObjectBeatPlayer()
    {
    }

    public void BigObjectBeatPlayer()
    {
    }

    /// <summary>
    /// Only caches the result; the label is spawned later by MathProblemAnswered.
    /// </summary>
    public void DisplayMathProblemResults(int points, Attempt attempt)
    {
        recentMathPoints = points;
        recentAttempt = attempt;
    }

    public void SpawnMathProblemPointsLabel(int points, Attempt attempt)
    {
        if (IsGameOver())
        {
            return;
        }
        // Spawned at the controlling player's position with a -30 vertical offset.
        pointsLabelSpawner.SpawnMathProblemLabels(controllingPlayer.transform.position, worldDisplay, points, attempt, 0, -30, 1.0f, 1.0f, false);

    }

    public void SpawnSmallPointsLabel(int points, GameObject obj)
    {
        if (IsGameOver())
        {
            return;
        }
        // The -100 offset places credit labels lower than the -30 math-result labels.
        pointsLabelSpawner.SpawnLittleLabelOnObject(obj, worldDisplay, points, 0, -100);
    }

    public void AddHealth(float h)
    {
    }

    public void StreakSet()
    {
        progressBarController.SetPercent(stateController.streakPercent);
    }

    /// <summary>
    /// Clock text is dropped unless connected and the room is "in_game".
    /// </summary>
    public void TimeUpdated(string formattedTime)
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }

        if (Singleton<CTFMultiplayerData>.Instance.GetRoomCustomString("game_state") != "in_game")
        {
            return;
        }

        infoController.SetClock(formattedTime);
    }

    /// <summary>
    /// Realtime delay that re-enables the number buttons that QuestionStarted showed inactive.
    /// </summary>
    private IEnumerator ShowDigits()
    {
        yield return new WaitForSecondsRealtime(0.6f);
        buttonInputController.SetActivated(true);
        buttonInputController.SetNumberButtonsInteractable(true);
    }

    public void SetCurrentMathObject(GameObject currentMathObject)
    {
    }

    public void RefreshRankingPanel()
    {
        rankingPanelController.RefreshBoard();
    }

    /// <summary>
    /// Passes the given seconds to the clock's CorrectClockTime.
    /// </summary>
    public void UpdateCurrentGameSeconds(double seconds)
    {
        timeController.CorrectClockTime(seconds);
    }

    public void SetControllingPlayer(GameObject player)
    {
        controllingPlayer = player;
        pointsLabelSpawner.player = player;
    }

    public bool CanChangeTime()
    {
        return stateController.roundStarted;
    }

    public double GetCurrentRoundSeconds()
    {
        return timeController.GameplaySeconds();
    }

    public double GetRemainingRoundSeconds()
    {
        return timeController.GameplayRemainingSeconds();
    }

    public double SecondsSinceStartTime()
    {
        return timeController.SecondsSinceStartTime();
    }

    public void GamespeedChanged()
    {

    }

    public float GetStreakSpeedFactor()
    {
        return 0.0f;
    }

    /// <summary>
    /// Throws for any call, as do the other Learning handlers.
    /// </summary>
    public void LearningNextTouched()
    {
        throw new System.Exception("LearningNextTouched () should not be implemented in the party game");
    }

    public void LearningBackTouched()
    {
        throw new System.Exception("LearningBackTouched () should not be implemented in the party game");
    }

    public void NextRoundPressed()
    {
        print("NEXT ROUND PRESSED");
    }

    public void ShowMessage(string text)
    {
        return;
    }
}
