/*
 * Runs a round clock on wall-clock UTC time and reports it through the IEventController found by
 * tag in Awake. After StartClock, each Update picks one of three modes: counting up, counting down
 * from roundLengthSeconds, or a 10-second math-problem countdown bracketed by StartMathCountdown
 * and EndMathCountdown. Game and application pauses set Time.timeScale to zero and add their
 * length to secondsPaused, which the readings correct for. Coroutines play a 3-2-1 start countdown
 * and fade Time.timeScale. Both fade and countdown call StopAllCoroutines, so starting either one
 * stops the other.
 */
using Assets.Scripts;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class TimeController : MonoBehaviour
{
    #region Public Values

    [HideInInspector]
    public bool isEnabled;

    [HideInInspector]
    public DateTime gameStartTime;

    // Lets us subtract out pause time
    [HideInInspector]
    public double secondsPaused;

    // Lets us subtract out time spent in math problem mode
    [HideInInspector]
    public double secondsInProblem;

    [HideInInspector]
    public bool countDirectionIsDown = true;

    [HideInInspector]
    public bool shouldCountDownForProblems = true;

    [HideInInspector]
    public int roundLengthSeconds = 180;

    #endregion Public Values

    #region Private Values

    private DateTime pauseElapsedStartTime;
    private DateTime problemElapsedStartTime;
    private bool isInMathCountDownMode;
    private DateTime mathEndTime;
    private IEventController eventController;
    private bool passedGameAlmostOver;
    /// <summary>
    /// Time.timeScale saved on pause so it can be restored; the game pause and the application
    /// pause share this field.
    /// </summary>
    private float cachedTimescale;
    private bool startTimeSet;
    private bool gamePaused;
    private bool applicationPaused;
    private bool isInitialized;
    /// <summary>
    /// Scale the last fade aimed at. A positive value makes FadeTo jump straight to it before the
    /// next fade begins, and the starting -1 skips that jump on the first call.
    /// </summary>
    private float targetTimeScale = -1f;

    #endregion Private Values

    private void Awake()
    {
        // Requires an object tagged EventController that carries an IEventController component.
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(IEventController)) as IEventController;

        isEnabled = false;

        Singleton<JavaScriptCommunicator>.Instance.CacheStep("TimeController Awake() Finished");
        isInitialized = true;
    }

    public void StartClock(DateTime time)
    {
        SetStartTime(time);
        isEnabled = true;
    }

    public void StartClock()
    {
        SetStartTime();
        isEnabled = true;
    }

    /// <summary>
    /// Only records the start; nothing is displayed until isEnabled is set, as StartClock does.
    /// </summary>
    public void SetStartTime(DateTime time)
    {
        gameStartTime = time;
        startTimeSet = true;
    }

    public void SetStartTime()
    {
        gameStartTime = DateTime.UtcNow;
        startTimeSet = true;
    }

    private void Update()
    {
        if (isEnabled)
            UpdateClock();
    }

    private void UpdateClock()
    {
        // Math mode takes over only while shouldCountDownForProblems is true; otherwise the
        // regular up or down clock keeps running during problems.
        if (isInMathCountDownMode && shouldCountDownForProblems)
            UpdateClockCountDownMathProblemMode();
        else if (!countDirectionIsDown)
            UpdateClockCountUpMode();
        else
            UpdateClockCountDownRegularMode();
    }

    private void UpdateClockCountUpMode()
    {
        if (startTimeSet)
        {
            var now = DateTime.UtcNow;
            var timeSinceStartOfGame = now - gameStartTime;

            // Cutting out time in the pause menu and time in math problem mode
            var cleanedSeconds = timeSinceStartOfGame.TotalSeconds - secondsPaused - secondsInProblem;

            // Example: 100 s since start, 20 s paused and 15 s in problems shows 65 s; the int
            // cast drops the fraction.
            eventController.TimeUpdated(TimeHelper.SecondsToDisplay((int)cleanedSeconds));
        }
    }

    private void UpdateClockCountDownMathProblemMode()
    {
        var now = DateTime.UtcNow;
        var timeSinceStartOfProblemCountDown = mathEndTime - now;
        var totalSeconds = timeSinceStartOfProblemCountDown.TotalSeconds;
        // OutOfTime is called on every frame of this mode once 0.01 s or less is left, until
        // EndMathCountdown leaves the mode.
        if (totalSeconds <= 0.01) OutOfTime();

        // Shows seconds and hundredths. 7345 ms stays "7345" and shows "07:34"; 450 ms pads to
        // "0450" and shows "00:45". Negative values are clamped to 0, so the display stops at
        // "00:00".
        var milliseconds = (int)timeSinceStartOfProblemCountDown.TotalMilliseconds;
        if (milliseconds < 0)
            milliseconds = 0;
        var formattedTime = milliseconds.ToString();
        while (formattedTime.Length < 4)
            formattedTime = "0" + formattedTime;
        formattedTime = "0" + formattedTime.Substring(0, 1) + ":" + formattedTime.Substring(1, 2);
        eventController.TimeUpdated(formattedTime);

        // The round itself can still end during a problem, checked against the same deadline as
        // regular mode.
        if (countDirectionIsDown)
            CheckForTimeUpInCountDownMathProblemMode();
    }

    private void UpdateClockCountDownRegularMode()
    {
        var now = DateTime.UtcNow;
        var timeRemainingInRound = gameStartTime.AddSeconds(roundLengthSeconds) - now;

        // Pause time is added back to extend the deadline, but problem time is not, so problems
        // use up round time. Example: a 180 s round, 200 s since start and 30 s paused leaves 10
        // s.
        var cleanedSeconds = timeRemainingInRound.TotalSeconds + secondsPaused;

        // GameEnding fires once, on the first frame the remaining time falls in (0, 10] seconds;
        // nothing here resets passedGameAlmostOver.
        if (cleanedSeconds <= 10 && cleanedSeconds > 0 && !passedGameAlmostOver)
        {
            passedGameAlmostOver = true;
            eventController.GameEnding();
        }

        // Clearing isEnabled stops Update from reaching this again, so GameOver is raised once per
        // start.
        if (cleanedSeconds <= 0)
        {
            isEnabled = false;
            print("TC: Count Down Regular Mode 0  ");

            eventController.GameOver();
        }
        else
        {
            eventController.TimeUpdated(TimeHelper.SecondsToDisplay((int)cleanedSeconds));
        }
    }

    public void CorrectClockTime(double gameSeconds)
    {
        // Moves the start back so the raw elapsed time equals gameSeconds; the pause and problem
        // totals are kept and still apply on top.
        gameStartTime = DateTime.UtcNow.AddSeconds(-gameSeconds);
    }

    private void CheckForTimeUpInCountDownMathProblemMode()
    {
        var now = DateTime.UtcNow;
        var timeRemainingInRoundWithProblems = gameStartTime.AddSeconds(roundLengthSeconds) - now;

        var cleanedSeconds = timeRemainingInRoundWithProblems.TotalSeconds + secondsPaused;

        if (cleanedSeconds <= 0)
        {
            isEnabled = false;
            print("TC: Check time  0  ");

            eventController.GameOver();
        }
    }

    public void Pause()
    {
        // Ignored during a math countdown; UnPause acts only when gamePaused was set here.
        if (isInMathCountDownMode == false)
        {
            cachedTimescale = Time.timeScale;
            Time.timeScale = 0.0f;
            pauseElapsedStartTime = DateTime.UtcNow;
            gamePaused = true;
        }
    }

    public void UnPause()
    {
        if (isInMathCountDownMode == false && gamePaused)
        {
            Time.timeScale = cachedTimescale;
            var elapsed = DateTime.UtcNow - pauseElapsedStartTime;
            secondsPaused += elapsed.TotalSeconds;
            gamePaused = false;
        }
    }

    private void OnApplicationPause(bool paused)
    {
        // While the game pause is active, application pause and resume are ignored, so the game
        // pause's own start time covers that span.
        if (gamePaused) return;

        if (paused)
        {
            cachedTimescale = Time.timeScale;
            Time.timeScale = 0.0f;
            pauseElapsedStartTime = DateTime.UtcNow;
            applicationPaused = true;
        }
        else
        {
            Time.timeScale = cachedTimescale;
            var elapsed = DateTime.UtcNow - pauseElapsedStartTime;
            secondsPaused += elapsed.TotalSeconds;
            applicationPaused = false;
        }
    }

    public void SetSpeed(float newTime, float duration = 0.5f)
    {
        if (eventController.CanChangeTime())
        {
            // Fades only when the event controller allows it. A stopped scale is first raised to
            // 0.1 so the fade has something to move from.
            if (Time.timeScale == 0)
            {
                Time.timeScale = 0.1f;
            }
            FadeTo(newTime, duration);
        }
    }

    public void FadeTo(float newTime, float time)
    {
        // A fade still in progress is finished at once by snapping to its target.
        if (targetTimeScale > 0)
        {
            Time.timeScale = targetTimeScale;
        }

        // This also stops the initial countdown coroutine if it is running.
        StopAllCoroutines();
        targetTimeScale = newTime;
        StartCoroutine(CoFadeTo(newTime, time));
    }

    private IEnumerator CoFadeTo(float value, float time)
    {
        // Lerp is applied to the current scale each step, so the approach is faster than linear
        // and ends early once within 0.01 of the target; with Time.timeScale at zero deltaTime is
        // zero and the loop never advances t. A pause holds the fade, and the time scale at zero,
        // until UnPause.
        for (float t = 0f; t < 1; t += Time.deltaTime / time)
        {
            while (gamePaused) yield return null;
            Time.timeScale = Mathf.Lerp(Time.timeScale, value, t);
            if (Mathf.Abs(value - Time.timeScale) < 0.01f)
            {
                Time.timeScale = value;
                yield break;
            }
            yield return null;
        }
    }

    public void StartMathCountdown()
    {
        isInMathCountDownMode = true;
        // The problem countdown is fixed at 10 seconds. problemElapsedStartTime starts the span
        // that EndMathCountdown adds to secondsInProblem.
        mathEndTime = DateTime.UtcNow.AddSeconds(10);
        problemElapsedStartTime = DateTime.UtcNow;
    }

    public void EndMathCountdown()
    {
        var elapsed = DateTime.UtcNow - problemElapsedStartTime;
        // Problem time adds to secondsInProblem, which only the count-up readings subtract.
        secondsInProblem += elapsed.TotalSeconds;
        isInMathCountDownMode = false;
    }

    public void StartInitialCountdown(string startPhrase = "START")
    {
        if (gameObject == null)
            Singleton<JavaScriptCommunicator>.Instance.ReportError("TimeController GO is NULL!");

        if (gameObject.activeInHierarchy == false)
            Singleton<JavaScriptCommunicator>.Instance.ReportError("TimeController GO Not Active!");

        if (isInitialized == false)
            Singleton<JavaScriptCommunicator>.Instance.ReportError("TimeController Not Initialized!");

        Singleton<JavaScriptCommunicator>.Instance.CacheStep("TimeController StartInitialCountdown Start");

        // The countdown starts at normal speed and cancels any fade in progress.
        Time.timeScale = 1.0f;
        StopAllCoroutines();

        Singleton<JavaScriptCommunicator>.Instance.CacheStep("TimeController StartInitialCountdown Stopped All Coroutines");

        StartCoroutine(InitialCountDown(startPhrase));

        Singleton<JavaScriptCommunicator>.Instance.CacheStep("TimeController StartInitialCountdown Done");

    }

    public void SkipInitialCountdown()
    {
        eventController.UpdateCountdownDisplay(string.Empty);
    }

    private IEnumerator InitialCountDown(string startPhrase)
    {
        Singleton<JavaScriptCommunicator>.Instance.CacheStep("TimeController InitialCountDown Start");

        Singleton<AudioManager>.Instance.PlayCountdown3();
        eventController.UpdateCountdownDisplay("3");
        // Real-time waits keep the countdown going even when Time.timeScale is zero; the whole
        // sequence takes 4.5 s.
        yield return new WaitForSecondsRealtime(1.0F);

        Singleton<AudioManager>.Instance.PlayCountdown2();
        eventController.UpdateCountdownDisplay("2");
        yield return new WaitForSecondsRealtime(1.0F);

        Singleton<AudioManager>.Instance.PlayCountdown1();
        eventController.UpdateCountdownDisplay("1");
        yield return new WaitForSecondsRealtime(1.0F);

        Singleton<AudioManager>.Instance.PlayCountdownGo();
        eventController.UpdateCountdownDisplay(startPhrase);
        yield return new WaitForSecondsRealtime(1.50F);

        eventController.UpdateCountdownDisplay(string.Empty);
        // Only signals the end of the countdown; the clock itself runs only after a caller uses
        // StartClock.
        eventController.InitialCountdownOver();

        Singleton<JavaScriptCommunicator>.Instance.CacheStep("TimeController InitialCountDown Done");
    }

    public void StopInitialCountdown()
    {
        StopAllCoroutines();
        eventController.UpdateCountdownDisplay(string.Empty);
    }

    public double GameplaySeconds()
    {
        var now = DateTime.UtcNow;
        // Same cleaned elapsed time as count-up mode, without the int truncation.
        var result = (now - gameStartTime).TotalSeconds - secondsPaused - secondsInProblem;
        return result;
    }
    public double GameplayRemainingSeconds()
    {
        var now = DateTime.UtcNow;
        // Same value the regular count-down mode uses; it goes negative after the deadline.
        var result = (gameStartTime.AddSeconds(roundLengthSeconds) - now).TotalSeconds + secondsPaused;
        return result;
    }

    public double SecondsSinceStartTime()
    {
        var now = DateTime.UtcNow;
        var result = (now - gameStartTime).TotalSeconds;
        return result;
    }

    public void OutOfTime()
    {
        // Running out of time on a problem is reported as a wrong answer.
        eventController.QuestionWrong();
    }
}
