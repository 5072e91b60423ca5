/*
 * Drives the on-screen arithmetic question for two layouts: a game/test panel and a learning
 * panel. Their labels and glow lines are looked up by name once, in Awake. ShowGameTestDisplay or
 * ShowLearningDisplay must run first, because they point the current* fields at one layout and
 * every later method writes only through those fields. A question then passes through
 * QuestionStarted, then AnswerUpdated as the player types, then QuestionAnsweredCorrect or
 * QuestionAnsweredIncorrect, then QuestionEnded. currentProblem and the whole-problem typing flag
 * are shared state that decide which slot receives the typed text.
 */
using System.Collections;
using SyneZa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestionDisplayController : MonoBehaviour
{
    /// <summary>
    /// Game/test layout references, filled by LoadGameTestObjects. The equals label here is never
    /// looked up and stays null.
    /// </summary>
    private GameObject gameTestQuestionPanel;
    private TextMeshProUGUI gameTestQuestionFirstOperandLabel;
    private TextMeshProUGUI gameTestQuestionSecondOperandLabel;
    private TextMeshProUGUI gameTestQuestionProcedureLabel;
    private TextMeshProUGUI gameTestQuestionEqualsLabel;
    private TextMeshProUGUI gameTestQuestionAnswerLabel;
    private UIMeshLine gameTestQuestionCorrectMeshLine;
    private TextMeshProUGUI gameTestQuestionCorrectLabel;
    private UIMeshLine gameTestQuestionFirstOperandGlowMeshLine;
    private UIMeshLine gameTestQuestionSecondOperandGlowMeshLine;
    private UIMeshLine gameTestQuestionAnswerGlowMeshLine;

    /// <summary>
    /// Learning layout references. The PlainText labels spell out the problem in words and are
    /// written only by UpdateLearningPlainTextLabels.
    /// </summary>
    private GameObject learningQuestionPanel;
    private TextMeshProUGUI learningQuestionFirstOperandLabel;
    private TextMeshProUGUI learningQuestionSecondOperandLabel;
    private TextMeshProUGUI learningQuestionProcedureLabel;
    private TextMeshProUGUI learningQuestionEqualsLabel;
    private TextMeshProUGUI learningQuestionAnswerLabel;
    private TextMeshProUGUI learningQuestionFirstOperandPlainTextLabel;
    private TextMeshProUGUI learningQuestionSecondOperandPlainTextLabel;
    private TextMeshProUGUI learningQuestionProcedurePlainTextLabel;
    private TextMeshProUGUI learningQuestionEqualsPlainTextLabel;
    private TextMeshProUGUI learningQuestionAnswerPlainTextLabel;

    /// <summary>
    /// Aliases to whichever layout was selected last. In learning mode the correct mark, the
    /// correct label and the three glow lines are null, and the methods that use them check for
    /// that first.
    /// </summary>
    private GameObject currentQuestionPanel;
    private TextMeshProUGUI currentQuestionFirstOperandLabel;
    private TextMeshProUGUI currentQuestionSecondOperandLabel;
    private TextMeshProUGUI currentQuestionProcedureLabel;
    private TextMeshProUGUI currentQuestionEqualsLabel;
    private TextMeshProUGUI currentQuestionAnswerLabel;
    private UIMeshLine currentQuestionCorrectMeshLine;
    private TextMeshProUGUI currentQuestionCorrectLabel;
    private UIMeshLine currentQuestionFirstOperandGlowMeshLine;
    private UIMeshLine currentQuestionSecondOperandGlowMeshLine;
    private UIMeshLine currentQuestionAnswerGlowMeshLine;

    /// <summary>
    /// Learning info card controls, set from outside through the SetLearningCard methods.
    /// </summary>
    private GameObject learningPanel;
    private TextMeshProUGUI learningPageLabel;
    private TextMeshProUGUI learningInstructionLabel;
    private Button learningNextRoundButton;

    [HideInInspector]
    public Problem currentProblem;

    [HideInInspector]
    public GameMode mode = GameMode.Game;

    /// <summary>
    /// Slot that receives typed text in whole-problem mode: 1 is the first operand, 2 the second,
    /// and any other value the answer.
    /// </summary>
    [HideInInspector]
    public int wholeProblemPosition = 1;

    /// <summary>
    /// Chooses between AnswerUpdatedRegular and AnswerUpdatedTypingWholeProblemMode.
    /// QuestionStarted and StopTypeWholeProblemMode reset it to false.
    /// </summary>
    private bool typeWholeProblem;

    private IEventController eventController;

    private void Awake()
    {
        // Found by tag. If no object carries the tag, FindGameObjectWithTag returns null and this
        // line throws.
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(IEventController)) as IEventController;
        // Both layouts are loaded up front, so switching modes later only swaps references.
        // ReferenceManager.Instance must be ready before this Awake runs, and each named object
        // must exist and carry the requested component.
        LoadGameTestObjects();
        LoadLearningObjects();
    }

    private void Start()
    {
    }

    private void LoadGameTestObjects()
    {
        gameTestQuestionPanel = ReferenceManager.Instance.Find("GameQuestionPanel");
        gameTestQuestionFirstOperandLabel = ReferenceManager.Instance.Find("GameQuestionFirstOperandLabel").GetComponent<TextMeshProUGUI>();
        gameTestQuestionSecondOperandLabel = ReferenceManager.Instance.Find("GameQuestionSecondOperandLabel").GetComponent<TextMeshProUGUI>();
        gameTestQuestionProcedureLabel = ReferenceManager.Instance.Find("GameQuestionProcedureLabel").GetComponent<TextMeshProUGUI>();
        gameTestQuestionEqualsLabel = null;
        gameTestQuestionAnswerLabel = ReferenceManager.Instance.Find("GameQuestionAnswerLabel").GetComponent<TextMeshProUGUI>();
        gameTestQuestionCorrectMeshLine = ReferenceManager.Instance.Find("GameQuestionCorrectMeshLine").GetComponent<UIMeshLine>();
        gameTestQuestionCorrectLabel = ReferenceManager.Instance.Find("GameQuestionCorrectLabel").GetComponent<TextMeshProUGUI>();
        gameTestQuestionFirstOperandGlowMeshLine = ReferenceManager.Instance.Find("GameQuestionFirstOperandGlowMeshLine").GetComponent<UIMeshLine>();
        gameTestQuestionSecondOperandGlowMeshLine = ReferenceManager.Instance.Find("GameQuestionSecondOperandGlowMeshLine").GetComponent<UIMeshLine>();
        gameTestQuestionAnswerGlowMeshLine = ReferenceManager.Instance.Find("GameQuestionAnswerGlowMeshLine").GetComponent<UIMeshLine>();
    }

    private void LoadLearningObjects()
    {
        learningQuestionPanel = ReferenceManager.Instance.Find("LearningQuestionPanel");
        learningQuestionFirstOperandLabel = ReferenceManager.Instance.Find("LearningFirstOperandLabel").GetComponent<TextMeshProUGUI>();
        learningQuestionSecondOperandLabel = ReferenceManager.Instance.Find("LearningSecondOperandLabel").GetComponent<TextMeshProUGUI>();
        learningQuestionProcedureLabel = ReferenceManager.Instance.Find("LearningProcedureLabel").GetComponent<TextMeshProUGUI>();
        learningQuestionEqualsLabel = ReferenceManager.Instance.Find("LearningEqualsLabel").GetComponent<TextMeshProUGUI>();
        learningQuestionAnswerLabel = ReferenceManager.Instance.Find("LearningAnswerLabel").GetComponent<TextMeshProUGUI>();
        learningQuestionFirstOperandPlainTextLabel = ReferenceManager.Instance.Find("LearningFirstOperandPlainTextLabel").GetComponent<TextMeshProUGUI>();
        learningQuestionSecondOperandPlainTextLabel = ReferenceManager.Instance.Find("LearningSecondOperandPlainTextLabel").GetComponent<TextMeshProUGUI>();
        learningQuestionProcedurePlainTextLabel = ReferenceManager.Instance.Find("LearningProcedurePlainTextLabel").GetComponent<TextMeshProUGUI>();
        learningQuestionEqualsPlainTextLabel = ReferenceManager.Instance.Find("LearningEqualsPlainTextLabel").GetComponent<TextMeshProUGUI>();
        learningQuestionAnswerPlainTextLabel = ReferenceManager.Instance.Find("LearningAnswerPlainTextLabel").GetComponent<TextMeshProUGUI>();

        learningPanel = ReferenceManager.Instance.Find("LearningInfoPanel");
        learningPageLabel = ReferenceManager.Instance.Find("LearningPageLabel").GetComponent<TextMeshProUGUI>();
        learningInstructionLabel = ReferenceManager.Instance.Find("LearningInstructionLabel").GetComponent<TextMeshProUGUI>();
        learningNextRoundButton = ReferenceManager.Instance.Find("LearningNextRoundButton").GetComponent<Button>();
    }

    public void ShowGameTestDisplay()
    {
        mode = GameMode.Game;
        learningQuestionPanel.SetActive(false);
        gameTestQuestionPanel.SetActive(true);
        currentQuestionPanel = gameTestQuestionPanel;
        currentQuestionFirstOperandLabel = gameTestQuestionFirstOperandLabel;
        currentQuestionSecondOperandLabel = gameTestQuestionSecondOperandLabel;
        currentQuestionProcedureLabel = gameTestQuestionProcedureLabel;
        currentQuestionAnswerLabel = gameTestQuestionAnswerLabel;
        currentQuestionCorrectMeshLine = gameTestQuestionCorrectMeshLine;
        currentQuestionCorrectLabel = gameTestQuestionCorrectLabel;
        currentQuestionFirstOperandGlowMeshLine = gameTestQuestionFirstOperandGlowMeshLine;
        currentQuestionSecondOperandGlowMeshLine = gameTestQuestionSecondOperandGlowMeshLine;
        currentQuestionAnswerGlowMeshLine = gameTestQuestionAnswerGlowMeshLine;

        // QuestionEnded clears the result colors and hides the panel that was just shown. The game
        // panel therefore stays hidden until QuestionStarted reactivates it.
        QuestionEnded();
    }

    /// <summary>
    /// Learning mode has no correct mark or glow lines, so those are nulled and ShowGlow returns
    /// early. The button listener is replaced on every call, so one press raises NextRoundPressed
    /// once.
    /// </summary>
    public void ShowLearningDisplay()
    {
        mode = GameMode.Learning;

        learningQuestionPanel.gameObject.SetActive(true);
        gameTestQuestionPanel.gameObject.SetActive(false);
        currentQuestionPanel = learningQuestionPanel;
        currentQuestionFirstOperandLabel = learningQuestionFirstOperandLabel;
        currentQuestionSecondOperandLabel = learningQuestionSecondOperandLabel;
        currentQuestionProcedureLabel = learningQuestionProcedureLabel;
        currentQuestionEqualsLabel = learningQuestionEqualsLabel;
        currentQuestionAnswerLabel = learningQuestionAnswerLabel;
        currentQuestionCorrectMeshLine = null;
        currentQuestionCorrectLabel = null;
        currentQuestionFirstOperandGlowMeshLine = null;
        currentQuestionSecondOperandGlowMeshLine = null;
        currentQuestionAnswerGlowMeshLine = null;
        learningNextRoundButton.onClick.RemoveListener(OnLearningNextRoundPressed);
        learningNextRoundButton.onClick.AddListener(OnLearningNextRoundPressed);
    }

    private void OnLearningNextRoundPressed()
    {
        eventController.NextRoundPressed();
    }

    public void HideDisplays()
    {
        // Hides both panels without changing mode or the current references, so a later
        // QuestionStarted shows the previously selected layout again.
        learningQuestionPanel.SetActive(false);
        gameTestQuestionPanel.SetActive(false);
    }

    public void QuestionStarted(Problem problem)
    {
        // In Capture The Flag the question button is hidden while a question is up. QuestionEnded
        // shows it again.
        HideOrShowQuestionButtonForCTF(false);
        currentQuestionPanel.SetActive(true);
        currentProblem = problem;
        // Blue marks the blank slot as awaiting input. In learning mode ShowGlow returns without
        // changing anything.
        ShowGlow(BMColor.Blue(), BMColor.LaserBlue());
        // Turning typing mode off first sends the empty string through AnswerUpdatedRegular. That
        // fills every known value and leaves only the blank slot empty.
        typeWholeProblem = false;
        AnswerUpdated(string.Empty);
    }

    public void StartTypeWholeProblemMode(int position)
    {
        // The empty text makes AnswerUpdatedTypingWholeProblemMode show the real values before
        // position and empty the slot at position and every slot after it.
        typeWholeProblem = true;
        wholeProblemPosition = position;
        AnswerUpdated(string.Empty);
    }

    public void StopTypeWholeProblemMode()
    {
        // Back in regular mode, the known values reappear and only the blank slot is emptied.
        typeWholeProblem = false;
        AnswerUpdated(string.Empty);
    }

    public void ShowBlanks()
    {
        currentQuestionPanel.SetActive(true);
        currentQuestionFirstOperandLabel.text = string.Empty;
        currentQuestionProcedureLabel.text = string.Empty;

        // The current equals label can be null, because the game layout never loads one.
        if(currentQuestionEqualsLabel)
        {
            currentQuestionEqualsLabel.text = string.Empty;
        }

        currentQuestionSecondOperandLabel.text = string.Empty;
        currentQuestionAnswerLabel.text = string.Empty;
    }

    public void QuestionAnsweredCorrect()
    {
        // The correct label is null in learning mode, so only the game layout shows the localized
        // result word.
        if (currentQuestionCorrectLabel != null)
        {
            currentQuestionCorrectLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Correct");
        }
        
        // With showQuestionResponse true, the glow lines are hidden and the result mark and the
        // blank slot take the green colors.
        ShowGlow(BMColor.Green(), BMColor.LaserGreen(), true);
    }

    public void QuestionAnsweredIncorrect()
    {
        if(currentQuestionCorrectLabel != null)
        {
            currentQuestionCorrectLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Incorrect");
        }
        
        ShowGlow(BMColor.Orange(), BMColor.LaserOrange(), true);
        // The slot turns orange first, then the coroutine replaces the typed text with the right
        // value.
        StartCoroutine(ShowCorrectAnswer());
    }

    private IEnumerator ShowCorrectAnswer()
    {
        // After half a second the correct value for blank_position is written through
        // AnswerUpdated. If whole-problem typing is still on, it lands in the slot chosen by
        // wholeProblemPosition. currentProblem is read after the wait, so a problem set during
        // that half second is the one used.
        yield return new WaitForSeconds(0.5f);
        switch (currentProblem.blank_position)
        {
            case 1:
                AnswerUpdated(currentProblem.first_operand.ToString());
                break;

            case 2:
                AnswerUpdated(currentProblem.second_operand.ToString());
                break;

            default:
                AnswerUpdated(currentProblem.answer.ToString());
                break;
        }
    }

    public void QuestionEnded()
    {
        // Color.clear makes the result mark and label transparent rather than inactive, so
        // ShowGlow can bring them back by color alone.
        if (currentQuestionCorrectMeshLine)
        {
            currentQuestionCorrectMeshLine.color = Color.clear;
        }

        if (currentQuestionCorrectLabel != null)
        {
            currentQuestionCorrectLabel.color = Color.clear;
        }

        // Hiding the panel here is why QuestionStarted reactivates it.
        currentQuestionPanel.SetActive(false);
        HideOrShowQuestionButtonForCTF(true);
    }

    public void ShowFullProblem()
    {
        // Uses the same value choice as ShowCorrectAnswer, but fills it at once and changes no
        // colors.
        switch (currentProblem.blank_position)
        {
            case 1:
                AnswerUpdated(currentProblem.first_operand.ToString());
                break;

            case 2:
                AnswerUpdated(currentProblem.second_operand.ToString());
                break;

            default:
                AnswerUpdated(currentProblem.answer.ToString());
                break;
        }
    }

    public void AnswerUpdated(string answer)
    {
        // Every text change goes through here, including the empty resets and the correct-answer
        // reveal.
        if (typeWholeProblem)
        {
            AnswerUpdatedTypingWholeProblemMode(answer);
        }
        else
        {
            AnswerUpdatedRegular(answer);
        }
    }

    private void AnswerUpdatedRegular(string answer)
    {
        if(currentQuestionEqualsLabel)
        {
            currentQuestionEqualsLabel.text = "=";
        }

        // With blank_position 1 or 2 the typed text goes into the first or second operand; any
        // other value puts it in the answer. For 3 + ? = 7 with blank_position 2,
        // AnswerUpdated("4") shows 3, the prettyProcedure text, 4 and 7.
        switch (currentProblem.blank_position)
        {
            case 1:
                currentQuestionFirstOperandLabel.text = answer.ToString();
                currentQuestionProcedureLabel.text = currentProblem.prettyProcedure();
                currentQuestionSecondOperandLabel.text = currentProblem.second_operand.ToString();
                currentQuestionAnswerLabel.text = currentProblem.answer.ToString();
                break;

            case 2:
                currentQuestionFirstOperandLabel.text = currentProblem.first_operand.ToString();
                currentQuestionProcedureLabel.text = currentProblem.prettyProcedure();
                currentQuestionSecondOperandLabel.text = answer;
                currentQuestionAnswerLabel.text = currentProblem.answer.ToString();
                break;

            default:
                currentQuestionFirstOperandLabel.text = currentProblem.first_operand.ToString();
                currentQuestionProcedureLabel.text = currentProblem.prettyProcedure();
                currentQuestionSecondOperandLabel.text = currentProblem.second_operand.ToString();
                currentQuestionAnswerLabel.text = answer;
                break;
        }

        // The plain-text labels always spell the real values from currentProblem, never the typed
        // text.
        if (mode == GameMode.Learning)
        {
            UpdateLearningPlainTextLabels();
        }
    }

    private void AnswerUpdatedTypingWholeProblemMode(string answer)
    {
        if (currentQuestionEqualsLabel)
        {
            currentQuestionEqualsLabel.text = "=";
        }

        // Slots after wholeProblemPosition are emptied, so the problem builds up left to right.
        // With position 2 and typed "5", the first operand shows its real value, the second shows
        // 5, and the answer is blank.
        switch (wholeProblemPosition)
        {
            case 1:
                currentQuestionFirstOperandLabel.text = answer.ToString();
                currentQuestionProcedureLabel.text = currentProblem.prettyProcedure();
                currentQuestionSecondOperandLabel.text = string.Empty;
                currentQuestionAnswerLabel.text = string.Empty;
                break;

            case 2:
                currentQuestionFirstOperandLabel.text = currentProblem.first_operand.ToString();
                currentQuestionProcedureLabel.text = currentProblem.prettyProcedure();
                currentQuestionSecondOperandLabel.text = answer;
                currentQuestionAnswerLabel.text = string.Empty;
                break;

            default:
                currentQuestionFirstOperandLabel.text = currentProblem.first_operand.ToString();
                currentQuestionProcedureLabel.text = currentProblem.prettyProcedure();
                currentQuestionSecondOperandLabel.text = currentProblem.second_operand.ToString();
                currentQuestionAnswerLabel.text = answer;
                break;
        }

        if (mode == GameMode.Learning)
        {
            UpdateLearningPlainTextLabels();
        }
    }

    private void ShowGlow(Color textColor, Color laserColor, bool showQuestionResponse = false)
    {
        // All four lines are null in learning mode, so a single missing one makes the method do
        // nothing.
        if (currentQuestionCorrectMeshLine == null || currentQuestionFirstOperandGlowMeshLine == null || currentQuestionSecondOperandGlowMeshLine == null || currentQuestionAnswerGlowMeshLine == null)
        {
            return;
        }

        if(showQuestionResponse)
        {
            if(currentQuestionCorrectMeshLine != null)
            {
                currentQuestionCorrectMeshLine.color = laserColor;
            }

            if(currentQuestionCorrectLabel != null)
            {
                currentQuestionCorrectLabel.color = textColor;
            }

            // A result is shown on the correct mark, so all three glow lines are turned off.
            currentQuestionFirstOperandGlowMeshLine.gameObject.SetActive(false);
            currentQuestionSecondOperandGlowMeshLine.gameObject.SetActive(false);
            currentQuestionAnswerGlowMeshLine.gameObject.SetActive(false);
        }
        else
        {
            // Before the switch recolors the blank slot, all three value labels go back to blue.
            // This undoes the last result color on whichever slot was blank.
            currentQuestionFirstOperandLabel.color = BMColor.Blue();
            currentQuestionSecondOperandLabel.color = BMColor.Blue();
            currentQuestionAnswerLabel.color = BMColor.Blue();
        }

        // Only the blank slot takes textColor and laserColor. During a result, its glow line is
        // recolored even though it was just deactivated.
        switch (currentProblem.blank_position)
        {
            case 1:
                if (!showQuestionResponse)
                {
                    currentQuestionFirstOperandGlowMeshLine.gameObject.SetActive(true);
                    currentQuestionSecondOperandGlowMeshLine.gameObject.SetActive(false);
                    currentQuestionAnswerGlowMeshLine.gameObject.SetActive(false);
                }
                currentQuestionFirstOperandLabel.color = textColor;
                currentQuestionFirstOperandGlowMeshLine.color = laserColor;
                break;

            case 2:
                if (!showQuestionResponse)
                {
                    currentQuestionFirstOperandGlowMeshLine.gameObject.SetActive(false);
                    currentQuestionSecondOperandGlowMeshLine.gameObject.SetActive(true);
                    currentQuestionAnswerGlowMeshLine.gameObject.SetActive(false);
                }                
                currentQuestionSecondOperandLabel.color = textColor;
                currentQuestionSecondOperandGlowMeshLine.color = laserColor;
                break;

            default:
                if (!showQuestionResponse)
                {
                    currentQuestionFirstOperandGlowMeshLine.gameObject.SetActive(false);
                    currentQuestionSecondOperandGlowMeshLine.gameObject.SetActive(false);
                    currentQuestionAnswerGlowMeshLine.gameObject.SetActive(true);
                }
                currentQuestionAnswerGlowMeshLine.color = laserColor;
                currentQuestionAnswerLabel.color = textColor;
                break;
        }
    }

    public void UpdateLearningPlainTextLabels()
    {
        // Reads currentProblem directly, so a problem must already have been set by
        // QuestionStarted.
        learningQuestionFirstOperandPlainTextLabel.text = Singleton<NumberLocalizationManager>.Instance.LocalizationNumber(currentProblem.first_operand.ToString());
        learningQuestionSecondOperandPlainTextLabel.text = Singleton<NumberLocalizationManager>.Instance.LocalizationNumber(currentProblem.second_operand.ToString());
        learningQuestionProcedurePlainTextLabel.text = NumberSpeller.ConvertProcedureToWords(currentProblem.procedure);
        learningQuestionAnswerPlainTextLabel.text = Singleton<NumberLocalizationManager>.Instance.LocalizationNumber(currentProblem.answer.ToString());        
        learningQuestionEqualsPlainTextLabel.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Equals");
    }

    public void UpdateLearningCardDots()
    {
    
    }

    public void SetLearningCardLabel(string text)
    {
        learningInstructionLabel.text = text;
    }

    public void SetLearningCardPageNumber(string text)
    {
        learningPageLabel.text = text;
    }

    public void SetLearningCardNextRoundButtonVisible(bool visible)
    {
        learningNextRoundButton.gameObject.SetActive(visible);
    }

    public void SetLearningCardNextRoundButtonInteractive(bool interactive)
    {
        // Only blocks or allows presses. SetLearningCardNextRoundButtonVisible controls whether
        // the button is shown at all.
        learningNextRoundButton.interactable = interactive;
    }

    private void HideOrShowQuestionButtonForCTF(bool visible)
    {
        // Does nothing outside Capture The Flag games.
        if (Singleton<Data>.Instance.currentGameType == GameType.CaptureTheFlag)
        {
            // Looked up on every call rather than cached. When none exists the call is skipped, so
            // scenes without a flag button still work.
            CaptureTheFlagQuestionButtonController questionButtonController = FindObjectOfType<CaptureTheFlagQuestionButtonController>();
            if (questionButtonController != null)
            {
                questionButtonController.SetQuestionButtonVisible(visible);
            }
        }
    }
}
