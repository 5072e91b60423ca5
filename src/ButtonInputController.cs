using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The HUD's input, sent to the scene's IEventController: the keypad "NumberButton0".."NumberButton9"
/// and the keyboard's digit keys, the "PauseButton" (or Escape, which resumes when the pause menu is
/// open) and the pause menu's "PausedResumeButton", "PausedMainMenuButton" and "PausedLogoutButton", and the learning-card "LearningCardNextButton"
/// and "LearningCardBackButton". Buttons a HUD lacks are skipped.
/// </summary>
public class ButtonInputController : MonoBehaviour
{
    private readonly Button[] numberButtons = new Button[10];
    private Button learningNextButton;
    private Button learningBackButton;
    private GameObject pauseMenu;
    private IEventController eventController;

    // Digits are taken only while the keypad is activated, shown and interactable.
    private bool activated = true;
    private bool numberButtonsVisible = true;
    private bool numberButtonsInteractable = true;

    private void Awake()
    {
        for (int i = 0; i < numberButtons.Length; i++)
        {
            int digit = i;
            numberButtons[i] = FindButton("NumberButton" + i, () => DigitPressed(digit));
        }
        FindButton("PauseButton", () => eventController.Pause());
        FindButton("PausedResumeButton", () => eventController.UnPause());
        FindButton("PausedMainMenuButton", () => eventController.MainMenuPressed());
        FindButton("PausedLogoutButton", () => eventController.LogoutPressed());
        learningNextButton = FindButton("LearningCardNextButton", () => LearningNavigationPressed(learningNextButton, true));
        learningBackButton = FindButton("LearningCardBackButton", () => LearningNavigationPressed(learningBackButton, false));
        pauseMenu = ReferenceManager.Instance.Find("PauseMenuBlur");
    }

    /// <summary>
    /// In Start, so the event controller's object has been set up whatever the creation order.
    /// </summary>
    private void Start()
    {
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(IEventController)) as IEventController;
    }

    private void Update()
    {
        for (int i = 0; i < numberButtons.Length; i++)
        {
            if (Input.GetKeyDown(KeyCode.Alpha0 + i) || Input.GetKeyDown(KeyCode.Keypad0 + i))
            {
                DigitPressed(i);
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (pauseMenu != null && pauseMenu.activeSelf)
            {
                eventController.UnPause();
            }
            else
            {
                eventController.Pause();
            }
        }
    }

    private static Button FindButton(string name, UnityAction action)
    {
        GameObject found = ReferenceManager.Instance.Find(name);
        Button button = found == null ? null : found.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(action);
        }
        return button;
    }

    private void DigitPressed(int digit)
    {
        if (activated && numberButtonsVisible && numberButtonsInteractable)
        {
            eventController.NumberEntered(digit);
        }
    }

    private void LearningNavigationPressed(Button button, bool next)
    {
        if (!button.interactable)
        {
            return;
        }
        // Off until the next card is complete, so a double tap cannot skip a card.
        DisableLearningNavigationButtons();
        if (next)
        {
            eventController.LearningNextTouched();
        }
        else
        {
            eventController.LearningBackTouched();
        }
    }

    public void SetActivated(bool isActivated)
    {
        activated = isActivated;
    }

    public void SetNumberButtonsVisible(bool visible)
    {
        numberButtonsVisible = visible;
        foreach (Button button in numberButtons)
        {
            if (button != null)
            {
                button.gameObject.SetActive(visible);
            }
        }
    }

    public void SetNumberButtonsInteractable(bool interactable)
    {
        numberButtonsInteractable = interactable;
        foreach (Button button in numberButtons)
        {
            if (button != null)
            {
                button.interactable = interactable;
            }
        }
    }

    public void DisableLearningNavigationButtons()
    {
        SetInteractable(learningNextButton, false);
        SetInteractable(learningBackButton, false);
    }

    public void EnableLearningCardNextButton()
    {
        SetInteractable(learningNextButton, true);
    }

    public void EnableLearningCardBackButton()
    {
        SetInteractable(learningBackButton, true);
    }

    private static void SetInteractable(Button button, bool interactable)
    {
        if (button != null)
        {
            button.interactable = interactable;
        }
    }
}
