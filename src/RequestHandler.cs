/*
 * Sends the game's HTTP calls to its backend with BestHTTP and reports each outcome either to the
 * one IRequestDelegate in del or to a callback the caller passed in. Start picks the server base
 * that every endpoint path is appended to, and authenticated calls all send the same five
 * credential headers from private fields. Several callbacks start the next request, so sign-in
 * runs through the store catalog loads and the statistics load runs through school,
 * test-and-mastery and four heatmap parts before success is reported. Senders raise
 * hasRequestInProgress and callbacks lower it, while parsed results land on the Data singletons
 * and on ScriptableObject assets.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using easy;
using TMPro;
using System.Text;
using BestHTTP;
using System.Linq;

/// <summary>
/// Holds connection state for the whole session. Request methods return right after Send, and every
/// result arrives later in the matching callback, so callers learn the outcome only through del or
/// through the action they passed in.
/// </summary>
public class RequestHandler : Singleton<RequestHandler>
{
    /// <summary>
    /// Receiver for RequestSuccess and RequestError. Most callbacks and the sign-in checks call it
    /// without a null test, so it must be set before a request is made. It holds one listener at a
    /// time, so whoever set it last gets every result, including the results of requests started
    /// before the change.
    /// </summary>
    [HideInInspector]
    public IRequestDelegate del = null;

    /// <summary>
    /// Records which server Start picked, set together with urlPrefix; ResetComponent puts it back
    /// to None.
    /// </summary>
    [HideInInspector]
    public GameEnvironment gameEnvironment = GameEnvironment.None;

    /// <summary>
    /// Scheme and host with no trailing slash; each endpoint path begins with a slash and is
    /// appended directly. It stays empty until Start runs, and new Uri throws on a string that is
    /// not an absolute URI, so no request can be built before then.
    /// </summary>
    [HideInInspector]
    public string urlPrefix = "";

    /// <summary>
    /// Inspector choice read once in Start: Default derives the server from the running context,
    /// and each other value forces one server and writes a warning into the loading text.
    /// </summary>
    public DefaultConnection defaultConnection = DefaultConnection.Default;

    /// <summary>
    /// Busy flag exposed through RequestInProgress. Senders set it before Send and callbacks clear
    /// it; it is a plain flag, not a counter, so with two requests in flight the first one to
    /// finish clears it.
    /// </summary>
    private bool hasRequestInProgress = false;

    private int localRequestId = 0;

    /// <summary>
    /// Extra attempts of the older single stats request after a load error. Capped at two, so at
    /// most three attempts run before the error reaches del.
    /// </summary>
    private int retry_count = 0;

    /// <summary>
    /// When false, SubmitSprint sends nothing and reports a save as successful after one second.
    /// </summary>
    [HideInInspector]
    public bool saveData = true;

    /// <summary>
    /// When above zero, each received sprint is cut down to this many randomly chosen problems; -1
    /// and 0 leave the sprint whole.
    /// </summary>
    [HideInInspector]
    public int reduceProblems = -1;

    /// <summary>
    /// Overlay label written by ShowPing; it must be assigned before any ping loop starts.
    /// </summary>
    public TextMeshProUGUI pingText;

    private Dictionary<string, string> previousResponseHeader = new Dictionary<string, string>();

    /// <summary>
    /// These five strings go out as headers on every authenticated request, username and password
    /// exactly as passed to SignIn. ResetComponent clears all five, and so does the sign-out
    /// callback, whatever its outcome.
    /// </summary>
    private string accessToken = String.Empty;
    private string uid = String.Empty;
    private string client = String.Empty;
    private string username = String.Empty;
    private string password = String.Empty;

    /// <summary>
    /// Which heatmap part is loading: +, -, * or /. GetHeatmapStats stores it and its callback
    /// reads it to tell which part arrived and which to request next, so only one heatmap load may
    /// run at a time.
    /// </summary>
    private string current_stats_request_procedure = "+";

    /// <summary>
    /// Single slot for SubmitStudent's completion callback; a second SubmitStudent before the first
    /// reply replaces it, and both replies then reach the newer action.
    /// </summary>
    private System.Action<bool,string,int> SubmitStudentAction;

    /// <summary>
    /// Completion and failure callbacks for text-to-speech, overwritten by each
    /// LoadAudioFromAWSPolly call, so only the latest pair receives any reply.
    /// </summary>
    public Action<string,string> onPollyRequestCompleted;
    public Action<string> onPollyRequestFailed;

    /// <summary>
    /// Raw body of the last successful sign-in. It is kept until the purchases callback turns it
    /// into the current Student at the end of the store loads, and ResetComponent does not clear
    /// it.
    /// </summary>
    private string LoginsuccessData = String.Empty; 

    /// <summary>
    /// Each of these callback slots is filled by its own request method and invoked by that
    /// request's callback; a later call of the same method replaces the stored action.
    /// </summary>
    private Action<string, bool, string, int> userEquipUnlockablesAction;

    private Action<bool, string, int> purchaseUnlockableAction;

    private Action<bool, string, int> studentSessionUpdate;

    /// <summary>
    /// Choices for Start: Default detects the server from the environment, and Staging, Production
    /// and Local each force one.
    /// </summary>
    [HideInInspector]
    public enum DefaultConnection
    {
        Default,
        Staging,
        Production,
        Local
    };

    /// <summary>
    /// Id given to the last EquipUnlockables call, handed back in its callback so the caller knows
    /// which item the result belongs to.
    /// </summary>
    private string unlockablesId = String.Empty;

    /// <summary>
    /// Returns session state to its start values. urlPrefix is kept, so later requests still go to
    /// the same server, and the stored per-call actions and LoginsuccessData stay as they were.
    /// </summary>
    public void ResetComponent()
    {
        del = null;

        saveData = true;

        reduceProblems = -1;

        gameEnvironment = GameEnvironment.None;

        previousResponseHeader = new Dictionary<string, string>();
        accessToken = String.Empty;
        uid = String.Empty;
        client = String.Empty;
        username = String.Empty;
        password = String.Empty;
        hasRequestInProgress = false;
        localRequestId = 0;
        retry_count = 0;
        current_stats_request_procedure = "+";

    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnApplicationQuit()
    {
        base.OnApplicationQuit();
    }

    /// <summary>
    /// Runs once before the first frame. Default hands off to SetDefaultURL; each forced choice
    /// sets environment and prefix directly and writes a warning into the loading text.
    /// </summary>
    private void Start()
    {
        switch (defaultConnection)
        {
            case DefaultConnection.Default:
                {
                    SetDefaultURL();
                    break;
                }
            case DefaultConnection.Staging:
                {
                    gameEnvironment = GameEnvironment.BrowserStaging;
                    urlPrefix = "https://app.stg.sprintgame.example";
                    PersistentUIController.Instance.SetLoadingText("WARNING: FORCE CONNECTING TO STAGING");
                    // Staging alone starts the ping overlay at once; in the other cases it starts
                    // only from the P key in Update.
                    StartCoroutine(ShowPing());
                    break;
                }
            case DefaultConnection.Local:
                {
                    gameEnvironment = GameEnvironment.BrowserLocalhost;
                    urlPrefix = "http://localhost:3000";
                    PersistentUIController.Instance.SetLoadingText("WARNING: FORCE CONNECTING TO LOCAL");
                    break;
                }
            case DefaultConnection.Production:
                {
                    gameEnvironment = GameEnvironment.Browser;
                    urlPrefix = "https://web.sprintgame.example";
                    PersistentUIController.Instance.SetLoadingText("WARNING: FORCE CONNECTING TO PRODUCTION");
                    break;
                }
            default:
                return;
        }
    }

    /// <summary>
    /// Each press of P while Photon is connected starts another ShowPing loop. The loops never end
    /// and all write the same label once a second.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.P) && PhotonNetwork.connected)
        {
            StartCoroutine(ShowPing());
        }
    }

    /// <summary>
    /// Endless coroutine that refreshes pingText once per second of real time, so it keeps running
    /// while the time scale is zero. The text is built in steps: the ping part, then an M for the
    /// master client, then the player id, e.g. a GetPing of 120 for the master client gives Ping:
    /// 60ms M (player:1).
    /// </summary>
    IEnumerator ShowPing()
    {
        while (true)
        {
            if (PhotonNetwork.connected && PhotonNetwork.player != null)
            {
                // Shows half of what GetPing returns, so 120 becomes 60.
                int ping = PhotonNetwork.GetPing() / 2 ;
                // Zero or below leaves the ping part blank, but the master mark and player id are
                // still appended after it.
                if (ping > 0)
                {
                    pingText.text = "Ping: " + ping + "ms";
                }
                else
                {
                    pingText.text = String.Empty;
                }

				if (PhotonNetwork.isMasterClient)
				{
					pingText.text += " M";
				}

                pingText.text += " (player:"+PhotonNetwork.player.ID.ToString() +")";
            }
            else
            {
                // Cleared when Photon is disconnected or has no local player, so no stale values
                // stay on screen.
                pingText.text = String.Empty;
            }
            yield return new WaitForSecondsRealtime(1.0f);
        }
    }

    

    /// <summary>
    /// Chooses the server from where the build runs. Order matters: the editor wins over
    /// everything, then a page URL containing localhost or file, then the dev, staging and live
    /// host markers, and only then the mobile flag. A page whose URL matches none of these, or a
    /// native build that is not mobile, still gets the live server with environment None.
    /// </summary>
    private void SetDefaultURL()
    {
        bool isMobilePlatform = Application.isMobilePlatform;
        bool isEditor = Application.isEditor;
        string absoluteURL = Application.absoluteURL;
        // Plain substring tests, so a URL that contains file anywhere in it also counts as local.
        bool isLocalhost = absoluteURL.Contains("localhost") || absoluteURL.Contains("file");

        if (isEditor)
        {
            urlPrefix = "http://localhost:3000";
            gameEnvironment = GameEnvironment.Unity;
        }
        else if (isLocalhost)
        {
            urlPrefix = "http://localhost:3000";
            gameEnvironment = GameEnvironment.BrowserLocalhost;
        }
        else if (absoluteURL.Contains("web.dev"))
        {
            gameEnvironment = GameEnvironment.BrowserDev;
            urlPrefix = "http://web.dev.sprintgame.example";
        }
        else if (absoluteURL.Contains("web.stg"))
        {
            gameEnvironment = GameEnvironment.BrowserStaging;
            urlPrefix = "https://app.stg.sprintgame.example";
        }
        else if (absoluteURL.Contains("web.sprintgame"))
        {
            gameEnvironment = GameEnvironment.Browser;
            urlPrefix = "https://web.sprintgame.example";
        }
        else if (isMobilePlatform)
        {
            // Every mobile platform whose URL matched no marker is recorded as IOS.
            gameEnvironment = GameEnvironment.IOS;
            urlPrefix = "https://web.sprintgame.example";
        }
        else
        {
            gameEnvironment = GameEnvironment.None;
            urlPrefix = "https://web.sprintgame.example";
        }
    }

    public bool RequestInProgress()
    {
        return hasRequestInProgress;
    }

    /// <summary>
    /// The returned text depends only on urlPrefix: Server @ followed by the prefix.
    /// </summary>
    public string GetServerSummary()
    {
        bool isMobilePlatform = Application.isMobilePlatform;
        bool isEditor = Application.isEditor;
        string absoluteURL = Application.absoluteURL;
        bool isLocalhost = absoluteURL.Contains("localhost") || absoluteURL.Contains("file");

        return "Server @ " + urlPrefix;
    }

    #region Base Requests

    /// <summary>
    /// First step of login. A null or empty username or password is rejected through del with -1
    /// before anything is sent. The credentials are stored before sending, so later requests repeat
    /// them as headers even if this sign-in then fails. The reply is not parsed here; a success is
    /// kept for later while the store loads run.
    /// </summary>
    public void SignIn(string username, string password)
    {
        string url = urlPrefix + "/api/v5/sign_in.json";

        if (username == null || username.Length == 0)
        {
            del.RequestError("Please fill out the username field!", -1);
            return;
        }

        if (password == null || password.Length == 0)
        {
            del.RequestError("Please fill out the password field!", -1);
            return;
        }

        this.username = username;
        this.password = password;

		// Form fields go in the POST body; email carries the username, and the device fields
		// describe the hardware the game runs on.
		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, OnSignInRequestFinished);

        request.AddField("email", username);
        request.AddField("password", password);
        request.AddField("last_device_type", SystemInfo.deviceType.ToString());
        request.AddField("last_device_model", SystemInfo.deviceModel);
        request.AddField("last_device_os", SystemInfo.operatingSystem);
        request.AddField("last_device_system_memory", SystemInfo.systemMemorySize.ToString() + "MB");
        request.AddField("build_version", "8.2");

        // ConnectTimeout bounds only the setup of the connection, five seconds here.
        request.ConnectTimeout = System.TimeSpan.FromSeconds(5);
        request.Send();
    }
    
    /// <summary>
    /// Status codes 460, 461 and 462 get fixed messages for the player in both the exception branch
    /// and the plain failure branch; any other code passes the library text through. On success
    /// nothing is reported yet: the body goes into LoginsuccessData and LoadUnlockableCategories
    /// starts the store chain, whose last step builds the Student and calls del.RequestSuccess.
    /// </summary>
    public void OnSignInRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            if (response.StatusCode == 460)
                del.RequestError("Login is disabled for this student.  Could be loging in with a previous year account.  If this is in error, contact ValreVia Math", response.StatusCode);
            else if (response.StatusCode == 461)
                del.RequestError("You must be registered in a class. Student login disabled!", response.StatusCode);
            else if (response.StatusCode == 462)
                del.RequestError("School's subscription has expired. Student login disabled!", response.StatusCode);
            else
                del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            // -2 marks a failure that produced no response at all, such as a refused connection or
            // a timeout.
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
           LoginsuccessData = response.DataAsText;
            LoadUnlockableCategories();
        }
        else
        {
            if (response.StatusCode == 460)
                del.RequestError("Login is disabled for this student.  Could be loging in with a previous year account.  If this is in error, contact ValreVia Math", response.StatusCode);
            else if (response.StatusCode == 461)
                del.RequestError("You must be registered in a class. Student login disabled!", response.StatusCode);
            else if (response.StatusCode == 462)
                del.RequestError("School's subscription has expired. Student login disabled!", response.StatusCode);
            else
                del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    /// <summary>
    /// Version check without credential headers, so it works before sign-in.
    /// </summary>
    public void Ping()
    {
        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/users/ping_with_version.json";

		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnPingRequestFinished);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(5);
        request.Send();
    }

    /// <summary>
    /// The same four-way split appears in most callbacks here: an exception with a response reports
    /// the exception text with the real status, an exception alone reports -2, a success is parsed,
    /// and any other response reports its message and status. -1 is kept for checks made before
    /// sending.
    /// </summary>
    private void OnPingRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            // easy.JSON decodes a JSON object to a Hashtable, and any other body makes the cast
            // throw. A missing key reads as null, the string casts accept null, and a null joins
            // below as an empty segment.
            Hashtable all_data = (Hashtable)easy.JSON.JsonDecode(response.DataAsText);

            string acceptable_build_version = (string)all_data["acceptableBuildVersion"];
            string latest_build_version = (string)all_data["latestBuildVersion"];
            string latest_ios_version = (string)all_data["latestIOSBuildVersion"];
            string latest_android_version = (string)all_data["latestAndroidBuildVersion"];
            string latest_windows_version = (string)all_data["latestWindowsBuildVersion"];
            string latest_osx_version = (string)all_data["latestOSXBuildVersion"];
            string latest_webGL_version = (string)all_data["latestWebGLBuildVersion"];
            string alertTitle = (string)all_data["alertTitle"];
            string alertDescription = (string)all_data["alertDescription"];

            // Nine values joined with slashes in a fixed order, so the receiver splits on / and
            // reads by position; a slash inside the alert text would shift every later field.
            del.RequestSuccess(acceptable_build_version + "/" + latest_build_version + "/" + latest_ios_version+"/"+ latest_android_version + "/" + latest_windows_version + "/" + latest_osx_version + "/" + latest_webGL_version+"/"+ alertTitle + "/" + alertDescription);

        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    /// <summary>
    /// Sends the school code both as a form field and as a header; on success del receives only the
    /// school name from the reply.
    /// </summary>
    public void ValidateSchoolCode(string text)
    {
        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/users/validate_school_code.json";

		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnValidateSchoolCodeRequestFinished);
        request.AddField("school_code", text);

        request.AddHeader("school_code", text);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(5);
        request.Send();
    }

    private void OnValidateSchoolCodeRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            Hashtable all_data = (Hashtable)easy.JSON.JsonDecode(response.DataAsText);
            // ToString on a missing schoolName throws, since the Hashtable indexer yields null for
            // an absent key.
            del.RequestSuccess((all_data["schoolName"].ToString()));
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    /// <summary>
    /// Looks up a student login by school id and login name, each sent as a field and as a header.
    /// </summary>
    public void RequestPassword(string school_uid, string easylogin)
    {
        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/users/request_password.json";

		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnRequestPasswordFinished);
        request.AddField("school_uid", school_uid);
        request.AddField("easylogin", easylogin);

        request.AddHeader("school_uid", school_uid);
        request.AddHeader("easylogin", easylogin);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(5);
        request.Send();
    }

    private void OnRequestPasswordFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            Hashtable all_data = (Hashtable)easy.JSON.JsonDecode(response.DataAsText);
            // del gets one string, login then a bar then password, e.g. abc|1234, so the receiver
            // splits on the first bar.
            del.RequestSuccess((all_data["student_login"].ToString()) + "|" + (all_data["password"].ToString()));
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    // This is being depreciated in favour of GetSchoolStats for clients > v4.2, but is left here for 
    // backwards compatibility
    public void GetStats()
    {
        // Reads the version by dropping v and turning p into a decimal point: v4p2 becomes 4.2 and
        // goes to GetSchoolStats, while v3p9 becomes 3.9 and takes the single older request below.
        if (float.Parse(GameConstants.game_version.Replace("v", String.Empty).Replace("p", ".")) >= 4.2f)
        {
            GetSchoolStats();
        } else
        {
            // Older path: one request returns the whole statistics object, with a ten-second
            // connect limit.
            hasRequestInProgress = true;

            string url = urlPrefix + "/api/v5/users/stats.json";



            HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnStatsRequestFinished);

            request.AddHeader("access-token", accessToken);
            request.AddHeader("client", client);
            request.AddHeader("uid", uid);
            request.AddHeader("email", username);
            request.AddHeader("password", password);

            request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
            request.Send();
        }   
    }

    /// <summary>
    /// Clears the busy flag first because the retry branch calls GetStats, which raises it again;
    /// clearing it afterwards would leave it false during the retry. A load error retries while
    /// retry_count is below two, so the third failure is reported and the count goes back to zero.
    /// An invalid object without a load message is reported at once, with no retry.
    /// </summary>
    private void OnStatsRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        hasRequestInProgress = false;

        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            // The parsed object replaces Data.Instance.currentStatistics even when it then proves
            // invalid.
            Data.Instance.currentStatistics = Statistics.CreateFromJSON(response.DataAsText);

            if (Data.Instance.currentStatistics.IsValid())
            {
                del.RequestSuccess(String.Empty);
            }
            else if (Data.Instance.currentStatistics.load_error_message != null
                && Data.Instance.currentStatistics.load_error_message.Length > 0)
            {
                // e.g. first failure: count 0 becomes 1 and retries; second: 1 becomes 2 and
                // retries; third: 2 is not below two, so del gets the error.
                if (retry_count < 2)
                {
                    retry_count++;
                    GetStats();
                }
                else
                {
                    del.RequestError("Incoming user data is corrupt. \n Check your firewall!\n" + Data.Instance.currentStatistics.load_error_message, response.StatusCode);
                    retry_count = 0;
                }
                 
            }
            else
            {
                del.RequestError("Incoming user data is corrupt. \n Check your firewall!\n", response.StatusCode);
            }
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
    }

    // This is the way the stats pages get their data from v4.2 on. When all clients are updated, the above method can be removed.
    public void GetSchoolStats()
    {
        // Step one of the newer statistics load, at 0 percent; its reply shows 15 and the
        // test-and-mastery request 30, before the heatmap parts take it to 90.
        PersistentUIController.Instance.SetLoadingText(LocalizationManager.Instance.GetCurrentTranslation("LoadingStats") + " 0%...");

        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/users/school_stats.json";

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnSchoolStatsRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }

    /// <summary>
    /// Creates a fresh Statistics object that the later steps add fields to, so this step must
    /// succeed before the others run. On success it caches the school and course ids through
    /// JavaScriptCommunicator and starts the test-and-mastery request; del hears nothing until the
    /// whole chain ends or fails.
    /// </summary>
    private void OnSchoolStatsRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        PersistentUIController.Instance.SetLoadingText(LocalizationManager.Instance.GetCurrentTranslation("LoadingStats") + " 15%...");

        // Cleared before the next request starts and raises it again, so the flag stays up across
        // the chain.
        hasRequestInProgress = false;

        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            Data.Instance.currentStatistics = Statistics.CreateFromJSON(response.DataAsText);

            // Only the load error message is checked at this step; validity is checked once, after
            // the last heatmap part has been merged.
            if (Data.Instance.currentStatistics.load_error_message != null
                && Data.Instance.currentStatistics.load_error_message.Length > 0)

            {
                del.RequestError("Incoming user data is corrupt. \n Check your firewall!\n" + Data.Instance.currentStatistics.load_error_message, response.StatusCode);
            }
            else
            {
                JavaScriptCommunicator.Instance.CacheData("school_id", Data.Instance.currentStatistics.school_id.ToString());
                JavaScriptCommunicator.Instance.CacheData("course_id", Data.Instance.currentStatistics.course_id.ToString());
                GetTestAndMasteryStats();
            }
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }       
    }

    public void GetTestAndMasteryStats()
    {
        PersistentUIController.Instance.SetLoadingText(LocalizationManager.Instance.GetCurrentTranslation("LoadingStats") + " 30%...");

        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/users/test_and_mastery_stats.json";

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnTestAndMasteryStatsRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }

    /// <summary>
    /// Merges its fields into the statistics object made by the school step, then starts the
    /// heatmap parts at +. A load error stops the chain here.
    /// </summary>
    private void OnTestAndMasteryStatsRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        hasRequestInProgress = false;

        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            // The empty second argument means no heatmap part is being added.
            Data.Instance.currentStatistics.AddFieldsFromJSON(response.DataAsText, String.Empty);

            if (Data.Instance.currentStatistics.load_error_message != null
                && Data.Instance.currentStatistics.load_error_message.Length > 0)

            {
                del.RequestError("Incoming user data is corrupt. \n Check your firewall!\n" + Data.Instance.currentStatistics.load_error_message, response.StatusCode);
            }
            else
            {
                GetHeatmapStats("+");
            }
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
    }

    /// <summary>
    /// Loads one heatmap part, named by procedure and sent in the procedure header. The value is
    /// stored before sending because the callback reads it to learn which part arrived and which to
    /// request next.
    /// </summary>
    public void GetHeatmapStats(string procedure)
    {
        current_stats_request_procedure = procedure;

        hasRequestInProgress = true;

        // The loading text follows the part: + shows 45, - shows 60, * shows 75, and any other
        // value shows 90 and is treated by the callback as the last part.
        if (current_stats_request_procedure == "+")
        {
            PersistentUIController.Instance.SetLoadingText(LocalizationManager.Instance.GetCurrentTranslation("LoadingStats") + " 45%...");
        }
        else if (current_stats_request_procedure == "-")
        {
            PersistentUIController.Instance.SetLoadingText(LocalizationManager.Instance.GetCurrentTranslation("LoadingStats") + " 60%...");
        }
        else if (current_stats_request_procedure == "*")
        {
            PersistentUIController.Instance.SetLoadingText(LocalizationManager.Instance.GetCurrentTranslation("LoadingStats") + " 75%...");
        }
        else
        {
            PersistentUIController.Instance.SetLoadingText(LocalizationManager.Instance.GetCurrentTranslation("LoadingStats") + " 90%...");
        }
    
        string url = urlPrefix + "/api/v5/users/heatmap_stats.json";

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnHeatmapStatsRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);
        // Only this stats request carries the procedure header; the part it names selects what the
        // server returns.
        request.AddHeader("procedure", procedure);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }

    /// <summary>
    /// Walks the parts in a fixed order, + then - then * then /, each success requesting the next.
    /// After the last part the whole object is validated, PostLoadProcess runs, and only then does
    /// del get RequestSuccess. A load error at any part stops the chain; an invalid final object is
    /// reported with status 0.
    /// </summary>
    private void OnHeatmapStatsRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        hasRequestInProgress = false;

        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            // The Heatmap stats load in four parts, under current_stats_request_procedure

            Data.Instance.currentStatistics.AddFieldsFromJSON(response.DataAsText, current_stats_request_procedure);

            if (Data.Instance.currentStatistics.load_error_message != null
                && Data.Instance.currentStatistics.load_error_message.Length > 0)

            {
                del.RequestError("Incoming user data is corrupt. \n Check your firewall!\n" + Data.Instance.currentStatistics.load_error_message, response.StatusCode);
            }
            else
            {
                if (current_stats_request_procedure == "+")
                {
                    GetHeatmapStats("-");
                }
                else if (current_stats_request_procedure == "-")
                {
                    GetHeatmapStats("*");
                }
                else if (current_stats_request_procedure == "*")
                {
                    GetHeatmapStats("/");
                }
                else
                {
                    // Validity is checked only here, once every part is merged.
                    if (Data.Instance.currentStatistics.IsValid())
                    {
                        Data.Instance.currentStatistics.PostLoadProcess();
                        del.RequestSuccess(String.Empty);
                    }
                    else
                    {
                        del.RequestError("Statistics Data Corrupt - Contact Support", 0);
                    }
                }
            }
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
    }

    // This method isn't requested anymore, because GetSchoolStats provide all the leaderboard data
    public void GetLeaderboard()
    {
        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/users/leaderboard.json";


        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnLeaderboardRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }

    private void OnLeaderboardRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            // Besides storing the leaderboard, hands its equipped-unlockable list to a
            // ScriptableObject loaded from Resources before validity is checked, so that data is
            // set even when del then receives an error.
            Data.Instance.currentLeaderboard = Leaderboard.CreateFromJSON(response.DataAsText);
            LeaderboardPlayersEquipUnlockables leaderonload = Resources.Load<LeaderboardPlayersEquipUnlockables>("ScriptableObjects/AllPlayersEquipUnlockablesforLearderboard");
            leaderonload.PopulateData(Data.Instance.currentLeaderboard.user_equipped_unlockables);
            if (Data.Instance.currentLeaderboard.IsValid())
            {
                del.RequestSuccess(String.Empty);
            }
            else if (Data.Instance.currentLeaderboard.load_error_message != null
                && Data.Instance.currentLeaderboard.load_error_message.Length > 0)
            {
                del.RequestError(Data.Instance.currentLeaderboard.load_error_message, response.StatusCode);
            }
            else
            {
                del.RequestError("Incoming user data is corrupt. \n Check your firewall!", response.StatusCode);
            }
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);


        }
        hasRequestInProgress = false;
    }

    #endregion

    // Requests the next sprint for the user
    public void GetNextSprint()
    {
        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/sprints/next.json";

        // All five sprint requests share OnSprintRequestFinished and differ only in endpoint path.
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnSprintRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    }

    // For requesting a full set of problems in one game (as opposed to 2-3 from the level)
    public void GetAdditionSprint()
    {
        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/sprints/addition.json";

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnSprintRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    }

    public void GetSubtractionSprint()
    {
        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/sprints/subtraction.json";

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnSprintRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    }

    public void GetDivisionSprint()
    {
        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/sprints/division.json";

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnSprintRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    }

    public void GetMultiplicationSprint()
    {
        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/sprints/multiplication.json";

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnSprintRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    }

    // Actions on this request finishing
    // Sets the currentSprint property of the Data singleton with a fully loaded Sprint object
    private void OnSprintRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            Data.Instance.currentSprint = Sprint.CreateFromJSON(response.DataAsText);

            // Trims the sprint when reduceProblems is positive: the problems are shuffled by
            // sorting on random keys, then the array is cut to its first reduceProblems entries,
            // e.g. twenty problems with reduceProblems 5 leave five chosen at random.
            if (reduceProblems > 0)
            {
                System.Random rnd = new System.Random();
                
                Data.Instance.currentSprint.problems = Data.Instance.currentSprint.problems.OrderBy(x => rnd.Next()).ToArray();

                // A size above the current count makes Array.Resize pad the array with default
                // entries.
                Array.Resize(ref Data.Instance.currentSprint.problems, reduceProblems);
            }

            // Stamps the student id and the current statistics onto the sprint before IsValid
            // runs, so sign-in and the stats load must have filled Data first.
            Data.Instance.currentSprint.student_id = Data.Instance.currentStudent.id;

            Data.Instance.currentSprint.SetCurrentStats(Data.Instance.currentStatistics);

            if (Data.Instance.currentSprint.IsValid())
            {
                del.RequestSuccess(String.Empty);
            }
            else
            {
                // The raw body is written to the log before the error is reported.
                Debug.Log(response.DataAsText);
                del.RequestError("Incoming sprint data is corrupt. \n Check your firewall!", response.StatusCode);
            }
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    #region More Methods

    // Ends the login session and clears any saved login data
    public void SignOut()
    {
        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/sign_out.json";

        // DELETE with the credential headers. OnDeleteRequestFinished clears those credentials
        // before looking at the outcome, so even a failed sign-out leaves the client signed out
        // locally.
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Delete, OnDeleteRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(5);
        request.Send();
    }

    private void OnDeleteRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        accessToken = String.Empty;
        client = String.Empty;
        uid = String.Empty;
        username = String.Empty;
        password = String.Empty;

        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            del.RequestSuccess(String.Empty);
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    /// <summary>
    /// Posts a GameError as JSON with the credential headers.
    /// </summary>
    public void SubmitError(GameError error)
    {
        hasRequestInProgress = true;

        string url = urlPrefix + "/api/v5/game_errors.json";

        String raw_data = error.ToJSON();
        // The ToJSON text is decoded and encoded again, so the body is the encoder's own
        // rendering, and a ToJSON result that is not a JSON object makes the cast throw before
        // sending.
        Hashtable testData = (Hashtable)easy.JSON.JsonDecode(raw_data);
        raw_data = easy.JSON.JsonEncode(testData);

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, OnErrorRequestFinished);
        request.RawData = Encoding.ASCII.GetBytes(raw_data);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        // Content-Length counts characters while the body is ASCII bytes; ASCII gives one byte per
        // character and turns characters outside ASCII into question marks, so the two always
        // agree.
        request.AddHeader("Content-Length", raw_data.Length.ToString());
        request.AddHeader("Content-Type", "application/json");

        request.ConnectTimeout = System.TimeSpan.FromSeconds(5);
        request.Send();
    }

    private void OnErrorRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            del.RequestSuccess(String.Empty);
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    /// <summary>
    /// PUTs the current student's JSON to the URL for its id. The stored action gets a success
    /// flag, message and status from the callback; failures go to del as well, a success only to
    /// the action.
    /// </summary>
    public void SubmitStudent(Action<bool, string, int> SubmitStudentAction)
    {
        this.SubmitStudentAction = SubmitStudentAction;
        hasRequestInProgress = true;

        // Checked after the action is stored and the flag raised; in this case only del hears of
        // it and the action is never called.
        if (Data.Instance.currentStudent == null)
        {
            JavaScriptCommunicator.Instance.CacheStep("NOT SUBMITTING DATA, NO DATA AVAILABLE");
            del.RequestError("NOT SUBMITTING DATA, NO DATA AVAILABLE", -1);
            return;
        }

        string url = urlPrefix + "/api/v5/users/" + Data.Instance.currentStudent.id + ".json";

        String raw_data = Data.Instance.currentStudent.ToJSON();

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, OnSubmitStudentRequestFinished);
        request.RawData = Encoding.ASCII.GetBytes(raw_data);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.AddHeader("Content-Length", raw_data.Length.ToString());
        request.AddHeader("Content-Type", "application/json");

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    } 

    private void OnSubmitStudentRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
            SubmitStudentAction.Invoke(false, request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
            SubmitStudentAction.Invoke(false, request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            // The status passed on success is 0, not the HTTP status.
            SubmitStudentAction.Invoke(response.IsSuccess, ("Success fulled completed "), 0);
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
            SubmitStudentAction.Invoke(false, response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }


    /// <summary>
    /// Sends the finished sprint with a ten-second connect limit.
    /// </summary>
    public void SubmitSprint()
    {
        // Test round: nothing is sent. An error banner shows, and after one second
        // FakeTimeThenReturn hides it and reports success to del.
        if (!saveData)
        {
            PersistentUIController.Instance.ShowError("Test round: data will not be saved!");
            StartCoroutine(FakeTimeThenReturn(1.0f, false));
            return;
        }

        if (Data.Instance.currentSprint == null)
        {
            JavaScriptCommunicator.Instance.CacheStep("NOT SUBMITTING DATA, NO DATA AVAILABLE");
            del.RequestError("NOT SUBMITTING DATA, NO DATA AVAILABLE", -1);
            return;
        }

        string url = urlPrefix + "/api/v5/sprints/" + Data.Instance.currentSprint.id + ".json";

        // The sprint JSON is trimmed before sending: the problem lists, the id and the timestamps
        // are removed from the nested sprint object, leaving the results. Removing keys from the
        // nested table changes testData as well, since both refer to the same Hashtable.
        String raw_data = Data.Instance.currentSprint.ToJSON();

        Hashtable testData = (Hashtable)easy.JSON.JsonDecode(raw_data);
        Hashtable testData2 = (Hashtable)testData["sprint"];
        testData2.Remove("problems");
        testData2.Remove("mastered_problems");
        testData2.Remove("unmastered_problems");
        testData2.Remove("id");
        testData2.Remove("created_at");
        testData2.Remove("updated_at");

        testData["sprint"] = testData2;

        raw_data = easy.JSON.JsonEncode(testData);

        // A plain text replace over the whole encoded string, so every occurrence of attempts, in
        // keys or in values, gains the suffix; e.g. a key attempts becomes attempts_attributes.
        raw_data = raw_data.Replace("attempts", "attempts_attributes");

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, OnSubmitSprintRequestFinished);
        request.RawData = Encoding.ASCII.GetBytes(raw_data);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.AddHeader("Content-Length", raw_data.Length.ToString());
        request.AddHeader("Content-Type", "application/json");

        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }

    

    /// <summary>
    /// Tests the response before the exception: with no response it reports the exception text, or
    /// a fixed message when there is none, with -2. A response that carries an exception is judged
    /// by IsSuccess alone.
    /// </summary>
    private void OnSubmitSprintRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            del.RequestError(request.Exception != null ? request.Exception.Message : "Response object is null", -2);
        }
        else if (response.IsSuccess)
        {
            del.RequestSuccess(String.Empty);
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    #endregion

    #region Multiplayer stuff

    // MULTIPLAYER

    // gets the current wait time for multiplayer (all multiplayer including CTF)
    public void WaitTimeForMultiplayer(string scope)
    {
        // Builds the URL from the current student's id, so sign-in must have finished. The scope
        // travels as a form field on a PUT, and the reply text goes to del unparsed.
        string url = urlPrefix + "/api/v5/users/" + Data.Instance.currentStudent.id + "/multiplayer_lobby_wait_time";

        hasRequestInProgress = true;

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, OnSubmitWaitTimeForMultiplayerFinished);
        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);
        request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
        request.AddField("scope", scope);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();

    }

    // On Multiplayer wait time request finished.
    private void OnSubmitWaitTimeForMultiplayerFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            del.RequestSuccess(response.DataAsText);
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    //	Multiplayer Rounds API Call - START OF ROUND
    public void SubmitMultiplayerRound()
    {
        string url = urlPrefix + "/api/v5/multiplayer_rounds.json";

        hasRequestInProgress = true;

        // The round JSON is sent unchanged and the reply text goes to del unparsed for the caller
        // to read.
        String raw_data = MultiplayerData.Instance.multiplayerRound.ToJSON();

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, OnSubmitMultiplayerRoundRequestFinished);
        request.RawData = Encoding.ASCII.GetBytes(raw_data);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.AddHeader("Content-Length", raw_data.Length.ToString());
        request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    }

    // On Multiplayer round start request completed.
    private void OnSubmitMultiplayerRoundRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            del.RequestSuccess(response.DataAsText);
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    //	Multiplayer Rounds API Call - END OF ROUND
    public void SubmitMultiplayerRoundUpdate()
    {
        // Uses the id the round already carries from its creation. Student and sprint ids, the
        // round id and the timestamps are removed from the nested table, leaving the result fields
        // in the body.
        string url = urlPrefix + "/api/v5/multiplayer_rounds/" + MultiplayerData.Instance.multiplayerRound.id + ".json";
        hasRequestInProgress = true;

        String raw_data = MultiplayerData.Instance.multiplayerRound.ToJSON();
        Hashtable modifiedRawData = (Hashtable)easy.JSON.JsonDecode(raw_data);
        Hashtable roundData = (Hashtable)modifiedRawData["multiplayer_round"];

        // Remove unnecessary keys
        roundData.Remove("student_1_sprint_id");
        roundData.Remove("student_2_sprint_id");
        roundData.Remove("student_3_sprint_id");
        roundData.Remove("student_4_sprint_id");
        roundData.Remove("student_1_id");
        roundData.Remove("student_2_id");
        roundData.Remove("student_3_id");
        roundData.Remove("student_4_id");
        roundData.Remove("id");
        roundData.Remove("created_at");
        roundData.Remove("updated_at");

        modifiedRawData["multiplayer_round"] = roundData;
        raw_data = easy.JSON.JsonEncode(modifiedRawData);

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, OnSubmitMultiplayerRoundUpdateRequestFinished);
        request.RawData = Encoding.ASCII.GetBytes(raw_data);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.AddHeader("Content-Length", raw_data.Length.ToString());
        request.AddHeader("Content-Type", "application/json");

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    }

    // On Multiplayer round End report request completed.
    private void OnSubmitMultiplayerRoundUpdateRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            del.RequestSuccess(String.Empty);
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    // CTF MULTIPLAYER


    //	Multiplayer Rounds API Call - START OF ROUND
    public void SubmitCtfMultiplayerRound()
    {
        // Creation sends no data: the body is an empty JSON object and the length header is 2.
        string url = urlPrefix + "/api/v5/ctf_multiplayer_rounds.json";
        hasRequestInProgress = true;

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, OnSubmitCtfMultiplayerRoundRequestFinished);
        request.RawData = Encoding.ASCII.GetBytes("{}");

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.AddHeader("Content-Length", "{}".Length.ToString());
        request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    }

    // On Multiplayer round start request completed.
    private void OnSubmitCtfMultiplayerRoundRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            del.RequestSuccess(response.DataAsText);
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    //	Multiplayer Rounds API Call - END OF ROUND    
    public void SubmitCtfMultiplayerRoundUpdateTeam1()
    {
        // The end of a capture-the-flag round is saved in two PUTs, team 1 then team 2; this one
        // sends team 1. Id and timestamps are removed from the team table, which is then placed
        // under multiplayer_round before encoding.
        String url = urlPrefix + "/api/v5/ctf_multiplayer_round_teams/" + CTFMultiplayerData.Instance.ctfMultiplayerRoundTeam1.id + ".json";
        JavaScriptCommunicator.Instance.CacheStep("Submitting end of game round team1: " + url);
        hasRequestInProgress = true;

        String raw_data = CTFMultiplayerData.Instance.ctfMultiplayerRoundTeam1.ToJSON();
        Hashtable modifiedRawData = (Hashtable)easy.JSON.JsonDecode(raw_data);
        print("saving the thing: " + url);
        Hashtable roundData = (Hashtable)modifiedRawData["ctf_multiplayer_round_team"];

        // Remove unnecessary keys
        roundData.Remove("id");
        roundData.Remove("created_at");
        roundData.Remove("updated_at");

        modifiedRawData["multiplayer_round"] = roundData;
        raw_data = easy.JSON.JsonEncode(modifiedRawData);

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, OnSubmitCtfMultiplayerRoundUpdateTeam1RequestFinished);
        request.RawData = Encoding.ASCII.GetBytes(raw_data);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.AddHeader("Content-Length", raw_data.Length.ToString());
        request.AddHeader("Content-Type", "application/json");

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    }

    /// <summary>
    /// Success reports nothing to del; it goes on to team 2, whose callback reports success for the
    /// pair. A failure here stops the pair, so team 2 is not sent.
    /// </summary>
    private void OnSubmitCtfMultiplayerRoundUpdateTeam1RequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            SubmitCtfMultiplayerRoundUpdateTeam2();
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    public void SubmitCtfMultiplayerRoundUpdateTeam2()
    {
        String url = urlPrefix + "/api/v5/ctf_multiplayer_round_teams/" + CTFMultiplayerData.Instance.ctfMultiplayerRoundTeam2.id + ".json";
        JavaScriptCommunicator.Instance.CacheStep("Submitting end of game round team2: " + url);
        hasRequestInProgress = true;

        String raw_data = CTFMultiplayerData.Instance.ctfMultiplayerRoundTeam2.ToJSON();
        Hashtable modifiedRawData = (Hashtable)easy.JSON.JsonDecode(raw_data);
        Hashtable roundData = (Hashtable)modifiedRawData["ctf_multiplayer_round_team"];

        // Remove unnecessary keys
        roundData.Remove("id");
        roundData.Remove("created_at");
        roundData.Remove("updated_at");

        modifiedRawData["multiplayer_round"] = roundData;
        raw_data = easy.JSON.JsonEncode(modifiedRawData);

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, OnSubmitCtfMultiplayerRoundUpdateTeam2RequestFinished);
        request.RawData = Encoding.ASCII.GetBytes(raw_data);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.AddHeader("Content-Length", raw_data.Length.ToString());
        request.AddHeader("Content-Type", "application/json");

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    }

    private void OnSubmitCtfMultiplayerRoundUpdateTeam2RequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            del.RequestSuccess(String.Empty);
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }


    /// <summary>
    /// Sends the student's id, name, status and scope as JSON to the student's status URL; _scope
    /// defaults to empty and is then sent as an empty string.
    /// </summary>
    public void UpdateMultiplayerStatus(String status, String _scope = "")
    {
        hasRequestInProgress = true;

        if (Data.Instance.currentStudent == null)
        {
            JavaScriptCommunicator.Instance.CacheStep("NOT SUBMITTING DATA, NO DATA AVAILABLE");
            del.RequestError("NOT SUBMITTING DATA, NO DATA AVAILABLE", -1);
            return;
        }

        string url = urlPrefix + "/api/v5/users/" + Data.Instance.currentStudent.id + "/multiplayer_status.json";

        // Built by string concatenation, so the values go in without escaping and must not contain
        // quotes or backslashes.
        String raw_data = "{\"id\":\"" + Data.Instance.currentStudent.id + "\",\"uid\":\"" + Data.Instance.currentStudent.name + "\",\"status\":\"" + status + "\",\"scope\":\"" + _scope + "\"}";

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Put, OnUpdateMultiplayerStatusRequestFinished);
        request.RawData = Encoding.ASCII.GetBytes(raw_data);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.AddHeader("Content-Length", raw_data.Length.ToString());
        request.AddHeader("Content-Type", "application/json");

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    }

    private void OnUpdateMultiplayerStatusRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            del.RequestSuccess(String.Empty);
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    /// <summary>
    /// A GET that carries a JSON body with the student id and name, for the player counts.
    /// </summary>
    public void GetPlayersOnline()
    {
        hasRequestInProgress = true;

        if (Data.Instance.currentStudent == null)
        {
            JavaScriptCommunicator.Instance.CacheStep("NOT GETTING PLAYERS ONLINE, NO STUDENT AVAILABLE");
            del.RequestError("NOT SUBMITTING DATA, NO DATA AVAILABLE", -1);
            return;
        }

        string url = urlPrefix + "/api/v5/users/" + Data.Instance.currentStudent.id + "/players_online.json";

        // We have to do this manually since we are only submitting 2 keys
        String raw_data = "{\"id\":\"" + Data.Instance.currentStudent.id + "\",\"uid\":\"" + Data.Instance.currentStudent.name + "\"}";

        // The callback is the private overload of the same name; the delegate type selects the
        // two-argument form.
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, GetPlayersOnline);
        request.RawData = Encoding.ASCII.GetBytes(raw_data);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.AddHeader("Content-Length", raw_data.Length.ToString());
        request.AddHeader("Content-Type", "application/json");

        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.Send();
    }

    /// <summary>
    /// Reads two counts from the reply and stores them on MultiplayerData before telling del. The
    /// unboxing casts need the decoder to yield int values for both keys.
    /// </summary>
    private void GetPlayersOnline(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            del.RequestError(request.Exception.Message, response.StatusCode);
        }
        else if (request.Exception != null)
        {
            del.RequestError(request.Exception.Message, -2);
        }
        else if (response.IsSuccess)
        {
            Hashtable hash = (Hashtable)easy.JSON.JsonDecode(response.DataAsText);

            int public_players_online = (int)hash["public_players_online"];
            int class_players_online = (int)hash["class_players_online"];

            MultiplayerData.Instance.playersOnline = public_players_online;
            MultiplayerData.Instance.classPlayersOnline = class_players_online;

            del.RequestSuccess(String.Empty);
        }
        else
        {
            del.RequestError(response.Message, response.StatusCode);
        }
        hasRequestInProgress = false;
    }

    /// <summary>
    /// Waits in scaled time, so a time scale of zero holds it; then hides the error banner and
    /// reports either success or a fixed error with -1.
    /// </summary>
    private IEnumerator FakeTimeThenReturn(float time, bool error)
    {
        yield return new WaitForSeconds(time);
        PersistentUIController.Instance.HideError();
        if (!error)
            del.RequestSuccess(String.Empty);
        else
            del.RequestError("Faked an error!", -1);
    }

    #endregion

    /// <summary>
    /// Drops the first eight characters and the last one, e.g. a 30-character string yields
    /// characters 8 through 28, 21 in all. A string of exactly nine characters yields an empty
    /// string, and a shorter one makes Substring throw.
    /// </summary>
    private string PeelOffDataJsonWrapper(string json)
    {
        string data = json.Substring(8, json.Length-9);
        return data;
    }
    #region Polly Text To Speech

    /// <summary>
    /// Asks the server to synthesize text in the given language and store the audio, then calls
    /// back with its location. Format is ogg_vorbis by default and mp3 on Android, iPhone and WebGL
    /// players. The callbacks live in fields, so only the latest call's pair receives any reply.
    /// </summary>
    public void LoadAudioFromAWSPolly(string langauge, string text, Action<string, string> onPollyRequestCompleted, Action<string> onPollyRequestFailed)
    {
        this.onPollyRequestCompleted = onPollyRequestCompleted;
        this.onPollyRequestFailed = onPollyRequestFailed;
        string url = urlPrefix + "/api/v5/utilities/text_to_speech.json";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, OnPollyRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);
    
        request.AddField("use_s3", "true");
        request.AddField("language", langauge);
        request.AddField("text", text);
        string format = "ogg_vorbis";
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WebGLPlayer)
        {
            format = "mp3";
        }

        request.AddField("output_format", format);
        request.AddField("auto_delete_audio_file", "false");
        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }

    private void OnPollyRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (request.Exception != null && response != null)
        {
            onPollyRequestFailed.Invoke(request.Exception.Message);
        }
        else if (request.Exception != null)
        {
            onPollyRequestFailed.Invoke(request.Exception.Message);
        }
        else if (response.IsSuccess)
        {
            Hashtable testData = (Hashtable)easy.JSON.JsonDecode(response.DataAsText);
            string audioFileUrl = testData["file_url"].ToString();
            // Passes the full URL and its last slash-separated segment, e.g. a/b/clip.mp3 gives
            // clip.mp3.
            this.onPollyRequestCompleted.Invoke(audioFileUrl, audioFileUrl.Split('/').Last());
        }
        else
        {
           onPollyRequestFailed.Invoke(response.Message);
        }
        hasRequestInProgress = false;
    }

    /// <summary>
    /// Posts the given name as the filename field together with the credential headers.
    /// </summary>
    public void DeleteTextToSpeechAudioFile(string fileName)
    {
        string url = urlPrefix +"/api/v5/utilities/delete_text_to_speech_audio_file_s3.json";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, DeleteTextToSpeechAudioFileFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);
        request.AddField("filename", fileName);
        request.Send();
    }

    private void DeleteTextToSpeechAudioFileFinished(HTTPRequest request, HTTPResponse response)
    {
    }

    #endregion

#region Store Feature
    /// <summary>
    /// Second step of login, started by the sign-in callback; asks for the store categories in
    /// Spanish when that language is selected, otherwise in English.
    /// </summary>
    public void LoadUnlockableCategories()
    {
        string url = urlPrefix + "/api/v5/unlockable_categories.json";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, LoadUnlockableCategoriesRequestFinshed);
        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);
        request.AddField("language", LocalizationManager.Instance.CurrentSelectLangauageType == LanguageType.SPANISH ? "es" : "en");
        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }

    /// <summary>
    /// Fills the categories asset loaded from Resources and moves on to the items. A null response
    /// reports 500 to del, without the exception text.
    /// </summary>
    private void LoadUnlockableCategoriesRequestFinshed(HTTPRequest request, HTTPResponse response)
    {
        if(response != null)
        {
            if (response.IsSuccess)
            {
                UnlockableCategory[] categories = UnlockableCategory.FromJson<UnlockableCategory>(response.DataAsText);
                AgentStoreUnlockableCategory categoryScriptableObjectData = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");
                categoryScriptableObjectData.PopulateData(categories);
                LoadUnlockablesItem();
            }
            else
            {
                del.RequestError(response.Message, response.StatusCode);
            }   
        }
        else
        {
            del.RequestError("Response object is null", 500);
        }
    }

    public void LoadUnlockablesItem()
    {
        string url = urlPrefix + "/api/v5/unlockables.json";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, LoadUnlockablesItemRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.AddField("language", LocalizationManager.Instance.CurrentSelectLangauageType == LanguageType.SPANISH ? "es" : "en");
        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }

    /// <summary>
    /// Fills the unlockables asset, then chains to the user's equipped items; a failure here ends
    /// the login with an error.
    /// </summary>
    private void LoadUnlockablesItemRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response != null)
        {
            if (response.IsSuccess)
            {
                 Unlockable[] unlockables = Unlockable.FromJson<Unlockable>(response.DataAsText);
                AgentStoreUnlockables unlockableScriptableObjectData = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
                unlockableScriptableObjectData.PopulateData(unlockables);
                LoadUserEquippedUnlockableItem();
            }
            else
            {
                del.RequestError(response.Message, response.StatusCode);
            }
            hasRequestInProgress = false;
        }
        else
        {
            del.RequestError("Response object is null", 500);
        }
    }

    public void LoadUserEquippedUnlockableItem()
    {
        string url = urlPrefix + "/api/v5/user_equipped_unlockables.json";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, LoadUserEquippedUnlockableItemRequestFinished);
        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);

        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }

    /// <summary>
    /// Fills the equipped-items asset and stops; the login goes on only when
    /// UserEquipUnlockableItemLoaded is called, which loads purchases.
    /// </summary>
    private void LoadUserEquippedUnlockableItemRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response != null)
        {
            if (response.IsSuccess)
            {
                UserEquippedUnlockables[] userequippedunlockables = UserEquippedUnlockables.FromJson<UserEquippedUnlockables>(response.DataAsText);
                AgentStoreUserEquipUnlockables userequippedunlockablesObjectData = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
                userequippedunlockablesObjectData.PopulateData(userequippedunlockables);
            }
            else
            {
                del.RequestError(response.Message, response.StatusCode);
            }
            hasRequestInProgress = false;
        }
        else
        {
            del.RequestError("Response object is null", 500);
        }
    }

    public void LoadUnlockablePurchases()
    {
        string url = urlPrefix + "/api/v5/unlockable_purchases.json";
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, LoadUnlockablePurchasesRequestFinished);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);
        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }

    /// <summary>
    /// Last step of login. After filling the purchases asset it builds the current Student from the
    /// stored sign-in body with its outer wrapper peeled off, caches the student id, and only then
    /// reports sign-in success to del. An invalid student reports its load message, or a generic
    /// message, with the HTTP status.
    /// </summary>
    private void LoadUnlockablePurchasesRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response != null)
        {
            if (response.IsSuccess)
            {
                UnlockablePurchases[] unlockablesPurchase = UnlockablePurchases.FromJson<UnlockablePurchases>(response.DataAsText);
                AgentStoreUnlockablePurchases unlockablesPurchaseObjectData = Resources.Load<AgentStoreUnlockablePurchases>("ScriptableObjects/AgentStoreUnlockablePurchases");
                unlockablesPurchaseObjectData.PopulateData(unlockablesPurchase);
                Data.Instance.currentStudent = Student.CreateFromJSON(PeelOffDataJsonWrapper(LoginsuccessData));
                if (Data.Instance.currentStudent.IsValid())
                {
                    JavaScriptCommunicator.Instance.CacheData("student_id", Data.Instance.currentStudent.id.ToString());
                    del.RequestSuccess(String.Empty);
                }
                else if (Data.Instance.currentStudent.load_error_message != null
                    && Data.Instance.currentStudent.load_error_message.Length > 0)
                {
                    del.RequestError(Data.Instance.currentStudent.load_error_message, response.StatusCode);
                }
                else
                {
                    del.RequestError("Incoming login data is corrupt. \n Check your firewall!", response.StatusCode);
                }
            }
             else
            {
                del.RequestError(response.Message, response.StatusCode);
            }
            
        }
        else
        {
            del.RequestError("Response object is null", 500);
        }


    }

    /// <summary>
    /// Posts the chosen unlockable id. The id and the action are kept in fields so the callback can
    /// hand the id back with success flag, message and status; a second call before the reply
    /// replaces both.
    /// </summary>
    public void EquipUnlockables(string unlockablesId,Action<string, bool , string , int> userEquipUnlockablesAction      )
    {
        this.userEquipUnlockablesAction = userEquipUnlockablesAction;
        this.unlockablesId = unlockablesId;
        string url = urlPrefix + "/api/v5/user_equipped_unlockables.json";
        
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, EquipUnlockablesRequestFinshed);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);
        request.AddField("unlockable_id", unlockablesId);
        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }
    /// <summary>
    /// A null response is reported as failure with status 500; del is not involved.
    /// </summary>
    private void EquipUnlockablesRequestFinshed(HTTPRequest request, HTTPResponse response) // Callback
    {
        if (response != null)
        {
            userEquipUnlockablesAction.Invoke(unlockablesId, response.IsSuccess, response.Message, response.StatusCode); // set profile view equipped object
        }
        else
        {
            userEquipUnlockablesAction.Invoke(unlockablesId, false, "Response object is null", 500); // set profile view equipped object
        }
    }

    /// <summary>
    /// Posts a purchase of the given unlockable; the result goes only to the stored action, never
    /// to del, and a null response comes back as failure with 500.
    /// </summary>
    public void PurchaseUnlockable(string unlockablesId,Action<bool, string, int> purchaseUnlockableAction)
    {
        this.purchaseUnlockableAction = purchaseUnlockableAction;
        string url = urlPrefix + "/api/v5/unlockable_purchases.json";
        
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, PurchaseUnlockableRequestFinshed);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);
        request.AddField("unlockable_id", unlockablesId);
        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }
    private void PurchaseUnlockableRequestFinshed(HTTPRequest request, HTTPResponse response) 
    {
        if (response != null)
        {
            purchaseUnlockableAction.Invoke(response.IsSuccess, response.Message, response.StatusCode);
        }
        else
        {
            purchaseUnlockableAction.Invoke(false, "Response Object is Null ", 500);
        }
    }

    /// <summary>
    /// Resumes the login chain after the equipped items have loaded by requesting purchases;
    /// sign-in success reaches del only from that request's callback.
    /// </summary>
    public void UserEquipUnlockableItemLoaded()
    {
        LoadUnlockablePurchases();
    }
#endregion

    /// <summary>
    /// Reports time spent as a seconds form field string; the result goes only to the stored
    /// action, and a null response comes back as failure with 500.
    /// </summary>
    public void StudentAgentPanelSessions(string seconds, Action<bool, string, int> studentSessionUpdate)
    {
        this.studentSessionUpdate = studentSessionUpdate;
        string url = urlPrefix + "/api/v5/student_agent_panel_sessions.json";

        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, StudentAgentPanelSessionsRequestFinshed);

        request.AddHeader("access-token", accessToken);
        request.AddHeader("client", client);
        request.AddHeader("uid", uid);
        request.AddHeader("email", username);
        request.AddHeader("password", password);
        request.AddField("seconds", seconds);
        request.ConnectTimeout = System.TimeSpan.FromSeconds(10);
        request.Send();
    }

    private void StudentAgentPanelSessionsRequestFinshed(HTTPRequest request, HTTPResponse response)
    {
        if (response != null)
        {
            studentSessionUpdate.Invoke(response.IsSuccess, response.Message, response.StatusCode);
        }
        else
        {
            studentSessionUpdate.Invoke(false, "Response object is null", 500);
        }
    }
}
