/*
 * Runs the daily agent-store countdown during school hours. IsTimeUp resets the countdown to 180
 * seconds minus the time already spent today and reports whether that budget is used up.
 * TurnOnClock then lets Update count down each frame. UpdateLevelTimer formats the remaining time,
 * reports 10 seconds of use to the server at each 10-second mark, and calls TimerExpired at 00:00,
 * which closes the agent panel and shows a message.
 */
using UnityEngine.UI;
using UnityEngine;

public class DashboardAgentClockController : MonoBehaviour
{
    /// <summary>
    /// Seconds left of the 180-second daily budget, set by IsTimeUp.
    /// </summary>
    private float totalSpendRemainingInStore;
    /// <summary>
    /// Seconds counted since the last reset. It is used only to skip the reporting mark the clock
    /// opens on.
    /// </summary>
    private float startTime;
    private bool isTimeCompleted;
    private bool isTimerStarted;
    private Text clockText;
    private DashboardController dashboardController;
    private RobotMessagePanelController robotMessagePanelController;
    private bool hasCreatedAgentPanelSessionThisSecond;

    public void Awake()
    {
        isTimeCompleted = false;
        isTimerStarted = false;
        hasCreatedAgentPanelSessionThisSecond = false;

        clockText = transform.Find("clockText").GetComponent<Text>();
        var dasboardCanvas = ReferenceManager.Instance.Find("DashboardHud");
        dashboardController = dasboardCanvas.GetComponent<DashboardController>();
        robotMessagePanelController = dasboardCanvas.GetComponent<RobotMessagePanelController>();
    }

    public void Start()
    {

    }

    public void TurnOffClock()
    {
        isTimerStarted = false;
        clockText.gameObject.SetActive(false);
    }

    public void TurnOnClock()
    {
        clockText.gameObject.SetActive(true);
        isTimerStarted = true;
    }

    /// <summary>
    /// Hides the clock and stops counting, then switches to the mission panel and shows the robot
    /// message.
    /// </summary>
    public void TimerExpired()
    {
        clockText.gameObject.SetActive(false);
        isTimerStarted = false;
        dashboardController.ShowMissionPanel();
        dashboardController.DisableAgentPanel();
        robotMessagePanelController.Show();
        robotMessagePanelController.SetMessage(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("YouOnlySpend3Mins"));
    }

    private void OnDisable()
    {
    }


    public void Update()
    {
        // The countdown stops at zero or below. TimerExpired normally stops it earlier, once the
        // rounded time reaches 00:00.
        if ( !isTimerStarted )
        {
            return;
        }
        if ( totalSpendRemainingInStore > 0 )
        {
            totalSpendRemainingInStore -= Time.deltaTime;
            startTime += Time.deltaTime;
            UpdateLevelTimer( totalSpendRemainingInStore );
        }
    }


    public bool IsTimeUp()
    {
        // When no spent time is recorded, nothing is reset and the store is treated as open.
        if ( Singleton<Data>.Instance.currentStatistics.time_spent_on_agent_store_today != null )
        {
            startTime = 0;
            totalSpendRemainingInStore = 180;
            // Example: "120" seconds spent leaves 180 - 120 = 60 seconds, which shows as 01:00 on
            // the first counting frame.
            totalSpendRemainingInStore -= int.Parse( Singleton<Data>.Instance.currentStatistics.time_spent_on_agent_store_today );
            isTimeCompleted = false;
            isTimerStarted = false;
            clockText.text = string.Empty;
            // Outside school hours the budget never locks the store, although the countdown values
            // above were still reset.
            if ( !Singleton<Data>.Instance.currentStatistics.in_school_hours)
            {
                return false;
            }
            // Locks once 180 seconds are used.
            if ( Singleton<Data>.Instance.currentStatistics.in_school_hours && int.Parse( Singleton<Data>.Instance.currentStatistics.time_spent_on_agent_store_today ) >= 180 )
            {
                return true;
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    public void UpdateLevelTimer( float totalSeconds )
    {
        int minutes = Mathf.FloorToInt( totalSeconds / 60 );
        // Rounding can give 60 seconds. For example, 119.6 gives 1 minute and 60 seconds, which
        // the next step turns into 02:00.
        int seconds = Mathf.RoundToInt( totalSeconds % 60 );
        string fractions = seconds.ToString();
        if ( seconds == 60 )
        {
            seconds = 0;
            minutes++;
        }

        // Reports once on each multiple of 10 seconds, 0:00 included, but not the mark the clock
        // opens on; the flag stops the many frames within that same second from reporting again.
        if ( startTime > 1 )
        {
            if ( seconds % 10 == 0 )
            {
                if ( !hasCreatedAgentPanelSessionThisSecond )
                {
                    hasCreatedAgentPanelSessionThisSecond = true;
                    UpdateStudentSessionOnAgentPanel();
                }
            }
            else
            {
                hasCreatedAgentPanelSessionThisSecond = false;
            }
        }

        if ( seconds < 30 && minutes == 0 )
        {
            clockText.color = Color.red;
        }


        // Because seconds are rounded, expiry fires as soon as less than half a second remains.
        if ( seconds == 0 && minutes == 0 )
        {
            TimerExpired();
            return;
        }

        clockText.text = minutes.ToString( "00" ) + ":" + seconds.ToString( "00" );

    }


    private void UpdateStudentSessionOnAgentPanel()
    {
        if ( Singleton<Data>.Instance.currentStatistics.time_spent_on_agent_store_today != null )
        {
            // Adds 10 to the local counter, so "130" becomes "140", and a later IsTimeUp sees that
            // time without waiting for the server. The same 10 seconds are then sent to the
            // server.
            Singleton<Data>.Instance.currentStatistics.time_spent_on_agent_store_today = ( int.Parse( Singleton<Data>.Instance.currentStatistics.time_spent_on_agent_store_today ) + 10 ).ToString();
            Singleton<RequestHandler>.Instance.StudentAgentPanelSessions( "10", SessionUpdatedSuccessfully );
        }
    }

    private void RequestError( string message, int statusCode )
    {
        Singleton<JavaScriptCommunicator>.Instance.CacheStep("UpdateStudentSessionOnAgentPanel"  + "  -:-" + message + "  Code : " + statusCode);
    }
    

    private void RequestSuccess( string message )
    {
        Singleton<JavaScriptCommunicator>.Instance.CacheStep(message);
    }
    /// <summary>
    /// Success and failure are both only logged. The local counter was already increased either
    /// way.
    /// </summary>
    public void SessionUpdatedSuccessfully( bool isSuccess, string errorMessage, int statusCode )
    {
        if ( isSuccess )
        {
            RequestSuccess("Session update Successfull");
        }
        else
        {
            RequestError( errorMessage, statusCode );
        }
    }
}
