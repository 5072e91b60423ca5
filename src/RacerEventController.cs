/*
 * Runs one race round: Awake looks up the HUD controllers and scene objects, and Start hides the
 * spawners and starts the opening countdown. Once InitialCountdownOver is called, StartRound
 * enables the spawners, starts the clock and starts a loop that raises asteroid intensity.
 * QuestionStarted slows time, freezes the ship and fetches a problem. NumberEntered builds the
 * answer, and QuestionRight or QuestionWrong hand off to MathProblemAnswered, which scores the
 * attempt and then restores normal speed. The shared health field falls on collisions and rises
 * through AddHealth up to 100; reaching zero calls GameOver, which sets the gameIsOver flag that
 * most handlers check first.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages state, vcontroller state change calls,  and scene changes for the racer game mode.
/// </summary>
public class RacerEventController : MonoBehaviour, IEventController
{
    /// <summary>
    /// Every object tagged Spawner, collected in Awake; they stay inactive through the countdown,
    /// are enabled by StartRound and are disabled again by GameEnding.
    /// </summary>
    private GameObject[] spawners;
    private Canvas worldDisplay;

    private GameObject asteroidSpawner;
    private GameObject mathAsteroidSpawner;
    private PointsLabelSpawner pointsLabelSpawner;

    private PauseMenuController pauseMenuController;
    private PostGameMenuController postGameMenuController;
    private ProgressBarController progressBarController;
    private TimeController timeController;
    private FlashMessageController flashMessageController;
    private StateController stateController;
    private QuestionDisplayController questionDisplayController;
    private ButtonInputController buttonInputController;
    private InfoController infoController;
    private MathController mathController;
    private HUDRankingPanelController rankingPanelController;

    private GameObject spaceShip;
    private Rigidbody2D spaceShipBody;
    /// <summary>
    /// Set through SetCurrentMathObject; MathProblemAnswered pushes its body downward, so it must
    /// be assigned before any answer is handled.
    /// </summary>
    private GameObject radiationWave;

    /// <summary>
    /// Health on a 0–100 scale; AddHealth caps it at 100, collisions subtract from it, and any
    /// value at or below zero ends the game.
    /// </summary>
    private float health = 100.0f;

    private Problem currentProblem;

    /// <summary>
    /// Starts at 1.0 and gains 0.07 every five seconds of the round, so after 60 seconds (12 steps)
    /// it is 1.84.
    /// </summary>
    private float currentStreakIntensity = 1.0f;

    private bool firstQuestionAnswered;
    private bool gameIsOver;

    /// <summary>
    /// Speed handed to the time controller while a question is open, compared with 1 for normal
    /// play.
    /// </summary>
    private float mathTimescale = .03f;
    private CameraShakeQualityWrapper cameraShakeQualityWrapper;

    private int currentDustMultiplier = 1;

    private InputState inputState;

    /// <summary>
    /// Start reads spaceShip, so these lookups have to finish first; they expect objects tagged HUD
    /// and Player and the named ReferenceManager entries to exist.
    /// </summary>
    private void Awake()
    {
        GameObject hud = GameObject.FindGameObjectWithTag("HUD");

        pauseMenuController = hud.GetComponent(typeof(PauseMenuController)) as PauseMenuController;
        postGameMenuController = hud.GetComponent(typeof(PostGameMenuController)) as PostGameMenuController;
        progressBarController = hud.GetComponent(typeof(ProgressBarController)) as ProgressBarController;
        timeController = hud.GetComponent(typeof(TimeController)) as TimeController;
        flashMessageController = hud.GetComponent(typeof(FlashMessageController)) as FlashMessageController;
        stateController = hud.GetComponent(typeof(StateController)) as StateController;
        questionDisplayController = hud.GetComponent(typeof(QuestionDisplayController)) as QuestionDisplayController;
        buttonInputController = hud.GetComponent(typeof(ButtonInputController)) as ButtonInputController;
        infoController = hud.GetComponent(typeof(InfoController)) as InfoController;
        mathController = hud.GetComponent(typeof(MathController)) as MathController;
        pointsLabelSpawner = hud.GetComponent(typeof(PointsLabelSpawner)) as PointsLabelSpawner;
        rankingPanelController = ReferenceManager.Instance.Find("RankingPanel").GetComponent<HUDRankingPanelController>();

        spaceShip = GameObject.FindGameObjectWithTag("Player");

        mathController.gameMode = GameMode.Game;

        worldDisplay = ReferenceManager.Instance.Find("WorldDisplay").GetComponent<Canvas>();
        spawners = GameObject.FindGameObjectsWithTag("Spawner");

        asteroidSpawner = ReferenceManager.Instance.Find("RacerAsteroidSpawner");
        mathAsteroidSpawner = ReferenceManager.Instance.Find("RacerMathSpawner");

        cameraShakeQualityWrapper = Camera.main.GetComponent<CameraShakeQualityWrapper>();
        inputState = spaceShip.GetComponent<InputState>();
    }

    private void Start()
    {
        spaceShipBody = spaceShip.GetComponent(typeof(Rigidbody2D)) as Rigidbody2D;
        spaceShipBody.mass = 0.4f;

        // Spawners are held off during the opening countdown so no asteroids appear before
        // StartRound.
        foreach (GameObject spawner in spawners)
            spawner.SetActive(false);

        timeController.countDirectionIsDown = false;
        timeController.StartInitialCountdown(LocalizationManager.Instance.GetCurrentTranslation("Race"));

        infoController.SetHealthBarPercent(health);
        infoController.HideEnergyBar();

        infoController.SetReasonLabels(LocalizationManager.Instance.GetCurrentTranslation("DeployYourShield"), string.Empty);

        questionDisplayController.ShowGameTestDisplay();

        buttonInputController.SetNumberButtonsVisible(false);
        rankingPanelController.Hide();

        AudioManager.Instance.PlayGameSong(GameType.Racing);

        Data.Instance.SetSprintGameType("Space Racer");
    }

    public void UpdateCountdownDisplay(string text)
    {
        infoController.SetCountdownLabel(text);
    }

    public void InitialCountdownOver()
    {
        StartRound();
    }

    /// <summary>
    /// Spawners come on together with the round state, data round and clock, and the intensity loop
    /// starts only here, so it never runs during the countdown.
    /// </summary>
    private void StartRound()
    {
        foreach (GameObject spawner in spawners)
            spawner.SetActive(true);

        stateController.RoundBegan();
        Data.Instance.StartRound();
        timeController.StartClock();
        StartCoroutine(IncreaseGameSpeed());
    }

    /// <summary>
    /// Ignored after game over. The number buttons are shown but not clickable until ShowDigits
    /// enables them, and the ship stays disabled until a correct answer re-enables it.
    /// </summary>
    public void QuestionStarted()
    {
        if (gameIsOver)
            return;

        if (!firstQuestionAnswered)
            firstQuestionAnswered = true;

        buttonInputController.SetActivated(false);
        buttonInputController.SetNumberButtonsVisible(true);
        buttonInputController.SetNumberButtonsInteractable(false);
        inputState.SetVirtualKeyVisibility(false);
        buttonInputController.SetActivated(false);
        StartCoroutine(ShowDigits());

        spaceShip.GetComponent<RacerShipMovement>().Disable();

        currentProblem = mathController.GetNextProblem();

        infoController.WarningTimeDisplay();
        stateController.QuestionStarted();
        questionDisplayController.QuestionStarted(currentProblem);
        // Time drops to mathTimescale while the player answers.
        timeController.SetSpeed(mathTimescale, .5f);
        timeController.StartMathCountdown();
        Camera.main.GetComponent<CameraZoomControl>().Zoom();
    }

    /// <summary>
    /// Digits count only while a question is open and unanswered. The display gets the previous
    /// attempt plus the new digit before mathController records it; for example, an attempt of "1"
    /// followed by 2 shows "12".
    /// </summary>
    public void NumberEntered(int number)
    {
        if (stateController.inMathProblem && !stateController.inMathProblemAnswered)
        {
            AudioManager.Instance.PlayRandomClick();
            questionDisplayController.AnswerUpdated(mathController.currentAttemptedAnswer + number.ToString());
            mathController.NumberEntered(number);
        }
    }

    /// <summary>
    /// The clock is stopped and ship control is restored at once, with only a short 0.3 speed pause
    /// for 0.3 seconds. The streak sound level is floor(streak / 25); for example, a streak of 80
    /// gives level 3.
    /// </summary>
    public void QuestionRight()
    {
        if (gameIsOver)
            return;

        timeController.isEnabled = false;
        stateController.QuestionAnswered(true);
        questionDisplayController.QuestionAnsweredCorrect();

        spaceShip.GetComponent<RacerShipMovement>().Enable();
        spaceShip.GetComponent<RacerShipMovement>().ShowBubble();
        StartCoroutine(MathProblemAnswered(.3f, .3f));
        AudioManager.Instance.PlayGameStreak(Convert.ToInt32(Math.Floor((Double)(stateController.streakPercent / 25))));
    }

    /// <summary>
    /// After a wrong answer, MathProblemAnswered runs at speed 1 but waits 3 seconds before the
    /// question ends, and this path does not re-enable ship movement.
    /// </summary>
    public void QuestionWrong()
    {
        if (gameIsOver)
            return;

        timeController.isEnabled = false;
        stateController.QuestionAnswered(false);

        questionDisplayController.QuestionAnsweredIncorrect();

        StartCoroutine(MathProblemAnswered(1f, 3f));

        AudioManager.Instance.PlayGameLargeFailure();
    }

    /// <summary>
    /// Everything before the yield runs at once: controls are hidden, the current math object is
    /// pushed away and the attempt is submitted and scored. After waitTime, normal speed returns
    /// and the question is closed in the state controller and display.
    /// </summary>
    private IEnumerator MathProblemAnswered(float pauseSpeed, float waitTime)
    {
        inputState.SetVirtualKeyVisibility(true);
        buttonInputController.SetNumberButtonsVisible(false);
        radiationWave.GetComponent<Rigidbody2D>().velocity += new Vector2(0, -500);
        Camera.main.GetComponent<CameraZoomControl>().UnZoom();

        mathController.SubmitAttempt();
        // The cast binds to streakPercent, so this is integer division; a streak of 60.9 becomes
        // 60, then 60 / 25 = 2.
        mathController.CalculateScore((int)stateController.streakPercent/25);
        mathController.ResetAnswer();

        timeController.SetSpeed(pauseSpeed, .5f);
        yield return new WaitForSeconds(waitTime);
        timeController.isEnabled = true;
        timeController.SetSpeed(1f, .5f);
        timeController.EndMathCountdown();
        infoController.SafeTimeDisplay();

        stateController.QuestionEnded();
        questionDisplayController.QuestionEnded();
    }

    /// <summary>
    /// The state controller decides whether pausing is allowed; if it refuses, only the denial
    /// message is shown.
    /// </summary>
    public void Pause()
    {
        if (stateController.CanPauseTime())
        {
            pauseMenuController.ShowPauseMenu();
            timeController.Pause();
        }
        else
        {
            pauseMenuController.ShowPauseDenied();
        }
    }

    public void UnPause()
    {
        if (stateController.CanPauseTime())
        {
            pauseMenuController.HidePauseMenu();
            timeController.UnPause();
        }
    }

    /// <summary>
    /// StopAllCoroutines halts the endless intensity loop and any pending answer coroutine before
    /// the scene changes.
    /// </summary>
    public void MainMenuPressed()
    {
        StopAllCoroutines();
        SceneLoader.Instance.NavigateToDashboard(string.Empty);
    }

    public void LogoutPressed()
    {
        StopAllCoroutines();
        SceneLoader.Instance.Logout(false);
    }

    public void GameEnding()
    {
        ShowMessage(Copy.RacerEnd());
        AudioManager.Instance.RacerEnd();
        foreach (GameObject spawner in spawners)
            spawner.gameObject.SetActive(false);
    }

    /// <summary>
    /// The gameIsOver guard makes repeated calls, such as two hits landing at zero health, end the
    /// game only once. Time speed goes to zero and both spawners are switched off before the
    /// gameplay seconds are recorded.
    /// </summary>
    public void GameOver()
    {
        print("EV: Game Over");
        if (!gameIsOver)
        {
            infoController.HideAll();
            buttonInputController.SetNumberButtonsVisible(false);
            questionDisplayController.QuestionEnded();
            gameIsOver = true;
            spaceShip.SetActive(false);

            stateController.RoundEnd();

            timeController.SetSpeed(0, .5f);
            mathAsteroidSpawner.SetActive(false);
            asteroidSpawner.SetActive(false);
            Data.Instance.EndRound(timeController.GameplaySeconds());

            postGameMenuController.ShowPostGameMenu();
        }
    }

    public bool IsGameOver()
    {
        return gameIsOver;
    }

    public void TotalCreditsUpdated(int points)
    {
        infoController.SetCredits(points);
    }

    public void EarnCreditsFromObject(GameObject obj, int weight)
    {
        if (gameIsOver)
            return;

        // Credits scale with streak and object weight; for example, a streak of 50 and a weight of
        // 10 give 50 / 25 × 0.85 × 10 = 17.
        float points = (stateController.streakPercent/25) * 0.85f * weight;
        // A result under one credit is raised to 1, so even with no streak each object still earns a credit.
        points = ((int)points != 0) ? points : 1;
        Data.Instance.AddCredits((int)points);
        SpawnSmallPointsLabel((int)points, obj);
        AudioManager.Instance.PlayGameRandomMallet();

        infoController.SetCredits(Data.Instance.CurrentCredits());
    }

    /// <summary>
    /// A small hit removes 10 streak points (floored at 0) and 12 health; from full health, the
    /// ninth hit takes health from 4 to −8 and ends the game.
    /// </summary>
    public void LittleObjectBeatPlayer()
    {
        if (gameIsOver)
            return;

        stateController.streakPercent = stateController.streakPercent >= 10 ? stateController.streakPercent - 10 : 0;
        progressBarController.SetPercent(stateController.streakPercent);
        // Reapplies the current intensity to the spawner; it does not change the intensity value.
        GamespeedChanged();
        AudioManager.Instance.PlayGameSmallFailure();
        health -= 12.0f;
        infoController.SetHealthBarPercent(health);
        cameraShakeQualityWrapper.LittleShake();
        print("Lil beat player: " + health);
        if (health <= 0)
        {
            GameOver();
        }
    }

    /// <summary>
    /// A big hit costs 25 health but leaves the streak alone, so four big hits from full health end
    /// the game.
    /// </summary>
    public void BigObjectBeatPlayer()
    {
        if (gameIsOver)
            return;

        health -= 25.0f;
        infoController.SetHealthBarPercent(health);
        cameraShakeQualityWrapper.BigShake();
        print("Big beat player: " + health);
        if (health <= 0)
        {
            GameOver();
        }
    }

    public void DisplayMathProblemResults(int points, Attempt attempt)
    {
        SpawnMathProblemPointsLabels(points, attempt);

        infoController.UpdateMasteredFraction();
    }

    public void SpawnMathProblemPointsLabels(int points, Attempt attempt)
    {
        pointsLabelSpawner.SpawnMathProblemLabels(spaceShip, worldDisplay, points, attempt, 0, -30);
    }

    public void SpawnSmallPointsLabel(int points, GameObject asteroid)
    {
        pointsLabelSpawner.SpawnLittleLabelOnObject(asteroid, worldDisplay, points, 0, -100);
    }

    /// <summary>
    /// Health is capped at 100; for example, 90 + 25 gives 100.
    /// </summary>
    public void AddHealth(float h)
    {
        health = (health + h > 100) ? 100 : health + h;
        infoController.SetHealthBarPercent(health);
    }

    public void StreakSet()
    {
        progressBarController.SetPercent(stateController.streakPercent);
    }

    /// <summary>
    /// After game over the clock label stays at its last value.
    /// </summary>
    public void TimeUpdated(string formattedTime)
    {
        if (!gameIsOver)
            infoController.SetClock(formattedTime);
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so the 0.6 second delay does not stretch
    /// while play is slowed.
    /// </summary>
    private IEnumerator ShowDigits()
    {
        yield return new WaitForSecondsRealtime(.6f);
        buttonInputController.SetActivated(true);
        buttonInputController.SetNumberButtonsInteractable(true);
    }

    public void SetCurrentMathObject(GameObject currentMathObject)
    {
        radiationWave = currentMathObject;
    }

    public bool CanChangeTime()
    {
        return stateController.roundStarted;
    }

    /// <summary>
    /// Loops until the coroutines are stopped, adding 0.07 every five seconds and passing the new
    /// value to the spawner.
    /// </summary>
    private IEnumerator IncreaseGameSpeed()
    {
        while (true)
        {
            yield return new WaitForSeconds(5.0f);
            currentStreakIntensity += .07f;
            GamespeedChanged();
        }
    }

    /// <summary>
    /// Only the ordinary asteroid spawner gets the factor; the math spawner is not changed.
    /// </summary>
    public void GamespeedChanged()
    {
        asteroidSpawner.GetComponent<RacerSpawner>().SetFactor(currentStreakIntensity);
    }

    public float GetStreakSpeedFactor()
    {
        return 0f;
    }

    /// <summary>
    /// The racer has no learning screens, so both learning navigation calls throw.
    /// </summary>
    public void LearningNextTouched()
    {
        throw new Exception("LearningNextTouched () should not be implemented in the racer game");
    }

    public void LearningBackTouched()
    {
        throw new Exception("LearningBackTouched () should not be implemented in the racer game");
    }

    public void PrepareToChangeScenes()
    {
    }

    public void NextRoundPressed()
    {
    }

    public void ShowMessage(string text)
    {
    }
}
