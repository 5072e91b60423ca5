/*
 * Runs a pretest or posttest round on the HUD object. Awake collects the HUD controllers and puts
 * the math controller in Test mode. Start shuffles the sprint's problems into a queue, makes the
 * clock count up, shows the welcome for the sprint type and begins the initial countdown. When the
 * countdown ends, the round starts and QuestionStarted takes problems from the queue one at a
 * time. Each answer passes through QuestionAnswered, which submits it and moves on to the next
 * problem; an empty queue leads to GameOver and the score menu. Events that only make sense in
 * other game modes either do nothing or throw.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class TestEventController : MonoBehaviour, IEventController {
	private PauseMenuController pauseMenuController;
	private PostTestMenuController postTestMenuController;
	private ProgressBarController progressBarController;
	private TimeController timeController;
	private FlashMessageController flashMessageController;
	private StateController stateController;
	private QuestionDisplayController questionDisplayController;
	private ButtonInputController buttonInputController;
	private InfoController infoController;
	private float mathTimescale = 0.1f;
	private MathController mathController;
	private HUDRankingPanelController rankingPanelController;
	bool hasSubmittedSprint;
	bool gameIsOver;

	// Use this for initialization
	void Awake () {
		GameObject hud = GameObject.FindGameObjectWithTag("HUD");
		pauseMenuController = hud.GetComponent(typeof(PauseMenuController)) as PauseMenuController;
		postTestMenuController = hud.GetComponent(typeof(PostTestMenuController)) as PostTestMenuController;
		progressBarController = hud.GetComponent(typeof(ProgressBarController)) as ProgressBarController;
		timeController = hud.GetComponent(typeof(TimeController)) as TimeController;
		flashMessageController = hud.GetComponent(typeof(FlashMessageController)) as FlashMessageController;
		stateController = hud.GetComponent(typeof(StateController)) as StateController;
		questionDisplayController = hud.GetComponent(typeof(QuestionDisplayController)) as QuestionDisplayController;
		buttonInputController = hud.GetComponent(typeof(ButtonInputController)) as ButtonInputController;
		infoController = hud.GetComponent(typeof(InfoController)) as InfoController;
		mathController = hud.GetComponent(typeof(MathController)) as MathController;
		rankingPanelController = ReferenceManager.Instance.Find ("RankingPanel").GetComponent<HUDRankingPanelController> ();

		mathController.gameMode = GameMode.Test;
	}

	void Start() {
		// Sorting by a random key shuffles the problems. Ten current problems become a queue of
		// all ten in random order, and the round ends once the queue is empty.
		mathController.testProblemsQueue = new Queue<Problem>(Singleton<Data>.Instance.CurrentProblems().OrderBy(a => UnityEngine.Random.value));

		// The clock counts up as elapsed time, and there is no per-problem countdown in test mode.
		timeController.countDirectionIsDown = false;
		timeController.shouldCountDownForProblems = false;

		rankingPanelController.Hide();

		// The posttest and pretest checks are separate, so a sprint of any other type gets no
		// welcome message and no reason labels.
		if (Singleton<Data>.Instance.currentSprint.type == "Sprint::Posttest") {
			Singleton<AudioManager>.Instance.PlayGameSong (GameType.Posttest);
			flashMessageController.ShowMessage (Copy.PostTestWelcome (Singleton<Data> .Instance.currentSprint.StrigifiedProcedure (), "" + Singleton<Data>.Instance.currentSprint.level));
			Singleton<AudioManager> .Instance.PostTestWelcome (Singleton<Data> .Instance.currentSprint.StrigifiedProcedure (), "" + Singleton<Data>.Instance.currentSprint.level);
			infoController.SetReasonLabels (Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("Posttest"), Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("SolveAllProblemIn4Min"));
		}

		if (Singleton<Data>.Instance.currentSprint.type == "Sprint::Pretest") {
			Singleton<AudioManager>.Instance.PlayGameSong (GameType.Pretest);
			flashMessageController.ShowMessage (Copy.PreTestWelcome (Singleton<Data>.Instance.currentSprint.problems.Length.ToString ()));
			Singleton<AudioManager> .Instance.PreTestWelcome (Singleton<Data> .Instance.currentSprint.problems.Length.ToString ());
			infoController.SetReasonLabels (Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("Pretest"), Singleton<LocalizationManager>.Instance.GetCurrentTranslation ("SolveAllProblemIn4MinPostTest"));
		}

		questionDisplayController.ShowGameTestDisplay();
		infoController.ShowGameTestDisplay();

		timeController.StartInitialCountdown(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Start"));
		questionDisplayController.ShowBlanks();
		ReferenceManager.Instance.Find ("VirtualControls").SetActive (false);
		Singleton<AudioManager>.Instance.PlayGameSong(GameType.Platform);
		Singleton<Data>.Instance.SetSprintGameType ("Test");
	}

	private void StartRound() {
		stateController.RoundBegan();
		Singleton<Data>.Instance.StartRound();
		timeController.StartClock();
		QuestionStarted();
	}

	public void UpdateCountdownDisplay(string text) {
		infoController.SetCountdownLabel(text);
	}

	public void InitialCountdownOver() {
		// The pause menu is only enabled once the countdown has finished, which keeps it out of
		// the way while the countdown runs.
		pauseMenuController.enabled = true;
		StartRound();
	}

	public void QuestionStarted() {
		if (mathController.HasMoreProblems()) {
			// The percentage is taken before the next problem is dequeued and uses integer math
			// with the multiplication first. With 10 problems and 7 left, (10 - 7) * 100 / 10 =
			// 30, and the first question shows 0.
			progressBarController.SetPercent((Singleton<Data>.Instance.TotalProblems() - mathController.testProblemsQueue.Count) * 100 / Singleton<Data>.Instance.TotalProblems());
			Problem problem = mathController.GetNextProblem();
			stateController.QuestionStarted();
			questionDisplayController.QuestionStarted(problem);
			// Setting this flag opens NumberEntered to digit input for the new problem.
			stateController.inMathProblem = true;
		} else {
			GameOver();
		}
	}

	public void NumberEntered(int number) {
		// Digits are ignored between problems and after an answer has been given, which includes
		// the half-second delay in QuestionAnswered.
		if (stateController.inMathProblem && !stateController.inMathProblemAnswered) {
			Singleton<AudioManager>.Instance.PlayRandomClick();
			// The display is updated with the current attempt before the math controller records
			// the digit.
			questionDisplayController.AnswerUpdated(mathController.currentAttemptedAnswer + number);
			mathController.NumberEntered(number);
		}
	}

	public void QuestionRight() {
		stateController.QuestionAnswered(true);

		StartCoroutine(QuestionAnswered());
	}

	public void QuestionWrong() {
		stateController.QuestionAnswered(false);

		StartCoroutine(QuestionAnswered());
	}

	/// <summary>
	/// The same coroutine serves right and wrong answers. Clearing inMathProblem first blocks input
	/// during the delay. The attempt is then submitted and reset before the next question is
	/// started.
	/// </summary>
	private IEnumerator QuestionAnswered() {
		stateController.inMathProblem = false;

		Singleton<AudioManager>.Instance.PlaySmallSuccess();

		yield return new WaitForSeconds(.5f);

		mathController.SubmitAttempt();
		mathController.ResetAnswer();

		stateController.QuestionEnded();
		questionDisplayController.QuestionEnded();
		QuestionStarted();
	}

	public void TimeUpdated(string formattedTime) {
		infoController.SetClock(formattedTime);
	}

	public void Pause() {
		pauseMenuController.ShowPauseMenu();

		// The menu appears in every case, but the clock only stops when the state controller
		// allows it; otherwise a pause-denied notice is shown.
		if (stateController.CanPauseTime()) {
			timeController.Pause();
		} else {
			pauseMenuController.ShowPauseDenied();
		}
	}

	public void UnPause() {
		pauseMenuController.HidePauseMenu();

		// Mirrors Pause, so the clock is only resumed when it could have been paused.
		if (stateController.CanPauseTime()) {
			timeController.UnPause();
		}
	}

	public void MainMenuPressed() {
		// Stops any pending QuestionAnswered coroutine, so it cannot start another question after
		// the scene change begins.
		StopAllCoroutines();
		Singleton<SceneLoader>.Instance.NavigateToDashboard("");
	}

	public void LogoutPressed() {
		StopAllCoroutines();
		Singleton<SceneLoader>.Instance.Logout();
	}

	public void GameOver() {
		// The flag makes the end-of-round work run once, even if GameOver is reached more than
		// once.
		if (!gameIsOver) {
			infoController.HideAll ();

			gameIsOver = true;
			stateController.RoundEnd();
			Singleton<Data>.Instance.EndRound();
            postTestMenuController.ShowPostTestMenu();
            // The score is made of correct attempts, total attempts and the sprint's problem
            // duration.
            postTestMenuController.SetScore(Singleton<Data>.Instance.NumberOfCorrectAttempts(), Singleton<Data>.Instance.NumberOfAttempts(), Singleton<Data>.Instance.currentSprint.MathProblemDuration());
		}
	}

	public bool IsGameOver() {
		return gameIsOver;
	}

	public void ShowMessage(string text) {
		flashMessageController.ShowMessage(text);
	}

	public void GameEnding() {

	}

	/// <summary>
	/// Math objects, points, credit objects, streaks and learning cards are not part of the test,
	/// so these callbacks throw if they are reached.
	/// </summary>
	public void SetCurrentMathObject(GameObject currentMathObject) {
		throw new Exception("There are no math objects in the test");
	}

	public void NextRoundPressed() {
	}

	public void DisplayMathProblemResults(int points, Attempt attempt) {
		throw new Exception("There are no points in the test");
	}

	public void TotalCreditsUpdated(int points) {

	}

	public void EarnCreditsFromObject(GameObject obj, int weight) {
		throw new Exception("There are no little objects in the test");
	}

	public void LittleObjectBeatPlayer() {
		throw new Exception("There are no little objects in the test");
	}

	public void BigObjectBeatPlayer() {
		throw new Exception("There are no big objects in the learningCards");
	}

	public float GetStreakSpeedFactor() {
		throw new Exception("There is no streak factor in the test");
	}

	public void StreakSet() {
		
	}

	/// <summary>
	/// Returning false reports that time cannot be changed in test mode.
	/// </summary>
	public bool CanChangeTime() {
		return false;
	}

	public void LearningNextTouched() {
		throw new Exception("LearningNextTouched () should not be implemented in the test");
	}

	public void LearningBackTouched() {
		throw new Exception("LearningBackTouched () should not be implemented in the test");
	}

	public void PrepareToChangeScenes() {

	}
}
