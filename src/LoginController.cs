using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Login screen (on "LoginHud"). On start it pings the server for the versions it accepts and any
/// alert to show; the login button or Enter signs the student in with the two input fields, and a
/// successful sign-in (student and store data loaded) goes to the dashboard.
/// </summary>
public class LoginController : MonoBehaviour, IRequestDelegate
{
    private InputField studentIDInputField;
    private InputField passwordInputField;
    private Button loginButton;
    private bool signingIn;

    void Awake()
    {
        studentIDInputField = ReferenceManager.Instance.Find("StudentIDInputField").GetComponent<InputField>();
        passwordInputField = ReferenceManager.Instance.Find("PasswordInputField").GetComponent<InputField>();
        loginButton = ReferenceManager.Instance.Find("LoginButton").GetComponent<Button>();
    }

    void Start()
    {
        loginButton.onClick.AddListener(() => { LoginTriggered(); });
        // RequestHandler answers one delegate: a request still running keeps its answer.
        if (!RequestHandler.Instance.RequestInProgress())
            Ping();
    }

    /// <summary>
    /// Asks the server which build versions it accepts (also after the secret panel switched servers).
    /// </summary>
    public void Ping()
    {
        RequestHandler.Instance.del = this;
        RequestHandler.Instance.Ping();
    }

    public void LoginTriggered()
    {
        if (signingIn || !loginButton.interactable)
            return;
        signingIn = true;
        PersistentUIController.Instance.HideError();
        PersistentUIController.Instance.StartIndicator();
        PersistentUIController.Instance.SetLoadingText("Logging in...");
        RequestHandler.Instance.del = this;
        RequestHandler.Instance.SignIn(studentIDInputField.text.Trim(), passwordInputField.text);
    }

    /// <summary>
    /// Sign-in success comes with an empty text; the ping answer is
    /// "acceptable/latest/ios/android/windows/osx/webgl/alertTitle/alertDescription".
    /// </summary>
    public void RequestSuccess(string responseText = "")
    {
        string[] versions = responseText.Split('/');
        if (versions.Length >= 9)
        {
            VersionsReceived(versions);
        }
        else if (signingIn)
        {
            signingIn = false;
            SceneLoader.Instance.NavigateToDashboard();
        }
    }

    public void RequestError(string error, int statusCode)
    {
        if (signingIn)
        {
            signingIn = false;
            PersistentUIController.Instance.StopIndicator();
        }
        PersistentUIController.Instance.ShowError(error);
    }

    /// <summary>
    /// A build older than the acceptable version may not log in; a non-empty alert title is shown
    /// in the alert banner when the screen has one.
    /// </summary>
    void VersionsReceived(string[] versions)
    {
        bool outdated = URLs.VersionCompare(GameConstants.game_version, versions[0]) < 0;
        loginButton.interactable = !outdated;
        if (outdated)
        {
            PersistentUIController.Instance.ShowError("This version of the game is out of date. Please update to version " + versions[1] + ".");
        }

        AlertPanelController alertPanel = FindObjectOfType<AlertPanelController>();
        if (alertPanel != null)
            alertPanel.ShowNotification(versions[7], string.Join("/", versions, 8, versions.Length - 8));
    }
}
