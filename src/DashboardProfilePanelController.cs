/*
 * Keeps a dashboard profile panel's text labels and procedure highlight images in step with the
 * current student and statistics held by Data.Instance. Awake resolves every label and image by
 * name through ReferenceManager, so every other method relies on it having run first. Start fills
 * in the name, procedure and level once. UpdateStats refreshes the name, procedure, level, game
 * type and credits together. Credits are written only by UpdateCredits, so that label keeps its
 * scene value until UpdateCredits or UpdateStats is called.
 */
using UnityEngine;
using TMPro;

public class DashboardProfilePanelController : MonoBehaviour {

    ProfilePictureManager profilePictureManager;

    TextMeshProUGUI profileNameLabel;
    TextMeshProUGUI profileProcedureLabel;
    TextMeshProUGUI profileLevelLabel;
    TextMeshProUGUI profileGameTypeLabel;
    TextMeshProUGUI dashboardProfileCreditsLabel;
    GameObject profileAdditionHighlightImage;
    GameObject profileSubtractionHighlightImage;
    GameObject profileMultiplicationHighlightImage;
    GameObject profileDivisionHighlightImage;

    /// <summary>
    /// The names passed to Find must match objects known to ReferenceManager, because the update
    /// methods use these fields without checking them.
    /// </summary>
    void Awake()
    {
        profileNameLabel = ReferenceManager.Instance.Find("DashboardProfileNameLabel").GetComponent<TextMeshProUGUI>();
        profileProcedureLabel = ReferenceManager.Instance.Find("DashboardProfileProcedureLabel").GetComponent<TextMeshProUGUI>();
        profileLevelLabel = ReferenceManager.Instance.Find("DashboardProfileLevelLabel").GetComponent<TextMeshProUGUI>();
        profileGameTypeLabel = ReferenceManager.Instance.Find("DashboardProfileGameTypeLabel").GetComponent<TextMeshProUGUI>();
        dashboardProfileCreditsLabel = ReferenceManager.Instance.Find("DashboardProfileCreditsLabel").GetComponent<TextMeshProUGUI>();
        profileAdditionHighlightImage = ReferenceManager.Instance.Find("DashboardProfileAdditionHighlightImage");
        profileSubtractionHighlightImage = ReferenceManager.Instance.Find("DashboardProfileSubtractionHighlightImage");
        profileMultiplicationHighlightImage = ReferenceManager.Instance.Find("DashboardProfileMultiplicationHighlightImage");
        profileDivisionHighlightImage = ReferenceManager.Instance.Find("DashboardProfileDivisionHighlightImage");
    }

    void Start()
    {
        UpdatePicture();
        UpdateName();
        UpdateProcedureAndLevel(Data.Instance.currentStatistics.GetCurrentProcedure(), Data.Instance.currentStatistics.current_level.ToString());
    }

    public void UpdatePicture()
    {
    }

    public void UpdateProcedureAndLevel(MathProcedure procedure, string level)
    {
        // For the four listed procedures exactly one highlight ends up active; any other value
        // hides all four and the switch below shows "...".
        profileAdditionHighlightImage.SetActive(procedure == MathProcedure.Addition);
        profileSubtractionHighlightImage.SetActive(procedure == MathProcedure.Subtraction);
        profileMultiplicationHighlightImage.SetActive(procedure == MathProcedure.Multiplication);
        profileDivisionHighlightImage.SetActive(procedure == MathProcedure.Division);
        switch (procedure)
        {
            case MathProcedure.Addition:
                profileProcedureLabel.text = LocalizationManager.Instance.GetCurrentTranslation("Addition").ToUpper();
                break;
            case MathProcedure.Subtraction:
                profileProcedureLabel.text = LocalizationManager.Instance.GetCurrentTranslation("Subtraction").ToUpper();
                break;
            case MathProcedure.Multiplication:
                profileProcedureLabel.text = LocalizationManager.Instance.GetCurrentTranslation("Multiplication").ToUpper();
                break;
            case MathProcedure.Division:
                profileProcedureLabel.text = LocalizationManager.Instance.GetCurrentTranslation("Division").ToUpper();
                break;
            default:
                profileProcedureLabel.text = "...";
                break;
        }
        // The level is compared with the uppercased "Arcade" translation. A match is shown as it
        // is and picks NextGameRoundTitle for the game type. Otherwise, a level of "3" becomes the
        // uppercased "Level" translation followed directly by "3", and the game type comes from
        // NextRoundTitle.
        profileLevelLabel.text = level == LocalizationManager.Instance.GetCurrentTranslation("Arcade").ToUpper() ? level : LocalizationManager.Instance.GetCurrentTranslation("Level").ToUpper() + level;
        profileGameTypeLabel.text = level == LocalizationManager.Instance.GetCurrentTranslation("Arcade").ToUpper() ? Data.Instance.NextGameRoundTitle() : Data.Instance.NextRoundTitle();
    }

    void UpdateName()
    {
        profileNameLabel.text = Data.Instance.currentStudent.name;
    }

    public void UpdateGameType()
    {
        // UpdateStats calls this after UpdateProcedureAndLevel, so the title set here replaces
        // whichever title that call chose.
        profileGameTypeLabel.text = Data.Instance.NextRoundTitle();
    }

    public void UpdateCredits()
    {
        // The credits value is converted to a string with no formatting, so it is shown exactly as
        // its ToString result.
        string credits = Data.Instance.currentStatistics.credits.ToString();
        dashboardProfileCreditsLabel.text = credits;
    }

    public void UpdateStats()
    {
        UpdateName();
        UpdateProcedureAndLevel(Data.Instance.currentStatistics.GetCurrentProcedure(), Data.Instance.currentStatistics.current_level.ToString());
        UpdateGameType();
        UpdateCredits();
    }
}
