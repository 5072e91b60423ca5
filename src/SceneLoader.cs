using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Owns every scene change after the login screen: it fetches the round to play, picks the scene
/// for it, shows the loading indicator around the load and tells PersistentUIController which
/// scene is up. Kept across scene loads.
/// </summary>
public class SceneLoader : Singleton<SceneLoader>, IRequestDelegate
{
    public const string LoginScene = "StudentLogin";
    public const string DashboardScene = "Dashboard";

    // Set from the secret panel: the next round is fetched for this procedure and played in this
    // mode, once.
    [HideInInspector] public GameMode forceMode = GameMode.Game;
    [HideInInspector] public MathProcedure forceProcedure = MathProcedure.Addition;
    [HideInInspector] public bool forceRound;

    enum Pending { None, Sprint, SignOut }

    Pending pending = Pending.None;
    GameMode requestedMode = GameMode.Game;
    Sprint sprintBeforeFetch;

    public void ResetComponent()
    {
        forceMode = GameMode.Game;
        forceProcedure = MathProcedure.Addition;
        forceRound = false;
        pending = Pending.None;
    }

    /// <summary>
    /// The scene each game type is played in. A multiplayer game is reached through its lobby scene,
    /// named after it with "Lobby" added.
    /// </summary>
    public static string SceneName(GameType gameType)
    {
        switch (gameType)
        {
        case GameType.Defender:
            return "Defender";
        case GameType.Platform:
            return "Platform";
        case GameType.Racing:
            return "Racer";
        case GameType.JetpackParty:
            return "JetpackParty";
        case GameType.CaptureTheFlag:
            return "CaptureTheFlag";
        case GameType.LearningCard:
            return "LearningCards";
        default:
            return "Test";
        }
    }

    public void NavigateToDashboard(string message = "")
    {
        pending = Pending.None;
        LoadScene(DashboardScene, message);
    }

    /// <summary>
    /// Signs out on the server, then goes back to the login screen whatever the answer. The games
    /// pass false for the flag, which nothing reads.
    /// </summary>
    public void Logout(bool flag = false)
    {
        if (pending == Pending.SignOut)
            return;
        pending = Pending.SignOut;
        PersistentUIController.Instance.StartIndicator();
        PersistentUIController.Instance.SetLoadingText("Logging out...");
        RequestHandler.Instance.del = this;
        RequestHandler.Instance.SignOut();
    }

    public void GoToLoginWithError(string error)
    {
        pending = Pending.None;
        LoadScene(LoginScene, error);
    }

    /// <summary>
    /// Fetches the student's next round from the server and opens its scene; a round forced from
    /// the secret panel is fetched for its procedure instead.
    /// </summary>
    public void LoadNextGameSprint()
    {
        if (forceRound)
        {
            forceRound = false;
            LoadArcadeSprint(forceMode, forceProcedure);
            return;
        }
        if (!StartFetch(GameMode.Game))
            return;
        RequestHandler.Instance.GetNextSprint();
    }

    /// <summary>
    /// Fetches a full round of one procedure (arcade play) and opens it in the given mode.
    /// </summary>
    public void LoadArcadeSprint(GameMode mode, MathProcedure procedure)
    {
        if (!StartFetch(mode))
            return;
        switch (procedure)
        {
        case MathProcedure.Addition:
            RequestHandler.Instance.GetAdditionSprint();
            break;
        case MathProcedure.Subtraction:
            RequestHandler.Instance.GetSubtractionSprint();
            break;
        case MathProcedure.Multiplication:
            RequestHandler.Instance.GetMultiplicationSprint();
            break;
        case MathProcedure.Division:
            RequestHandler.Instance.GetDivisionSprint();
            break;
        default:
            RequestHandler.Instance.GetNextSprint();
            break;
        }
    }

    // A second request while one is running is ignored (the dashboard can ask twice).
    bool StartFetch(GameMode mode)
    {
        if (pending != Pending.None)
            return false;
        pending = Pending.Sprint;
        requestedMode = mode;
        sprintBeforeFetch = Data.Instance.currentSprint;
        PersistentUIController.Instance.StartIndicator();
        PersistentUIController.Instance.SetLoadingText("Loading Round...");
        RequestHandler.Instance.del = this;
        return true;
    }

    public void RequestSuccess(string responseText = "")
    {
        if (pending == Pending.SignOut)
        {
            pending = Pending.None;
            LoadScene(LoginScene, "");
        }
        // RequestHandler puts a new Sprint in Data before it reports the round; any other success
        // is a late answer to the screen's own earlier request.
        else if (pending == Pending.Sprint && Data.Instance.currentSprint != sprintBeforeFetch)
        {
            pending = Pending.None;
            Sprint sprint = Data.Instance.currentSprint;
            // A forced learning or test round is played as such whatever the server sent.
            if (requestedMode == GameMode.Learning)
                sprint.type = "Sprint::Learning";
            else if (requestedMode == GameMode.PreTest)
                sprint.type = "Sprint::Pretest";
            else if (requestedMode == GameMode.PostTest)
                sprint.type = "Sprint::Posttest";
            LoadScene(SceneForSprint(sprint), "");
        }
    }

    public void RequestError(string error, int statusCode)
    {
        Pending finished = pending;
        pending = Pending.None;
        if (finished == Pending.SignOut)
            LoadScene(LoginScene, "");
        else if (finished == Pending.Sprint)
            GoToLoginWithError(error);
    }

    string SceneForSprint(Sprint sprint)
    {
        switch (sprint.type)
        {
        case "Sprint::Learning":
            return SceneName(GameType.LearningCard);
        case "Sprint::Pretest":
        case "Sprint::Posttest":
            return SceneName(GameType.Pretest);
        }
        GameType gameType = Data.Instance.currentGameType;
        if (gameType == GameType.JetpackParty || gameType == GameType.CaptureTheFlag)
            return SceneName(gameType) + "Lobby";
        return SceneName(gameType);
    }

    void LoadScene(string sceneName, string message)
    {
        StartCoroutine(LoadSceneRoutine(sceneName, message));
    }

    IEnumerator LoadSceneRoutine(string sceneName, string message)
    {
        PersistentUIController.Instance.StartIndicator();
        // Before the load: it drops the old scene's pause delegate, and the new scene sets its own.
        PersistentUIController.Instance.LevelLoaded(sceneName);
        AsyncOperation load = SceneManager.LoadSceneAsync(sceneName);
        while (!load.isDone)
            yield return null;

        // The dashboard hides the indicator itself once its statistics are in.
        if (sceneName != DashboardScene)
            PersistentUIController.Instance.StopIndicator();
        if (!string.IsNullOrEmpty(message))
            PersistentUIController.Instance.ShowError(message);
    }
}
