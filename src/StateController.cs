/*
 * Holds round and question flags and the answer streak for other components to read.
 * QuestionStarted sets the question flag, and QuestionAnswered marks it answered and updates the
 * streak before notifying the event controller. QuestionEnded clears both question flags.
 */
using UnityEngine;

public class StateController : MonoBehaviour
{
    [HideInInspector]
    public bool inMathProblem;

    [HideInInspector]
    public bool inMathProblemAnswered;

    [HideInInspector]
    public bool roundStarted;

    [HideInInspector]
    public bool roundEnded;

    [HideInInspector]
    public int streakPercent = 1;

    [HideInInspector]
    public int longestStreak;

    private int streakCount;

    private IEventController eventController;

    private void Start()
    {
        roundStarted = false;
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(IEventController)) as IEventController;
    }

    public void RoundBegan()
    {
        roundStarted = true;
    }

    public void RoundEnd()
    {
        roundEnded = true;
    }

    public void QuestionStarted()
    {
        inMathProblem = true;
    }

    public void QuestionAnswered(bool correct)
    {
        inMathProblemAnswered = true;
        if (correct)
        {
            // Adds 25 per correct answer, capped at 100. From the start value 1 it goes 26, 51,
            // 76, then 100; after a miss it goes 0, 25, 50, 75, then 100.
            streakPercent = streakPercent <= 75 ? streakPercent + 25 : 100;
        }
        else
        {
            streakPercent = 0;
        }

        streakCount = !correct ? 0 : streakCount + 1;
        longestStreak = streakCount <= longestStreak ? longestStreak : streakCount;
        eventController.StreakSet();
    }

    public void QuestionEnded()
    {
        inMathProblem = false;
        inMathProblemAnswered = false;
    }

    public bool CanPauseTime()
    {
        // Time can be paused only between questions in a round that has started.
        return !inMathProblem && roundStarted;
    }

    public bool CanPause()
    {
        return roundStarted;
    }
}
