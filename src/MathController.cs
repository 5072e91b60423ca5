/*
 * Runs one round of arithmetic practice: it picks problems for the active GameMode, checks typed
 * digits against the expected number, keeps answer streaks, and records timed attempts and credits
 * in Data.Instance.currentSprint. A problem comes from GetNextProblem or GetPreviousProblem, and
 * HasMoreProblems and HasPreviousProblems say whether each direction is allowed. Digits go to
 * NumberEntered, which reports right or wrong through QuestionAnswered to the IEventController.
 * The result is then stored by SubmitAttempt or SubmitLearningAttempt and scored by
 * CalculateScore. currentProblem, currentAttempt, currentAttemptedAnswer and lastAnswerCorrect are
 * the state these calls share.
 */
using System;
using System.Collections.Generic;
using ArabicSupport;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MathController : MonoBehaviour
{
    private IEventController eventController;
    /// <summary>
    /// Set by GetNextProblem and GetPreviousProblem and set to null by CalculateScore, so
    /// NumberEntered and ArticulateProblem need a fresh fetch after scoring.
    /// </summary>
    private Problem currentProblem;
    /// <summary>
    /// Replaced with a new Attempt each time a problem is fetched, and filled in by the Submit
    /// methods and CalculateScore.
    /// </summary>
    private Attempt currentAttempt;

    /// <summary>
    /// Digits typed so far, kept as text so partial answers can be compared character by character;
    /// parsed into attempted_answer on submit.
    /// </summary>
    [HideInInspector] public string currentAttemptedAnswer = string.Empty;
    [HideInInspector] public Queue<Problem> testProblemsQueue;
    /// <summary>
    /// Walked in order by learningProblemIndex in Learning mode, both forward and back.
    /// </summary>
    [HideInInspector] public List<Problem> learningProblemsList;
    [HideInInspector] public Problem[] learningCards;
    /// <summary>
    /// -1 means no card has been shown yet, because GetNextProblem increments before it reads.
    /// </summary>
    [HideInInspector] public int learningProblemIndex = -1;
    
    private AudioSource audioSource;

    /// <summary>
    /// Best run of consecutive correct answers seen by this controller, copied into the sprint's
    /// high_streak.
    /// </summary>
    private int highStreak;
    private int currentStreak;
    [HideInInspector] public GameMode gameMode = GameMode.Test;

    /// <summary>
    /// When true, NumberEntered checks against the number picked by wholeProblemPosition instead of
    /// the problem's blank_position.
    /// </summary>
    private bool typeWholeProblem;
    /// <summary>
    /// 1 selects the first operand, 2 the second operand, and any other value the answer.
    /// </summary>
    public int wholeProblemPosition = 1;

    // First problem wrong
    private bool hasUsedSecondTryForOneProblemWrong;

    /// <summary>
    /// Written only by QuestionAnswered and not reset when a new problem is fetched, so without a
    /// new answer the previous result is what SubmitAttempt and CalculateScore read.
    /// </summary>
    private bool lastAnswerCorrect;

    private void Awake()
    {
        // Needs an object tagged EventController in the scene that has an IEventController
        // component; every right, wrong and score event goes through it.
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(IEventController)) as IEventController;
    }

    void Start()
    {
        // Puts the index back to -1 over any serialized value, so the first Learning fetch reads
        // element 0.
        learningProblemIndex = -1;
    }

    public Problem GetNextProblem()
    {    
        // Each mode has its own source: Test consumes a queue, Learning steps through a list, and
        // Game draws at random from the sprint's problem pools.
        switch (gameMode)
        {
            case GameMode.Test:
                // Dequeue throws on an empty queue, so HasMoreProblems should be true before this
                // mode fetches.
                currentProblem = testProblemsQueue.Dequeue();
                break;
            case GameMode.Learning:
                // With the index at -1 the first call reads element 0; from index 2 it moves to 3.
                learningProblemIndex = learningProblemIndex + 1;
                currentProblem = learningProblemsList[learningProblemIndex];
                break;
            case GameMode.Game:
                // With both pools non-empty, Random.value above 0.7 picks a mastered problem,
                // about 30% of draws, and the rest come from unmastered problems.
                if (Data.Instance.currentSprint.mastered_problems.Length > 0 && Data.Instance.currentSprint.unmastered_problems.Length > 0)
                {
                    if (UnityEngine.Random.value > 0.7f)
                    {
                        currentProblem = Data.Instance.currentSprint.mastered_problems[
                                        UnityEngine.Random.Range(0, Data.Instance.currentSprint.mastered_problems.Length)];
                    }
                    else
                    {
                        currentProblem = Data.Instance.currentSprint.unmastered_problems[
                                        UnityEngine.Random.Range(0, Data.Instance.currentSprint.unmastered_problems.Length)];

                    }
                }
                else if (Data.Instance.currentSprint.unmastered_problems.Length > 0)
                {
                    // Only unmastered problems exist, so every draw comes from that pool.
                    currentProblem = Data.Instance.currentSprint.unmastered_problems[
                                    UnityEngine.Random.Range(0, Data.Instance.currentSprint.unmastered_problems.Length)];                    
                }
                else if (Data.Instance.currentSprint.mastered_problems.Length > 0)
                {
                    currentProblem = Data.Instance.currentSprint.mastered_problems[
                                    UnityEngine.Random.Range(0, Data.Instance.currentSprint.mastered_problems.Length)];
                }
                else
                { // BACKUP
                    // Neither pool has entries, so the draw falls back to the sprint's full
                    // problem list.
                    currentProblem = Data.Instance.currentSprint.problems[
                                    UnityEngine.Random.Range(0, Data.Instance.currentSprint.problems.Length)];
                }
                break;
            default:
                // Any other mode gets a fixed placeholder Problem built from constants.
                currentProblem = new Problem(1, 1, "/", 1, 2);
                break;
        }

        // A fresh Attempt for every served problem keeps results from one problem out of the next.
        currentAttempt = new Attempt(currentProblem);

        return currentProblem;
    }

    public Problem GetPreviousProblem()
    {
        switch (gameMode)
        {
            case GameMode.Test:
                // Test mode only moves forward through its queue, so stepping back is refused with
                // an exception.
                throw new Exception("You cannot go to a previous question in test mode");
            case GameMode.Learning:
                // Decrements before reading, so moving back from index 3 shows element 2;
                // HasPreviousProblems guards the lower end.
                learningProblemIndex--;
                currentProblem = learningProblemsList[learningProblemIndex];
                break;
            case GameMode.Game:
                throw new Exception("You cannot go to a previous question in game mode");
            default:
                currentProblem = new Problem(1, 1, "/", 1, 2);
                break;
        }

        currentAttempt = new Attempt(currentProblem);

        return currentProblem;
    }

    public bool HasMoreProblems()
    {
        switch (gameMode)
        {
            case GameMode.Test:
                // A null queue counts as having no problems, so a mode that has not been set up
                // reports nothing to play.
                return (testProblemsQueue != null && testProblemsQueue.Count > 0);
            case GameMode.Learning:
                // For a list of 5, index 3 returns true and index 4, the last card, returns false.
                return learningProblemIndex < learningProblemsList.Count - 1;
            case GameMode.Game:
                // Game mode draws at random from the sprint, so it never runs out.
                return true;
            default:
                return false;
        }
    }

    public bool HasPreviousProblems()
    {
        switch (gameMode)
        {
            case GameMode.Test:
                return false;
            case GameMode.Learning:
                // Only Learning mode can step back, and only when past the first card at index 0.
                return learningProblemIndex > 0;
            case GameMode.Game:
                return false;
            default:
                return false;
        }
    }

    public string GetCurrentLearningPageFraction() {
        // Converts the zero-based index to a one-based page, so index 0 of 5 cards reads "1/5".
        var index = learningProblemIndex + 1;
        return index.ToString() + "/" + learningProblemsList.Count.ToString();
    }

    public void StartTypeWholeProblemMode(int position)
    {
        // Entering or leaving whole-problem mode clears the typed digits, so a partly typed answer
        // never carries over to the new target.
        typeWholeProblem = true;
        wholeProblemPosition = position;
        currentAttemptedAnswer = string.Empty;
    }

    public void StopTypeWholeProblemMode()
    {
        typeWholeProblem = false;
        currentAttemptedAnswer = string.Empty;
    }

    public void NumberEntered(int n)
    {
        // Both branches append the digit first and then compare the whole typed string with the
        // expected number's text.
        if (typeWholeProblem)
        {
            currentAttemptedAnswer += n.ToString();

            // Determine the right answer
            string rightAnswer = string.Empty;
            // Picks the target from wholeProblemPosition: 1 is the first operand, 2 the second,
            // anything else the answer.
            switch (wholeProblemPosition) 
            { 
                case 1: 
                    rightAnswer = currentProblem.first_operand.ToString();
                    break;
                case 2: 
                    rightAnswer = currentProblem.second_operand.ToString();
                    break;
                default:
                    rightAnswer = currentProblem.answer.ToString();
                    break;
            } 

            // Once the lengths match the answer is final: for a right answer of 12, typing 1 then
            // 2 reports correct, and 1 then 3 reports wrong.
            if (currentAttemptedAnswer.Length == rightAnswer.Length)
            {
                if (currentAttemptedAnswer == rightAnswer)
                {
                    QuestionAnswered(true);
                }
                else
                {
                    QuestionAnswered(false);
                }
            }
            else if (currentAttemptedAnswer.Length > rightAnswer.Length)
            {
                // When more digits than the answer's length have been typed, only the leading
                // characters decide the result.
                string slice = currentAttemptedAnswer.Substring(0, rightAnswer.Length);

                if (slice == rightAnswer)
                {
                    QuestionAnswered(true);
                }
                else
                {
                    QuestionAnswered(false);
                }
            }
            else
            {
                string slice = rightAnswer.Substring(0, currentAttemptedAnswer.Length);

                // A partial entry raises nothing while it is still a prefix of the answer, but
                // fails at once on a bad digit: for 12, a first digit of 3 is wrong.
                if (currentAttemptedAnswer != slice)
                {
                    // wrong
                    QuestionAnswered(false);
                }
            }
        }
        else
        {
            currentAttemptedAnswer += n.ToString();

            // Determine the right answer
            string rightAnswer = string.Empty;
            // Outside whole-problem mode the target is the blank in the problem: blank_position 1
            // or 2 picks an operand, and any other value the answer.
            switch (currentProblem.blank_position) 
            { 
                case 1: 
                    rightAnswer = currentProblem.first_operand.ToString();
                    break;
                case 2: 
                    rightAnswer = currentProblem.second_operand.ToString();
                    break;
                default:
                    rightAnswer = currentProblem.answer.ToString();
                    break;
            } 

            // Same length and prefix rules as the whole-problem branch above, applied to the
            // blank's value.
            if (currentAttemptedAnswer.Length == rightAnswer.Length)
            {
                if (currentAttemptedAnswer == rightAnswer)
                {
                    QuestionAnswered(true);
                }
                else
                {
                    QuestionAnswered(false);
                }
            }
            else if (currentAttemptedAnswer.Length > rightAnswer.Length)
            {
                string slice = currentAttemptedAnswer.Substring(0, rightAnswer.Length);

                if (slice == rightAnswer)
                {
                    QuestionAnswered(true);
                }
                else
                {
                    QuestionAnswered(false);
                }
            }
            else
            {
                string slice = rightAnswer.Substring(0, currentAttemptedAnswer.Length);

                if (currentAttemptedAnswer != slice)
                {
                    // wrong
                    QuestionAnswered(false);
                }
            }
        }
    }

    /// <summary>
    /// Called when a player answers a math question (MathProblem), correctly or not.
    /// </summary>
    public void QuestionAnswered(bool correct)
    {
        // Kept so that SubmitAttempt and CalculateScore can read the outcome later.
        lastAnswerCorrect = correct;

        if (correct)
        {
            currentStreak++;
            // With a current streak of 4 and a high of 6, a right answer makes the streak 5 and
            // the high stays 6; at 7 the high becomes 7.
            highStreak = (currentStreak > highStreak) ? currentStreak : highStreak;
            eventController.QuestionRight();

            // Update sprint high streak
            Data.Instance.currentSprint.high_streak = highStreak;
        }
        else
        {
            // A wrong answer resets the streak but never lowers highStreak.
            currentStreak = 0;
            eventController.QuestionWrong();
        }
    }

    /// <summary>
    /// Calculates the value of a correctly answered question based on speed.
    /// </summary>
    public void CalculateScore(int multiplier)
    {
        // Only the attempt is needed from here on; the cleared problem must be fetched again
        // before any further input.
        currentProblem = null;
        // Elapsed seconds come from the attempt's start and end stamps, so this should run after
        // SubmitAttempt, the caller here that sets the end time.
        currentAttempt.seconds = (float)(currentAttempt._endedAt - currentAttempt._startedAt).TotalMilliseconds / 1000.0f;

        // Points Assigned to the problem
        double pointsAssigned = Math.Ceiling((double)(10f / currentAttempt.seconds)) * 2;
        // Points are ceil(10 / seconds) * 2, capped at 20: 2.5 s gives 4 * 2 = 8, and 0.4 s gives
        // 25 * 2 = 50, capped to 20.
        pointsAssigned = pointsAssigned > 20 ? 20 : pointsAssigned;
        // A multiplier of 0 is treated as 1; 8 points with multiplier 3 become 24.
        pointsAssigned = pointsAssigned * ((multiplier != 0) ? multiplier : 1);
        pointsAssigned = lastAnswerCorrect ? pointsAssigned : 0; // If the last answer was wrong, then you get no points
        
        // Latency Time Constants
        const float FAST_TIME = 1.5f;
        const int FAST_WEIGHT = 3;
        const float MEDIUM_TIME = 3.0f;
        const int MEDIUM_WEIGHT = 2;
        const int NORMAL_WEIGHT = 1;
        
        // Weights by speed for right answers only: 1.2 s gives 3, 2 s gives 2, 4 s gives 1, and
        // any wrong answer gives 0.
        currentAttempt.weight = (!lastAnswerCorrect) ? 0 : (currentAttempt.seconds < FAST_TIME) ? FAST_WEIGHT : (currentAttempt.seconds < MEDIUM_TIME) ? MEDIUM_WEIGHT : NORMAL_WEIGHT;
        
        // Update credits balance
        Data.Instance.AddCredits((int)pointsAssigned);

        // Reports the points and the scored attempt, then the new credit total taken after
        // AddCredits.
        eventController.DisplayMathProblemResults((int)pointsAssigned, currentAttempt);
        eventController.TotalCreditsUpdated(Data.Instance.CurrentCredits());
    }

    public void SubmitAttempt()
    {
        // Stamps the end time used by CalculateScore's duration.
        currentAttempt.setEndTime(DateTime.UtcNow);
        currentAttempt.correct = lastAnswerCorrect;
        // An empty entry is stored as -1 in place of a number.
        currentAttempt.attempted_answer = !string.IsNullOrEmpty(currentAttemptedAnswer) ? Convert.ToInt32(currentAttemptedAnswer) : -1;
        Data.Instance.AddAttempt(currentAttempt);
        // This is for the code to accout for reattempting a wrong problem
        if (gameMode == GameMode.Test && 
            Data.Instance.currentSprint.attempts.Length == 24 && 
            Data.Instance.currentSprint.CorrectAttemptsThisRound() == 23 && 
            !hasUsedSecondTryForOneProblemWrong)
        {
            // In Test mode, when the 24th attempt is recorded with exactly 23 correct, the one
            // incorrect attempt is taken out and its problem goes to the back of the queue for a
            // second try, once only.
            hasUsedSecondTryForOneProblemWrong = true;
            testProblemsQueue.Enqueue(Data.Instance.currentSprint.RemoveIncorrectAttempt());
        }
    }

    public void SubmitLearningAttempt()
    {
        currentAttempt.setEndTime(DateTime.UtcNow);
        // Learning attempts always count as correct, since the card only shows the problem and
        // nothing is graded.
        currentAttempt.correct = true;
        
        // Check for duplicate Attempt for this problem.
        foreach (Attempt attempt in Data.Instance.currentSprint.attempts) {
            // Stops at the first stored attempt with the same problem_id, so each learning card is
            // recorded at most once per sprint.
            if (attempt.problem_id == currentAttempt.problem_id) {
                return;
            }
        }
        
        Data.Instance.AddAttempt(currentAttempt);
    }

    public void ResetAnswer()
    {
        // Clears only the typed digits; streaks and lastAnswerCorrect stay as they are.
        currentAttemptedAnswer = string.Empty;
    }

    public void ArticulateProblem()
    {
        // Passes the current problem to the shared AudioManager to be spoken aloud.
        AudioManager.Instance.ArticulateProblem(currentProblem);
    }
}
