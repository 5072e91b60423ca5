/*
 * Provides a hidden code panel. Clicking the server info button toggles a server summary, a text
 * field and an OK button, and OK matches the field's text against fixed codes. Each code sets
 * flags or values on shared singletons, such as the request environment, a forced next sprint,
 * multiplayer test options or auto-logout, and writes a confirmation to the info text. Awake looks
 * up the UI references by name through ReferenceManager; Start, which needs those references,
 * wires the listeners and hides the controls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SecretPanelController : MonoBehaviour
{

    private Button serverInfoButton;
    private Text serverInfoText;
    private InputField secretInputField;
    private Button secretOKButton;
    private LoginController loginController;

    /// <summary>
    /// Guard flags make the setup run once, so a second call neither repeats the lookups nor adds
    /// the click listeners twice.
    /// </summary>
    private bool hasAwaken = false;
    private bool hasStarted = false;

    void Awake()
    {
        if (hasAwaken == false)
        {
            hasAwaken = true;
            serverInfoButton = ReferenceManager.Instance.Find("ServerInfoButton").GetComponent<Button>();
            serverInfoText = ReferenceManager.Instance.Find("ServerInfoText").GetComponent<Text>();
            secretInputField = ReferenceManager.Instance.Find("SecretInputField").GetComponent<InputField>();
            secretOKButton = ReferenceManager.Instance.Find("SecretOKButton").GetComponent<Button>();
            loginController = ReferenceManager.Instance.Find("LoginHud").GetComponent<LoginController>();
        }
    }

    void Start()
    {
        if (hasStarted == false)
        {
            hasStarted = true;
            serverInfoButton.onClick.AddListener(() =>
            {
                HideUnhideServerInfoButton();
            });
            // The three controls start hidden together; the toggle flips each one by its own
            // state, so they stay in step only because they share this start.
            serverInfoText.gameObject.SetActive(false);
            secretOKButton.gameObject.SetActive(false);
            secretInputField.gameObject.SetActive(false);
            secretOKButton.onClick.AddListener(() =>
            {
                SecretMessageEntered();
            });
            // Prefilled with HELP, so pressing OK right away shows the code list.
            secretInputField.text = "HELP";
        }
    }


    void SecretMessageEntered()
    {
        // Codes must match the whole text exactly, including case; for example, "game+" falls
        // through to the default branch.
        switch (secretInputField.text)
        {
            case "STS":
                this.SwitchToStaging();
                break;
            case "STL":
                this.SwitchToLocal();
                break;
            case "STP":
                this.SwitchToProduction();
                break;
            case "TE":
                // TE throws from the click handler, while TERE only sends a report through
                // JavaScriptCommunicator.
                throw new UnityException("THROWN ERROR");
            case "TERE":
                Singleton<JavaScriptCommunicator>.Instance.ReportError("THROW ERROR VIA ALERT REPORTER");
                break;
            case "GAME+":
                this.SetNextSprintType(GameMode.Game, MathProcedure.Addition);
                break;
            case "GAME-":
                this.SetNextSprintType(GameMode.Game, MathProcedure.Subtraction);
                break;
            case "GAME*":
                this.SetNextSprintType(GameMode.Game, MathProcedure.Multiplication);
                break;
            case "GAME/":
                this.SetNextSprintType(GameMode.Game, MathProcedure.Division);
                break;
            case "LEARNING+":
                this.SetNextSprintType(GameMode.Learning, MathProcedure.Addition);
                break;
            case "LEARNING-":
                this.SetNextSprintType(GameMode.Learning, MathProcedure.Subtraction);
                break;
            case "LEARNING*":
                this.SetNextSprintType(GameMode.Learning, MathProcedure.Multiplication);
                break;
            case "LEARNING/":
                this.SetNextSprintType(GameMode.Learning, MathProcedure.Division);
                break;
            case "PRETEST+":
                this.SetNextSprintType(GameMode.PreTest, MathProcedure.Addition);
                break;
            case "PRETEST-":
                this.SetNextSprintType(GameMode.PreTest, MathProcedure.Subtraction);
                break;
            case "PRETEST*":
                this.SetNextSprintType(GameMode.PreTest, MathProcedure.Multiplication);
                break;
            case "PRETEST/":
                this.SetNextSprintType(GameMode.PreTest, MathProcedure.Division);
                break;
            case "POSTTEST+":
                this.SetNextSprintType(GameMode.PostTest, MathProcedure.Addition);
                break;
            case "POSTTEST-":
                this.SetNextSprintType(GameMode.PostTest, MathProcedure.Subtraction);
                break;
            case "POSTTEST*":
                this.SetNextSprintType(GameMode.PostTest, MathProcedure.Multiplication);
                break;
            case "POSTTEST/":
                this.SetNextSprintType(GameMode.PostTest, MathProcedure.Division);
                break;
            case "NOLOGOUT":
                this.DisableAutoLogout();
                break;
            case "HELP":
                this.ShowHelp();
                break;
            case "1PM":
                this.StartMultiplayerWith1Player();
                break;
            case "CREATEMP":
                this.OnlyCreateMultiplayerRound();
                break;
            case "DMM":
                this.DebugMultiplayerMovement();
                break;
            case "DEBUG":
                this.DebugPanelOpen();
                break;
            case "DEVMULTI":
                this.DeveloperMultiplayerRoom();
                break;
            default:
                // Prefix codes take a number after their two letters; for example, "MT90" sets 90
                // seconds. int.Parse throws on a remainder that is not numeric or is empty, such
                // as plain "MT".
                if (secretInputField.text.StartsWith("MT", StringComparison.Ordinal)) {
                    this.SetMultiplayerTime(int.Parse(secretInputField.text.Substring(2)));
                } else if (secretInputField.text.StartsWith("TD", StringComparison.Ordinal)) {
                    this.SetTestDelay(int.Parse(secretInputField.text.Substring(2)));
                } else {
                    // Any other text only shows UNKNOWN CODE! in the info text.
                    serverInfoText.text = "UNKNOWN CODE!";
                }
                break;
        }
    }

    public void DeveloperMultiplayerRoom() {
        // Changes only the shared lobby version string.
        URLs.photonLobbyVersionNumber = "dev";
        serverInfoText.text = "DEV MULTIPLAYER ROOM!";
    }

    public void DebugPanelOpen() {
        // Shows the popup by restoring its scale to 1 rather than activating it, and turns off
        // crash reporting. GameObject.Find returns only active objects, so the popup must already
        // be active.
        GameObject.Find("DebugLogPopup").transform.localScale = new Vector3(1f, 1f, 1f);
        Singleton<JavaScriptCommunicator>.Instance.DisableCrashReport();
        serverInfoText.text = "DEBUG MODE!";
    }

    public void SwitchToStaging()
    {
        // Each environment switch sets the environment and the URL prefix together, then calls
        // Ping on the login controller once both are set.
        Singleton<RequestHandler>.Instance.gameEnvironment = GameEnvironment.BrowserStaging;
        Singleton<RequestHandler>.Instance.urlPrefix = "https://app.stg.learnserver.example";
        serverInfoText.text = "SWITCHED TO STAGING!";
        this.loginController.Ping();
    }

    public void SwitchToLocal() {
        Singleton<RequestHandler>.Instance.gameEnvironment = GameEnvironment.BrowserLocalhost;
        Singleton<RequestHandler>.Instance.urlPrefix = "http://localhost:3000";
        serverInfoText.text = "SWITCHED TO LOCAL!";
        this.loginController.Ping();
    }

    public void SwitchToProduction()
    {
        Singleton<RequestHandler>.Instance.gameEnvironment = GameEnvironment.Browser;
        Singleton<RequestHandler>.Instance.urlPrefix = "https://web.learnserver.example";
        serverInfoText.text = "SWITCHED TO PRODCUTION!";
        this.loginController.Ping();
    }

    public void SetNextSprintType(GameMode gameMode, MathProcedure procedure) {
        // Forces the mode, procedure and round on the scene loader and turns off data saving; for
        // example, "GAME*" gives Game with Multiplication.
        Singleton<SceneLoader>.Instance.forceMode = gameMode;
        Singleton<SceneLoader>.Instance.forceProcedure = procedure;
        Singleton<SceneLoader>.Instance.forceRound = true;
        Singleton<RequestHandler>.Instance.saveData = false;
        serverInfoText.text = "YOUR NEXT SPRINT WILL BE A" + procedure.ToString() + " " + gameMode.ToString();
    }

    private void HideUnhideServerInfoButton()
    {
        // Refreshes the summary on every toggle, whether the panel is being shown or hidden.
        serverInfoText.text = Singleton<RequestHandler>.Instance.GetServerSummary();
        serverInfoText.gameObject.SetActive(!serverInfoText.gameObject.activeInHierarchy);
        secretOKButton.gameObject.SetActive(!secretOKButton.gameObject.activeInHierarchy);
        secretInputField.gameObject.SetActive(!secretInputField.gameObject.activeInHierarchy);
    }

    private void DisableAutoLogout() {
        Singleton<AutoLogoutController>.Instance.disabled = true;
        serverInfoText.text = "AUTO LOGOUT DISABLED!";
    }

    private void ShowHelp() {
        // Lists only some of the codes and shows them through the error display of
        // PersistentUIController.
        string messages = "Try the following codes for demos: \n";
        messages += "'GAME+' >> Demo Addition Game Sprint (wont save sprint data) \n";
        messages += "'LEARNING+' >> Demo Addition Learning Cards (wont save sprint data) \n";
        messages += "'PRETEST+' >> Demo Addition Pretest (wont save sprint data) \n";
        messages += "'POSTTEST+' >> Demo Addition Posttest (wont save sprint data) \n";
        messages += "Swap out the above 4s final character with another operation(+, -, *, /) \n";
        messages += "'NOLOGOUT' >> Removes the auto logout \n";
        messages += "'STS' >> Connects to the staging environment with the staging database \n";
        messages += "'1PM' >> Can play multiplayer game(s) by yourself. Doesnt save sprint \n";
        Singleton<PersistentUIController>.Instance.ShowError(messages);
    }

    private void SetMultiplayerTime(int seconds) {
        serverInfoText.text = "Multiplayer Round Duration: " + seconds.ToString() + " Seconds";
        // Stores the parsed value as given; zero or negative numbers are not filtered here.
        Singleton<MultiplayerData>.Instance.roundTimeSeconds = seconds;
    }

    private void SetTestDelay(int seconds) {
        serverInfoText.text = "Multiplayer Round Lobby Delay: " + seconds.ToString() + " Seconds";
        Singleton<CTFMultiplayerData>.Instance.testDelayCTFLobbyTransition = seconds;
    }

    private void StartMultiplayerWith1Player() {
        // Sets the one-player flag on both multiplayer data singletons.
        Singleton<MultiplayerData>.Instance.onePlayerTestRound = true;
        Singleton<CTFMultiplayerData>.Instance.onePlayerTestRound = true;
        serverInfoText.text = "1 Player Multiplayer!";
    }

    private void OnlyCreateMultiplayerRound() {
        Singleton<MultiplayerData>.Instance.onlyCreateRound = true;
        serverInfoText.text = "Only will create multiplayer rounds, not join";
    }

    private void DebugMultiplayerMovement() {
        Singleton<MultiplayerData>.Instance.simulateSlave = true;
        serverInfoText.text = "Debug Multiplayer Movement";
    }
}
