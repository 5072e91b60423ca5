/*
 * Runs one Earth Defender round by linking the HUD controllers, the spawners and the turret. Awake
 * gathers components from the HUD-tagged object and from named references. Start shows the opening
 * screens with the spawners off. When the initial countdown ends, the spawners come back on and
 * the clock and a speed-ramp coroutine start. A math question slows time, zooms the camera and
 * locks the turret; the answer runs a coroutine that restores speed and resets the laser spread
 * from the streak. Collision scripts call in to award credits, change health or add bombs, and
 * once GameOver sets its flag the question, credit, health and clock handlers return at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DefenderEventController : MonoBehaviour, IEventController
{
    /// <summary>
    /// Canvas on which floating points labels are spawned.
    /// </summary>
    private Canvas worldDisplay;
    private CameraZoomControl cameraZoom;

    /// <summary>
    /// Every active object tagged "Spawner" at Awake; they are switched off and on as a group at
    /// countdown, round start and game end.
    /// </summary>
    private GameObject[] spawners;
	/// <summary>
	/// Also reached by name, because GameOver switches these off by name and the asteroid spawner
	/// alone receives the speed factor.
	/// </summary>
	private GameObject asteroidSpawner, mathAsteroidSpawner;
	private PointsLabelSpawner pointsLabelSpawner;
	private GameObject defenderTurret;
	private DefenderTurretRotation turretRotation;
	private DefenderLaserSpawner turretLaserSpawner;

    private PauseMenuController pauseMenuController;
	private PostGameMenuController postGameMenuController;
	private ProgressBarController progressBarController;
	private TimeController timeController;
	private FlashMessageController flashMessageController;
	private ButtonInputController buttonInputController;
	private StateController stateController;
    private QuestionDisplayController questionDisplayController;
	private InfoController infoController;
	private MathController mathController;
	private HUDRankingPanelController rankingPanelController;
	private InputState inputState;

	private Queue<Problem> problemsQueue;
	/// <summary>
	/// Taken from MathController in QuestionStarted and used for the mastery lookups when a
	/// math-problem label is spawned.
	/// </summary>
	private Problem currentProblem;
	/// <summary>
	/// Set through SetCurrentMathObject; the object the next math-problem points label is placed
	/// on.
	/// </summary>
	private GameObject mathsteroid;
	private CameraShakeQualityWrapper cameraShakeQualityWrapper;

    private bool firstQuestionPassed = false;

    /// <summary>
    /// Health on a 0 to 100 scale. Small hits cost 5 and big hits cost 25, so 20 small or 4 big
    /// hits from full end the game.
    /// </summary>
    private float health = 100f;
	/// <summary>
	/// Grows by 0.07 every 5 seconds in IncreaseGameSpeed; after 30 seconds it is 1.42.
	/// </summary>
	private float currentStreakIntensity = 1;
	/// <summary>
	/// Speed handed to TimeController while a question is on screen; an answer restores it to 1.
	/// </summary>
	private float mathTimescale = 0.1f;
	/// <summary>
	/// Set only by GameOver and never cleared here.
	/// </summary>
	private bool gameIsOver = false;

	/// <summary>
	/// All lookups happen here so that Start and the event handlers can use them. A component
	/// missing from the HUD object gives null through "as".
	/// </summary>
	void Awake ()
	{
        GameObject hud = GameObject.FindGameObjectWithTag("HUD");

        pauseMenuController = hud.GetComponent(typeof(PauseMenuController)) as PauseMenuController;
		postGameMenuController = hud.GetComponent(typeof(PostGameMenuController)) as PostGameMenuController;
        progressBarController = hud.GetComponent(typeof(ProgressBarController)) as ProgressBarController;
		timeController = hud.GetComponent(typeof(TimeController)) as TimeController;
		flashMessageController = hud.GetComponent(typeof(FlashMessageController)) as FlashMessageController;
		buttonInputController = hud.GetComponent(typeof(ButtonInputController)) as ButtonInputController;
		stateController = hud.GetComponent(typeof(StateController)) as StateController;
        questionDisplayController = hud.GetComponent(typeof(QuestionDisplayController)) as QuestionDisplayController;
        infoController = hud.GetComponent(typeof(InfoController)) as InfoController;
		mathController = hud.GetComponent(typeof(MathController)) as MathController;
		pointsLabelSpawner = hud.GetComponent(typeof(PointsLabelSpawner)) as PointsLabelSpawner;

		rankingPanelController = ReferenceManager.Instance.Find("RankingPanel").GetComponent<HUDRankingPanelController>();

		worldDisplay = ReferenceManager.Instance.Find("WorldDisplay").GetComponent<Canvas>();

		defenderTurret = ReferenceManager.Instance.Find("DefenderTurretBlaster");
		inputState = defenderTurret.GetComponent<InputState>();

        // FindGameObjectsWithTag returns only active objects, so a spawner that is inactive at
        // this point is never toggled by this controller.
        spawners = GameObject.FindGameObjectsWithTag("Spawner");
		asteroidSpawner = ReferenceManager.Instance.Find("DefenderAsteroidSpawner");
		mathAsteroidSpawner = ReferenceManager.Instance.Find("DefenderMathAsteroidSpawner");

        cameraShakeQualityWrapper = Camera.main.GetComponent<CameraShakeQualityWrapper>();
    }

	void Start()
	{
		mathController.gameMode = GameMode.Game;
        cameraZoom = Camera.main.GetComponent<CameraZoomControl>();

        // Spawners stay off through the initial countdown; StartRound switches them back on.
        foreach(GameObject spawner in spawners)
        {
            spawner.SetActive(false);
        }

        Singleton<AudioManager>.Instance.DefenderWelcome();
        // The round clock counts up, and GameOver reports its seconds as gameplay time.
        timeController.countDirectionIsDown = false;
        timeController.StartInitialCountdown(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Blast"));

		turretLaserSpawner = defenderTurret.GetComponent<DefenderLaserSpawner>();
		turretRotation = defenderTurret.GetComponent<DefenderTurretRotation>();

        infoController.SetHealthBarPercent(health);
        infoController.HideEnergyBar();
        infoController.SetReasonLabels(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("blastTheAsteroid"), string.Empty);
        questionDisplayController.ShowGameTestDisplay();
        Singleton<AudioManager>.Instance.PlayGameSong(GameType.Defender);
        Singleton<Data>.Instance.SetSprintGameType("Earth Defender");
        // The number pad is shown only while a question is open.
        buttonInputController.SetNumberButtonsVisible(false);
        rankingPanelController.Hide();
    }

    public void UpdateCountdownDisplay(string text)
	{
		infoController.SetCountdownLabel (text);
	}
		
	/// <summary>
	/// The end of the initial countdown is what starts play.
	/// </summary>
	public void InitialCountdownOver()
	{
        StartRound();
    }

	/// <summary>
	/// The speed ramp started here keeps running until StopAllCoroutines is called or the object is
	/// deactivated.
	/// </summary>
	private void StartRound()
	{
        foreach(GameObject spawner in spawners)
        {
            spawner.SetActive(true);
        }
        stateController.RoundBegan ();
		Singleton<Data>.Instance.StartRound();
		timeController.StartClock ();
		StartCoroutine (IncreaseGameSpeed ());
	}
		
	/// <summary>
	/// Digits count only while a question is open and not yet answered. The display is fed the old
	/// attempt plus the new number before MathController records the digit.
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
	/// Disabling the laser spawner component stops normal firing during the question, and
	/// MathProblemAnswered turns it back on. The turret is locked on target and time is slowed to
	/// mathTimescale.
	/// </summary>
	public void QuestionStarted ()
	{
        if (gameIsOver) { return; }
		buttonInputController.SetNumberButtonsVisible (true);
		currentProblem = mathController.GetNextProblem ();
		infoController.WarningTimeDisplay ();
		stateController.QuestionStarted ();
        questionDisplayController.QuestionStarted(currentProblem);
        timeController.SetSpeed(mathTimescale, 0.5f);
		timeController.StartMathCountdown ();
        turretRotation.lockMode = DefenderTurretLockMode.OnTarget;
        turretLaserSpawner.enabled = false;
        cameraZoom.Zoom();
    }

	/// <summary>
	/// A right answer holds at speed 0.3 for 0.3 seconds, fires the super laser and frees the
	/// turret one second later. The music tier is the streak divided by 25 and floored, so a streak
	/// of 60 plays tier 2.
	/// </summary>
	public void QuestionRight()
	{
        if (gameIsOver) { return; }
		timeController.isEnabled = false;
		stateController.QuestionAnswered (true);
        questionDisplayController.QuestionAnsweredCorrect();
		StartCoroutine (MathProblemAnswered (0.3f,0.3f));
        turretLaserSpawner.ShootSuperLaser();
        StartCoroutine(TurnOffTurretLockMode());
        Singleton<AudioManager>.Instance.PlayGameStreak(Convert.ToInt32(System.Math.Floor((float)(stateController.streakPercent / 25))));
        cameraShakeQualityWrapper.BigShake();
    }

	/// <summary>
	/// A wrong answer holds at speed 1 for 3 seconds, fires nothing and frees the turret at once.
	/// </summary>
	public void QuestionWrong()
	{
        if (gameIsOver) { return; }
        timeController.isEnabled = false;
		stateController.QuestionAnswered (false);
        questionDisplayController.QuestionAnsweredIncorrect();
		StartCoroutine (MathProblemAnswered (1,3f));
        turretRotation.lockMode = DefenderTurretLockMode.Free;
        Singleton<AudioManager>.Instance.PlayGameLargeFailure();
    }

	/// <summary>
	/// The first part runs at once inside the caller's StartCoroutine: it hides the pad, unzooms,
	/// re-enables firing and scores the attempt with the streak tier. After waitTime seconds at
	/// pauseSpeed, normal speed and the calm display return.
	/// </summary>
	private IEnumerator MathProblemAnswered(float pauseSpeed, float waitTime)
	{
		buttonInputController.SetNumberButtonsVisible (false);
		cameraZoom.UnZoom();
        turretLaserSpawner.enabled = true;
        mathController.SubmitAttempt();
		mathController.CalculateScore(stateController.streakPercent/25);
		mathController.ResetAnswer();

		timeController.SetSpeed (pauseSpeed, 0.5f);
		yield return new WaitForSeconds (waitTime);
		timeController.isEnabled = true;
		timeController.SetSpeed (1, 0.5f);
		timeController.EndMathCountdown ();
        infoController.SafeTimeDisplay();
        stateController.QuestionEnded();
        questionDisplayController.QuestionEnded();

        // The spread is recomputed from the streak as it stands after the question ends.
        defenderTurret.GetComponent<DefenderLaserSpawner>().SetFactor(stateController.streakPercent);
    }

	/// <summary>
	/// Credits come to streak divided by 25, times 3, times weight. A streak of 50 with weight 1
	/// gives 6; a result of 0 is raised to 1, so each hit pays at least one credit.
	/// </summary>
	public void EarnCreditsFromObject(GameObject obj, int weight)
	{
        if (gameIsOver) { return; }
        float pointsEarned = (stateController.streakPercent / 25) * 3.0f * weight;
		pointsEarned = (pointsEarned != 0) ? pointsEarned : 1;
		Singleton<Data>.Instance.AddCredits((int)pointsEarned);

		SpawnSmallPointsLabel((int)pointsEarned, obj);
		infoController.SetCredits (Singleton<Data>.Instance.CurrentCredits ());
		Singleton<AudioManager>.Instance.PlayGameRandomMallet ();
		defenderTurret.GetComponent<DefenderLaserSpawner>().SetFactor((int)stateController.streakPercent);
        cameraShakeQualityWrapper.LittleShake();
    }

	/// <summary>
	/// Costs 5 streak, floored at 0 (12 becomes 7, 3 becomes 0), and 5 health. The progress bar and
	/// laser spread follow the new streak.
	/// </summary>
	public void LittleObjectBeatPlayer()
	{
        if (gameIsOver) { return; }
        stateController.streakPercent = (stateController.streakPercent >= 5) ? stateController.streakPercent - 5 : 0;
        Singleton<AudioManager>.Instance.PlayGameSmallFailure();
        progressBarController.SetPercent(stateController. streakPercent);
        defenderTurret.GetComponent<DefenderLaserSpawner>().SetFactor(stateController.streakPercent);
        health -= 5;
        infoController.SetHealthBarPercent(health);
        cameraShakeQualityWrapper.TinyShake();
        if (health <= 0)
        {
            GameOver();
        }
    }

	/// <summary>
	/// Costs 25 health and leaves the streak unchanged.
	/// </summary>
	public void BigObjectBeatPlayer()
	{
        if (gameIsOver) { return; }
        health -= 25;
        infoController.SetHealthBarPercent(health);
        cameraShakeQualityWrapper.BigShake();
        if (health <= 0)
        {
            GameOver();
        }
    }

	/// <summary>
	/// Takes negative amounts for damage, as the spaceship collision does with -25.
	/// </summary>
	public void GotHealth(int healthPoints)
	{
        if (gameIsOver) { return; }
        health += healthPoints;
		// Health is capped at 100. Negative amounts, such as a spaceship hit, lower it with no
		// floor, and a health of 0 or less ends the game.
		if(health > 100)
		{
			health = 100;
		}
        infoController.SetHealthBarPercent(health);
        if (health <= 0)
        {
            GameOver();
        }
    }

	/// <summary>
	/// Each stocked bomb replaces one trigger shot in DefenderLaserSpawner. This handler still
	/// works after game over.
	/// </summary>
	public void GotBombs()
	{
		turretLaserSpawner.AddBombs(5);
	}

	/// <summary>
	/// When StateController refuses a pause, only the denial message is shown and time keeps
	/// running.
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

	/// <summary>
	/// Does nothing when pausing is not allowed.
	/// </summary>
	public void UnPause()
	{
		if (stateController.CanPauseTime())
		{
			pauseMenuController.HidePauseMenu();
			timeController.UnPause();
		}
	}

	public void MainMenuPressed()
	{
		// Stops the speed ramp and any answer coroutine before the scene changes.
		StopAllCoroutines ();
		Singleton<SceneLoader>.Instance.NavigateToDashboard (string.Empty);
	}

	public void LogoutPressed()
	{
        StopAllCoroutines();
        Singleton<SceneLoader>.Instance.Logout(false);
	}

	/// <summary>
	/// Only switches the tagged spawners off; GameOver does the full teardown.
	/// </summary>
	public void GameEnding()
	{
        foreach(GameObject spawner in spawners)
        {
            spawner.gameObject.SetActive(false);
        }
    }

	public void GameOver()
	{
        // The guard makes the teardown run once even if several hits push health below zero in a
        // row.
        if (gameIsOver == false)
        {
            gameIsOver = true;
			foreach (GameObject spawner in spawners)
			{
				spawner.gameObject.SetActive(false);
			}
			infoController.HideAll();
			buttonInputController.SetNumberButtonsVisible(false);
            questionDisplayController.QuestionEnded();
            inputState.SetVirtualKeyVisibility(false);
            stateController.RoundEnd();
            timeController.SetSpeed(0, 0.5f);
            // Deactivating the turret's parent object stops its input and firing.
            defenderTurret.transform.parent.gameObject.SetActive(false);
			mathAsteroidSpawner.SetActive(false);
			asteroidSpawner.SetActive(false);
            Singleton<Data>.Instance.EndRound(timeController.GameplaySeconds());
            postGameMenuController.ShowPostGameMenu();
        }
	}

    public bool IsGameOver()
    {
        return gameIsOver;
    }

	public void TimeUpdated(string formattedTime)
	{
        // The clock label stays frozen after game over.
        if (gameIsOver == false)
        {
            infoController.SetClock(formattedTime);
        }
    }

	public void StreakSet()
	{
		progressBarController.SetPercent(stateController.streakPercent);
	}

	public bool CanChangeTime()
	{
		// Time changes are allowed only after StartRound has run.
		return stateController.roundStarted;
	}

	public void TotalCreditsUpdated(int points)
	{
		infoController.SetCredits (points);
    }

    public void SetCurrentMathObject(GameObject currentMathObject)
    {
        mathsteroid = currentMathObject;
    }

    /// <summary>
    /// Keeps the turret on target for one second after a right answer, then lets it swing free.
    /// </summary>
    private IEnumerator TurnOffTurretLockMode()
    {
        yield return new WaitForSeconds(1);
        turretRotation.lockMode = DefenderTurretLockMode.Free;
    }

    public void DisplayMathProblemResults(int points, Attempt attempt)
    {
        SpawnMathProblemPointsLabel (points, attempt);
        infoController.SetCredits (points);
        infoController.UpdateMasteredFraction();
    }

    public void SpawnMathProblemPointsLabel(int points, Attempt attempt)
    {
        int mastery = Singleton<Data>.Instance.currentSprint.CurrentMastery(currentProblem);
        int cardsUnlocked = Singleton<Data>.Instance.currentSprint.LearningCardsUnlocked(currentProblem);
        // The label is placed on the object recorded by SetCurrentMathObject.
        pointsLabelSpawner.SpawnMathProblemLabels(mathsteroid, worldDisplay, points, attempt, 0, -1000);
    }

	public void SpawnSmallPointsLabel(int points, GameObject asteroid)
	{
		pointsLabelSpawner.SpawnLittleLabelOnObject (asteroid, worldDisplay, points, 0, -30);
	}
		
	/// <summary>
	/// Endless ramp: every 5 seconds the intensity rises by 0.07 and is pushed to the asteroid
	/// spawner.
	/// </summary>
	private IEnumerator IncreaseGameSpeed()
	{
		while(true)
		{
			yield return new WaitForSeconds(5);
			currentStreakIntensity += 0.07F;
			GamespeedChanged();
		}
	}

	public void GamespeedChanged()
	{
		// Only the plain asteroid spawner is sped up; the math asteroid spawner does not receive
		// the factor.
		asteroidSpawner.GetComponent<DefenderSpawner>().SetFactor(currentStreakIntensity);
	}

    public void LearningNextTouched()
    {
        // These interface members throw, so calling them in this game fails at once.
        throw new Exception("LearningNextTouched () should not be implemented in the defender game");
    }

    public void LearningBackTouched()
    {
        throw new Exception("LearningBackTouched () should not be implemented in the defender game");
    }

    /// <summary>
    /// The turret game reports no streak speed factor.
    /// </summary>
    public float GetStreakSpeedFactor()
    {
        return 0;
    }

    /// <summary>
    /// These interface members have nothing to do in this game.
    /// </summary>
    public void NextRoundPressed()
    {
        return;
    }

    public void ShowMessage(string text)
    {
      return;
    }

    public void PrepareToChangeScenes()
    {
      return; 
    }
}
