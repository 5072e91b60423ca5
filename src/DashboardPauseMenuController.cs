/*
 * Runs the dashboard's pause menu items: a logout button with a yes/no confirmation and a bug
 * report panel with a level dropdown and a text field. It registers itself with
 * PersistentUIController as the pause delegate, which calls PauseMenuToggled to show or hide the
 * items. Each action tells that controller whether to keep the menu open or close it. Bug reports
 * go out through RequestHandler with this object as the callback target and are answered by
 * RequestSuccess or RequestError.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class DashboardPauseMenuController : MonoBehaviour, PersistentPauseDelegate, IRequestDelegate {
    private GameObject bugReportButton;
    private InputField bugReportActiveInput;
    private Button bugReportActiveSendButton;
    private Button bugReportActiveCancelButton;
    private Dropdown bugReportActiveDropdown;
    private GameObject logoutButton;
    private GameObject logoutYesButton;
    private GameObject logoutNoButton;
    private GameObject bugReportActivePanel;
    private RobotMessagePanelController robotMessagePanelController;

    private void Awake() {
        bugReportButton = ReferenceManager.Instance.Find("BugReportButton");
        logoutButton = ReferenceManager.Instance.Find("LogoutButton");
        logoutYesButton = ReferenceManager.Instance.Find("LogoutYesButton");
        logoutNoButton = ReferenceManager.Instance.Find("LogoutNoButton");
        bugReportActivePanel = ReferenceManager.Instance.Find("BugReportActivePanel");
        bugReportActiveInput = ReferenceManager.Instance.Find("BugReportActiveInput").GetComponent<InputField>();
        bugReportActiveSendButton = ReferenceManager.Instance.Find("BugReportActiveSendButton").GetComponent<Button>();
        bugReportActiveCancelButton = ReferenceManager.Instance.Find("BugReportActiveCancelButton").GetComponent<Button>();
        bugReportActiveDropdown = ReferenceManager.Instance.Find("BugReportActiveDropdown").GetComponent<Dropdown>();
        robotMessagePanelController = GetComponent<RobotMessagePanelController>();
        // Registered in Awake so the first pause toggle already reaches this object; the call
        // below hides the items until the menu opens.
        PersistentUIController.Instance.pauseDelegate = this;
        PauseMenuToggled(false);
    }

    private void Start() {
        UpdateLogoutVisibility(false, false);
        SetListeners();
        // Toggles from the panel's scene state, so the panel ends up hidden only if it starts
        // active.
        ShowHideBugReportPanel();
        bugReportActiveDropdown.value = 0;
    }

    private void SetListeners() {
        logoutButton.GetComponent<Button>().onClick.AddListener(() => {
            LogoutTouched();
        });
        logoutYesButton.GetComponent<Button>().onClick.AddListener(() => {
            LogoutYesTouched();
        });
        logoutNoButton.GetComponent<Button>().onClick.AddListener(() => {
            LogoutNoTouched();
        });
        bugReportButton.GetComponent<Button>().onClick.AddListener(() => {
            ShowHideBugReportPanel();
        });
        bugReportActiveSendButton.onClick.AddListener(() => {
            SendError();
        });
        bugReportActiveCancelButton.onClick.AddListener(() => {
            ShowHideBugReportPanel();
        });
    }

    private void LogoutTouched() {
        UpdateLogoutVisibility(false, true);
    }

    private void LogoutYesTouched() {
        JavaScriptCommunicator.Instance.CacheStep("Logout");
        SceneLoader.Instance.Logout();
    }

    private void LogoutNoTouched() {
        UpdateLogoutVisibility(true, false);
    }

    /// <summary>
    /// Showing the confirmation keeps the pause menu open; every other state, including the answer
    /// No, closes it.
    /// </summary>
    private void UpdateLogoutVisibility(bool showButton, bool showAreYouSure) {
        logoutButton.SetActive(showButton);
        logoutYesButton.SetActive(showAreYouSure);
        logoutNoButton.SetActive(showAreYouSure);
        if (showAreYouSure) {
            PersistentUIController.Instance.PauseMenuItemTouched();
        }
        else {
            PersistentUIController.Instance.ClosePauseMenu();
        }
    }

    private void ShowHideBugReportPanel() {
        // Clearing on every toggle means that reopening the panel, or closing it after a
        // successful send, starts with an empty description.
        bugReportActiveInput.text = string.Empty;
        bugReportActivePanel.SetActive(!bugReportActivePanel.activeInHierarchy);
        if (bugReportActivePanel.activeInHierarchy) {
            PersistentUIController.Instance.KeepPauseMenuOpen();
        }
        else {
            PersistentUIController.Instance.ClosePauseMenu();
        }
    }

    private void SendError() {
        // The placeholder option is recognised only by its exact caption, so changing that caption
        // in the dropdown changes this check.
        if (bugReportActiveDropdown.options[bugReportActiveDropdown.value].text == "Please Select A Level") {
            bugReportActiveDropdown.gameObject.GetComponent<ProceduralImage>().color = Color.red;
        }
        else if (bugReportActiveInput.text.Length == 0) {
            bugReportActiveInput.gameObject.GetComponent<ProceduralImage>().color = Color.red;
        }
        else {
            // Set before submitting so the request's callbacks reach RequestSuccess or
            // RequestError below.
            RequestHandler.Instance.del = this;
            PersistentUIController.Instance.SetLoadingText(LocalizationManager.Instance.GetCurrentTranslation("SendingBugReport"));
            PersistentUIController.Instance.StartIndicator();
            RequestHandler.Instance.SubmitError(new GameError(bugReportActiveInput.text, Data.Instance.currentStudent.id, RequestHandler.Instance.gameEnvironment.ToString(), bugReportActiveDropdown.options[bugReportActiveDropdown.value].text));
        }
    }

    /// <summary>
    /// On failure the panel stays open and the typed text is kept, so the user can send again.
    /// </summary>
    public void RequestError(string error, int statusCode) {
        PersistentUIController.Instance.StopIndicator();
        PersistentUIController.Instance.ShowError(error);
    }

    public void RequestSuccess(string responseText = "") {
        robotMessagePanelController.SetMessage(LocalizationManager.Instance.GetCurrentTranslation("RequestSubmitted"));
        robotMessagePanelController.Show();
        PersistentUIController.Instance.StopIndicator();
        // The panel is open at this point, so the toggle closes it, clears the text and closes the
        // pause menu.
        ShowHideBugReportPanel();
    }

    public void PauseMenuToggled(bool isOpen) {
        bugReportButton.SetActive(isOpen);
        logoutButton.SetActive(isOpen);
        // Closing the menu also hides a pending logout confirmation.
        if(!isOpen){
            logoutYesButton.SetActive(false);
            logoutNoButton.SetActive(false);
        }
    }
}
