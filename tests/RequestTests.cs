/*
 * Exercises the game's RequestHandler and the session objects around it against a local test
 * backend, and against FakeServer where a test needs answers the backend would not give. Most
 * tests start with Session or LoginScene, which reset the host, load the persistent objects and
 * point RequestHandler.urlPrefix at a server. Requests then go through Call or Ok, which install a
 * fresh Recorder as the handler's delegate and run frames until it hears back. RequestHandler,
 * Data and the UI controllers are reached through static Instance properties each time, so a test
 * never holds a reference across a host reset. ErrorShown and Find read the persistent UI by
 * object name through ReferenceManager.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The request jobs against the server stand-in: sign in, version check, stats, leaderboard,
/// rounds, saving, multiplayer bookkeeping, error reports, the persistent UI and the scene changes.</summary>
public class RequestTests
{
    /// <summary>
    /// Serves both as request delegate and as pause delegate, and keeps only the latest answer, so
    /// a test that needs answers kept apart uses a new Recorder per request, as Call does.
    /// </summary>
    class Recorder : IRequestDelegate, PersistentPauseDelegate
    {
        public string success, error;
        /// <summary>
        /// calls counts every answer and successes only the successful ones, so calls minus
        /// successes is the number of errors; the crash-report test relies on the two staying
        /// equal.
        /// </summary>
        public int code, calls, successes;
        /// <summary>
        /// Null until PauseMenuToggled runs, so a test can tell a menu that was never toggled from
        /// one that was closed.
        /// </summary>
        public bool? paused;

        public void RequestSuccess(string responseText = "") { success = responseText; calls++; successes++; }

        public void RequestError(string error, int statusCode) { this.error = error; code = statusCode; calls++; }

        public void PauseMenuToggled(bool isOpen) { paused = isOpen; }
    }

    /// <summary>
    /// The getter reads RequestHandler.Instance on every use, so after Host.Reset it reaches the
    /// new handler rather than one left from an earlier test.
    /// </summary>
    static RequestHandler RH { get { return RequestHandler.Instance; } }

    /// <summary>The session objects with RequestHandler started and pointed at the server.</summary>
    static void Session(TestBackend server)
    {
        // Forwards to the URL overload, which the FakeServer test calls directly since it has no
        // TestBackend.
        Session(server.Url);
    }

    static void Session(string url)
    {
        // Reset comes first so no scene, object or logged exception from a previous test remains;
        // the scenes are registered before Persistent creates the session objects.
        Host.Reset();
        Scenes.Register();
        Scenes.Persistent();
        // One frame is run so the new persistent objects have had an update before the handler's
        // prefix is set.
        Host.Step(1f / 60f);
        RH.urlPrefix = url;
    }

    /// <summary>The login scene as a return to it loads it (the session objects already there).</summary>
    static void LoginScene(TestBackend server)
    {
        Session(server);
        SceneManager.LoadScene(SceneLoader.LoginScene);
        Host.Run(0.1f);
        // Waiting until no request is in progress lets whatever the login scene sent on load
        // finish, so its answer cannot reach the Recorder a test installs next.
        Assert.True(Host.RunUntil(() => !RH.RequestInProgress(), 15));
    }

    /// <summary>Waits for the scene and the frames that follow its load (copies destroyed, message shown).</summary>
    static void Reach(string scene)
    {
        // A false result from RunUntil within its limit of 15 fails the assertion instead of
        // letting the test go on in the wrong scene.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, 15));
        Host.Run(0.1f);
    }

    static Recorder Call(Action<RequestHandler> request)
    {
        // A new Recorder per call starts its counters at zero, so waiting for calls above zero
        // waits for this request's answer only; del must be set before the request starts for that
        // answer to reach it.
        var r = new Recorder();
        RH.del = r;
        request(RH);
        Assert.True(Host.RunUntil(() => r.calls > 0, 15));
        return r;
    }

    static void Ok(Action<RequestHandler> request)
    {
        var r = Call(request);
        // The error text is the assertion's message, so a failed request shows what the server or
        // handler reported.
        Assert.True(r.error == null, r.error);
    }

    static T Find<T>(string name) where T : Component { return ReferenceManager.Instance.Find(name).GetComponent<T>(); }

    static string ErrorShown()
    {
        // Null while the error display is hidden, so callers can wait for a message to appear or
        // check that it was closed; while shown, the label's current text is returned.
        return ReferenceManager.Instance.Find("PersistentErrorDisplay").activeSelf ? Find<TextMeshProUGUI>("PersistentErrorLabel").text : null;
    }

    static void Type(string user, string password)
    {
        // The fields are set directly, without key events, so only the later Return press or
        // button click goes through input.
        Find<InputField>("StudentIDInputField").text = user;
        Find<InputField>("PasswordInputField").text = password;
    }

    [Fact]
    public void StartGoesThroughTheLoginSceneToTheDashboard()
    {
        using (var server = new TestBackend())
        {
            Host.Reset();
            Scenes.Register();
            // Starts from the first scene as a build would, then holds Space for one frame to move
            // on to the login scene.
            Host.LoadFirstScene(Scenes.First);
            Host.Step(1f / 60f);
            Input.PressKey(KeyCode.Space);
            Host.Step(1f / 60f);
            Input.ReleaseKey(KeyCode.Space);
            Reach(SceneLoader.LoginScene);
            // The backend is put to use only once the login scene is up, and the wait lets any
            // request it started finish before typing.
            server.Use();
            Assert.True(Host.RunUntil(() => !RH.RequestInProgress(), 15));
            Type("ada", "wrong");
            Input.PressKey(KeyCode.Return);
            Host.Step(1f / 60f);
            Input.ReleaseKey(KeyCode.Return);
            // A wrong password keeps the player on the login scene with the backend's message in
            // the error display; StartsWith allows more text after it.
            Assert.True(Host.RunUntil(() => (ErrorShown() ?? "").StartsWith("Invalid login credentials"), 15));
            // Return signs in again after a wrong password.
            Type("ada", "rocket7");
            Input.PressKey(KeyCode.Return);
            Host.Step(1f / 60f);
            Input.ReleaseKey(KeyCode.Return);
            Reach(SceneLoader.DashboardScene);

            // After the dashboard loads, the student and the store assets from Resources hold the
            // backend's data for ada: 7 categories, 19 unlockables, unlockable "1" equipped for
            // COLOR, and 7 purchases.
            Assert.Equal("Ada Brooks", Data.Instance.currentStudent.name);
            Assert.Equal(7, Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories").unlockableCategories.Length);
            Assert.Equal(19, Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables").unlockables.Length);
            var equipped = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
            Assert.Equal("1", equipped.GetUserEquippedUnlockableUnlockableIdByCategoryUID("COLOR"));
            Assert.Equal(7, Resources.Load<AgentStoreUnlockablePurchases>("ScriptableObjects/AgentStoreUnlockablePurchases").unlockablePurchaseslist.Count);
            // Host.Exceptions collects the exceptions logged during the run, so any logged
            // exception fails the test.
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void LoginSceneShowsWhySignInFailed()
    {
        using (var server = new TestBackend())
        {
            LoginScene(server);
            // Each case is a user, a password and the start of the message the error display must
            // show for them.
            var cases = new[]
            {
                ("ada", "", "Please fill out the password field!"),
                ("ada", "wrong", "Invalid login credentials"),
                ("olly", "lastyear", "Login is disabled for this student."),
                ("nia", "noclass", "You must be registered in a class."),
            };
            foreach (var (user, password, message) in cases)
            {
                // The previous message is closed first, so the wait below sees this case's message
                // and not the last one.
                Find<Button>("PersistentErrorExitButton").onClick.Invoke();
                Type(user, password);
                Find<Button>("LoginButton").onClick.Invoke();
                Assert.True(Host.RunUntil(() => ErrorShown() != null, 15));
                Assert.StartsWith(message, ErrorShown());
            }
            // No failed sign-in leaves the login scene.
            Assert.Equal(SceneLoader.LoginScene, SceneManager.GetActiveScene().name);
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void LoginTestRunsThroughTheUITest()
    {
        using (var server = new TestBackend())
        {
            LoginScene(server);
            // The test clicks the agent tab while the dashboard still loads its statistics, which the
            // mission tab then fails to show (logged); the run must still reach its end.
            UITest.Run(new LoginTest().Login());
            // Only timeouts fail this run; the exception the mission tab logs is allowed.
            Assert.DoesNotContain(Host.Exceptions, e => e is TimeoutException);
            // LoginTest signs in with its own account, so the name here is not ada's.
            Assert.Equal("Test Student", Data.Instance.currentStudent.name);
            Assert.True(GameObject.Find("DashboardHud/DashboardContainer/CenterPanel/AgentPanel") != null);
        }
    }

    [Fact]
    public void PingTurnsAwayOldBuildsAndSecretCodesForceAnUnsavedRound()
    {
        using (var server = new TestBackend())
        {
            LoginScene(server);
            var login = Find<LoginController>("LoginHud");
            var button = Find<Button>("LoginButton");
            // The build version is a static field shared by every test, so it is restored in
            // finally even when an assertion fails.
            string version = GameConstants.game_version;
            try
            {
                // "v7p9" is older than the backend accepts: the login button is disabled and the
                // message names 8.2 as the version to update to.
                GameConstants.game_version = "v7p9";
                login.Ping();
                Assert.True(Host.RunUntil(() => !button.interactable, 15));
                Assert.Equal("This version of the game is out of date. Please update to version 8.2.", ErrorShown());
            }
            finally
            {
                GameConstants.game_version = version;
            }
            // With the real version the same ping enables the button again.
            login.Ping();
            Assert.True(Host.RunUntil(() => button.interactable, 15));
            var alert = ReferenceManager.Instance.Find("AlertPanelContainer");
            Assert.False(alert.activeSelf);
            // The fake answers every path with the same build-info JSON, and its alert fields must
            // open the alert panel with the description text.
            using (var fake = new FakeServer(path => "{\"acceptableBuildVersion\":\"8.0\",\"latestBuildVersion\":\"8.2\",\"alertTitle\":\"Maintenance\",\"alertDescription\":\"Back at 5\"}"))
            {
                RH.urlPrefix = fake.Url;
                login.Ping();
                Assert.True(Host.RunUntil(() => alert.activeSelf, 15));
                Assert.Equal("Back at 5", Find<TextMeshProUGUI>("AlertDescriptionLabel").text);
                // The prefix is pointed back at the backend before the fake is disposed, so later
                // requests reach a live server.
                RH.urlPrefix = server.Url;
            }

            // Server info shows the prefix in use.
            Find<Button>("ServerInfoButton").onClick.Invoke();
            Assert.Equal("Server @ " + server.Url, Find<Text>("ServerInfoText").text);
            // The secret code is entered before sign-in; the asserts below show it makes the next
            // round a learning round with procedure "-".
            Find<InputField>("SecretInputField").text = "LEARNING-";
            Find<Button>("SecretOKButton").onClick.Invoke();
            Ok(rh => rh.SignIn("ada", "rocket7"));
            SceneLoader.Instance.LoadNextGameSprint();
            Reach("LearningCards");
            Assert.Equal("-", Data.Instance.currentSprint.procedure);
            Assert.Equal("Sprint::Learning", Data.Instance.currentSprint.type);

            Data.Instance.AddCredits(40);
            var submit = new Recorder();
            RH.del = submit;
            // The test-round notice appears at once, before any frame runs; the submit still
            // answers with one success, and the notice is closed by then.
            RH.SubmitSprint();
            Assert.Equal("Test round: data will not be saved!", ErrorShown());
            Assert.True(Host.RunUntil(() => submit.calls > 0, 5));
            Assert.Equal(1, submit.successes);
            Assert.Null(ErrorShown());
            Ok(rh => rh.GetStats());
            // Credits are still 120, the value before the round, so the 40 added were not saved.
            Assert.Equal(120, Data.Instance.currentStatistics.credits);
        }
    }

    [Fact]
    public void SchoolCodeAndPasswordRequestsAnswerFromTheServer()
    {
        using (var server = new TestBackend())
        {
            Session(server);
            // A known school code answers with the school's name, an unknown one with status 404
            // through RequestError, and a password request with "user|password" text.
            Assert.Equal("Maple Street Elementary", Call(rh => rh.ValidateSchoolCode("maple42")).success);
            Assert.Equal(404, Call(rh => rh.ValidateSchoolCode("nope")).code);
            Assert.Equal("ben|comet3", Call(rh => rh.RequestPassword("1", "ben2")).success);
        }
    }

    [Fact]
    public void StatsAndLeaderboardLoadIntoData()
    {
        using (var server = new TestBackend())
        {
            Session(server);
            Ok(rh => rh.SignIn("ada", "rocket7"));
            Ok(rh => rh.GetStats());
            var stats = Data.Instance.currentStatistics;
            Assert.Equal(120, stats.credits);
            Assert.Equal("1", stats.school_id);
            // Heatmap values come back as objects, so the value is converted before comparing;
            // keys are the problem text, here 3×4.
            Assert.Equal(0, Convert.ToInt32(stats.multiplication_level1_heatmap_hash["3×4=?"]));
            // The division level-3 heatmap has 66 entries, the same count as a division round's
            // problems in the next test.
            Assert.Equal(66, stats.division_level3_heatmap_hash.Count);
            // Loading the stats also moves the persistent loading text to end at 90%.
            Assert.EndsWith(" 90%...", PersistentUIController.Instance.GetLoadingText());

            Ok(rh => rh.GetLeaderboard());
            Assert.Equal("Room 12", Data.Instance.currentLeaderboard.class_name);
            var worn = Resources.Load<LeaderboardPlayersEquipUnlockables>("ScriptableObjects/AllPlayersEquipUnlockablesforLearderboard");
            // The equipped unlockables of the leaderboard's players are loaded into the Resources
            // asset as one flat array.
            Assert.Equal(4 * 7, worn.userEquippedUnlockables.Length);
        }
    }

    [Fact]
    public void FetchedRoundsOpenTheSceneOfTheirType()
    {
        using (var server = new TestBackend())
        {
            Session(server);
            Ok(rh => rh.SignIn("ada", "rocket7"));
            Ok(rh => rh.GetStats());
            // After stats, the next game sprint for ada is a pretest, opened in the "Test" scene.
            SceneLoader.Instance.LoadNextGameSprint();
            Reach("Test");
            Assert.Equal("Sprint::Pretest", Data.Instance.currentSprint.type);
            Assert.Equal("1", Data.Instance.currentSprint.student_id);

            // An arcade division round opens the scene named for the current game type, with
            // procedure "/" and 66 problems.
            SceneLoader.Instance.LoadArcadeSprint(GameMode.Game, MathProcedure.Division);
            string scene = SceneLoader.SceneName(Data.Instance.currentGameType);
            Reach(scene);
            Assert.Equal("/", Data.Instance.currentSprint.procedure);
            Assert.Equal(66, Data.Instance.currentSprint.problems.Length);
        }
    }

    [Fact]
    public void SubmittedRoundChangesTheServerStatsAndTheNextRoundsMastery()
    {
        using (var server = new TestBackend())
        {
            Session(server);
            Ok(rh => rh.SignIn("ada", "rocket7"));
            Ok(rh => rh.GetStats());
            Ok(rh => rh.GetMultiplicationSprint());
            var sprint = Data.Instance.currentSprint;
            // The first five problems are recorded as correct with weight 2, and 25 credits are
            // added before submitting.
            foreach (var p in sprint.problems.Take(5))
                Data.Instance.AddAttempt(new Attempt(p) { correct = true, weight = 2, attempted_answer = p.answer });
            Data.Instance.AddCredits(25);
            Ok(rh => rh.SubmitSprint());

            Ok(rh => rh.GetStats());
            // 120 before the round plus the 25 submitted gives 145.
            Assert.Equal(145, Data.Instance.currentStatistics.credits);
            Ok(rh => rh.GetMultiplicationSprint());
            var next = Data.Instance.currentSprint;
            // In the round fetched next, the first five problems start at mastery 2 and the sixth
            // at 0.
            Assert.Equal(new[] { 2, 2, 2, 2, 2, 0 }, next.problems.Take(6).Select(p => next.StartingMastery(p)));
        }
    }

    [Fact]
    public void SavedStudentIsKeptAndReportedOnce()
    {
        using (var server = new TestBackend())
        {
            Session(server);
            Ok(rh => rh.SignIn("ben", "comet3"));
            Data.Instance.currentStudent.color = "Red";
            Data.Instance.currentStudent.finished_walkthrough = true;
            var saved = new Recorder();
            RH.del = saved;
            int answers = 0;
            // SubmitStudent answers through its callback; the recorder set as del must hear
            // nothing, even 0.5 s later.
            RH.SubmitStudent((ok, message, code) => { answers++; Assert.True(ok); });
            Assert.True(Host.RunUntil(() => answers > 0, 15));
            Host.Run(0.5f);
            Assert.Equal(0, saved.calls);

            // Signing in again reloads the student from the backend, so the saved color and
            // walkthrough flag come back.
            Ok(rh => rh.SignIn("ben", "comet3"));
            Assert.Equal("Red", Data.Instance.currentStudent.color);
            Assert.True(Data.Instance.currentStudent.finished_walkthrough);

            // A save the server refuses answers the callback too.
            Data.Instance.currentStudent.id = "1";
            // The id is set to "1", the student_id ada's rounds carry, and the backend refuses
            // that save from ben's session with 403.
            int refused = 0;
            RH.SubmitStudent((ok, message, code) => { Assert.False(ok); refused = code; });
            Assert.True(Host.RunUntil(() => refused == 403, 15));
        }
    }

    [Fact]
    public void MultiplayerRoundsAreNumberedAndScored()
    {
        using (var server = new TestBackend())
        {
            Session(server);
            Ok(rh => rh.SignIn("dev", "orbit9"));
            Ok(rh => rh.UpdateMultiplayerStatus("offline", ""));
            // Student 4 is dev and student 1 is ada, as the leaderboard places below show.
            var round = MultiplayerData.Instance.multiplayerRound = new MultiplayerRound();
            round.student_1_id = 4;
            round.student_2_id = 1;
            // Submitting a new round answers with its id, digits only, which the update below
            // needs.
            round.id = Call(rh => rh.SubmitMultiplayerRound()).success;
            Assert.Matches("^[0-9]+$", round.id);
            round.student_1_score = 30;
            round.student_2_score = 10;
            // The update sends the scores; dev's 30 against ada's 10 puts dev first and ada second
            // for jetpack party.
            Ok(rh => rh.SubmitMultiplayerRoundUpdate());
            Ok(rh => rh.GetLeaderboard());
            Assert.Equal("Dev Patel", Data.Instance.currentLeaderboard.jetpack_party_place_1_name);
            Assert.Equal("Ada Brooks", Data.Instance.currentLeaderboard.jetpack_party_place_2_name);

            // The CTF submit answers with JSON holding both team ids, decoded by easy.JSON into a
            // Hashtable.
            var ids = (System.Collections.Hashtable)easy.JSON.JsonDecode(Call(rh => rh.SubmitCtfMultiplayerRound()).success);
            var ctf = CTFMultiplayerData.Instance;
            ctf.ctfMultiplayerRoundTeam1.id = (string)ids["team_1_id"];
            ctf.ctfMultiplayerRoundTeam2.id = (string)ids["team_2_id"];
            Ok(rh => rh.SubmitCtfMultiplayerRoundUpdateTeam1());
            // Changing team 2's id makes the team 1 update fail with 404, so that update depends
            // on both team ids.
            ctf.ctfMultiplayerRoundTeam2.id = "999";
            Assert.Equal(404, Call(rh => rh.SubmitCtfMultiplayerRoundUpdateTeam1()).code);

            // After joining a room, pressing P for one frame fills the ping text with Photon's
            // player id.
            PhotonHost.JoinRoom();
            Input.PressKey(KeyCode.P);
            Host.Step(1f / 60f);
            Input.ReleaseKey(KeyCode.P);
            Assert.Equal("Ping: 15ms M (player:" + PhotonNetwork.player.ID + ")", RH.pingText.text);
        }
    }

    [Fact]
    public void CrashReportsWaitForConsentThenAreRateLimited()
    {
        using (var server = new TestBackend())
        {
            LoginScene(server);
            Ok(rh => rh.SignIn("ada", "rocket7"));
            var reports = new Recorder();
            RH.del = reports;
            var reporter = UnityEngine.Object.FindObjectOfType<CrashReporter>();
            Debug.LogException(new InvalidOperationException("first"));
            Host.Run(0.5f);
            // The first exception only asks for consent: the reporter wants to prompt and nothing
            // has been sent.
            Assert.True(reporter.ShouldPromptUserToEnable);
            Assert.Equal(0, reports.calls);
            // Clicking "Ok" in the prompt enables reporting, stored in PlayerPrefs, and the held
            // report is then sent.
            GUILayout.Click("Ok");
            Assert.True(Host.RunUntil(() => reports.successes == 1, 15));
            Assert.Equal(1, PlayerPrefs.GetInt("CrashReportingEnabled"));

            // Of three exceptions in a burst only two are sent within 2 s, taking successes from 1
            // to 3.
            for (int i = 0; i < 3; i++) Debug.LogException(new InvalidOperationException("again " + i));
            Host.Run(2f);
            Assert.Equal(3, reports.successes);
            // After 31 s the limit allows another report; calls equal successes, so no report
            // failed and the burst's third was never sent later.
            Host.Run(31f);
            Debug.LogException(new InvalidOperationException("later"));
            Assert.True(Host.RunUntil(() => reports.successes == 4, 15));
            Assert.Equal(4, reports.calls);

            // Back at the login scene its new reporter removes itself, and the first one goes on reporting.
            SceneManager.LoadScene(SceneLoader.LoginScene);
            // 31 s pass again so the limit allows the next report, and del is set again before it
            // so its answer reaches the recorder.
            Host.Run(31f);
            RH.del = reports;
            Debug.LogException(new InvalidOperationException("after logout"));
            Assert.True(Host.RunUntil(() => reports.successes == 5, 15));
        }
    }

    [Fact]
    public void PersistentIndicatorErrorPanelAndPauseMenu()
    {
        using (var server = new TestBackend())
        {
            Session(server);
            var ui = PersistentUIController.Instance;
            var indicator = ReferenceManager.Instance.Find("PersistentLoadingIndicator");
            // The indicator shows as soon as it is started, and the text set here is still there
            // after it is stopped.
            ui.StartIndicator();
            ui.SetLoadingText("Working");
            Assert.True(indicator.activeSelf);
            // Started again while it fades out, it stays up.
            ui.StopIndicator();
            // 0.3 s into the fade a restart keeps it up; 1.2 s after a stop with no restart it is
            // hidden.
            Host.Run(0.3f);
            ui.StartIndicator();
            Host.Run(1.2f);
            Assert.True(indicator.activeSelf);
            ui.StopIndicator();
            Host.Run(1.2f);
            Assert.False(indicator.activeSelf);
            Assert.Equal("Working", ui.GetLoadingText());

            // ShowError fills the label and opens the display; its exit button hides it again.
            ui.ShowError("Oops");
            Assert.Equal("Oops", ErrorShown());
            Find<Button>("PersistentErrorExitButton").onClick.Invoke();
            Assert.Null(ErrorShown());

            // The pause button is used in the login scene's layout, and the recorder set as
            // pauseDelegate hears its toggle.
            ui.LevelLoaded(SceneLoader.LoginScene);
            var pause = new Recorder();
            ui.pauseDelegate = pause;
            Find<Button>("PersistentPauseButton").onClick.Invoke();
            Assert.True(pause.paused);
            Assert.True(ReferenceManager.Instance.Find("PersistentVolumePanel").activeSelf);
            // With the time scale at zero, 3.2 s later the pause is reported closed and the panel
            // has switched from volume to quality.
            Time.timeScale = 0;
            Host.Run(3.2f);
            Assert.False(pause.paused);
            Assert.False(ReferenceManager.Instance.Find("PersistentVolumePanel").activeSelf);
            Assert.True(ReferenceManager.Instance.Find("PersistentQualitySection").activeSelf);
        }
    }

    [Fact]
    public void SceneLoaderMovesBetweenDashboardAndLoginAndLogsOutWhenIdle()
    {
        using (var server = new TestBackend())
        {
            Session(server);
            Ok(rh => rh.SignIn("ada", "rocket7"));
            // The message passed to NavigateToDashboard is shown once the dashboard is up.
            SceneLoader.Instance.NavigateToDashboard("Welcome");
            Reach(SceneLoader.DashboardScene);
            Assert.Equal("Welcome", ErrorShown());

            // Fifteen minutes run in one-second steps with no input, after which the player is
            // logged out to the login scene.
            Host.Run(15 * 60, 1f);
            Reach(SceneLoader.LoginScene);
            Assert.True(Host.RunUntil(() => !RH.RequestInProgress(), 15));
            // The session ended with the logout, so stats are refused with 401.
            Assert.Equal(401, Call(rh => rh.GetStats()).code);

            // GoToLoginWithError shows its message once the login scene is up.
            SceneLoader.Instance.GoToLoginWithError("Try again");
            Assert.True(Host.RunUntil(() => ErrorShown() == "Try again", 5));
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void NetworkFailuresGiveMinusTwo()
    {
        using (var server = new TestBackend())
        {
            Session(server);
            Ok(rh => rh.SignIn("ada", "rocket7"));
            Ok(rh => rh.GetNextSprint());
        }
        // The backend's using block has ended, so the prefix points at a closed server and both
        // sign-in and sprint submit answer with status -2.
        var signIn = Call(rh => rh.SignIn("ada", "rocket7"));
        Assert.Equal(-2, signIn.code);
        Assert.Equal(-2, Call(rh => rh.SubmitSprint()).code);
    }

    /// <summary>A server that answers every request with the text given for its path.</summary>
    sealed class FakeServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        public FakeServer(Func<string, string> answer)
        {
            // Binding to port 0 lets the system pick a free port; the probe is stopped so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with "/".
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // Requests are answered one at a time on a background task, by path only, and the
            // status stays at HttpListener's default of 200.
            Task.Run(async () =>
            {
                while (true)
                {
                    var c = await listener.GetContextAsync();
                    var body = Encoding.UTF8.GetBytes(answer(c.Request.Url.AbsolutePath));
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            });
        }

        /// <summary>
        /// Closing the listener makes the pending GetContextAsync fail, which ends the loop's task.
        /// </summary>
        public void Dispose() { listener.Close(); }
    }

    [Fact]
    public void CorruptAnswersAreRefused()
    {
        // Both answers are captured by the lambda, so reassigning them below changes what the fake
        // sends next.
        string stats = "<html>blocked</html>", login = "{\"data\":{\"id\":\"\"}}";
        // Unlockable paths answer with an empty array under a key taken from the file name, so a
        // path ending in x.json gets {"x":[]}.
        using (var server = new FakeServer(path =>
            path.EndsWith("sign_in.json") ? login
            : path.Contains("unlockable") ? "{\"" + path.Split('/').Last().Replace(".json", "") + "\":[]}"
            : path.EndsWith("school_stats.json") ? stats
            : path.Contains("sprints") ? "{\"id\":\"5\",\"type\":\"Sprint::Game\",\"problems\":[]}"
            : path.EndsWith("leaderboard.json") ? "{\"class_name\":\"\",\"user_equipped_unlockables\":[]}"
            : "{}"))
        {
            Session(server.Url);
            // An empty id makes the login answer corrupt, and id "7" with nothing else is refused
            // the same way.
            Assert.Equal("Incoming login data is corrupt. \n Check your firewall!", Call(rh => rh.SignIn("ada", "rocket7")).error);
            login = "{\"data\":{\"id\":\"7\"}}";
            Assert.Equal("Incoming login data is corrupt. \n Check your firewall!", Call(rh => rh.SignIn("ada", "rocket7")).error);
            // Sign-in failed, so a student with id "1" is set by hand for the stats request.
            Data.Instance.currentStudent = new Student { id = "1" };
            // A stats answer that is not JSON is reported with the start and end of the text
            // received.
            Assert.Equal("Incoming user data is corrupt. \n Check your firewall!\nFailed To Parse Statistics - <html...html>", Call(rh => rh.GetStats()).error);
            stats = "{\"school_id\":\"1\",\"course_id\":\"1\"}";
            var corrupt = Call(rh => rh.GetStats());
            // JSON holding only the school and course ids is also corrupt, reported with status 0.
            Assert.Equal(("Statistics Data Corrupt - Contact Support", 0), (corrupt.error, corrupt.code));
            // A game round with no problems, and a leaderboard with an empty class name and no
            // unlockables, are both refused as corrupt.
            Assert.Equal("Incoming sprint data is corrupt. \n Check your firewall!", Call(rh => rh.GetNextSprint()).error);
            Assert.Equal("Incoming user data is corrupt. \n Check your firewall!", Call(rh => rh.GetLeaderboard()).error);
        }
    }
}
