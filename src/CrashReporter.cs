/*
 * Keeps the latest Unity log messages and, on an exception, sends them as a GameError through
 * RequestHandler for the current student. One instance survives scene loads; it asks the user once
 * through an OnGUI box, stores the answer in PlayerPrefs, and limits how often reports go out with
 * two coroutines that reset the sent count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CrashReporter : MonoBehaviour {	

	public bool IncludeDebugLogCalls = true;
	public bool IncludeDebugLogWarningCalls = true;
	public bool IncludeDebugLogErrorCalls = true;
	public bool SendErrorsFromEditor = true;

	public bool HasPromptedUserToEnableCrashReporting;
	public bool CrashReportingEnabled;
	public bool ShouldPromptUserToEnable;

	private static CrashReporter instance;

	private string PromptMessage = "Oops, looks like a crash just occurred.\nA report is being sent. \nThese will help us find and fix issues in a future update.";

	public int AmountOfLogCallsToDisplay = 5;	

	public List<string> OutputList = new List<string>();

	private int reportsSent = 0;
	private int reportAmountThreshold = 3;
	private float reportTimeThreshold = 5f;
	private float timeout = 30f;	

	private Rect promptRect = new Rect (Screen.width / 2 - 100, Screen.height / 2, 200, 200);	

	void Awake () {	

		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);

			// A missing PlayerPrefs key reads as 0, so a first run starts unprompted and disabled.
			HasPromptedUserToEnableCrashReporting = PlayerPrefs.GetInt ("HasPromptedUserToEnableCrashReporting") != 0 ? true : false;
			CrashReportingEnabled = PlayerPrefs.GetInt ("CrashReportingEnabled") != 0 ? true : false;

		} else {
			Debug.LogWarning ("Another CrashReporter instance created, destroying it");
			Destroy (gameObject);
		}
	}

	public void OnEnable () {	

		if (!SendErrorsFromEditor || instance != this) {
			return;
		}

		// Before the first prompt the handler is registered so that an exception can raise the
		// prompt; after it, only if reporting was accepted.
		if (!HasPromptedUserToEnableCrashReporting || CrashReportingEnabled) {
			Application.RegisterLogCallback (HandleLog);	
		}
	}

	void OnDisable () {
		if (instance == this) {
			Application.RegisterLogCallback (null);
		}
	}

	void OnGUI () {

		if (ShouldPromptUserToEnable) {

			GUILayout.BeginArea (promptRect);
				
				GUILayout.BeginVertical ("box");
				GUILayout.Label (PromptMessage);

				GUILayout.BeginHorizontal ();

				// Accepting stores both flags as 1 and sends the log that raised the prompt
				// straight away.
				if (GUILayout.Button ("Ok")) {
					CrashReportingEnabled = true;
					PlayerPrefs.SetInt ("CrashReportingEnabled", 1);		
					HasPromptedUserToEnableCrashReporting = true;
					PlayerPrefs.SetInt ("HasPromptedUserToEnableCrashReporting", 1);	
					SendDebugToServer ();

					ShouldPromptUserToEnable = false;
				}

				GUILayout.EndHorizontal ();

				GUILayout.EndVertical ();

			GUILayout.EndArea ();
		}
	}

	void HandleLog (string logString, string stackTrace, LogType logType) {

		// Exceptions and asserts have no flag here, so they always pass the filter.
		if (logType == LogType.Log && !IncludeDebugLogCalls ||
			logType == LogType.Warning && !IncludeDebugLogWarningCalls ||
			logType == LogType.Error && !IncludeDebugLogErrorCalls) {
			return;
		}

		// The newest entry goes first and the list is then trimmed, so with the default of 5 only
		// the five latest entries are kept.
		OutputList.Insert (0, "---------------------------------------------------\n" + logType + " at " + Time.realtimeSinceStartup + " seconds" + "\n" + logString + "\n" + stackTrace);

		if (OutputList.Count > AmountOfLogCallsToDisplay) {
			OutputList.RemoveRange (AmountOfLogCallsToDisplay, OutputList.Count - AmountOfLogCallsToDisplay);
		}

		if (logType == LogType.Exception) {

			if (!HasPromptedUserToEnableCrashReporting) {
				ShouldPromptUserToEnable = true;
			} else {

				reportsSent++;

				// With a threshold of 3, the first two exceptions each send and restart the
				// 5-second cooldown that zeroes the count; the third stops it and starts the
				// 30-second timeout instead.
				if (reportsSent < reportAmountThreshold) {				
					StopCoroutine ("StartReportCooldown");
					StartCoroutine ("StartReportCooldown");

					SendDebugToServer ();	

				}else {
					// Each further exception during the timeout restarts it, so the 30 seconds
					// count from the latest one.
					StopCoroutine ("StartReportCooldown");
					StopCoroutine ("StartReportTimeout");

					Debug.Log ("Too many reports sent within threshold range, disabling reporting for " + timeout + "seconds");

					StartCoroutine ("StartReportTimeout");	
				}	

				if (!Application.isEditor) {
					WeCrashed ();
				}
			}
		}
	}

	void WeCrashed () {
	}	

	IEnumerator StartReportCooldown () {

		yield return new WaitForSeconds (reportTimeThreshold);

		reportsSent = 0;

	}

	IEnumerator StartReportTimeout () {

		yield return new WaitForSeconds (timeout);

		Debug.Log ("Error Reporting re-enabled");

		reportsSent = 0;
	}

	void SendDebugToServer() {

		string message = string.Empty;

		for (int i = 0; i < OutputList.Count; i++) {
			message += OutputList [i];
		}

		// Nothing is sent without a current student; the scene name is taken from the last scene
		// in the loaded list.
		if(Data.Instance.currentStudent != null)
		{
			GameError error = new GameError (message, Data.Instance.currentStudent.id, RequestHandler.Instance.gameEnvironment.ToString(), 
				SceneManager.GetSceneAt(SceneManager.sceneCount - 1).name);
			RequestHandler.Instance.SubmitError (error);
		}
	}    
}
