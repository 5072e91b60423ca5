/*
 * Runs one round of the platform game and passes events between the robot, the HUD controllers and
 * the math spawner. Awake gathers references by tag and through ReferenceManager. Start plays the
 * song, fills the bars and begins a countdown; InitialCountdownOver then starts the round with an
 * energy drain loop and a speed-up loop. QuestionStarted slows time and shows the number pad.
 * QuestionRight or QuestionWrong then score the attempt and bring play back through
 * MathProblemAnswered. Health and energy live here, and GameOver ends the round once, after which
 * several handlers return early.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PlatformEventController : MonoBehaviour, IEventController
{

    /// <summary>
    /// worldDisplay carries the small point labels placed on collected objects, and
    /// screenOverlayDisplay carries the math result labels.
    /// </summary>
    private Canvas worldDisplay;
    private Canvas hudDisplay;
    private Canvas screenOverlayDisplay;

    /// <summary>
    /// Cleared when a question starts and set again ten scaled seconds after an answer by
    /// SetShouldGiveMathProblem.
    /// </summary>
    private bool shouldGiveMathProblem = false;

    private PlatformMathSpawner mathSpawner;
    private CameraZoomControl cameraZoom;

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
    private PointsLabelSpawner pointsLabelSpawner;

    private GameObject robot;
    private Rigidbody2D robotBody;
    private PlatformRobotMovement robotMovement;
    private ParticleSystem robotExplosion;

    private bool firstQuestionPassed = false;
    /// <summary>
    /// Set at the start of GameOverDelay. Once true, the question, damage, credit and clock
    /// handlers return early, and DecreaseEnergy stops.
    /// </summary>
    private bool gameIsOver = false;
    /// <summary>
    /// The station whose forcefield QuestionRight disables. SetCurrentMathObject stores it, and it
    /// is null until that is called.
    /// </summary>
    private GameObject currentPowerStation;

    private AudioSource explosionAudioSource;
    /// <summary>
    /// One clip is picked at random for the game-over and big-hit sounds, so the array needs at
    /// least one entry.
    /// </summary>
    public AudioClip[] explosions;

    private PlatformRollingAsteroidMovement rollingAsteroid;
    private CameraShakeQualityWrapper cameraShakeQualityWrapper;
    /// <summary>
    /// Target speed handed to timeController.SetSpeed while a question is open, compared with 1.0
    /// once it is answered.
    /// </summary>
    private float mathTimescale = 0.005f;

    private int streakSpeedFactor = 35;
    private Problem currentProblem;
    private InputState inputState;
    /// <summary>
    /// Sped up together with the robot every five seconds by IncreaseSpeed. Awake does not fill
    /// this array, so it must be set from outside.
    /// </summary>
    public PlatformDustSpeedController[] platformDustSpeedControllers;

    /// <summary>
    /// Both values run up to 100 and are capped there when raised. Health under 1 makes the rolling
    /// asteroid run over the robot, and energy drained past 0 costs health instead.
    /// </summary>
    private float health = 100.0f;
    private float energy = 100.0f;

    void Awake()
    {
        // These lookups need objects tagged Player, RollingAsteroid and HUD, or these lines throw.
        // The HUD object must carry every controller fetched below for later calls to work.
        robot = GameObject.FindGameObjectWithTag("Player");
        robotExplosion = robot.GetComponent<DeathScript>().explosion;
        robotMovement = robot.GetComponent<PlatformRobotMovement>();
        rollingAsteroid = GameObject.FindGameObjectWithTag("RollingAsteroid").GetComponent<PlatformRollingAsteroidMovement>();
        robotBody = robot.GetComponent(typeof(Rigidbody2D)) as Rigidbody2D;
        inputState = robot.GetComponent<InputState>();

        GameObject hudObject = GameObject.FindGameObjectWithTag("HUD");
        pauseMenuController = hudObject.GetComponent(typeof(PauseMenuController)) as PauseMenuController;
        postGameMenuController = hudObject.GetComponent(typeof(PostGameMenuController)) as PostGameMenuController;
        progressBarController = hudObject.GetComponent(typeof(ProgressBarController)) as ProgressBarController;
        timeController = hudObject.GetComponent(typeof(TimeController)) as TimeController;
        flashMessageController = hudObject.GetComponent(typeof(FlashMessageController)) as FlashMessageController;
        stateController = hudObject.GetComponent(typeof(StateController)) as StateController;
        questionDisplayController = hudObject.GetComponent(typeof(QuestionDisplayController)) as QuestionDisplayController;
        infoController = hudObject.GetComponent(typeof(InfoController)) as InfoController;
        mathController = hudObject.GetComponent(typeof(MathController)) as MathController;
        rankingPanelController = ReferenceManager.Instance.Find("RankingPanel").GetComponent<HUDRankingPanelController>();

        buttonInputController = hudObject.GetComponent(typeof(ButtonInputController)) as ButtonInputController;

        pointsLabelSpawner = hudObject.GetComponent(typeof(PointsLabelSpawner)) as PointsLabelSpawner;
        explosionAudioSource = this.GetComponent<AudioSource>();
        worldDisplay = ReferenceManager.Instance.Find("WorldDisplay").GetComponent<Canvas>();
        hudDisplay = ReferenceManager.Instance.Find("HUD").GetComponent<Canvas>();
        screenOverlayDisplay = ReferenceManager.Instance.Find("ScreenOverlayDisplay").GetComponent<Canvas>();
        mathSpawner = ReferenceManager.Instance.Find("PlatformMathSpawner").GetComponent<PlatformMathSpawner>();
        cameraShakeQualityWrapper = Camera.main.GetComponent<CameraShakeQualityWrapper>();
    }

    /// <summary>
    /// Runs after every Awake, so all references are ready. The round itself waits for
    /// InitialCountdownOver.
    /// </summary>
    void Start()
    {
        Singleton<AudioManager>.Instance.PlayGameSong(GameType.Platform);

        cameraZoom = Camera.main.GetComponent<CameraZoomControl>();
        // Kept off during the countdown so no power station spawns before StartRound turns it back
        // on.
        mathSpawner.gameObject.SetActive(false);
        mathController.gameMode = GameMode.Game;
        timeController.countDirectionIsDown = false;
        timeController.StartInitialCountdown(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Run"));
        infoController.SetHealthBarPercent(health);
        infoController.SetEnergyBarPercent(energy);
        infoController.SetReasonLabels(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("DisableTheForceField"), string.Empty);
        questionDisplayController.ShowGameTestDisplay();
        Singleton<Data>.Instance.SetSprintGameType("Moon Walker");
        buttonInputController.SetNumberButtonsVisible(false);
        rankingPanelController.Hide();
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
    /// Reactivating the spawner restarts its spawn cycle on enable. The clock and the two endless
    /// loops start only here, after the countdown.
    /// </summary>
    private void StartRound()
    {
        mathSpawner.gameObject.SetActive(true);

        stateController.RoundBegan();

        if (Singleton<Data>.Instance != null)
        {
            Singleton<Data>.Instance.StartRound();
        }

        timeController.StartClock();

        StartCoroutine(DecreaseEnergy());
        StartCoroutine(IncreaseSpeed());
    }

    /// <summary>
    /// Waits in real time, so the 0.6 second delay holds even while game time is slowed for the
    /// question. Until then the number buttons are visible but cannot be pressed.
    /// </summary>
    IEnumerator ShowDigits()
    {
        yield return new WaitForSecondsRealtime(0.6f);
        buttonInputController.SetActivated(true);
        buttonInputController.SetNumberButtonsInteractable(true);
    }

    public void QuestionStarted()
    {
        if (gameIsOver)
        {
            return;
        }

        // If the asteroid is already rolling over the robot, no question is shown and the spawner
        // is switched off so no more stations arrive.
        if (rollingAsteroid.isRollingOverPlayer)
        {
            mathSpawner.gameObject.SetActive(false);
            return;
        }
        
        shouldGiveMathProblem = false;
        buttonInputController.SetActivated(true);
        buttonInputController.SetNumberButtonsVisible(true);
        // The buttons appear disabled here and become interactable in ShowDigits.
        buttonInputController.SetNumberButtonsInteractable(false);

        StartCoroutine(ShowDigits());

        inputState.SetVirtualKeyVisibility(false);

        currentProblem = mathController.GetNextProblem();
        infoController.WarningTimeDisplay();
        stateController.QuestionStarted();
        questionDisplayController.QuestionStarted(currentProblem);
        
        // Slows play to mathTimescale for the question. MathProblemAnswered and TempFixSetTime
        // bring the speed back to 1.0.
        timeController.SetSpeed(mathTimescale, 0.7f);
        timeController.StartMathCountdown();
        
        // The spawner stays off while a question is open and is reactivated by
        // MathProblemAnswered.
        mathSpawner.gameObject.SetActive(false);

        cameraZoom.Zoom();
    }

    /// <summary>
    /// Ignored unless a problem is open and not yet answered. The display gets
    /// currentAttemptedAnswer combined with the new digit before mathController.NumberEntered
    /// records it.
    /// </summary>
    public void NumberEntered(int number)
    {
        if (stateController.inMathProblem && !stateController.inMathProblemAnswered)
        {
            Singleton<AudioManager>.Instance.PlayRandomClick();

            questionDisplayController.AnswerUpdated(mathController.currentAttemptedAnswer + number);

            mathController.NumberEntered(number);
        }

    }

    /// <summary>
    /// Needs currentPowerStation set through SetCurrentMathObject, because it is dereferenced here
    /// to drop that station's forcefield. The clock stays disabled until MathProblemAnswered turns
    /// it back on after its wait.
    /// </summary>
    public void QuestionRight()
    {
        if (gameIsOver)
        {
            return;
        }

        currentPowerStation.GetComponent<PlatformPowerStationRobotInteractions>().DisableForcefield();
        robot.GetComponent<PlatformRobotMovement>().Enable();
        timeController.isEnabled = false;
        stateController.QuestionAnswered(true);
        questionDisplayController.QuestionAnsweredCorrect();
        StartCoroutine(MathProblemAnswered(pauseSpeed:0.3f, waitTime: 1.0f));
        // The streak sound level is streakPercent / 25, floored. A streak of 60 plays level 2, and
        // anything below 25 plays level 0.
        Singleton<AudioManager>.Instance.PlayGameStreak(Convert.ToInt32(Math.Floor((float)(stateController.streakPercent / 25))));
        GamespeedChanged();
    }

    /// <summary>
    /// Unlike QuestionRight, this leaves the forcefield up and plays the large failure sound. The
    /// rest of the cleanup is shared through MathProblemAnswered.
    /// </summary>
    public void QuestionWrong()
    {
        if (gameIsOver)
        {
            return;
        }

        robot.GetComponent<PlatformRobotMovement>().Enable();
        timeController.isEnabled = false;
        stateController.QuestionAnswered(false);
        questionDisplayController.QuestionAnsweredIncorrect();
        StartCoroutine(MathProblemAnswered(pauseSpeed:0.3f, waitTime: 1.0f));
        Singleton<AudioManager>.Instance.PlayGameLargeFailure();
        GamespeedChanged();
    }

    /// <summary>
    /// Shared answer cleanup. It undoes the zoom, moves speed back toward 1.0, swaps the number
    /// buttons for the virtual keys, and restarts the spawner and the ten-second
    /// shouldGiveMathProblem timer. The attempt is submitted and scored before ResetAnswer clears
    /// it, with the score using the same streakPercent / 25 step as the streak sound.
    /// </summary>
    IEnumerator MathProblemAnswered(float pauseSpeed, float waitTime)
    {
        cameraZoom.UnZoom();

        timeController.SetSpeed(1.0f, 0.052f);
        inputState.SetVirtualKeyVisibility(true);

        buttonInputController.SetNumberButtonsVisible(false);

        mathSpawner.gameObject.SetActive(true);
        StartCoroutine(SetShouldGiveMathProblem());

        mathController.SubmitAttempt();
        mathController.CalculateScore(stateController.streakPercent / 25);
        mathController.ResetAnswer();
        
        // A scaled wait, so in real time it stretches while game time is still slowed. Only after
        // it does the clock come back and the HUD leave question mode.
        yield return new WaitForSeconds(waitTime);

        timeController.isEnabled = true;
        timeController.EndMathCountdown();
        infoController.SafeTimeDisplay();
        stateController.QuestionEnded();
        questionDisplayController.QuestionEnded();
        StartCoroutine(TempFixSetTime());
    }

    /// <summary>
    /// One real second later, sets speed to 1.0 with 0.0 as the second argument, unless
    /// Time.timeScale is 0. That keeps a stopped game from being restarted here.
    /// </summary>
    IEnumerator TempFixSetTime()
    {
        yield return new WaitForSecondsRealtime(1.0f);
        if (Time.timeScale > 0.0f)
        {
            timeController.SetSpeed(1.0f, 0.0f);
        }
    }

    /// <summary>
    /// StateController decides whether time may stop. When it refuses, only a pause-denied notice
    /// is shown.
    /// </summary>
    public void Pause()
    {
        if (stateController.CanPauseTime())
        {
            timeController.Pause();
            pauseMenuController.ShowPauseMenu();
        }
        else
        {
            pauseMenuController.ShowPauseDenied();
        }
    }

    /// <summary>
    /// Does nothing when CanPauseTime is false, so the menu stays as it is.
    /// </summary>
    public void UnPause()
    {
        if (stateController.CanPauseTime())
        {
            pauseMenuController.HidePauseMenu();
            timeController.UnPause();
        }
    }

    /// <summary>
    /// Stopping coroutines first ends the energy and speed loops and any pending answer or
    /// game-over steps before the scene changes.
    /// </summary>
    public void MainMenuPressed()
    {
        StopAllCoroutines();
        Singleton<SceneLoader>.Instance.NavigateToDashboard(string.Empty);
    }

    public void LogoutPressed()
    {
        StopAllCoroutines();
        Singleton<SceneLoader>.Instance.Logout(false);
    }

    /// <summary>
    /// Stops new stations and drops the forcefield of every object still tagged PowerStation.
    /// </summary>
    public void GameEnding()
    {
        mathSpawner.gameObject.SetActive(false);

        GameObject[] powerStations = GameObject.FindGameObjectsWithTag("PowerStation");

        foreach (GameObject powerStation in powerStations)
        {
            powerStation.GetComponent<PlatformPowerStationRobotInteractions>().DisableForcefield();
        }
    }

    /// <summary>
    /// GameOverDelay sets gameIsOver before its first yield, and StartCoroutine runs up to that
    /// yield at once, so a repeated call is ignored.
    /// </summary>
    public void GameOver()
    {
        if (!gameIsOver)
        {
            StartCoroutine(GameOverDelay());
        }
    }

    public bool IsGameOver()
    {
        return gameIsOver;
    }

    /// <summary>
    /// Input and the question display close at once, and gameIsOver blocks the other handlers.
    /// After one scaled second the robot is hidden: its collider and movement are turned off,
    /// gravity and velocity are removed, it is shrunk to 0.01 and its particles stop. The round is
    /// then closed in StateController and Data with the gameplay seconds, and the post-game menu is
    /// shown.
    /// </summary>
    IEnumerator GameOverDelay()
    {
        explosionAudioSource.PlayOneShot(explosions[UnityEngine.Random.Range(0, explosions.Length)]);
        questionDisplayController.QuestionEnded();
        buttonInputController.SetNumberButtonsVisible(false);
        inputState.SetVirtualKeyVisibility(false);
        gameIsOver = true;

        yield return new WaitForSeconds(1.0f);
        infoController.HideAll();
        
        robot.GetComponent<CircleCollider2D>().enabled = false;
        robot.GetComponent<PlatformRobotMovement>().enabled = false;

        Rigidbody2D body = robot.GetComponent<Rigidbody2D>();
        body.gravityScale = 0.0f;
        body.velocity = new Vector2(0.0f, 0.0f);
        robot.transform.localScale = new Vector3(0.01f,0.01f,0.01f);

        foreach (ParticleSystem p in robot.GetComponentsInChildren<ParticleSystem>())
        {
            p.Stop();
        }

        mathSpawner.enabled = false;
        stateController.RoundEnd();
        timeController.SetSpeed(0.0f, 0.5f);
        Singleton<Data>.Instance.EndRound(timeController.GameplaySeconds());

        postGameMenuController.ShowPostGameMenu();
        infoController.HideAll();
    }

    /// <summary>
    /// Credits grow with the streak and the object's weight. A streak of 50 with weight 1 gives 50
    /// / 25 * 1 * 1.3 = 2.6, truncated to 2. When the product is exactly 0, as with a zero streak,
    /// one credit is granted instead, and the same amount is shown on a label at the object.
    /// </summary>
    public void EarnCreditsFromObject(GameObject obj, int weight)
    {
        if (gameIsOver)
        {
            return;
        }

        float speedMultiplier = (stateController.streakPercent / 25) * weight * 1.3f;
        speedMultiplier = speedMultiplier != 0 ? speedMultiplier : 1;
        Singleton<Data>.Instance.AddCredits((int)(speedMultiplier));
        SpawnSmallPointsLabel((int)speedMultiplier, obj);
        infoController.SetCredits(Singleton<Data>.Instance.CurrentCredits());
    }

    /// <summary>
    /// Costs 5 streak points, floored at 0 (a streak of 3 becomes 0), and 15 health. The bar and
    /// asteroid distance are set from health before the loss, and AddHealth then refreshes the bar
    /// with the new value.
    /// </summary>
    public void LittleObjectBeatPlayer()
    {
        if (gameIsOver)
        {
            return;
        }
        
        stateController.streakPercent = stateController.streakPercent >= 5 ? stateController.streakPercent - 5 : 0;
        progressBarController.SetPercent(stateController.streakPercent);
        Singleton<AudioManager>.Instance.PlayGameSmallFailure();
        robotExplosion.Play();
        infoController.SetHealthBarPercent(health);
        rollingAsteroid.SetTargetDistancePercent(health);
        cameraShakeQualityWrapper.LittleShake();
        AddHealth(h: -15.0f);
    }

    /// <summary>
    /// Leaves the streak alone and costs 25 health. As in LittleObjectBeatPlayer, the asteroid
    /// distance uses health from before this hit.
    /// </summary>
    public void BigObjectBeatPlayer()
    {
        if (gameIsOver)
        {
            return;
        }
        
        explosionAudioSource.PlayOneShot(explosions[UnityEngine.Random.Range(0, explosions.Length)]);
        infoController.SetHealthBarPercent(health);
        rollingAsteroid.SetTargetDistancePercent(health);
        robotExplosion.Play();
        cameraShakeQualityWrapper.BigShake();
        AddHealth(h: -25.0f);
    }

    public void DisplayMathProblemResults(int points, Attempt attempt)
    {
        SpawnMathProblemPointsLabel(points, attempt);
        infoController.UpdateMasteredFraction();
    }

    
    /// <summary>
    /// Only the upper end is capped at 100. A result under 1 sends the asteroid over the robot and
    /// cuts its horizontal speed, and each further call that stays under 1 repeats this. For
    /// example, 20 health minus 25 gives -5 and triggers it.
    /// </summary>
    public void AddHealth(float h)
    {
        health = (health + h) > 100.0f ? 100.0f : health + h;
        infoController.SetHealthBarPercent(health);

        if (health < 1.0f)
        {
            rollingAsteroid.RunOverPlayer();
            robotMovement.ReduceHorizontalSpeedTo(2000.0f);
        }
    }

    public void AddEnergy(float e)
    {
        energy = (energy + e) > 100.0f ? 100.0f : energy + e;
        infoController.SetEnergyBarPercent(energy);
    }

    /// <summary>
    /// Label size follows screen width, capped at 0.8. A width of 1920 gives 1920 / 5000 = 0.384,
    /// and 4000 pixels or more gives 0.8. The label is placed 70% across and 40% up the screen.
    /// </summary>
    public void SpawnMathProblemPointsLabel(int points, Attempt attempt)
    {
        float scale = Screen.width / 5000.0f;
        scale = scale > 0.8f ? 0.8f : scale;

        Vector3 position = new Vector3(Screen.width * 0.7f, Screen.height * 0.4f, 0.0f);
        pointsLabelSpawner.SpawnMathProblemLabels(position,
            screenOverlayDisplay, points, attempt,
            0, 0, scale, 0.15f, true);
    }

    public void SpawnSmallPointsLabel(int points, GameObject causeObject)
    {
        pointsLabelSpawner.SpawnLittleLabelOnObject(causeObject, worldDisplay, points, 0, 0);
    }

    public void NextRoundPressed()
    {
        // not implemented.  
    }

    public void ShowMessage(string text)
    {
        // not implemented ;
    }

    public void GamespeedChanged()
    {
        // not implemented.  
    }

    public void LearningNextTouched()
    {
        throw new System.Exception ("LearningNextTouched () should not be implemented in the platform game");
    }

    public void LearningBackTouched()
    {
        throw new System.Exception ("LearningBackTouched () should not be implemented in the platform game");
    }

    public void PrepareToChangeScenes()
    {
    }

    /// <summary>
    /// Every 0.35 scaled seconds energy falls by 1, so a full bar lasts about 35 seconds. After
    /// that, each tick takes 1 health and holds energy at 0. The loop ends on the first tick after
    /// gameIsOver is set.
    /// </summary>
    IEnumerator DecreaseEnergy()
    {
        bool shouldContinue = true;
        
        while (shouldContinue)
        {
        	yield return new WaitForSeconds(0.35f);
        
        	if (gameIsOver)
        	{
        	    shouldContinue = false;
        	    continue;
        	}
        	
            energy = energy - 1;
            
            if (energy < 0)
            {
                AddHealth(-1.0f);
                energy = 0;
            }

            infoController.SetEnergyBarPercent(energy);
        }
    }

    /// <summary>
    /// Every five scaled seconds this speeds up each dust controller and the robot together. It has
    /// no exit and runs until the component's coroutines are stopped.
    /// </summary>
    IEnumerator IncreaseSpeed()
    {
        while (true)
        {
            yield return new WaitForSeconds(5.0f);

            foreach (PlatformDustSpeedController dustSpeedController in platformDustSpeedControllers)
            {
                dustSpeedController.IncrementHorizontalSpeed();
            }
            
            robotMovement.IncrementHorizontalSpeed();
        }
    }

    public void SetCurrentMathObject(GameObject currentMathObject)
    {
        currentPowerStation = currentMathObject;
    }

    public void StreakSet()
    {
        progressBarController.SetPercent(stateController.streakPercent);
    }

    IEnumerator SetShouldGiveMathProblem()
    {
        yield return new WaitForSeconds(10.0f);
        shouldGiveMathProblem = true;
    }

    /// <summary>
    /// Ignored once the game is over.
    /// </summary>
    public void TimeUpdated(string formattedTime)
    {
        if (!gameIsOver)
        {
            infoController.SetClock(formattedTime);
        }
    }

    public void TotalCreditsUpdated(int points)
    {
        infoController.SetCredits(points);
    }

    public float GetHealth()
    {
        return health;
    }

    /// <summary>
    /// Time may change only after StateController marks the round as started.
    /// </summary>
    public bool CanChangeTime()
    {
        return stateController.roundStarted;
    }

    public float GetStreakSpeedFactor()
    {
        return streakSpeedFactor;
    }
}
