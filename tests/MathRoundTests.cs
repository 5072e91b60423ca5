/*
 * Plays the math round's scenes end to end through the HUD's keypad and buttons against a
 * TestBackend session. It then checks the rules beneath them on a HUD built from JSON with no
 * server. Session signs in and loads statistics. PlayRoundDirectly fills in whole rounds through
 * Data without a scene, so the backend decides what comes next, and LoadNextRound or GameHud then
 * brings up the scene or HUD under test. Answer reads the open problem off the question panel,
 * solves its blank with Blank and types it with Type. Every helper waits on Host time, and each
 * scene test ends by asserting that Host caught no exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The math round: test rounds, learning cards, post-round summaries, points labels and pause, played
/// through the HUD's keypad and buttons against the server stand-in; then the rules they rest on.
/// </summary>
public class MathRoundTests
{
    /// <summary>
    /// Delegate for a single request: done turns true on either callback and ok only on success, so
    /// Request can tell an answered failure from a missing answer.
    /// </summary>
    class Reply : IRequestDelegate
    {
        public bool done, ok;

        public void RequestSuccess(string responseText = "") { done = ok = true; }

        public void RequestError(string error, int statusCode) { done = true; }
    }

    /// <summary>Waits for one request of RequestHandler to answer.</summary>
    static void Request(Action send)
    {
        var reply = new Reply();
        // The delegate is swapped in before send runs, so the answer can't arrive before a
        // listener is in place.
        RequestHandler.Instance.del = reply;
        send();
        // Fails if no callback comes within 20 seconds of Host time, and fails again if the
        // callback was an error.
        Assert.True(Host.RunUntil(() => reply.done, 20f));
        Assert.True(reply.ok);
    }

    /// <summary>The session as the login and the dashboard leave it: signed in, statistics loaded.</summary>
    static TestBackend Session(string login, string password)
    {
        // Starts from a reset Host: scenes registered, session objects made, then one 0.02 s step
        // to start them, and only after that the backend put in use.
        Host.Reset();
        Scenes.Register();
        Scenes.Persistent();
        var server = new TestBackend();
        Host.Step(0.02f);
        server.Use();
        // Sign-in runs before GetStats. The caller owns the returned backend and disposes it
        // through its using block.
        Request(() => RequestHandler.Instance.SignIn(login, password));
        Request(() => RequestHandler.Instance.GetStats());
        return server;
    }

    /// <summary>Fetches the next round and plays it without a scene: every problem answered so, then submitted.</summary>
    static void PlayRoundDirectly(bool correct, int weight)
    {
        // Each call waits for its own request. The round is therefore fetched before StartRound,
        // submitted after EndRound, and the statistics reloaded last, so the next fetch or scene
        // sees the result.
        Request(() => RequestHandler.Instance.GetNextSprint());
        Data.Instance.StartRound();
        // Every problem of the round gets exactly one attempt with the same correctness and
        // weight. For example, PlayRoundDirectly(false, 0) misses every problem.
        foreach (var p in Data.Instance.CurrentProblems()) Data.Instance.AddAttempt(new Attempt(p) { correct = correct, weight = weight });
        Data.Instance.EndRound();
        Request(() => RequestHandler.Instance.SubmitSprint());
        Request(() => RequestHandler.Instance.GetStats());
    }

    /// <summary>
    /// Asks SceneLoader for the next round and waits up to 20 s for the named scene. One more step
    /// then lets the new scene's objects run a frame before the test reads them.
    /// </summary>
    static void LoadNextRound(string scene)
    {
        SceneLoader.Instance.LoadNextGameSprint();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, 20f));
        Host.Step(0.02f);
    }

    static GameObject Find(string name) { return ReferenceManager.Instance.Find(name); }

    static string Text(string name) { return Find(name).GetComponent<TextMeshProUGUI>().text; }

    /// <summary>
    /// The button's onClick listeners are invoked directly, so Press acts even when the button
    /// isn't interactable; Interactable below checks that state separately.
    /// </summary>
    static void Press(string name) { Find(name).GetComponent<Button>().onClick.Invoke(); }

    /// <summary>
    /// Expected texts are built from the current translation, so the assertions don't depend on the
    /// language.
    /// </summary>
    static string Tr(string key) { return LocalizationManager.Instance.GetCurrentTranslation(key); }

    /// <summary>
    /// The HUD-tagged object is looked up on every call, so the helper keeps working after a scene
    /// change replaces the HUD.
    /// </summary>
    static T Hud<T>() { return GameObject.FindGameObjectWithTag("HUD").GetComponent<T>(); }

    /// <summary>Types a number on the HUD keypad, or on the keyboard's digit keys.</summary>
    static void Type(int value, bool keys = false)
    {
        // Digits are typed most significant first; for example, 12 is typed as 1 and then 2.
        foreach (char c in value.ToString())
        {
            if (!keys)
            {
                // Keypad buttons are named NumberButton followed by the digit character.
                Press("NumberButton" + c);
                continue;
            }
            // KeyCode.Alpha0 plus the digit gives that digit's key, so '7' maps to Alpha7.
            // Releasing before pressing lets a repeated digit be pressed anew rather than held,
            // and the step lets a frame see the key.
            Input.ReleaseKey(KeyCode.Alpha0 + (c - '0'));
            Input.PressKey(KeyCode.Alpha0 + (c - '0'));
            Host.Step(0.02f);
        }
    }

    /// <summary>The value of the empty slot of the game question panel, worked out from the others.</summary>
    static int Blank()
    {
        // The empty label is the blank; the other two labels hold the known values.
        string[] slots = { Text("GameQuestionFirstOperandLabel"), Text("GameQuestionSecondOperandLabel"), Text("GameQuestionAnswerLabel") };
        // The blank's own slot is read as 0, and no branch that picks that slot uses it.
        int a = slots[0] == "" ? 0 : int.Parse(slots[0]), b = slots[1] == "" ? 0 : int.Parse(slots[1]), c = slots[2] == "" ? 0 : int.Parse(slots[2]);
        switch (Text("GameQuestionProcedureLabel"))
        {
        // Each case solves for whichever slot is empty, checking the first operand, then the
        // second, and otherwise the answer. For 7 + _ = 12 it returns 12 - 7 = 5.
        case "+": return slots[0] == "" ? c - b : slots[1] == "" ? c - a : a + b;
        case "-": return slots[0] == "" ? c + b : slots[1] == "" ? a - c : a - b;
        // Multiplication blanks use integer division, which is exact only when the problem divides
        // evenly.
        case "×": return slots[0] == "" ? c / b : slots[1] == "" ? c / a : a * b;
        // Any procedure text other than +, - and × is taken as division. For _ ÷ 4 = 3 it returns
        // 3 × 4 = 12.
        default: return slots[0] == "" ? c * b : slots[1] == "" ? a / c : a / b;
        }
    }

    /// <summary>Answers the open test problem, right or with a wrong first digit.</summary>
    static void Answer(bool right, bool keys = false)
    {
        // Waits, with RunUntil's default limit, until a problem is open and not yet answered, so
        // Blank reads the current problem.
        Assert.True(Host.RunUntil(() => Hud<StateController>().inMathProblem && !Hud<StateController>().inMathProblemAnswered));
        int answer = Blank();
        // A wrong answer is a single digit, one more than the correct first digit modulo 10. An
        // answer of 12 gives 2 and an answer of 9 gives 0, so the typed digit never matches the
        // correct start.
        if (right) Type(answer, keys);
        else Type((answer.ToString()[0] - '0' + 1) % 10, keys);
    }

    [Fact]
    public void PretestRoundIsServedCheckedTimedAndSubmitted()
    {
        using (var server = Session("ada", "rocket7"))
        {
            // A session made by Session gets a pretest as its next round, which plays in the Test
            // scene.
            LoadNextRound("Test");
            Assert.Equal("Sprint::Pretest", Data.Instance.currentSprint.type);
            // Before the round starts, the HUD counts down from 3 and welcomes the student to 24
            // problems. roundStarted turns true within 6 s, and the countdown label then empties.
            Assert.Equal("3", Text("InfoCountdownLabel"));
            Assert.Equal(Tr("Pretest"), Text("InfoReasonLabel"));
            Assert.Equal(Copy.PreTestWelcome("24"), Text("FlashMessageLabel"));
            Assert.True(Host.RunUntil(() => Hud<StateController>().roundStarted, 6f));
            Assert.Equal("", Text("InfoCountdownLabel"));

            // The answers miss at i = 2 and i = 5. The last three, i = 21 to 23, go through the
            // keyboard's digit keys instead of the keypad.
            for (int i = 0; i < 24; i++)
            {
                Answer(i != 2 && i != 5, i > 20);
                // Checked after the first two answers, which are both right.
                if (i == 1) Assert.Equal(51, Hud<StateController>().streakPercent);
            }
            // The clock reads between 0:00 and 0:09 when the last answer is in.
            Assert.Matches("^0:0[0-9]$", Text("InfoClockLabel"));
            Assert.True(Find("Streak3LParticles").GetComponent<ParticleSystem>().isPlaying);
            Assert.False(Find("Streak4RParticles").GetComponent<ParticleSystem>().isPlaying);
            Assert.True(Host.RunUntil(() => Find("PostTestMenuBlur").activeSelf));
            Assert.Equal(Tr("PretestSummary"), Text("PostTestTitle"));
            // The score 22/24 counts the two misses. Since 22 / 24 = 0.9166 is shown as 91%, the
            // percent is cut down rather than rounded. The longest streak of 18 is the run from i
            // = 6 to 23 after the last miss.
            Assert.Equal("22/24", Text("PostTestFractionLabel"));
            Assert.Equal("91%", Text("PostTestScorePercentLabel"));
            Assert.Equal("18", Text("PostTestLongestStreakLabel"));
            Assert.Equal("+22", Text("PostTestNewlyMasteredLabel"));
            Assert.Equal("+2", Text("PostTestLearningCardsLabel"));
            // The top info panel is hidden while the summary shows.
            Assert.False(Find("InfoTopPanel").activeSelf);

            // Next round fetches a game round and opens the scene for Data's current game type.
            // The reloaded statistics then carry the submitted pretest's 91 percent.
            Press("PostTestNextRoundButton");
            Assert.True(Host.RunUntil(() => Data.Instance.currentSprint.type == "Sprint::Game", 20f));
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.SceneName(Data.Instance.currentGameType)));
            Request(() => RequestHandler.Instance.GetStats());
            Assert.Equal(91, Data.Instance.currentStatistics.addition_level1_pretest_percent);
            Assert.Empty(Host.Exceptions);
        }
    }
    static bool Interactable(string name) { return Find(name).GetComponent<Button>().interactable; }

    /// <summary>Waits for the card's prompt, then for the wait that follows it.</summary>
    static void Prompt(string label, float seconds)
    {
        // Waits up to 30 s for the instruction label to show the prompt, then lets the given
        // seconds pass before any typing.
        Assert.True(Host.RunUntil(() => Text("LearningInstructionLabel") == label, 30f));
        Host.Run(seconds);
    }

    [Fact]
    public void LearningCardRoundWalksTheCardsSubmitsReloadsStatsAndGoesOn()
    {
        using (var server = Session("ada", "rocket7"))
        {
            // After a round of misses and a right round at weight 7, the next round loaded is a
            // LearningCards round of two cards.
            PlayRoundDirectly(false, 0);
            PlayRoundDirectly(true, 7);
            LoadNextRound("LearningCards");
            Assert.Equal(Tr("LearningCardWelcome"), Text("LearningInstructionLabel"));
            // Go leaves the welcome and opens the first card.
            Press("LearningCardGoButton");
            var cards = Data.Instance.CurrentProblems();
            Assert.Equal(2, cards.Length);

            // The cards, then Back and the cards again: Next round shows only at the end of the last card.
            for (int k = 0; k < 4; k++)
            {
                // Steps k = 0 and 1 walk the two cards, and k = 2 and 3 walk them again after
                // Back. cards[k % 2] and the page label follow k, so k = 3 shows card two as 2/2.
                Problem card = cards[k % 2];
                Assert.Equal((k % 2 + 1) + "/2", Text("LearningPageLabel"));
                Assert.False(Find("LearningNextRoundButton").activeInHierarchy);
                Assert.Equal(card.first_operand.ToString(), Text("LearningFirstOperandLabel"));
                // The big-cell sprite is picked by the answer capped at 10; an answer of 12 uses
                // learningcards-bigcells-10.
                Assert.Equal("learningcards-bigcells-" + Math.Min(10, card.answer), Find("LearningAB1").GetComponent<Image>().sprite.name);
                Prompt(Tr("TypeIt"), 2f);
                Type(card.first_operand);
                // On the first pass a wrong second-operand digit leaves that label empty, and the
                // card then takes the first operand again, so a wrong digit restarts the typing.
                if (k == 0)
                {
                    Type((card.second_operand.ToString()[0] - '0' + 1) % 10);
                    Assert.Equal("", Text("LearningSecondOperandLabel"));
                    Type(card.first_operand);
                }
                Type(card.second_operand);
                Type(card.answer);
                // After the student types first operand, second operand and answer, the card asks
                // for the answer alone.
                Prompt(Tr("SolveIt"), 2.5f);
                Type(card.answer);
                // Only the first card shows GoodJob and enables Next, and only the second card
                // enables Back.
                Assert.Equal(k % 2 == 0 ? Tr("GoodJob") : "", Text("LearningInstructionLabel"));
                Assert.Equal(k % 2 == 0, Interactable("LearningCardNextButton"));
                Assert.Equal(k % 2 == 1, Interactable("LearningCardBackButton"));
                if (k % 2 == 0) Press("LearningCardNextButton");
                // After the first pass, one attempt per card is recorded and Next round appears.
                // Back then returns to the first card, whose answer label still shows the answer,
                // and Back is disabled there.
                if (k != 1) continue;
                Assert.Equal(2, Data.Instance.NumberOfAttempts());
                Assert.True(Find("LearningNextRoundButton").activeInHierarchy);
                Press("LearningCardBackButton");
                Assert.Equal(cards[0].answer.ToString(), Text("LearningAnswerLabel"));
                Assert.False(Interactable("LearningCardBackButton"));
            }

            // Next round is still visible after the second pass. Pressing it opens the game scene,
            // with the statistics' learning-card flag set and a Game sprint current.
            Assert.True(Find("LearningNextRoundButton").activeInHierarchy);
            Press("LearningNextRoundButton");
            string next = SceneLoader.SceneName(Data.Instance.currentGameType);
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == next, 20f));
            Assert.True(Data.Instance.currentStatistics.has_completed_a_learning_card_round);
            Assert.Equal("Sprint::Game", Data.Instance.currentSprint.type);
            Assert.Empty(Host.Exceptions);
        }
    }
    /// <summary>
    /// Stands in for a game's event controller (those belong to the game parts): records what the
    /// HUD's pieces tell it.
    /// </summary>
    class Recorder : MonoBehaviour, IEventController
    {
        /// <summary>
        /// Calls are recorded as text, in order. Clock updates add the formatted time, answers add
        /// right or wrong, results add the points and the weight as in "20 w3", credits add their
        /// total, and the round's end adds ending and then over.
        /// </summary>
        public readonly List<string> calls = new List<string>();
        public void UpdateCountdownDisplay(string text) { }
        public void InitialCountdownOver() { }
        public void TimeUpdated(string formattedTime) { calls.Add(formattedTime); }
        /// <summary>
        /// Always lets the clock change, and IsGameOver always reports a running game, so only the
        /// HUD's own pieces decide when the round ends.
        /// </summary>
        public bool CanChangeTime() { return true; }
        public void QuestionStarted() { }
        public void QuestionRight() { calls.Add("right"); }
        public void QuestionWrong() { calls.Add("wrong"); }
        public void DisplayMathProblemResults(int points, Attempt attempt) { calls.Add(points + " w" + attempt.weight); }
        public void TotalCreditsUpdated(int points) { calls.Add("credits " + points); }
        public void EarnCreditsFromObject(GameObject obj, int weight) { }
        public void SetCurrentMathObject(GameObject currentMathObject) { }
        public void StreakSet() { }
        public void LittleObjectBeatPlayer() { }
        public void BigObjectBeatPlayer() { }
        public void GameEnding() { calls.Add("ending"); }
        public void GameOver() { calls.Add("over"); }
        public bool IsGameOver() { return false; }
        public void NextRoundPressed() { }
        public void NumberEntered(int number) { }
        public void Pause() { }
        public void UnPause() { }
        public void MainMenuPressed() { }
        public void LogoutPressed() { }
        public void LearningNextTouched() { }
        public void LearningBackTouched() { }
        public void PrepareToChangeScenes() { }
    }

    /// <summary>A game scene's HUD, with a Recorder as its event controller.</summary>
    static Recorder GameHud()
    {
        // The HUD and the Recorder are both put under the scene root before it is activated, and
        // one 0.02 s step lets them start together.
        var root = Scenes.SceneRoot();
        Scenes.Hud(root.transform);
        var recorder = Scenes.EventController(root.transform, typeof(Recorder)).GetComponent<Recorder>();
        root.SetActive(true);
        Host.Step(0.02f);
        return recorder;
    }

    [Fact]
    public void PostGameSummaryShowsTheRoundSubmitsItAndGoesToTheNextRound()
    {
        using (var server = Session("ben", "comet3"))
        {
            // A missed round comes first, so the next round fetched is a game round with
            // unmastered problems.
            PlayRoundDirectly(false, 0);
            Request(() => RequestHandler.Instance.GetNextSprint());
            GameHud();
            Data.Instance.StartRound();
            var fresh = Data.Instance.currentSprint.unmastered_problems;
            // Three passes over the unmastered problems, every answer right, at weight 3 except
            // the third problem at weight 1.
            for (int i = 0; i < 3; i++)
                foreach (var p in fresh) Data.Instance.AddAttempt(new Attempt(p) { correct = true, weight = p == fresh[2] ? 1 : 3 });
            Data.Instance.AddCredits(60);
            // EndRound(95) gives a round of 95 s, shown below as 1:35.
            Data.Instance.EndRound(95);
            Hud<PostGameMenuController>().ShowPostGameMenu();

            // The fractions are over the statistics' total problem count, read before the round is
            // submitted by Next round.
            int total = Data.Instance.currentStatistics.total_problems_count;
            Assert.Equal("<sprite=0> 60", Text("PostGameCreditsEarnedLabel"));
            Assert.Equal("1:35", Text("PostGameGamePlayTimeLabel"));
            Assert.Equal("1:35", Text("PostGamePlayTimeLabel2"));
            Assert.EndsWith("Level1", Text("PostGameLevelLabel"));
            Assert.Equal("2/" + total, Text("PostGameMasteredFractionLabel"));
            Assert.Equal("1/" + total, Text("PostGameSemiMasteredFractionLabel"));
            Assert.Equal("2", Text("PostGameNewlyMasteredLabel"));
            Assert.Equal("3", Text("PostGameNewlySemiMasteredLabel"));
            Assert.Equal("+2", Text("PostGameLearningCardsLabel"));

            // Next round leads to a LearningCards round of two cards.
            Press("PostGameNextRoundButton");
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "LearningCards", 20f));
            Assert.Equal(2, Data.Instance.CurrentProblems().Length);
            Assert.Empty(Host.Exceptions);
        }
    }
    [Fact]
    public void PointsLabelsFloatOverAnsweredProblemsAndCollectedObjects()
    {
        using (var server = Session("dev", "orbit9"))
        {
            PlayRoundDirectly(false, 0);
            Request(() => RequestHandler.Instance.GetNextSprint());
            GameHud();
            var problem = Data.Instance.currentSprint.unmastered_problems[0];
            Attempt attempt = null;
            // Three right answers at weight 3 to the same unmastered problem; attempt keeps the
            // last of them for the labels.
            for (int i = 0; i < 3; i++) Data.Instance.AddAttempt(attempt = new Attempt(problem) { correct = true, weight = 3 });
            var spawner = Hud<PointsLabelSpawner>();
            var canvas = Hud<Canvas>();
            // Spawns 20 points at (5, 5, 0) on the HUD's canvas.
            spawner.SpawnMathProblemLabels(new Vector3(5, 5, 0), canvas, 20, attempt);

            var label = canvas.GetComponentInChildren<PointsLabelLifespan>();
            var text = label.GetComponent<TextMeshProUGUI>();
            var seen = new List<string>();
            // Collects each new non-empty text in the order the label shows it, stopping when the
            // label deactivates or after ten texts.
            while (label.gameObject.activeSelf && seen.Count < 10)
            {
                if (text.text != "" && (seen.Count == 0 || seen[seen.Count - 1] != text.text)) seen.Add(text.text);
                Host.Step(0.02f);
            }
            var stats = Data.Instance.currentStatistics;
            // The label shows the points, SuperFast, Mastered, two learning cards, and the
            // problems left before the next level, which is one fewer than the total.
            Assert.Equal(new[] { "<sprite=0> 20", Tr("SuperFast"), "<sprite=1>" + Tr("Mastered"), "+2 " + Tr("LearningCards"),
                (stats.total_problems_count - 1) + " " + Tr("ProblemsLeftUntil") + " " + stats.NextLevelSpelledOut() }, seen);
            // The next step follows the student's level: after addition level 3 comes subtraction level 1.
            stats.current_level = 3;
            Assert.Equal(Tr("Subtraction") + "  " + Tr("Level") + "1", stats.NextLevelSpelledOut());
            // The label's Rigidbody2D has a gravity scale of -5, so it drifts upward.
            Assert.Equal(-5f, label.GetComponent<Rigidbody2D>().gravityScale);

            // A wrong answer shows nothing; a collected object reuses the pooled label.
            spawner.SpawnMathProblemLabels(Vector3.zero, canvas, 0, new Attempt(problem) { correct = false });
            Assert.False(label.gameObject.activeSelf);
            // The little label on an object reuses the same pooled label with 5 points, and even
            // counting inactive children, the canvas holds only that one label.
            spawner.SpawnLittleLabelOnObject(Find("VirtualControls"), canvas, 5);
            Host.Step(0.02f);
            Assert.True(label.gameObject.activeSelf);
            Assert.Equal("<sprite=0> 5", text.text);
            Assert.Single(canvas.GetComponentsInChildren<PointsLabelLifespan>(true));
            Assert.Empty(Host.Exceptions);
        }
    }
    static bool ProblemOpen() { return Hud<StateController>().inMathProblem; }

    [Fact]
    public void PauseIsDeniedWhileAProblemIsOpenAndStopsTheRoundBetweenProblems()
    {
        using (var server = Session("ada", "rocket7"))
        {
            // In the Test scene, a problem opens within 6 s of loading.
            LoadNextRound("Test");
            Assert.True(Host.RunUntil(ProblemOpen, 6f));
            // Pausing with a problem open shows the menu and the denied label, but leaves
            // Time.timeScale at 1.
            Press("PauseButton");
            Assert.True(Find("PauseMenuBlur").activeSelf);
            Assert.True(Find("PauseDeniedLabel").activeSelf);
            Assert.Equal(1f, Time.timeScale);

            // Resumed after the answer, when no pause had stopped the clock: the round goes on.
            Type(Blank());
            Assert.False(ProblemOpen());
            // Resuming after the answer keeps the clock running, and the next problem opens within
            // 2 s. The denied label is gone 3.5 s later.
            Press("PausedResumeButton");
            Assert.False(Find("PauseMenuBlur").activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Host.RunUntil(ProblemOpen, 2f));
            Host.Run(3.5f);
            Assert.False(Find("PauseDeniedLabel").activeSelf);

            Answer(true);
            // Paused between problems, time stops: timeScale is 0, and no problem opens during the
            // next 2 s.
            Press("PauseButton");
            Assert.Equal(0f, Time.timeScale);
            Host.Run(2f);
            Assert.False(ProblemOpen());
            // Escape held for one step resumes: timeScale is back to 1, the menu closes, and a
            // problem opens.
            Input.PressKey(KeyCode.Escape);
            Host.Step(0.02f);
            Input.ReleaseKey(KeyCode.Escape);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Find("PauseMenuBlur").activeSelf);
            Assert.True(Host.RunUntil(ProblemOpen, 2f));

            Press("PauseButton");
            // Main menu from the pause menu ends in the dashboard scene.
            Press("PausedMainMenuButton");
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.DashboardScene));
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void PauseMenuLogoutSignsOutToTheLogin()
    {
        using (var server = Session("ada", "rocket7"))
        {
            LoadNextRound("Test");
            Press("PauseButton");
            // Logout returns to the login scene, and a GetStats sent afterwards answers with an
            // error, so the sign-in no longer holds.
            Press("PausedLogoutButton");
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneLoader.LoginScene, 20f));
            var reply = new Reply();
            RequestHandler.Instance.del = reply;
            RequestHandler.Instance.GetStats();
            Assert.True(Host.RunUntil(() => reply.done, 20f));
            Assert.False(reply.ok);
        }
    }
    // ---- the rules the rounds rest on ------------------------------------------------------------

    static string P(string id, int a, string op, int b, int c, int blank)
    {
        // Builds one level-1 problem's JSON. blank_position names the empty slot as the rule tests
        // below use it: 1 for the first operand, 2 for the second, and 3 for the answer.
        return "{\"id\":\"" + id + "\",\"first_operand\":" + a + ",\"procedure\":\"" + op + "\",\"second_operand\":" + b
            + ",\"answer\":" + c + ",\"blank_position\":" + blank + ",\"level\":1}";
    }

    /// <summary>A HUD without server, for a round made from JSON the way RequestHandler makes it.</summary>
    static Recorder RulesHud(string type, string problems, string more = "", Statistics stats = null)
    {
        // Starts the session objects with no backend and runs 0.1 s. It then replaces Data's
        // sprint with one made by Sprint.CreateFromJSON, where more adds further JSON fields after
        // the problems.
        Host.Reset();
        Scenes.Register();
        Scenes.Persistent();
        Host.Run(0.1f);
        Data.Instance.currentSprint = Sprint.CreateFromJSON("{\"id\":\"9\",\"type\":\"" + type + "\",\"level\":\"1\",\"procedure\":\"+\",\"problems\":[" + problems + "]" + more + "}");
        // Given statistics become Data's current statistics and are handed to the sprint as well.
        if (stats != null) Data.Instance.currentSprint.SetCurrentStats(Data.Instance.currentStatistics = stats);
        return GameHud();
    }

    static string Enter(Recorder recorder, MathController mc, int value)
    {
        // Clears the Recorder first, so the result holds only what these digits caused, for
        // example "" while an answer is still partial.
        recorder.calls.Clear();
        foreach (char c in value.ToString()) mc.NumberEntered(c - '0');
        return string.Join(",", recorder.calls);
    }

    static Attempt Last() { return Data.Instance.currentSprint.attempts.Last(); }

    [Fact]
    public void TypedDigitsAreCheckedAgainstTheBlankOrTheWholeProblemPart()
    {
        // Problem 1's blank is its answer 12, problem 2's blank is its second operand 5, and
        // problem 3's blank is its first operand 3.
        var rec = RulesHud("Sprint::Pretest", P("1", 7, "+", 5, 12, 3) + "," + P("2", 7, "+", 5, 12, 2) + "," + P("3", 3, "*", 4, 12, 1));
        var mc = Hud<MathController>();
        mc.testProblemsQueue = new Queue<Problem>(Data.Instance.CurrentProblems());

        mc.GetNextProblem();
        // Typing 1 of 12 gives no verdict yet; the 2 that follows completes it as right.
        Assert.Equal("", Enter(rec, mc, 1));
        Assert.Equal("right", Enter(rec, mc, 2));
        mc.SubmitAttempt();
        Assert.True(Last().correct);
        Assert.Equal(12, Last().attempted_answer);
        mc.ResetAnswer();
        mc.GetNextProblem();
        // With 5 expected, typing 1 is wrong at once, and the attempt records 1.
        Assert.Equal("wrong", Enter(rec, mc, 1));
        mc.SubmitAttempt();
        Assert.False(Last().correct);
        Assert.Equal(1, Last().attempted_answer);
        mc.ResetAnswer();
        mc.GetNextProblem();
        Assert.Equal("right", Enter(rec, mc, 3));

        // Whole-problem mode asks for one part at a time: part 1 is the first operand 3, part 2
        // the second operand 4, and part 3 the answer 12. Typing 13 goes wrong at its second
        // digit.
        mc.StartTypeWholeProblemMode(1);
        Assert.Equal("right", Enter(rec, mc, 3));
        mc.StartTypeWholeProblemMode(2);
        Assert.Equal("right", Enter(rec, mc, 4));
        mc.StartTypeWholeProblemMode(3);
        Assert.Equal("wrong", Enter(rec, mc, 13));
        // The high streak is 3: problem 3 and whole-problem parts 1 and 2, in a row after the
        // miss.
        Assert.Equal(3, Data.Instance.currentSprint.high_streak);
        mc.ResetAnswer();
        // Submitted after a reset with nothing typed, the attempted answer is -1.
        mc.SubmitAttempt();
        Assert.Equal(-1, Last().attempted_answer);
    }

    [Fact]
    public void OneMissOfTwentyFourIsRetriedOncePerTestRound()
    {
        // Each of the 24 problems has the form i + 1 = i + 1 with the answer blank. Problem 5 is
        // answered 9 instead of 6 every time it comes.
        var rec = RulesHud("Sprint::Pretest", string.Join(",", Enumerable.Range(1, 24).Select(i => P("" + i, i, "+", 1, i + 1, 3))));
        var mc = Hud<MathController>();
        mc.testProblemsQueue = new Queue<Problem>(Data.Instance.CurrentProblems());
        for (int i = 1; i <= 25; i++)
        {
            Problem p = mc.GetNextProblem();
            Enter(rec, mc, p.id == "5" ? 9 : p.answer);
            mc.SubmitAttempt();
            mc.ResetAnswer();
            // After 24 problems the first miss isn't counted as an attempt yet: 23 attempts are
            // recorded, and problem 5 is the only problem queued again.
            if (i == 24)
            {
                Assert.Equal(23, Data.Instance.NumberOfAttempts());
                Assert.Equal("5", mc.testProblemsQueue.Single().id);
            }
        }
        // The 25th problem is the retry. Missed again, it is now recorded, which gives 24 attempts
        // with 23 right and leaves nothing in the queue.
        Assert.False(mc.HasMoreProblems());
        Assert.Equal(24, Data.Instance.NumberOfAttempts());
        Assert.Equal(23, Data.Instance.NumberOfCorrectAttempts());
    }

    [Fact]
    public void GameAnswersScoreAndWeighByTheirTime()
    {
        // The single unmastered problem 2 + 2 = 4 is served again on each pass.
        var rec = RulesHud("Sprint::Game", P("u", 2, "+", 2, 4, 3), ",\"unmastered_problems\":[" + P("u", 2, "+", 2, 4, 3) + "]");
        var mc = Hud<MathController>();
        mc.gameMode = GameMode.Game;
        var results = new List<string>();
        // Each case lists right or wrong, the seconds taken, and the multiplier handed to
        // CalculateScore.
        foreach (var (right, seconds, multiplier) in new[] { (true, 1.0, 1), (true, 2.0, 3), (true, 4.0, 0), (false, 1.0, 2) })
        {
            Assert.Equal("u", mc.GetNextProblem().id);
            Enter(rec, mc, right ? 4 : 5);
            mc.SubmitAttempt();
            // Moving the start back from the end makes each answer take exactly the given seconds.
            Last()._startedAt = Last()._endedAt.AddSeconds(-seconds);
            rec.calls.Clear();
            mc.CalculateScore(multiplier);
            results.AddRange(rec.calls);
            mc.ResetAnswer();
        }
        // Each answer adds its points with weight, then the running credits. 1 s scores 20 at
        // weight 3. 2 s with multiplier 3 scores 30 at weight 2. 4 s with multiplier 0 scores 6 at
        // weight 1. A wrong answer scores 0 at weight 0, so credits end at 20 + 30 + 6 = 56.
        Assert.Equal(new[] { "20 w3", "credits 20", "30 w2", "credits 50", "6 w1", "credits 56", "0 w0", "credits 56" }, results);
    }
    [Fact]
    public void TheClockCountsUpOrDownWithoutPausesAndEndsTheRound()
    {
        var rec = RulesHud("Sprint::Game", P("u", 2, "+", 2, 4, 3));
        var tc = Hud<TimeController>();
        tc.countDirectionIsDown = false;
        // Counting up from 75.5 s ago with 10 s paused leaves 65.5 s, shown as 1:05.
        tc.StartClock(DateTime.UtcNow.AddSeconds(-75.5));
        tc.secondsPaused = 10;
        Host.Step(0.02f);
        Assert.Equal("1:05", rec.calls.Last());

        // Counting down a 180 s round: GameEnding once in the last 10 s, GameOver at 0.
        tc.countDirectionIsDown = true;
        tc.secondsPaused = 0;
        // With 4.5 s left of 180 s, the clock shows 0:04. ending is recorded on the first step
        // only.
        tc.StartClock(DateTime.UtcNow.AddSeconds(-175.5));
        rec.calls.Clear();
        Host.Step(0.02f);
        Host.Step(0.02f);
        Assert.Equal(new[] { "ending", "0:04", "0:04" }, rec.calls);

        // A problem's own 10 s countdown shows "ss:cc", holds off pauses, and the round still ends under it.
        tc.StartMathCountdown();
        tc.Pause();
        Assert.Equal(1f, Time.timeScale);
        rec.calls.Clear();
        Host.Step(0.02f);
        Assert.Matches("^09:[0-9]{2}$", rec.calls.Single());
        // Moving the clock to 181 s ends the round: the second call recorded is over, and the
        // clock is disabled.
        tc.CorrectClockTime(181);
        rec.calls.Clear();
        Host.Step(0.02f);
        Host.Step(0.02f);
        Assert.Equal("over", rec.calls[1]);
        Assert.False(tc.isEnabled);
    }

    [Fact]
    public void PosttestSummaryCountsTheMasteredProblemsLostByMisses()
    {
        // A heatmap of four addition level 1 problems; the round below misses 1+1, 1+2 and 1+4,
        // but not 1+3.
        var stats = RoundTests.LoadStatistics("{\"total_problems_count\":66}", new Dictionary<string, string>
        {
            { "addition_level1", "{\"1+1=?\":8,\"1+2=?\":9,\"1+3=?\":7,\"1+4=?\":2}" },
        });
        RulesHud("Sprint::Posttest", P("a", 1, "+", 1, 2, 3) + "," + P("b", 1, "+", 2, 3, 3) + "," + P("c", 1, "+", 4, 5, 3), "", stats);
        var problems = Data.Instance.CurrentProblems();
        Data.Instance.AddAttempt(new Attempt(problems[0]) { correct = false });
        Data.Instance.AddAttempt(new Attempt(problems[1]) { correct = false });
        Data.Instance.AddAttempt(new Attempt(problems[2]) { correct = false });
        // SetScore(0, 3, 4.5f) shows 0% and the 4.5 as 4:30. The misses leave 1 mastered problem
        // out of 66, two fewer than before the round.
        Hud<PostTestMenuController>().SetScore(0, 3, 4.5f);
        Assert.Equal("1/66", Text("PostTestMasteredFractionLabel"));
        Assert.Equal("-2", Text("PostTestNewlyMasteredLabel"));
        Assert.Equal("4:30", Text("PostTestTimeLabel"));
        Assert.Equal("0%", Text("PostTestScorePercentLabel"));
    }
}
