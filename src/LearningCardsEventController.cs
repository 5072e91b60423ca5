/*
 * Runs a learning-card round from setup to saving. Start picks a grade-based speedFactor, hands
 * the problems to MathController, and starts after a 14-second welcome or at once; the Go button
 * cuts the wait short. Each card plays timed prompts, then a typing phase: the problem is typed in
 * three positions, then solved. QuestionRight and QuestionWrong drive this through
 * typeWholeProblem, wholeProblemPosition and canType. When cards run out, GameOver submits the
 * sprint once, and RequestSuccess chains a stats request. That request's success sets the flag
 * NextRoundPressed waits on before loading the next sprint. Members for other game modes throw or
 * do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LearningCardsEventController : MonoBehaviour, IRequestDelegate, IEventController
{
  private PauseMenuController pauseMenuController;
  private PostTestMenuController postPretestMenuController;
  private ProgressBarController progressBarController;
  private TimeController timeController;
  private FlashMessageController flashMessageController;
  private StateController stateController;
  private QuestionDisplayController questionDisplayController;
  private ButtonInputController buttonInputController;
  private InfoController infoController;
  private MathController mathController;
  private LearningCardDotController learningCardDotController;
  private HUDRankingPanelController rankingPanelController;
  private Button learningCardGoButton;

  private float mathTimescale = 0.1f;
  /// <summary>
  /// This is set only after the sprint submission and the follow-up stats request both succeed, and
  /// the next-sprint coroutine polls it.
  /// </summary>
  private bool hasSubmittedSprint = false;

  // Typing related ivars
  private bool typeWholeProblem = false;
  /// <summary>
  /// This runs from 1 to 3 in whole-problem mode. A right answer moves it up one, a wrong answer
  /// resets it to 1, and a right answer at 3 starts the solve step.
  /// </summary>
  private int wholeProblemPosition = 1;
  /// <summary>
  /// This gates NumberEntered and is off during timed prompts and after a card is solved.
  /// </summary>
  private bool canType;

  // Data ivars
  private bool dataSubmitted;
  private bool gameIsOver;

  /// <summary>
  /// The value is 0.4 for grades k, 0, 1 and 2, and 0.1 otherwise. It scales the See, Say, Type and
  /// Solve waits, so those grades wait four times as long.
  /// </summary>
  private float speedFactor;

  private enum RequestType { SubmitSprint, GetStats };
  /// <summary>
  /// RequestSuccess branches on this, so it must be set before each request is sent.
  /// </summary>
  private RequestType requestType;

	// Initialization
  private void Awake()
  {
    // Most controllers come from the object tagged HUD. They are looked up once here and used
    // later with no null checks.
    GameObject hud = GameObject.FindGameObjectWithTag("HUD");
    pauseMenuController = hud.GetComponent(typeof(PauseMenuController)) as PauseMenuController;
    postPretestMenuController = hud.GetComponent(typeof(PostTestMenuController)) as PostTestMenuController;
    progressBarController = hud.GetComponent(typeof(ProgressBarController)) as ProgressBarController;
    timeController = hud.GetComponent(typeof(TimeController)) as TimeController;
    flashMessageController = hud.GetComponent(typeof(FlashMessageController)) as FlashMessageController;
    stateController = hud.GetComponent(typeof(StateController)) as StateController;
    questionDisplayController = hud.GetComponent(typeof(QuestionDisplayController)) as QuestionDisplayController;
    buttonInputController = hud.GetComponent(typeof(ButtonInputController)) as ButtonInputController;
    infoController = hud.GetComponent(typeof(InfoController)) as InfoController;
    mathController = hud.GetComponent(typeof(MathController)) as MathController;
    rankingPanelController = ReferenceManager.Instance.Find("RankingPanel").GetComponent<HUDRankingPanelController>();
    learningCardDotController = hud.GetComponent(typeof(LearningCardDotController)) as LearningCardDotController;
    learningCardGoButton = ReferenceManager.Instance.Find("LearningCardGoButton").GetComponent<Button>();
  }
	// Setup a new round of play: prepare problems, show learning display, start play music
  void Start(){
    // speed multiplier, similar to streak speedFactor but set once at the start proportional to grade level
    if (Singleton<Data> .Instance.currentStatistics.current_grade == "k" || Singleton<Data> .Instance.currentStatistics.current_grade == "0"|| Singleton<Data> .Instance.currentStatistics.current_grade == "1" || Singleton<Data> .Instance.currentStatistics.current_grade == "2")
    {
      speedFactor = 0.4f;
    }
    else
    {
      speedFactor = 0.1f;
    }

    // Obtain and prepare problems
    Problem[] learningProblems = Singleton<Data> .Instance.CurrentProblems();
    // MathController works on a new list built from the current problems, and its mode is set
    // before any card is requested.
    mathController.learningProblemsList = new List<Problem>(Singleton<Data> .Instance.CurrentProblems());
    mathController.gameMode = GameMode.Learning;

    // Set things up
    Singleton<Data>.Instance.SetSprintGameType("Learning");
    // There is no timer, countdown, ranking panel or virtual controls in this mode, so they are
    // turned off before the first card.
    rankingPanelController.Hide();
    timeController.isEnabled = false;
    timeController.SkipInitialCountdown();
    questionDisplayController.ShowLearningDisplay();
    questionDisplayController.SetLearningCardNextRoundButtonVisible(false);
    infoController.HideTopInfo();
    ReferenceManager.Instance.Find("VirtualControls").SetActive(false);

    learningCardGoButton.onClick.AddListener(() => {
      SkipIntro();
    });

    Singleton<AudioManager>.Instance.PlayGameSong(GameType.LearningCard);

  
    // First-time players hear a welcome and wait 14 seconds unless they press Go; everyone else
    // starts at once.
    if (!Singleton<Data>.Instance.currentStatistics.has_completed_a_learning_card_round)
    {
      Debug.Log(" Is it the players first time doing a learning card?  ");
      Singleton<AudioManager>.Instance.LearningCardWelcome();
      ShowMessage(Copy.LearningCardWelcome());
      StartCoroutine(StartRound(14f));
    }else
    {
      StartCoroutine(StartRound(0f));
    }
  }

  public void UpdateCountdownDisplay(string text)
  {
    infoController.SetCountdownLabel(text);
  }

  /// <summary>
  /// This shows a placeholder card and locks navigation during the wait, then starts the round.
  /// </summary>
  private IEnumerator StartRound(float time)
  {
    Problem startProblem = new Problem(0, 0, "+", 0, 2);
    learningCardDotController.SetProblem(startProblem);
    questionDisplayController.ShowBlanks();
    buttonInputController.DisableLearningNavigationButtons();

    yield return new WaitForSeconds(time);
    StartRoundAction();
  }
  /// <summary>
  /// StopAllCoroutines cancels the pending StartRound wait so StartRoundAction runs once, and the
  /// welcome voice is cut off.
  /// </summary>
  private void SkipIntro()
  {
    StopAllCoroutines();
    Singleton<AudioManager>.Instance.StopVoice();
    StartRoundAction();
  }
  private void StartRoundAction()
  {
    // Hiding the Go button keeps SkipIntro from starting the round a second time.
    learningCardGoButton.gameObject.SetActive(false);
    questionDisplayController.SetLearningCardLabel("Start!");
    // The state controller marks the round start, Data begins the round, the start time is
    // stamped, and only then does the first card open.
    if (Singleton<Data> .Instance != null)
      {
      // Signals data round start time
      stateController.RoundBegan();

      // Starts data
      Singleton<Data> .Instance.StartRound();
      timeController.SetStartTime();
      QuestionStarted();
    }else
    {
      questionDisplayController.SetLearningCardLabel("No Data?");
      ShowMessage("No Data in system. Please retry!");
    }

  }
  // Move to next card
  public void QuestionStarted(){
    // This moves forward one card. It locks Next and Back until CardComplete, records a learning
    // attempt, and runs the prompts. Only forward moves record an attempt.
    if(mathController.HasMoreProblems())
    { 
      Problem problem = mathController.GetNextProblem();
      questionDisplayController.SetLearningCardPageNumber(mathController.GetCurrentLearningPageFraction());
      learningCardDotController.SetProblem(problem);
      questionDisplayController.QuestionStarted(problem);
      questionDisplayController.ShowFullProblem();
      buttonInputController.DisableLearningNavigationButtons();
      mathController.SubmitLearningAttempt();
      StartCoroutine(LearningCardProgression());
    }else
    {
      questionDisplayController.SetLearningCardLabel("ERROR: You Have No Problems To Learn!");
    }
  }
  /// <summary>
  /// Unlike QuestionStarted, stepping back records no attempt and does nothing when there is no
  /// earlier card.
  /// </summary>
  public void PreviousQuestionStarted(){
    if(mathController.HasPreviousProblems()){
      Problem problem = mathController.GetPreviousProblem();
      questionDisplayController.SetLearningCardPageNumber(mathController.GetCurrentLearningPageFraction());
      learningCardDotController.SetProblem(problem);
      questionDisplayController.QuestionStarted(problem);
      questionDisplayController.ShowFullProblem();
      buttonInputController.DisableLearningNavigationButtons();
      StartCoroutine(LearningCardProgression());
      }
  }

  /// <summary>
  /// At speedFactor 0.4 the waits are 1.6 s See, 1 s gap, 5 s Hear, 1 s gap, 2.4 s Say, 1 s gap and
  /// 1.6 s Type, 13.6 s in all. At 0.1 they total 9.4 s.
  /// </summary>
  private IEnumerator LearningCardProgression()
  {
      questionDisplayController.SetLearningCardLabel("Learning Card Progresssion!");
      questionDisplayController.SetLearningCardNextRoundButtonVisible(false);

      questionDisplayController.SetLearningCardLabel(Singleton<LocalizationManager> .Instance.GetCurrentTranslation("SeeIt"));
      yield return new WaitForSeconds(4f * speedFactor);

      questionDisplayController.SetLearningCardLabel(string.Empty);
      yield return new WaitForSeconds(1f);
      questionDisplayController.SetLearningCardLabel(Singleton<LocalizationManager> .Instance.GetCurrentTranslation("HearIt"));
      
      // The Hear wait is a fixed 5 s and is not scaled by speedFactor.
      mathController.ArticulateProblem();
      yield return new WaitForSeconds(5f);

      questionDisplayController.SetLearningCardLabel(string.Empty);
      yield return new WaitForSeconds(1f);
      questionDisplayController.SetLearningCardLabel(Singleton<LocalizationManager> .Instance.GetCurrentTranslation("SayIt"));
      yield return new WaitForSeconds(6f  * speedFactor);


      questionDisplayController.SetLearningCardLabel(string.Empty);
      yield return new WaitForSeconds(1f);
      questionDisplayController.SetLearningCardLabel(Singleton<LocalizationManager> .Instance.GetCurrentTranslation("TypeIt"));
      yield return new WaitForSeconds(4f * speedFactor);

      questionDisplayController.SetLearningCardLabel(Singleton<LocalizationManager> .Instance.GetCurrentTranslation("TypeIt"));
      // Typing opens only after the last prompt, with the position reset to 1, so a replayed card
      // starts from the beginning.
      canType = true;
      wholeProblemPosition = 1;
      typeWholeProblem = true;
      questionDisplayController.StartTypeWholeProblemMode(wholeProblemPosition);
      mathController.StartTypeWholeProblemMode(wholeProblemPosition);
      yield return new WaitForSeconds(0f);
  }

  /// <summary>
  /// This runs after position 3 is typed correctly. Typing is blocked through the Solve prompt,
  /// which lasts 1 s + 3 * speedFactor + 1 s (3.2 s at 0.4). It then reopens in solve mode.
  /// </summary>
  private IEnumerator LearningCardProgressionPostTypeIt()
  {
      canType = false;
      questionDisplayController.SetLearningCardLabel(string.Empty);
      yield return new WaitForSeconds(1f);
      questionDisplayController.SetLearningCardLabel(Singleton<LocalizationManager> .Instance.GetCurrentTranslation("SolveIt"));
      yield return new WaitForSeconds(3f * speedFactor);
      questionDisplayController.SetLearningCardLabel(Singleton<LocalizationManager> .Instance.GetCurrentTranslation("SolveIt"));
      yield return new WaitForSeconds(1f);
      canType = true;
      // Clearing typeWholeProblem sends the next QuestionRight or QuestionWrong to the solve
      // branch.
      typeWholeProblem = false;
      questionDisplayController.StopTypeWholeProblemMode();
      mathController.StopTypeWholeProblemMode();
  } 
  /// <summary>
  /// Next is enabled while cards remain; otherwise the game ends. Back is enabled whenever an
  /// earlier card exists, even after GameOver.
  /// </summary>
  private void CardComplete()
  {
      // END ROUND, IF NO MORE PROBLEMS TO TYPE
      if(mathController.HasMoreProblems())
      {
      questionDisplayController.SetLearningCardNextRoundButtonVisible(false);
      buttonInputController.EnableLearningCardNextButton();
      }else
      {
      GameOver();
      }

      if(mathController.HasPreviousProblems()){
      buttonInputController.EnableLearningCardBackButton();
      }
  }

  /// <summary>
  /// The display gets the current answer plus the new digit before the digit is passed to
  /// MathController.
  /// </summary>
  public void NumberEntered(int number){
    if (canType)
    {
      Singleton<AudioManager>.Instance.PlayRandomClick();
      questionDisplayController.AnswerUpdated(mathController.currentAttemptedAnswer + number.ToString());
      mathController.NumberEntered(number);
    }
  }

  /// <summary>
  /// In whole-problem mode a right answer advances the position, or at position 3 starts the Solve
  /// step. In solve mode it praises, blocks typing and completes the card.
  /// </summary>
  public void QuestionRight(){
    Singleton<AudioManager>.Instance.PlaySuccess();
    if(typeWholeProblem)
    {
      if(wholeProblemPosition == 3)
      {
        StartCoroutine(LearningCardProgressionPostTypeIt());
      }else
      {
        wholeProblemPosition += 1;
        questionDisplayController.StartTypeWholeProblemMode(wholeProblemPosition);
        mathController.StartTypeWholeProblemMode(wholeProblemPosition);
      }
    }else
    {
      questionDisplayController.SetLearningCardLabel(Singleton<LocalizationManager> .Instance.GetCurrentTranslation("GoodJob"));
      canType = false;
      CardComplete();
    }
  }

  /// <summary>
  /// In whole-problem mode any mistake restarts at position 1; in solve mode only the typed answer
  /// is cleared.
  /// </summary>
  public void QuestionWrong(){
    Singleton<AudioManager>.Instance.PlayFailure();
    if(typeWholeProblem)
    {
      // Problem wasn't right-- start at the beginning (reset position)
      typeWholeProblem = true;
      wholeProblemPosition = 1;
      questionDisplayController.StartTypeWholeProblemMode(wholeProblemPosition);
      mathController.StartTypeWholeProblemMode(wholeProblemPosition);
    }else
    {
      // Wipe out anything entered and enteryl new
      mathController.currentAttemptedAnswer = string.Empty;
      questionDisplayController.AnswerUpdated(string.Empty);
    }
  }

	// Respond to clicks for pause menu and buttons
  public void Pause()
  {
    // The pause menu opens either way. Time pauses only when the state controller allows it;
    // otherwise the menu shows the denial.
    pauseMenuController.ShowPauseMenu();
    if (stateController.CanPauseTime())
    {
      timeController.Pause();
    }
    else
    {
      pauseMenuController.ShowPauseDenied();
    }
  }
  
  // Respond to clicks for pause menu and buttons
  public void UnPause()
  {
    pauseMenuController.HidePauseMenu();
    if (stateController.CanPauseTime())
    {
      timeController.UnPause();
    }
  }
  
  // Respond to clicks for pause menu and buttons
  public void MainMenuPressed()
  {
    // Coroutines are stopped before leaving, so no prompt or save wait carries on past this point.
    StopAllCoroutines();
    Singleton<SceneLoader>.Instance.NavigateToDashboard(string.Empty);
  }
  
  public void LogoutPressed()
  {
    StopAllCoroutines();
    Singleton<SceneLoader>.Instance.Logout(false);
  }

  public void GameOver()
  {

    // gameIsOver is set on every call, but the save below runs at most once because of
    // dataSubmitted.
    gameIsOver = true;
    questionDisplayController.SetLearningCardNextRoundButtonVisible(true);
    questionDisplayController.SetLearningCardLabel(string.Empty);
    // Prevent multiple saves
    if (!dataSubmitted)
    {
      dataSubmitted = true;
      // Indicate final save
      stateController.RoundEnd();

      Singleton<Data> .Instance.EndRound();
      // Persist data
      requestType = RequestType.SubmitSprint;
      // The delegate and requestType are set before SubmitSprint, so its callback reaches the
      // right branch of RequestSuccess.
      Singleton<RequestHandler>.Instance.del = this;
      Singleton<RequestHandler> .Instance.SubmitSprint();
    }
  }

  public bool IsGameOver()
  {
    return gameIsOver;
  }

  /// <summary>
  /// A successful SubmitSprint triggers GetStats, and a successful GetStats sets
  /// hasSubmittedSprint, which releases the next-sprint wait.
  /// </summary>
  public void RequestSuccess(string responseText = "")
  {
    if (requestType == RequestType.GetStats)
    {
      hasSubmittedSprint = true;
    }
    else if (requestType == RequestType.SubmitSprint)
    {
      requestType = RequestType.GetStats;
      Singleton<RequestHandler>.Instance.del = this;
      Singleton<RequestHandler> .Instance.GetStats();
    }
  }

  public void RequestError(string ErrorString, int statusCode)
  {
    // A failed request of either kind makes the next-round button interactive again and sends the
    // player to login with the error text.
    questionDisplayController.SetLearningCardNextRoundButtonInteractive(true);
    Singleton<SceneLoader> .Instance.GoToLoginWithError(ErrorString);
    MonoBehaviour.print("ERROR SUBMITTING SPRINT: " + ErrorString);
  }

  public void NextRoundPressed()
  {
      // Making the button non-interactive stops repeated presses from starting several waits.
      questionDisplayController.SetLearningCardNextRoundButtonInteractive(false);
      StartCoroutine (WaitTillSubmittedSprintThenLoadNextSprint());
  }
  public void ShowMessage(string text)
  {
      questionDisplayController.SetLearningCardLabel(text);
  }
  /// <summary>
  /// A saving indicator shows while hasSubmittedSprint is checked every 0.1 s. The next sprint
  /// loads only once that flag is set.
  /// </summary>
  private IEnumerator WaitTillSubmittedSprintThenLoadNextSprint()
  {
    Singleton<PersistentUIController>.Instance.SetLoadingText(Singleton<LocalizationManager> .Instance.GetCurrentTranslation("Saving"));
    Singleton<PersistentUIController>.Instance.StartIndicator();
    while (!hasSubmittedSprint)
    {
      yield return new WaitForSeconds(0.1f);
    }
    Singleton<SceneLoader>.Instance.LoadNextGameSprint();
  }

  /// <summary>
  /// These IEventController members belong to other game modes and throw if called during learning
  /// cards.
  /// </summary>
  public void SetCurrentMathObject(GameObject currentMathObject)
  {
    throw new System.Exception("There are no math objects in the learningCards");
  }

  public void DisplayMathProblemResults(int points, Attempt attempt)
  {
    throw new System.Exception("There are no points in the learningCards");
  }
  public void TotalCreditsUpdated(int points)
  {
    throw new System.Exception("There are no points in the learningCards");
  }
  public void EarnCreditsFromObject(GameObject obj, int weight)
  {
    throw new System.Exception("There are no little objects in the learningCards");
  }
  public void LittleObjectBeatPlayer()
  {
    throw new System.Exception("There are no little objects in the learningCards");
  }
  public void BigObjectBeatPlayer()
  {
    throw new System.Exception("There are no big objects in the learningCards");
  }
  public float GetStreakSpeedFactor()
  {
    throw new System.Exception("There is no streak factor in the learningCards");
  }
  public void StreakSet()
  {
    throw new System.Exception("There are no streaks in the learningCards");
  }
  public bool CanChangeTime()
  {
    return false;
  }
  public void InitialCountdownOver()
  {
  }
  public void GameEnding()
  {
  }
  /// <summary>
  /// This throws; Start disables the timer for learning-card rounds.
  /// </summary>
  public void TimeUpdated(string formattedTime)
  {
    throw new System.Exception("There is no time in learning card sessions");
  }
  public void PrepareToChangeScenes()
  {
  }

  public void LearningNextTouched()
  {
    QuestionStarted();
  }

  public void LearningBackTouched()
  {
    // get previous learning card problem
    PreviousQuestionStarted();

  }


}
