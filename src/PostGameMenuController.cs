/*
 * Shows the end-of-round results screen and saves the sprint before leaving. ShowPostGameMenu
 * fills the labels from Data.Instance and sends the sprint through RequestHandler, with this
 * object as its delegate. The Next and Main Menu buttons disable themselves, then poll every 0.2 s
 * until the submit has succeeded. Main Menu then goes to the dashboard, while Next first fetches
 * stats and loads the next sprint from RequestSuccess. requestType and hasSubmittedSprint are the
 * shared state that tells which request a callback belongs to and whether leaving is allowed.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PostGameMenuController : MonoBehaviour, IRequestDelegate
{
    public float postGameMinBlur;
    public float postGameMaxBlur = 3f;

    /// <summary>
    /// The delegate callbacks carry no request kind, so this enum records which request is in
    /// flight.
    /// </summary>
    private enum RequestType
    {
        SubmitSprint = 0,
        GetStats = 1,
    }

    private GameObject postGameMenu;
    private TextMeshProUGUI postGameCreditsEarnedLabel, postGameGamePlayTimeLabel, postGameGamePlayTimeLabel2;
    private TextMeshProUGUI postGameLearningCardsLabel, postGameNewlyMasteredLabel, postGameMasteredFractionLabel,
            postGameSemiMasteredFractionLabel, postGameNewlySemiMasteredLabel;
    private TextMeshProUGUI postGameLevelLabel;
    private Button postGameMainMenuButton, postGameNextRoundButton;

    /// <summary>
    /// Set only after a successful submit; both buttons wait on it before leaving the scene.
    /// </summary>
    private bool hasSubmittedSprint = false;

    /// <summary>
    /// Starts at SubmitSprint, the enum's zero value, so the first success callback is taken as the
    /// sprint submit.
    /// </summary>
    private RequestType requestType;


    private void Awake()
    {
        // Every label and button is found by name, so each named object must exist when this Awake
        // runs.
        postGameMenu = ReferenceManager.Instance.Find("PostGameMenuBlur");
        postGameCreditsEarnedLabel = ReferenceManager.Instance.Find("PostGameCreditsEarnedLabel").GetComponent<TextMeshProUGUI>();
        postGameGamePlayTimeLabel = ReferenceManager.Instance.Find("PostGameGamePlayTimeLabel").GetComponent<TextMeshProUGUI>();
        postGameGamePlayTimeLabel2 = ReferenceManager.Instance.Find("PostGamePlayTimeLabel2").GetComponent<TextMeshProUGUI>();
        postGameLearningCardsLabel = ReferenceManager.Instance.Find("PostGameLearningCardsLabel").GetComponent<TextMeshProUGUI>();
        postGameNewlyMasteredLabel = ReferenceManager.Instance.Find("PostGameNewlyMasteredLabel").GetComponent<TextMeshProUGUI>();
        postGameMasteredFractionLabel = ReferenceManager.Instance.Find("PostGameMasteredFractionLabel").GetComponent<TextMeshProUGUI>();
        postGameSemiMasteredFractionLabel = ReferenceManager.Instance.Find("PostGameSemiMasteredFractionLabel").GetComponent<TextMeshProUGUI>();
        postGameNewlySemiMasteredLabel = ReferenceManager.Instance.Find("PostGameNewlySemiMasteredLabel").GetComponent<TextMeshProUGUI>();        
        postGameLevelLabel = ReferenceManager.Instance.Find("PostGameLevelLabel").GetComponent<TextMeshProUGUI>();
        postGameNextRoundButton = ReferenceManager.Instance.Find("PostGameNextRoundButton").GetComponent<Button>();
        postGameMainMenuButton  = ReferenceManager.Instance.Find("PostGameMainMenuButton").GetComponent<Button>();
    }

    void Start()
    {
        postGameMenu.SetActive(false);
        // Listeners are added in Start, after Awake has found the buttons.
        postGameNextRoundButton.onClick.AddListener(() => NextTouched());
        postGameMainMenuButton.onClick.AddListener(() => MainMenuTouched());
    }

    public void ShowPostGameMenu()
    {
        JavaScriptCommunicator.Instance.CacheStep("Post Game Shown");

        postGameMenu.SetActive(true);
        // The sprite tag shows an icon before the points count.
        postGameCreditsEarnedLabel.text = "<sprite=0> " + Data.Instance.currentSprint.points.ToString();
        postGameGamePlayTimeLabel.text = TimeHelper.SecondsToDisplay((int)Data.Instance.currentSprint.gameplay_seconds);
        postGameGamePlayTimeLabel2.text = postGameGamePlayTimeLabel.text;

        int masteredTotal = Data.Instance.currentSprint.MasteredTotal();
        int semiMasteredTotal = Data.Instance.currentSprint.SemiMasteredTotal();
        int masteredSinceLoad = Data.Instance.currentSprint.MasteredSinceLoad();
        int SemiMasteredSinceLoad = Data.Instance.currentSprint.SemiMasteredSinceLoad();

        // Shows the procedure in upper case, with the localized "Level" word and the level number
        // on the next line.
        postGameLevelLabel.text = Data.Instance.currentSprint.StrigifiedProcedure(StringCase.Upper)  + 
            "\n" + LocalizationManager.Instance.GetCurrentTranslation("Level") + Data.Instance.currentSprint.level;
        postGameMasteredFractionLabel.text = masteredTotal.ToString() + "/" + Data.Instance.currentStatistics.total_problems_count;
        // Counts problems that are semi-mastered but not mastered: 7 semi-mastered with 4 mastered
        // reads "3/" and the total.
        postGameSemiMasteredFractionLabel.text = (semiMasteredTotal-masteredTotal).ToString() + "/" + Data.Instance.currentStatistics.total_problems_count;
        postGameNewlyMasteredLabel.text = masteredSinceLoad.ToString();
        postGameNewlySemiMasteredLabel.text = SemiMasteredSinceLoad.ToString();

        // Learning-card bonus, only when something was mastered this round: with 10 problems, 8
        // mastered shows +2, 9 shows +1 and 10 shows +0.
        if (Data.Instance.currentSprint.MasteredSinceLoad() > 0 && Data.Instance.currentSprint.MasteredTotal() < Data.Instance.currentStatistics.total_problems_count - 1)
        {
            postGameLearningCardsLabel.text = "+2";
        }
        else if (Data.Instance.currentSprint.MasteredSinceLoad() > 0 && Data.Instance.currentSprint.MasteredTotal() < Data.Instance.currentStatistics.total_problems_count)
        {
            postGameLearningCardsLabel.text = "+1";
        }
        else
        {
            postGameLearningCardsLabel.text = "+0";
        }

        // Submit sprint
        RequestHandler.Instance.del = this;
        // Sent as soon as the menu opens, so saving overlaps with the player reading the results.
        RequestHandler.Instance.SubmitSprint();
    }

    public void HidePostGameMenu()
    {
        postGameMenu.SetActive(false);
    }

    public void RequestSuccess(string responseText = "")
    {
        // The first success after opening the menu marks the sprint as saved.
        if (requestType == RequestType.SubmitSprint) {
            JavaScriptCommunicator.Instance.CacheStep("Post Game Submitted Sprint");
            hasSubmittedSprint = true;
        }

        // A stats success moves on to the next round: an arcade sprint reloads the same procedure
        // in Game mode, and any other sprint loads the next one.
        if (requestType == RequestType.GetStats)
        {
            JavaScriptCommunicator.Instance.CacheStep("Post Game Get Stats");
            if (Data.Instance.currentSprint.arcade)
            {
                SceneLoader.Instance.LoadArcadeSprint(GameMode.Game, Data.Instance.currentSprint.GetProcedureEnum());
            }
            else
            {
                SceneLoader.Instance.LoadNextGameSprint();
            }
        }
    }

    public void RequestError(string ErrorString, int statusCode)
    {
        JavaScriptCommunicator.Instance.CacheStep("Post Game Request Error");
        // Any failed request, submit or stats, ends at the login screen with the error text.
        SceneLoader.Instance.GoToLoginWithError(ErrorString);
    }

    public void NextTouched()
    {
        JavaScriptCommunicator.Instance.CacheStep("Post Game Next Button Touched");
        // Both buttons are disabled so that a second tap cannot start a second navigation.
        postGameNextRoundButton.interactable = postGameMainMenuButton.interactable = false;
        StartCoroutine(StartNextGame());
    }

    private IEnumerator StartNextGame()
    {
        JavaScriptCommunicator.Instance.CacheStep("Saving and Starting Next Game");
        PersistentUIController.Instance.SetLoadingText(LocalizationManager.Instance.GetCurrentTranslation("Saving"));
        PersistentUIController.Instance.StartIndicator();

        // Stats are only requested after the sprint is saved; switching requestType first makes
        // the next success load a scene.
        if (hasSubmittedSprint)
        {
            requestType = RequestType.GetStats;
            RequestHandler.Instance.del = this;
            RequestHandler.Instance.GetStats();
        }
        else
        {
            // Wait on the submit sprint
            yield return new WaitForSeconds(0.2f); // don't call this too fast
            // Tries again every 0.2 s until the submit callback sets hasSubmittedSprint.
            StartCoroutine(StartNextGame());
        }
    }

    public void MainMenuTouched()
    {
        JavaScriptCommunicator.Instance.CacheStep("Post Game Main Menu Button Touched");
        postGameNextRoundButton.interactable = postGameMainMenuButton.interactable = false;
        StartCoroutine(StartMainMenuGame());
    }

    private IEnumerator StartMainMenuGame()
    {
        JavaScriptCommunicator.Instance.CacheStep("Saving and Starting Main Menu");
        PersistentUIController.Instance.SetLoadingText(LocalizationManager.Instance.GetCurrentTranslation("Saving"));
        PersistentUIController.Instance.StartIndicator();

        // Main Menu needs no further request, only a saved sprint, before going to the dashboard.
        if (hasSubmittedSprint)
        {
            JavaScriptCommunicator.Instance.CacheStep("Post Game Navigate To Dashboard");
            SceneLoader.Instance.NavigateToDashboard(string.Empty);
        }
        else
        {
            // Wait for the request to complete
            yield return new WaitForSeconds(0.2f); // don't call this too fast
            StartCoroutine(StartMainMenuGame());
        }
    }
}
