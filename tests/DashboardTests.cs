/*
 * Drives the dashboard that follows login from start to finish. Each test builds a fresh
 * TestBackend and may seed it first through direct REST calls (Call, PlayRound). It then signs in
 * and opens the dashboard with Open, presses named UI objects looked up through ReferenceManager,
 * and checks both the on-screen text and the state the server reports afterwards. Open must run
 * before any Find or Click, because it resets the Host and rebuilds the scenes that register those
 * objects. Host.RunUntil lets asynchronous requests finish, and most tests end by requiring that
 * Host.Exceptions stayed empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The dashboard after login (stats, tour, missions, play, progress, leaderboard, pause menu)
/// and the agent store, against the REST server stand-in.</summary>
public class DashboardTests
{
    /// <summary>
    /// Login to password map shared by the sign-in in Open and by the headers in Call. An unknown
    /// login throws KeyNotFoundException from the indexer.
    /// </summary>
    static readonly Dictionary<string, string> Passwords = new Dictionary<string, string>
    {
        { "ada", "rocket7" }, { "ben", "comet3" }, { "cleo", "nova5" }, { "dev", "orbit9" }
    };

    /// <summary>
    /// Request delegate handed to RequestHandler so a test can wait on the sign-in: both callbacks
    /// set done, and only RequestError records a message.
    /// </summary>
    class Reply : IRequestDelegate
    {
        /// <summary>
        /// Polled by Host.RunUntil in Open. It is set on success and on failure alike, so error
        /// must be checked separately.
        /// </summary>
        public bool done;
        /// <summary>
        /// Stays null on success, so Open can assert that the sign-in did not fail.
        /// </summary>
        public string error;
        public void RequestSuccess(string responseText = "") { done = true; }
        public void RequestError(string e, int statusCode) { error = e; done = true; }
    }

    /// <summary>Signs in as RequestHandler does at login (store data, then the student), then opens the
    /// dashboard through SceneLoader and waits for its statistics.</summary>
    static void Open(TestBackend server, string login, bool tourDone = true)
    {
        // Every Open starts from a reset Host, so calling it a second time in one test (as the
        // store clock test does) begins a fresh session against the same server.
        Host.Reset();
        Scenes.Register();
        Scenes.Persistent();
        Data.Instance.ResetComponent();
        // One short step runs the freshly built objects before the server is bound and the request
        // is sent.
        Host.Step(0.02f);
        server.Use();
        var reply = new Reply();
        // The delegate must be set before SignIn, or the completion callbacks would not reach this
        // Reply.
        RequestHandler.Instance.del = reply;
        RequestHandler.Instance.SignIn(login, Passwords[login]);
        Assert.True(Host.RunUntil(() => reply.done));
        Assert.Null(reply.error);
        // Overrides the flag the server returned, so the dashboard opens with or without the tour
        // regardless of the stored student.
        Data.Instance.currentStudent.finished_walkthrough = tourDone;
        SceneLoader.Instance.NavigateToDashboard();
        // The HUD alone is not enough: the credits label is still empty until the statistics
        // request has been answered. The exception list is used as the failure message.
        Assert.True(Host.RunUntil(() => Find("DashboardHud") != null && Text("DashboardProfileCreditsLabel") != ""), string.Join("\n", Host.Exceptions));
        // Half a second more lets the remaining start-up requests and UI updates settle before the
        // test inspects anything.
        Host.Run(0.5f);
    }

    static GameObject Find(string name) { return ReferenceManager.Instance.Find(name); }

    /// <summary>
    /// Throws if the object has no TextMeshProUGUI, so it is used only on TMP labels. The clock
    /// uses a legacy Text component and is read directly.
    /// </summary>
    static string Text(string name) { return Find(name).GetComponent<TextMeshProUGUI>().text; }

    /// <summary>
    /// Invokes the listeners directly, so it works even when the button is not interactable. Tests
    /// check interactable separately where that matters.
    /// </summary>
    static void Click(string name) { Find(name).GetComponent<Button>().onClick.Invoke(); }

    /// <summary>
    /// Expected texts are built from the live translation table so the assertions hold in whichever
    /// language is current.
    /// </summary>
    static string Tr(string key) { return LocalizationManager.Instance.GetCurrentTranslation(key); }

    /// <summary>A request to the server as the given student, for the test's own input and checks.</summary>
    static JsonNode Call(TestBackend server, string method, string path, string login, string body = null)
    {
        using (var client = new HttpClient())
        {
            // Every path is relative to the /api/v5/ prefix of the server's base URL.
            var request = new HttpRequestMessage(new HttpMethod(method), server.Url + "/api/v5/" + path);
            // Credentials travel as email and password headers taken from Passwords, the same pair
            // the app signs in with.
            request.Headers.Add("email", login);
            request.Headers.Add("password", Passwords[login]);
            // A body is sent as UTF-8 JSON only when one is given, so GET calls carry no content.
            if (body != null) request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            // The call is synchronous: the response is read with .Result and parsed whole, so a
            // test sees the server state at the moment of the call.
            return JsonNode.Parse(client.Send(request).Content.ReadAsStringAsync().Result);
        }
    }

    static string Equipped(TestBackend server, string login, string categoryId)
    {
        // Picks the first equipped entry whose category id matches and returns its unlockable id
        // as a string. First throws if the category has nothing equipped.
        return Call(server, "GET", "user_equipped_unlockables.json", login)["user_equipped_unlockables"].AsArray()
            .First(e => (string)e["unlockable_category_id"] == categoryId)["unlockable_id"].ToString();
    }

    static int Credits(TestBackend server, string login)
    {
        // Reads credits straight from the server, independent of the dashboard's cached
        // statistics.
        return (int)Call(server, "GET", "users/school_stats.json", login)["credits"];
    }

    static AgentStoreUnlockableButtonBase[] Items()
    {
        // GetComponentsInChildren without arguments skips inactive children, so only buttons
        // currently shown for the open category are returned.
        return Find("AgentUnlockablesButtonsPanel").GetComponentsInChildren<AgentStoreUnlockableButtonBase>();
    }

    static AgentStoreUnlockableButtonBase Item(string name)
    {
        // Single throws when the name is missing or appears twice, so a lookup also checks that
        // the item is listed exactly once.
        return Items().Single(b => b.unlockable.name == name);
    }

    static string Price(AgentStoreUnlockableButtonBase item)
    {
        // The price label doubles as the state label: it shows a sprite-tagged cost, or the
        // Equiped or Purchased translation.
        return item.transform.Find("BG_Prize/Price").GetComponent<TextMeshProUGUI>().text;
    }

    /// <summary>
    /// Seeds one student state on the server and checks that dashboard start fills the profile,
    /// mission buttons, heat map and welcome message from it.
    /// </summary>
    [Fact]
    public void DashboardStartFillsProfileMissionAndProgressFromTheServer()
    {
        using (var server = new TestBackend())
        {
            // The student is put in the lobby before the dashboard opens, so the zero count
            // checked later is reached only if opening the dashboard changed that status.
            Call(server, "PUT", "users/3/multiplayer_status.json", "cleo", "{\"status\":\"lobby\"}");
            Open(server, "cleo");

            Assert.Equal("Cleo Diaz", Text("DashboardProfileNameLabel"));
            Assert.Equal("300", Text("DashboardProfileCreditsLabel"));
            Assert.Equal(Tr("Subtraction").ToUpper(), Text("DashboardProfileProcedureLabel"));
            Assert.Equal(Tr("Level").ToUpper() + "2", Text("DashboardProfileLevelLabel"));
            Assert.True(Find("MissionPanel").activeSelf);
            Assert.False(Find("AgentPanel").activeSelf);
            Assert.False(Find("MissionMultiplicationButton").GetComponent<Button>().interactable);
            Assert.True(Find("MissionAdditionButton").GetComponent<Button>().interactable);
            // The heat map builds one card per problem of the level: 66 here, the same total shown
            // in the progress labels.
            Assert.Equal(66, Find("ProgressHeatMapCardsPanel").transform.childCount);
            Assert.Equal(0, (int)Call(server, "GET", "users/3/players_online.json", "cleo")["class_players_online"]);
            Assert.True(Find("RobotMessagePanel").activeSelf);
            Assert.Equal(Copy.SubtractionLevel2Welcome(), Text("RobotMessageText"));
            Assert.Empty(Host.Exceptions);
        }
    }

    /// <summary>
    /// Runs the tour twice: with agentTabFirst the agent tab is revisited before Play, which must
    /// already save the finished tour; otherwise Play alone must save it.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NewStudentTourRunsAgentThenProgressTabThenPlaySavesTheStudentAndLoadsTheNextRound(bool agentTabFirst)
    {
        using (var server = new TestBackend())
        {
            // tourDone false makes Open show the intro message and the agent indicator instead of
            // the welcome message.
            Open(server, "ben", false);
            Assert.True(Find("RobotMessagePanel").activeSelf);
            Assert.Equal(Tr("Intro"), Text("RobotMessageText"));
            Assert.True(Find("NavigationAgentWalkthroughIndicator").activeSelf);

            // While the intro message is up, navigation is blocked, so the leaderboard panel must
            // stay closed.
            Click("NavigationLeaderboardButton");
            Assert.False(Find("LeaderboardPanel").activeSelf);
            // Each OK or tab press advances the tour: mission, then agent, then progress text in
            // the small message.
            Click("RobotMessageOkButton");
            Assert.Equal(Tr("WalkthroughMission"), Text("RobotMessageSmallText"));
            Click("NavigationAgentButton");
            Assert.True(Find("AgentPanel").activeSelf);
            Assert.Equal(Tr("WalkthroughAgent"), Text("RobotMessageSmallText"));
            Click("NavigationProgressButton");
            Assert.Equal(Tr("WalkthroughProgress"), Text("RobotMessageSmallText"));
            // Up to this point the server still holds an unfinished tour, so nothing is saved
            // while the tour steps run.
            Assert.False((bool)Call(server, "POST", "sign_in.json", "ben")["data"]["finished_walkthrough"]);
            if (agentTabFirst)
            {
                // The agent tab sends the finished tour before play is pressed.
                Click("NavigationAgentButton");
                // Polls the server until the flag flips, since the save is an asynchronous
                // request.
                Assert.True(Host.RunUntil(() => (bool)Call(server, "POST", "sign_in.json", "ben")["data"]["finished_walkthrough"]));
            }

            // Play must both save the student and load the next round, which for a new student is
            // the pretest in the Test scene.
            Click("DashboardPlayButton");
            Assert.True(Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Test"));
            Assert.True((bool)Call(server, "POST", "sign_in.json", "ben")["data"]["finished_walkthrough"]);
            Assert.Equal("Sprint::Pretest", Data.Instance.currentSprint.type);
            Assert.Empty(Host.Exceptions);
        }
    }

    /// <summary>
    /// Walks the store through a paid purchase, re-equipping an owned item, a free item in another
    /// category, and a refused dialog when credits are short.
    /// </summary>
    [Fact]
    public void StoreShowsCategoriesAndBuysAPaidItemThroughTheDialog()
    {
        using (var server = new TestBackend())
        {
            Open(server, "ada");
            Click("NavigationAgentButton");
            Host.Run(0.2f);
            Assert.Equal(Tr("AstroPattern"), Text("DashBoardCategoryTitleTxt"));
            // Only the two astro-pattern items are listed, in this order, with Plain equipped and
            // Stripes priced.
            Assert.Equal(new[] { "Plain", "Stripes" }, Items().Select(b => b.unlockable.name));
            Assert.Equal(Tr("Equiped"), Price(Item("Plain")));
            // Stripes costs 80. The later balance of 40 means this student started with 120 (120 -
            // 80 = 40).
            Assert.Equal("<sprite=0> 80", Price(Item("Stripes")));
            Assert.True(Find("DashboardAstronautDisplay").activeSelf);
            Assert.True(Host.RunUntil(() => Find("AstronautPattern").GetComponent<Image>().sprite != null));

            // Pressing a priced item opens the confirmation dialog. The purchase is sent only when
            // Yes is pressed.
            Item("Stripes").GetComponent<Button>().onClick.Invoke();
            Assert.True(Find("DashbaordAgentStoreDialogBox").activeSelf);
            Click("YesButton");
            Assert.True(Host.RunUntil(() => !Find("DashbaordAgentStoreDialogBox").activeSelf));
            // The server, the cached statistics and the HUD label must all agree on 40 after the
            // purchase, and the new item must be equipped in category 4.
            Assert.Equal(40, Credits(server, "ada"));
            Assert.Equal("13", Equipped(server, "ada", "4"));
            Assert.Equal(40, Data.Instance.currentStatistics.credits);
            Assert.Equal("40", Text("DashboardProfileCreditsLabel"));
            Assert.Equal(Tr("Equiped"), Price(Item("Stripes")));
            Assert.Equal(Tr("Purchased"), Price(Item("Plain")));

            // Plain is already owned, so pressing it equips it directly without a dialog or a
            // charge.
            Item("Plain").GetComponent<Button>().onClick.Invoke();
            Assert.True(Host.RunUntil(() => Price(Item("Plain")) == Tr("Equiped")));
            Assert.Equal("12", Equipped(server, "ada", "4"));

            Click("StoreCategoryCOLORButton");
            Host.Run(0.2f);
            Assert.Equal(Tr("Color"), Text("DashBoardCategoryTitleTxt"));
            Assert.Equal(6, Items().Length);
            // Blue is equipped at no cost: the balance stays at 40 and the avatar colour changes.
            Item("Blue").GetComponent<Button>().onClick.Invoke();
            Assert.True(Host.RunUntil(() => Price(Item("Blue")) == Tr("Equiped")));
            Assert.Equal("2", Equipped(server, "ada", "1"));
            Assert.Equal(40, Credits(server, "ada"));
            Assert.Equal(new Color32(0x55, 0xC2, 0xFF, 0xFF), (Color32)Find("AstronautColor").GetComponent<Image>().color);

            // Mint costs 100 and only 40 credits remain, so the dialog opens without a Yes button
            // and only No can close it.
            Item("Mint").GetComponent<Button>().onClick.Invoke();
            Assert.False(Find("YesButton").activeSelf);
            Click("NoButton");
            Assert.False(Find("DashbaordAgentStoreDialogBox").activeSelf);
            Assert.Equal(40, Credits(server, "ada"));
            Assert.Empty(Host.Exceptions);
        }
    }

    /// <summary>
    /// Checks the three-minute daily store timer: it counts down while the store is open, sends the
    /// time used, and locks the store for the rest of the day.
    /// </summary>
    [Fact]
    public void StoreClockReportsSessionsAndClosesTheStoreWhenTheDailyTimeIsUsed()
    {
        using (var server = new TestBackend())
        {
            Open(server, "ben");
            Click("NavigationAgentButton");
            // After one second the 180-second allowance reads 02:59, and nothing has been reported
            // yet.
            Host.Run(1f);
            Assert.Equal("02:59", Find("clockText").GetComponent<Text>().text);
            Assert.Equal("0", Data.Instance.currentStatistics.time_spent_on_agent_store_today);
            // The time limit of 185 sits just past the 180-second allowance, long enough for the
            // store to close itself and return to the mission panel.
            Assert.True(Host.RunUntil(() => Find("MissionPanel").activeSelf, 185f, 0.1f));
            Assert.False(Find("NavigationAgentButton").GetComponent<Button>().interactable);
            Assert.Equal(Tr("YouOnlySpend3Mins"), Text("RobotMessageText"));
            // The full 180 seconds is recorded locally, and one more step lets the report reach
            // the server.
            Assert.Equal("180", Data.Instance.currentStatistics.time_spent_on_agent_store_today);
            Host.Step(0.1f);
            Assert.Equal("180", Call(server, "GET", "users/school_stats.json", "ben")["time_spent_on_agent_store_today"].ToString());

            // A fresh sign-in picks up the used time from the server, so the agent tab now leaves
            // the mission panel open and shows no clock.
            Open(server, "ben");
            Click("NavigationAgentButton");
            Assert.True(Find("MissionPanel").activeSelf);
            Assert.False(Find("clockText").activeSelf);
        }
    }

    /// <summary>The student plays their next round on the server: attempts with the given weights
    /// (correct when above 0) on its first problems, in the given game for the given seconds and points.</summary>
    static void PlayRound(TestBackend server, string login, string game, int seconds, int points, params int[] weights)
    {
        // The round is the server's next sprint for this student, so PlayRound can play whatever
        // round comes next.
        JsonNode sprint = Call(server, "GET", "sprints/next.json", login);
        // One attempt per weight against the sprint's problems in order. More weights than
        // problems would index past the list, and no weights send an empty attempts array.
        var attempts = new JsonArray(weights.Select((w, i) => (JsonNode)new JsonObject
        {
            ["problem_id"] = sprint["problems"][i]["id"].ToString(), ["weight"] = w, ["correct"] = w > 0
        }).ToArray());
        // The body nests the game type, seconds, points and attempts under a sprint key.
        var body = new JsonObject { ["sprint"] = new JsonObject { ["gametype"] = game, ["gameplay_seconds"] = seconds, ["points"] = points, ["attempts_attributes"] = attempts } };
        // The sprint id from the first response selects which sprint is updated.
        Call(server, "PUT", "sprints/" + sprint["id"] + ".json", login, body.ToJsonString());
    }

    /// <summary>
    /// Plays a pretest on the server and checks the progress tab's score, mastery counts and
    /// heat-map colours for level 1, then for level 2.
    /// </summary>
    [Fact]
    public void ProgressPanelShowsThePretestAndTheHeatMapOfTheLevel()
    {
        using (var server = new TestBackend())
        {
            // Ten correct attempts are sent with an empty game type. The expected counts below are
            // 4 mastered and 6 semi-mastered out of 66, and the four weights 7, 7, 9 and 7 are the
            // only ones of at least 7.
            PlayRound(server, "ada", "", 120, 0, 7, 7, 9, 7, 4, 4, 3, 5, 6, 4);
            Open(server, "ada");
            Click("NavigationProgressButton");

            Assert.True(Find("ProgressPanel").activeSelf);
            // The pretest score is shown as a percentage, and with no post-test the date label
            // reads Incomplete.
            Assert.Equal("41%", Text("ProgressPretestLabel"));
            Assert.Equal(Tr("Incomplete"), Text("ProgressPosttestDateLabel"));
            Assert.Equal("4/66", Text("ProgressHeatMapMasteredLabel"));
            Assert.Equal("6/66", Text("ProgressHeatMapSemiMasteredLabel"));
            var cards = Find("ProgressHeatMapCardsPanel").GetComponentsInChildren<MathCardScript>();
            Assert.Equal(66, cards.Length);
            Assert.Equal(4, cards.Count(c => c.GetComponent<Image>().color == SyneZa.BMColor.Green()));

            // Level 2 has no pretest, so it shows a dash and no mastered cards.
            Click("ProgressLevel2Button");
            Assert.Equal("-", Text("ProgressPretestLabel"));
            Assert.Equal("0/66", Text("ProgressHeatMapMasteredLabel"));
            Assert.Empty(Host.Exceptions);
        }
    }

    /// <summary>
    /// Checks that each mission choice changes the level label and mode, and that Play loads the
    /// jetpack party lobby for an arcade round.
    /// </summary>
    [Fact]
    public void MissionChoicesSetTheModeAndPlayLoadsTheArcadeRound()
    {
        using (var server = new TestBackend())
        {
            Open(server, "cleo");
            // Addition switches the label to arcade mode. Subtraction, this student's current
            // procedure, restores the level label.
            Click("MissionAdditionButton");
            Assert.Equal("ARCADE", Text("DashboardProfileLevelLabel"));
            Click("MissionSubtractionButton");
            Assert.Equal(Tr("Level").ToUpper() + "2", Text("DashboardProfileLevelLabel"));
            Click("MissionAdditionButton");
            // Choosing jetpack party sets the game type, a 4-player cap and a lobby version ending
            // in .jpp.
            Click("MissionJetpackPartyButton");
            Assert.Equal(GameType.JetpackParty, Data.Instance.currentGameType);
            Assert.Equal(4, MultiplayerData.Instance.maxRoundPlayers);
            Assert.EndsWith(".jpp", URLs.photonLobbyVersion);
            Assert.Equal(Tr("JetpackpartyTitle"), Text("MissionTitle"));

            Click("DashboardPlayButton");
            // The play button is disabled right after the press, so a second press cannot load the
            // round twice.
            Assert.False(Find("DashboardPlayButton").GetComponent<Button>().interactable);
            Assert.True(Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "JetpackPartyLobby"));
            Assert.Equal("+", Data.Instance.currentSprint.procedure);
            Assert.True(Data.Instance.currentSprint.arcade);
            Assert.Empty(Host.Exceptions);
        }
    }

    /// <summary>
    /// Seeds play time in two games and one finished multiplayer round, then checks each
    /// leaderboard tab's ranking, labels and avatars.
    /// </summary>
    [Fact]
    public void LeaderboardListsClassmatesByTimePlayedWithTheirAvatars()
    {
        using (var server = new TestBackend())
        {
            // Two students play the racer game for 125 and 200 seconds, and a third plays only the
            // defender game, so the racer board has two entries and an empty third place.
            PlayRound(server, "ben", "Space Racer", 125, 0);
            PlayRound(server, "cleo", "Space Racer", 200, 0);
            PlayRound(server, "dev", "Earth Defender", 60, 0);
            // The POST response is used as the new round's id in the PUT path.
            string round = Call(server, "POST", "multiplayer_rounds.json", "ben", "{}").ToString();
            // The student with id 2 scores 10 against 5 for id 3, so one win and one loss show on
            // the jetpack party board.
            Call(server, "PUT", "multiplayer_rounds/" + round + ".json", "ben",
                "{\"student_1_id\":\"2\",\"student_1_score\":10,\"student_2_id\":\"3\",\"student_2_score\":5,\"finished\":true}");
            Open(server, "ada");
            Click("NavigationLeaderboardButton");
            // The class title arriving means the leaderboard data has loaded.
            Assert.True(Host.RunUntil(() => Text("LeaderboardClassTitle") == "Room 12"));
            Click("LeaderboardRacerButton");

            Transform first = Find("LeaderboardFirstPlace").transform, third = Find("LeaderboardThirdPlace").transform;
            Assert.Equal("Cleo Diaz", first.Find("NameLabel").GetComponent<TextMeshProUGUI>().text);
            // 200 seconds is shown as minutes and seconds: 3 * 60 + 20 = 200, so 3:20.
            Assert.Equal("3:20", first.Find("SecondLabel").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Ben Carter", Find("LeaderboardSecondPlace").transform.Find("NameLabel").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("", third.Find("NameLabel").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(Tr("ClasstimeInfo") + " <color=white>" + Tr("SpaceRacerTitle"), Text("LeaderboardGameTitleLabel"));
            Assert.True(first.Find("LeaderBoardAvatar/AvatarBase").GetComponent<Image>().enabled);
            Assert.Equal(new Color32(0xEA, 0x43, 0x7B, 0xFF), (Color32)first.Find("LeaderBoardAvatar/Ring").GetComponent<Image>().color);
            // An empty place hides its avatar base.
            Assert.False(third.Find("LeaderBoardAvatar/AvatarBase").GetComponent<Image>().enabled);

            Click("LeaderboardJetpackPartyButton");
            Assert.Equal("Ben Carter", first.Find("NameLabel").GetComponent<TextMeshProUGUI>().text);
            // The jetpack party tab swaps the time labels for wins and losses.
            Assert.Equal(Tr("Wins") + " 1", first.Find("SecondLabel").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(Tr("Losses") + " 1", Find("LeaderboardSecondPlace").transform.Find("ThirdLabel").GetComponent<TextMeshProUGUI>().text);

            Click("LeaderboardDefenderButton");
            Assert.Equal("Dev Patel", first.Find("NameLabel").GetComponent<TextMeshProUGUI>().text);
            // The avatar pattern loads after the tab switch, so the test waits until the blank
            // placeholder sprite has been replaced.
            Assert.True(Host.RunUntil(() => first.Find("LeaderBoardAvatar/AvatarPattern").GetComponent<Image>().sprite != Resources.Load<Sprite>("Images/100X100_blank_image")));
            Assert.Empty(Host.Exceptions);
        }
    }

    /// <summary>
    /// Checks the bug report form's validation and submission from the pause menu, then logs out
    /// back to the login scene.
    /// </summary>
    [Fact]
    public void PauseMenuSendsABugReportWithItsLevelAndLogsOut()
    {
        using (var server = new TestBackend())
        {
            Open(server, "ada");
            Click("PersistentPauseButton");
            Assert.True(Find("BugReportButton").activeSelf);
            Click("BugReportButton");
            Assert.True(Find("BugReportActivePanel").activeSelf);
            var input = Find("BugReportActiveInput").GetComponent<InputField>();
            input.text = "The ship vanished";
            // Sending without a chosen dropdown entry marks the dropdown red and sends nothing.
            Click("BugReportActiveSendButton");
            Assert.Equal(Color.red, Find("BugReportActiveDropdown").GetComponent<Image>().color);
            // With a level chosen but empty text, the input is marked red instead.
            Find("BugReportActiveDropdown").GetComponent<Dropdown>().value = 2;
            input.text = "";
            Click("BugReportActiveSendButton");
            Assert.Equal(Color.red, Find("BugReportActiveInput").GetComponent<Image>().color);
            input.text = "The ship vanished";
            // Only with both a level and text is the report sent, confirmed by the robot message
            // and a closed panel.
            Click("BugReportActiveSendButton");
            Assert.True(Host.RunUntil(() => Find("RobotMessagePanel").activeSelf));
            Assert.Equal(Tr("RequestSubmitted"), Text("RobotMessageText"));
            Assert.False(Find("BugReportActivePanel").activeSelf);

            // The leaderboard still loads after the report, before logout is tested.
            Click("NavigationLeaderboardButton");
            Assert.True(Host.RunUntil(() => Text("LeaderboardClassTitle") == "Room 12"));

            Click("PersistentPauseButton");
            Click("LogoutButton");
            Click("LogoutYesButton");
            Assert.True(Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneLoader.LoginScene));
            Assert.Empty(Host.Exceptions);
        }
    }

    /// <summary>
    /// Opens the agent tab, then the category button named StoreCategory plus the given suffix,
    /// with a short run after each so the panel updates.
    /// </summary>
    static void OpenStore(string category)
    {
        Click("NavigationAgentButton");
        Host.Run(0.2f);
        Click("StoreCategory" + category + "Button");
        Host.Run(0.2f);
    }

    /// <summary>
    /// Checks that when the server refuses a purchase, the item stays unowned, the server's message
    /// is shown and neither the equipped item nor the local balance changes.
    /// </summary>
    [Fact]
    public void StoreKeepsAnItemTheServerRefusesToSell()
    {
        using (var server = new TestBackend())
        {
            Open(server, "cleo");
            // These purchases go straight to the server after Open, so the server's balance drops
            // while the dashboard still holds the 300 credits it loaded and offers Yes for the
            // 100-credit Mint.
            Call(server, "POST", "unlockable_purchases.json", "cleo", "{\"unlockable_id\":\"9\"}");
            Call(server, "POST", "unlockable_purchases.json", "cleo", "{\"unlockable_id\":\"11\"}");
            OpenStore("COLOR");
            Item("Mint").GetComponent<Button>().onClick.Invoke();
            Click("YesButton");
            // The Yes button disappears once the refusal has arrived.
            Assert.True(Host.RunUntil(() => !Find("YesButton").activeSelf));
            Assert.Equal("Not enough credits", Text("MessageLabel"));
            Assert.Equal("<sprite=0> 100", Price(Item("Mint")));
            // The local balance and the equipped colour stay unchanged after the refusal.
            Assert.Equal(300, Data.Instance.currentStatistics.credits);
            Assert.Equal("4", Equipped(server, "cleo", "1"));
        }
    }

    /// <summary>
    /// Checks that outside school hours the store runs without a clock, and inside school hours it
    /// refuses to open when the day's time is already used.
    /// </summary>
    [Fact]
    public void StoreHasNoClockOutsideSchoolHoursAndIsClosedAtOnceWhenTheDailyTimeIsAllUsed()
    {
        using (var server = new TestBackend())
        {
            // 180 seconds, the whole daily allowance, is recorded on the server before sign-in.
            Call(server, "POST", "student_agent_panel_sessions.json", "ben", "{\"seconds\":\"180\"}");
            Open(server, "ben");
            // The flag is changed on the cached statistics after Open, so only the dashboard's own
            // view of school hours changes.
            Data.Instance.currentStatistics.in_school_hours = false;
            OpenStore("ASTRO_PATTERN");
            Assert.False(Find("clockText").activeSelf);
            Assert.Equal(2, Items().Length);

            // Back in school hours, reopening the agent tab must leave the mission panel shown and
            // disable the tab.
            Data.Instance.currentStatistics.in_school_hours = true;
            Click("NavigationMissionButton");
            Click("NavigationAgentButton");
            Assert.True(Find("MissionPanel").activeSelf);
            Assert.False(Find("NavigationAgentButton").GetComponent<Button>().interactable);
            Assert.Equal(Tr("YouOnlySpend3Mins"), Text("RobotMessageText"));
        }
    }

    /// <summary>
    /// Checks that the gender tab sets the flag, swaps the avatar base sprite and saves the student
    /// on the server.
    /// </summary>
    [Fact]
    public void GenderTabSetsTheGenderRedrawsTheAvatarAndSavesTheStudent()
    {
        using (var server = new TestBackend())
        {
            Open(server, "ben");
            OpenStore("GENDER");
            Assert.True(Find("DashboardGenderSelectionPanel").activeSelf);
            // The gender tab shows its own selection panel and no store items.
            Assert.Empty(Items());
            Click("GirlButton");
            Assert.True(Data.Instance.currentStudent.is_girl);
            Assert.Equal(Resources.Load<Sprite>("Images/Template Files/avatar-girl"), Find("DashboardAvatar").transform.Find("AvatarBase").GetComponent<Image>().sprite);
            // Polls the server until the saved student reports the new flag.
            Assert.True(Host.RunUntil(() => (bool)Call(server, "POST", "sign_in.json", "ben")["data"]["is_girl"]));
            Assert.Empty(Host.Exceptions);
        }
    }
}
