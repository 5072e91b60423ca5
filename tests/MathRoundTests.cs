using System;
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
        RequestHandler.Instance.del = reply;
        send();
        Assert.True(Host.RunUntil(() => reply.done, 20f));
        Assert.True(reply.ok);
    }

    /// <summary>The session as the login and the dashboard leave it: signed in, statistics loaded.</summary>
    static TestBackend Session(string login, string password)
    {
        Host.Reset();
        Scenes.Register();
        Scenes.Persistent();
        var server = new TestBackend();
        Host.Step(0.02f);
        server.Use();
        Request(() => RequestHandler.Instance.SignIn(login, password));
        Request(() => RequestHandler.Instance.GetStats());
        return server;
    }

    /// <summary>Fetches the next round and plays it without a scene: every problem answered so, then submitted.</summary>
    static void PlayRoundDirectly(bool correct, int weight)
    {
        Request(() => RequestHandler.Instance.GetNextSprint());
        Data.Instance.StartRound();
        foreach (var p in Data.Instance.CurrentProblems()) Data.Instance.AddAttempt(new Attempt(p) { correct = correct, weight = weight });
        Data.Instance.EndRound();
        Request(() => RequestHandler.Instance.SubmitSprint());
        Request(() => RequestHandler.Instance.GetStats());
    }

    static void LoadNextRound(string scene)
    {
        SceneLoader.Instance.LoadNextGameSprint();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, 20f));
        Host.Step(0.02f);
    }

    static GameObject Find(string name) { return ReferenceManager.Instance.Find(name); }

    static string Text(string name) { return Find(name).GetComponent<TextMeshProUGUI>().text; }

    static void Press(string name) { Find(name).GetComponent<Button>().onClick.Invoke(); }

    static T Hud<T>() { return GameObject.FindGameObjectWithTag("HUD").GetComponent<T>(); }

    /// <summary>Types a number on the HUD keypad.</summary>
    static void Type(int value)
    {
        foreach (char c in value.ToString()) Press("NumberButton" + c);
    }

    /// <summary>The value of the empty slot of the game question panel, worked out from the others.</summary>
    static int Blank()
    {
        string[] slots = { Text("GameQuestionFirstOperandLabel"), Text("GameQuestionSecondOperandLabel"), Text("GameQuestionAnswerLabel") };
        int a = slots[0] == "" ? 0 : int.Parse(slots[0]), b = slots[1] == "" ? 0 : int.Parse(slots[1]), c = slots[2] == "" ? 0 : int.Parse(slots[2]);
        switch (Text("GameQuestionProcedureLabel"))
        {
        case "+": return slots[0] == "" ? c - b : slots[1] == "" ? c - a : a + b;
        case "-": return slots[0] == "" ? c + b : slots[1] == "" ? a - c : a - b;
        case "×": return slots[0] == "" ? c / b : slots[1] == "" ? c / a : a * b;
        default: return slots[0] == "" ? c * b : slots[1] == "" ? a / c : a / b;
        }
    }

    /// <summary>Answers the open test problem, right or with a wrong first digit.</summary>
    static void Answer(bool right)
    {
        Assert.True(Host.RunUntil(() => Hud<StateController>().inMathProblem && !Hud<StateController>().inMathProblemAnswered));
        int answer = Blank();
        if (right) Type(answer);
        else Type((answer.ToString()[0] - '0' + 1) % 10);
    }

    [Fact]
    public void PretestRoundIsServedCheckedTimedAndSubmitted()
    {
        using (var server = Session("ada", "rocket7"))
        {
            LoadNextRound("Test");
            Assert.Equal("Sprint::Pretest", Data.Instance.currentSprint.type);
            Assert.Equal("3", Text("InfoCountdownLabel"));
            Assert.Equal("Pretest", Text("InfoReasonLabel"));
            Assert.True(Host.RunUntil(() => Hud<StateController>().roundStarted, 6f));
            Assert.Equal("", Text("InfoCountdownLabel"));

            for (int i = 0; i < 24; i++)
            {
                Answer(i != 2 && i != 5);
                if (i == 1) Assert.Equal(51, Hud<StateController>().streakPercent);
            }
            Assert.Matches("^0:0[0-9]$", Text("InfoClockLabel"));
            Assert.True(Host.RunUntil(() => Find("PostTestMenuBlur").activeSelf));
            Assert.Equal("PretestSummary", Text("PostTestTitle"));
            Assert.Equal("22/24", Text("PostTestFractionLabel"));
            Assert.Equal("91%", Text("PostTestScorePercentLabel"));
            Assert.Equal("18", Text("PostTestLongestStreakLabel"));
            Assert.Equal("+22", Text("PostTestNewlyMasteredLabel"));
            Assert.Equal("+2", Text("PostTestLearningCardsLabel"));
            Assert.False(Find("InfoTopPanel").activeSelf);

            Host.Run(1f);
            Request(() => RequestHandler.Instance.GetStats());
            Assert.Equal(91, Data.Instance.currentStatistics.addition_level1_pretest_percent);
            Assert.Empty(Host.Exceptions);
        }
    }
    static bool Interactable(string name) { return Find(name).GetComponent<Button>().interactable; }

    /// <summary>Waits for the card's prompt, then for the wait that follows it.</summary>
    static void Prompt(string label, float seconds)
    {
        Assert.True(Host.RunUntil(() => Text("LearningInstructionLabel") == label, 30f));
        Host.Run(seconds);
    }

    [Fact]
    public void LearningCardRoundWalksTheCardsSubmitsReloadsStatsAndGoesOn()
    {
        using (var server = Session("ada", "rocket7"))
        {
            PlayRoundDirectly(false, 0);
            PlayRoundDirectly(true, 7);
            LoadNextRound("LearningCards");
            Assert.Equal("LearningCardWelcome", Text("LearningInstructionLabel"));
            Press("LearningCardGoButton");
            var cards = Data.Instance.CurrentProblems();
            Assert.Equal(2, cards.Length);

            for (int k = 0; k < 2; k++)
            {
                Problem card = cards[k];
                Assert.Equal((k + 1) + "/2", Text("LearningPageLabel"));
                Assert.Equal(card.first_operand.ToString(), Text("LearningFirstOperandLabel"));
                Assert.Equal("learningcards-bigcells-" + Math.Min(10, card.answer), Find("LearningAB1").GetComponent<Image>().sprite.name);
                Prompt("TypeIt", 2f);
                Type(card.first_operand);
                if (k == 0)
                {
                    Type((card.second_operand.ToString()[0] - '0' + 1) % 10);
                    Assert.Equal("", Text("LearningSecondOperandLabel"));
                    Type(card.first_operand);
                }
                Type(card.second_operand);
                Type(card.answer);
                Prompt("SolveIt", 2.5f);
                Type(card.answer);
                Assert.Equal(k == 0 ? "GoodJob" : "", Text("LearningInstructionLabel"));
                Assert.Equal(k == 0, Interactable("LearningCardNextButton"));
                Assert.Equal(k == 1, Interactable("LearningCardBackButton"));
                if (k == 0) Press("LearningCardNextButton");
            }
            Assert.Equal(2, Data.Instance.NumberOfAttempts());

            Press("LearningNextRoundButton");
            string next = SceneLoader.SceneName(Data.Instance.currentGameType);
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == next, 20f));
            Assert.True(Data.Instance.currentStatistics.has_completed_a_learning_card_round);
            Assert.Equal("Sprint::Game", Data.Instance.currentSprint.type);
            Assert.Empty(Host.Exceptions);
        }
    }
}
