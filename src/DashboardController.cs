using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

/// <summary>
/// Dashboard screen controller. It receives RequestHandler callbacks as the request delegate and
/// uses requestType to tell which pending request a success belongs to.
/// </summary>
public class DashboardController : MonoBehaviour , IRequestDelegate
{
    private GameObject agentPanel;
    private GameObject missionPanel;
    private GameObject progressPanel;
    private GameObject leaderboardPanel;
    private Button playButton;
    private GameObject playPointerContainer;
    private GameObject robotMessageSmall;
    private Button navigationAgentButton;
    private Button navigationMissionButton;
    private Button navigationProgressButton;
    private Button navigationLeaderboardButton;
    private TextMeshProUGUI navigationAgentButtonLabel;
    private TextMeshProUGUI navigationMissionButtonLabel;
    private TextMeshProUGUI navigationProgressButtonLabel;
    private TextMeshProUGUI navigationLeaderboardButtonLabel;

	private GameObject navigationAgentWalkthroughIndicator;
	private GameObject navigationMissionWalkthroughIndicator;
	private GameObject navigationProgressWalkthroughIndicator;
	private GameObject navigationLeaderboardWalkthroughIndicator;

   
    private RobotMessagePanelController robotMessagePanelController;
    private RobotMessagePanelControllerSmall robotMessagePanelControllerSmall;
    private DashboardProfilePanelController dashboardProfilePanelController;
    private DashboardMissionController dashboardMissionController;
    private DashboardProgressController dashboardProgressController;
    private DashboardLeaderboardController dashboardLeaderboardController;
    /// <summary>
    /// The tour moves ExploringMissionTab -&gt; ExploringAgentTab -&gt; DoneWithWalkthrough. Until
    /// stats arrive it holds the enum default, DoneWithWalkthrough, so every tab is open while the
    /// first request is loading.
    /// </summary>
    private DashboardController.WalkthroughState walkthroughState;
    //Saving Student
    private RequestType requestType = RequestType.GetStats;
    /// <summary>
    /// Chained-request flags. When set, the step after a successful save runs from
    /// ExecuteForChainedRequests instead of stopping the loading indicator.
    /// </summary>
    bool shouldPlayGameOnRequestSuccess = false;
    bool shouldGetLeaderboardOnRequestSuccess = false;
    /// <summary>
    /// True once the tour ends, so the next tab change or play press sends the student to the
    /// server.
    /// </summary>
    bool shouldSaveStudent = false;

    DashboardAgentStoreController dashboardAgentStoreController;

	private UIMeshLine navigationLightBarTop;
	private UIMeshLine navigationLightBarBottom;
	private GameObject navigationLightBarAgent;
	private GameObject navigationLightBarMission;
	private GameObject navigationLightBarProgress;
	private GameObject navigationLightBarLeaderboard;

    private enum RequestType{
        SaveStudent,
        GetStats,
        GetLeaderboard,
        ClearStatus
    }

    private enum WalkthroughState{
        DoneWithWalkthrough,
        ExploringProgressTab,
        ExploringAgentTab,
        ExploringMissionTab
    }


    void Awake()
	{
        // Clear the ranking unlockables left over from earlier multiplayer games
        var clearMyParseObjects = Resources.Load<MultiplayerGameEquipUnlockablesForPlayer>("ScriptableObjects/RankingMultiplayerGameEquipUnlockablesForPlayer");
        // This runs in Awake, so the old multiplayer unlockables are cleared before any other
        // Start on this screen can read them.
        clearMyParseObjects.Clear();

        agentPanel = ReferenceManager.Instance.Find("AgentPanel");
		missionPanel = ReferenceManager.Instance.Find("MissionPanel");
		progressPanel = ReferenceManager.Instance.Find("ProgressPanel");
		leaderboardPanel = ReferenceManager.Instance.Find("LeaderboardPanel");
        playButton = ReferenceManager.Instance.Find("DashboardPlayButton").GetComponent<Button>();
        playPointerContainer = ReferenceManager.Instance.Find("PlayPointerContainer");
        robotMessageSmall = ReferenceManager.Instance.Find("RobotMessageSmall");
		navigationAgentButton = ReferenceManager.Instance.Find("NavigationAgentButton").GetComponent<Button>();
		navigationMissionButton = ReferenceManager.Instance.Find("NavigationMissionButton").GetComponent<Button>();
		navigationProgressButton = ReferenceManager.Instance.Find("NavigationProgressButton").GetComponent<Button>();
		navigationLeaderboardButton = ReferenceManager.Instance.Find("NavigationLeaderboardButton").GetComponent<Button>();
        navigationAgentButtonLabel = navigationAgentButton.GetComponent<TextMeshProUGUI>();
        navigationMissionButtonLabel = navigationMissionButton.GetComponent<TextMeshProUGUI>();
        navigationProgressButtonLabel = navigationProgressButton.GetComponent<TextMeshProUGUI>();
        navigationLeaderboardButtonLabel = navigationLeaderboardButton.GetComponent<TextMeshProUGUI>();
        navigationAgentWalkthroughIndicator = ReferenceManager.Instance.Find("NavigationAgentWalkthroughIndicator");
        navigationMissionWalkthroughIndicator = ReferenceManager.Instance.Find("NavigationMissionWalkthroughIndicator");
        navigationProgressWalkthroughIndicator = ReferenceManager.Instance.Find("NavigationProgressWalkthroughIndicator");
        navigationLeaderboardWalkthroughIndicator = ReferenceManager.Instance.Find("NavigationLeaderboardWalkthroughIndicator");

		navigationLightBarTop = ReferenceManager.Instance.Find("NavigationLightBarTop").GetComponent<UIMeshLine>();
		navigationLightBarBottom = ReferenceManager.Instance.Find("NavigationLightBarBottom").GetComponent<UIMeshLine>();
		navigationLightBarAgent = ReferenceManager.Instance.Find("NavigationLightBarAgent");
		navigationLightBarMission = ReferenceManager.Instance.Find("NavigationLightBarMission");
		navigationLightBarProgress = ReferenceManager.Instance.Find("NavigationLightBarProgress");
		navigationLightBarLeaderboard = ReferenceManager.Instance.Find("NavigationLightBarLeaderboard");

		robotMessagePanelController = GetComponent<RobotMessagePanelController>();
        robotMessagePanelControllerSmall = GetComponent<RobotMessagePanelControllerSmall>();
		dashboardProfilePanelController = GetComponent<DashboardProfilePanelController>();
		dashboardMissionController = GetComponent<DashboardMissionController>();
		dashboardProgressController = GetComponent<DashboardProgressController>();
        dashboardLeaderboardController = GetComponent<DashboardLeaderboardController>();
        dashboardAgentStoreController = GetComponent<DashboardAgentStoreController>();
    }

    void Start()
	{
        // Make sure the game is not left paused when coming back to the dashboard
        Time.timeScale = 1;

        Singleton<JavaScriptCommunicator>.Instance.CacheStep("Loading Stats");
        Singleton<PersistentUIController>.Instance.SetLoadingText(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("LoadingStats"));
		Singleton<PersistentUIController>.Instance.StartIndicator();
		Singleton<AudioManager>.Instance.SkipToThemeDrop();

		robotMessagePanelController.Hide();
        robotMessagePanelControllerSmall.Hide();

        SetListeners();
        // Runs before the stats arrive, while walkthroughState is still DoneWithWalkthrough, so
        // the mission tab is shown as the default view.
        ShowMissionPanel();

        requestType = RequestType.GetStats;
        // The delegate is reassigned here and again before each save, because RequestHandler holds
        // a single delegate.
        Singleton<RequestHandler>.Instance.del = this;

        // Completion comes back through RequestSuccess with requestType GetStats.
        Singleton<RequestHandler>.Instance.GetStats();

		SetFrameRate();
	}

	private void SetFrameRate()
	{
		// vSync is turned off so Unity uses targetFrameRate instead of the display refresh rate.
		QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 80;
    }

	private void SetListeners()
	{
		navigationAgentButton.onClick.AddListener(() =>
		{
			ShowAgentPanel();
		});

		navigationMissionButton.onClick.AddListener(() =>
		{
			ShowMissionPanel();
		});

		navigationProgressButton.onClick.AddListener(() => 
		{
			ShowProgressPanel();
		});

		navigationLeaderboardButton.onClick.AddListener(() =>
		{
			ShowLeaderboardPanel();
		});

		playButton.onClick.AddListener(() => 
		{
			PlayButtonTouched();
		});
	}

	private void ShowAgentPanel()
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Agent Panel Touched");

		// During the tour this tab opens only at the ExploringMissionTab step, which advances the
		// tour. Any later step before the tour ends is ignored.
		if (walkthroughState == WalkthroughState.DoneWithWalkthrough || walkthroughState == WalkthroughState.ExploringMissionTab)
		{
			agentPanel.SetActive(true);
			missionPanel.SetActive(false);
			progressPanel.SetActive(false);
			leaderboardPanel.SetActive(false);

			// A pending save is sent on the way to the agent tab, as on the other tabs. During the
			// tour nothing is pending, because shouldSaveStudent is only set when the tour finishes.
			if (shouldSaveStudent)
			{
				SaveStudent();
			}

            navigationAgentButtonLabel.color = Color.white;
            navigationMissionButtonLabel.color = SyneZa.BMColor.WhiteAlpha();
			navigationProgressButtonLabel.color = SyneZa.BMColor.WhiteAlpha();
			navigationLeaderboardButtonLabel.color = SyneZa.BMColor.WhiteAlpha();

			navigationLightBarTop.color = SyneZa.BMColor.LaserOrange();
			navigationLightBarBottom.color = SyneZa.BMColor.LaserOrange();

			navigationLightBarAgent.SetActive(true);
			navigationLightBarMission.SetActive(false);
			navigationLightBarProgress.SetActive(false);
			navigationLightBarLeaderboard.SetActive(false);

			if (walkthroughState == WalkthroughState.ExploringMissionTab)
			{
				walkthroughState = WalkthroughState.ExploringAgentTab;
				navigationAgentWalkthroughIndicator.SetActive(false);
				navigationMissionWalkthroughIndicator.SetActive(false);
				navigationProgressWalkthroughIndicator.SetActive(true);

                robotMessagePanelControllerSmall.SetMessate(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("WalkthroughAgent"));
                Singleton<AudioManager>.Instance.WalkthroughAgent();
            }

            dashboardAgentStoreController.Show();
        }
	}

	public void ShowMissionPanel()
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Mission Panel Touched");

		// Blocked at every tour step, so the tour cannot go backwards to the mission tab.
		if (walkthroughState == WalkthroughState.DoneWithWalkthrough)
		{
			agentPanel.SetActive(false);
			missionPanel.SetActive(true);
			progressPanel.SetActive(false);
			leaderboardPanel.SetActive(false);

            navigationAgentButtonLabel.color = SyneZa.BMColor.WhiteAlpha();
            navigationMissionButtonLabel.color = Color.white;
			navigationProgressButtonLabel.color = SyneZa.BMColor.WhiteAlpha();
			navigationLeaderboardButtonLabel.color = SyneZa.BMColor.WhiteAlpha();

			navigationLightBarAgent.SetActive(false);
			navigationLightBarMission.SetActive(true);
			navigationLightBarProgress.SetActive(false);
			navigationLightBarLeaderboard.SetActive(false);

			navigationLightBarTop.color = SyneZa.BMColor.LaserBlue();
			navigationLightBarBottom.color = SyneZa.BMColor.LaserBlue();

			// This is a plain save with no chained request, so success just stops the indicator.
			if (shouldSaveStudent)
			{
				SaveStudent();
			}
		}
	}

	private void ShowProgressPanel()
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Progress Panel Touched");

		// During the tour this opens only at the ExploringAgentTab step, which ends the tour.
		if (walkthroughState == WalkthroughState.DoneWithWalkthrough || walkthroughState == WalkthroughState.ExploringAgentTab)
		{
			agentPanel.SetActive(false);
			missionPanel.SetActive(false);
			progressPanel.SetActive(true);
			leaderboardPanel.SetActive(false);

            navigationAgentButtonLabel.color = SyneZa.BMColor.WhiteAlpha();
            navigationMissionButtonLabel.color = SyneZa.BMColor.WhiteAlpha();
			navigationProgressButtonLabel.color = Color.white;
			navigationLeaderboardButtonLabel.color = SyneZa.BMColor.WhiteAlpha();

            navigationLightBarTop.color = SyneZa.BMColor.LaserGreen();
			navigationLightBarBottom.color = SyneZa.BMColor.LaserGreen();

			navigationLightBarAgent.SetActive(false);
			navigationLightBarMission.SetActive(false);
			navigationLightBarProgress.SetActive(true);
			navigationLightBarLeaderboard.SetActive(false);

			// Save student data
			if (shouldSaveStudent)
			{
				SaveStudent();
			}

			if (walkthroughState == WalkthroughState.ExploringAgentTab)
			{
				walkthroughState = WalkthroughState.DoneWithWalkthrough;
				shouldSaveStudent = true;
				navigationAgentWalkthroughIndicator.SetActive(false);
				navigationMissionWalkthroughIndicator.SetActive(false);
				navigationProgressWalkthroughIndicator.SetActive(false);
                playPointerContainer.SetActive(true);

                robotMessagePanelControllerSmall.SetMessate(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("WalkthroughProgress"));
                Singleton<AudioManager>.Instance.WalkthroughProgress();

                // The pretest/posttest hours warning replaces the tour message only when a test is
                // pending outside school hours.
                CheckSchoolHours();
            }
		}
	}

	private void ShowLeaderboardPanel()
    {
        Singleton<JavaScriptCommunicator>.Instance.CacheStep("Leaderboard Panel Touched");

        if (walkthroughState == WalkthroughState.DoneWithWalkthrough)
		{
			agentPanel.SetActive(false);
			missionPanel.SetActive(false);
			progressPanel.SetActive(false);
			leaderboardPanel.SetActive(true);

			navigationAgentButtonLabel.color = SyneZa.BMColor.WhiteAlpha();
			navigationMissionButtonLabel.color = SyneZa.BMColor.WhiteAlpha();
			navigationProgressButtonLabel.color = SyneZa.BMColor.WhiteAlpha();
            navigationLeaderboardButtonLabel.color = Color.white;

			navigationLightBarAgent.SetActive(false);
			navigationLightBarMission.SetActive(false);
			navigationLightBarProgress.SetActive(false);
			navigationLightBarLeaderboard.SetActive(true);

			navigationLightBarTop.color = SyneZa.BMColor.LaserPurple();
			navigationLightBarBottom.color = SyneZa.BMColor.LaserPurple();

			// A pending save takes priority over the leaderboard. The leaderboard is fetched
			// afterwards as a chained request once the save succeeds.
			if (shouldSaveStudent)
			{
				shouldGetLeaderboardOnRequestSuccess = true;
				SaveStudent();
			}
			else
			{
				Singleton<JavaScriptCommunicator>.Instance.CacheStep("Loading Leaderboard");
				Singleton<PersistentUIController>.Instance.SetLoadingText(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("LoadingLeaderboard"));
				Singleton<PersistentUIController>.Instance.StartIndicator();

				requestType = RequestType.GetLeaderboard;
				Singleton<RequestHandler>.Instance.del = this;
				Singleton<RequestHandler>.Instance.GetLeaderboard();
			}
		}
	}

	private void SaveStudent()
	{
		// Cleared before the request is sent, so a second tab change while the request is running
		// does not send a duplicate save.
		shouldSaveStudent = false;
		// Set locally before sending, so the saved record already marks the tour as finished.
		Singleton<Data>.Instance.currentStudent.finished_walkthrough = true;

		requestType = RequestType.SaveStudent;
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Saving Agent Changes");
        Singleton<PersistentUIController>.Instance.SetLoadingText(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Saving"));
		Singleton<PersistentUIController>.Instance.StartIndicator();

		Singleton<RequestHandler>.Instance.del = this;
        Singleton<RequestHandler>.Instance.SubmitStudent(OnStudentSubmittedSuccessfull);

		Singleton<AudioManager>.Instance.PlayLoading();
	}

	public void OnStudentSubmittedSuccessfull(bool isSuccess, string message, int statusCode)
	{
		// On failure the chained flags stay set, and the loading indicator started in SaveStudent
		// is not stopped here.
		if (!isSuccess)
		{
            robotMessagePanelController.SetMessage("Agent Changes Failed");
			robotMessagePanelController.Show();
		}
		else if (!HasChainedRequests())
        {
            Singleton<JavaScriptCommunicator>.Instance.CacheStep("Complete...");
            Singleton<PersistentUIController>.Instance.StopIndicator();
        }
		else
			ExecuteForChainedRequests();
	}

	public void RequestError(string error, int statusCode)
	{
		Singleton<AudioManager>.Instance.PlayFailure();
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Failed...");
		Singleton<PersistentUIController>.Instance.StopIndicator();
		Singleton<SceneLoader>.Instance.GoToLoginWithError(error);
	}
		
	public void RequestSuccess(string responseText = "")
	{
		// Stats are followed by a request setting multiplayer status to offline. Its success
		// arrives again as ClearStatus.
		if (requestType == RequestType.GetStats)
		{
			RecievedStats();
			// Switched before the status request is sent, so its success is not taken for another
			// stats result.
			requestType = RequestType.ClearStatus;

			Singleton<JavaScriptCommunicator>.Instance.CacheStep("Updating Stats...");
            Singleton<PersistentUIController>.Instance.SetLoadingText(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("UpdatingStats"));

			Singleton<RequestHandler>.Instance.UpdateMultiplayerStatus("offline", string.Empty);
		}
		else if (requestType == RequestType.GetLeaderboard)
		{
			dashboardLeaderboardController.SetInitialGameType();
			dashboardLeaderboardController.UpdateBoard();

			if (!HasChainedRequests())
			{
				Singleton<JavaScriptCommunicator>.Instance.CacheStep("Complete...");
				Singleton<PersistentUIController>.Instance.StopIndicator();
			}
		}
		else if (requestType == RequestType.ClearStatus && !HasChainedRequests())
        {
            Singleton<JavaScriptCommunicator>.Instance.CacheStep("Complete...");
            Singleton<PersistentUIController>.Instance.StopIndicator();
        }

		ExecuteForChainedRequests();
	}

	private void RecievedStats()
	{
		// finished_walkthrough comes from the student record the server returned, so the tour runs
		// once per student rather than once per device.
		if (Singleton<Data>.Instance.currentStudent.finished_walkthrough)
		{
			walkthroughState = WalkthroughState.DoneWithWalkthrough;

			robotMessagePanelController.Hide();
			robotMessagePanelControllerSmall.Hide();
			navigationAgentWalkthroughIndicator.SetActive(false);
			navigationMissionWalkthroughIndicator.SetActive(false);
			navigationProgressWalkthroughIndicator.SetActive(false);
			navigationLeaderboardWalkthroughIndicator.SetActive(false);

            CheckSchoolHours();
		}
		else
		{
			// The tour starts with a pointer on the agent tab. The small robot message appears
			// only after the big intro panel is dismissed, in RobotMessageControllerOkPressed.
			walkthroughState = WalkthroughState.ExploringMissionTab;

			robotMessagePanelController.Show();
            robotMessagePanelController.SetMessage(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Intro"));
			Singleton<AudioManager>.Instance.Intro();

            robotMessagePanelControllerSmall.Hide();
            navigationAgentWalkthroughIndicator.SetActive(true);
			navigationMissionWalkthroughIndicator.SetActive(false);
			navigationProgressWalkthroughIndicator.SetActive(false);
			navigationLeaderboardWalkthroughIndicator.SetActive(false);
            playPointerContainer.SetActive(false);
        }

		dashboardMissionController.UpdateStats();
		dashboardProgressController.SetDefaultLevel();
        dashboardProfilePanelController.UpdateStats();
        // Runs after the tour branch, so a level welcome replaces the intro text in the big panel.
        SetMessageForStudent();
    }

    private void SetMessageForStudent()
    {
        // The server sends a key. An unknown or empty key shows no message, and the intro or
        // hidden state is left as it was.
        if (Singleton<Data>.Instance.currentStatistics.message_for_student_on_dashboard == "AdditionLevel2Welcome")
        {
            robotMessagePanelController.SetMessage(Copy.AdditionLevel2Welcome());
            Singleton<AudioManager>.Instance.AdditionLevel2Welcome();
            robotMessagePanelController.Show();
        }
        else if (Singleton<Data>.Instance.currentStatistics.message_for_student_on_dashboard == "AdditionLevel3Welcome")
        {
            robotMessagePanelController.SetMessage(Copy.AdditionLevel3Welcome());
            Singleton<AudioManager>.Instance.AdditionLevel3Welcome();
            robotMessagePanelController.Show();
        }
        else if (Singleton<Data>.Instance.currentStatistics.message_for_student_on_dashboard == "SubtractionLevel1Welcome")
        {
            robotMessagePanelController.SetMessage(Copy.SubtractionLevel1Welcome());
            Singleton<AudioManager>.Instance.SubtractionLevel1Welcome();
            robotMessagePanelController.Show();
        }
        else if (Singleton<Data>.Instance.currentStatistics.message_for_student_on_dashboard == "SubtractionLevel2Welcome")
        {
            robotMessagePanelController.SetMessage(Copy.SubtractionLevel2Welcome());
            Singleton<AudioManager>.Instance.SubtractionLevel2Welcome();
            robotMessagePanelController.Show();
        }
        else if (Singleton<Data>.Instance.currentStatistics.message_for_student_on_dashboard == "SubtractionLevel3Welcome")
        {
            robotMessagePanelController.SetMessage(Copy.SubtractionLevel3Welcome());
            Singleton<AudioManager>.Instance.SubtractionLevel3Welcome();
            robotMessagePanelController.Show();
        }
        else if (Singleton<Data>.Instance.currentStatistics.message_for_student_on_dashboard == "MultiplicationLevel1Welcome")
        {
            robotMessagePanelController.SetMessage(Copy.MultiplicationLevel1Welcome());
            Singleton<AudioManager>.Instance.MultiplicationLevel1Welcome();
            robotMessagePanelController.Show();
        }
        else if (Singleton<Data>.Instance.currentStatistics.message_for_student_on_dashboard == "MultiplicationLevel2Welcome")
        {
            robotMessagePanelController.SetMessage(Copy.MultiplicationLevel2Welcome());
            Singleton<AudioManager>.Instance.MultiplicationLevel2Welcome();
            robotMessagePanelController.Show();
        }
        else if (Singleton<Data>.Instance.currentStatistics.message_for_student_on_dashboard == "MultiplicationLevel3Welcome")
        {
            robotMessagePanelController.SetMessage(Copy.MultiplicationLevel3Welcome());
            Singleton<AudioManager>.Instance.MultiplicationLevel3Welcome();
            robotMessagePanelController.Show();
        }
        else if (Singleton<Data>.Instance.currentStatistics.message_for_student_on_dashboard == "DivisionLevel1Welcome")
        {
            robotMessagePanelController.SetMessage(Copy.DivisionLevel1Welcome());
            Singleton<AudioManager>.Instance.DivisionLevel1Welcome();
            robotMessagePanelController.Show();
        }
        else if (Singleton<Data>.Instance.currentStatistics.message_for_student_on_dashboard == "DivisionLevel2Welcome")
        {
            robotMessagePanelController.SetMessage(Copy.DivisionLevel2Welcome());
            Singleton<AudioManager>.Instance.DivisionLevel2Welcome();
            robotMessagePanelController.Show();
        }
        else if (Singleton<Data>.Instance.currentStatistics.message_for_student_on_dashboard == "DivisionLevel3Welcome")
        {
            robotMessagePanelController.SetMessage(Copy.DivisionLevel3Welcome());
            Singleton<AudioManager>.Instance.DivisionLevel3Welcome();
            robotMessagePanelController.Show();
        }
        else if (Singleton<Data>.Instance.currentStatistics.message_for_student_on_dashboard == "GameCompleted")
        {
            robotMessagePanelController.SetMessage(Copy.GameCompleted());
            Singleton<AudioManager>.Instance.GameCompleted();
            robotMessagePanelController.Show();
            playPointerContainer.SetActive(false);
        }
    }

	private bool HasChainedRequests()
	{
		// A pending play takes priority over a pending leaderboard fetch in
		// ExecuteForChainedRequests.
		return (shouldPlayGameOnRequestSuccess || shouldGetLeaderboardOnRequestSuccess);
	}

	private void ExecuteForChainedRequests()
	{
		// shouldPlayGameOnRequestSuccess is never cleared, because this branch leaves the scene.
		if (shouldPlayGameOnRequestSuccess)
		{
			Singleton<AudioManager>.Instance.PlaySuccess();
			playButton.interactable = false;
			Singleton<SceneLoader>.Instance.LoadNextGameSprint();
		}
		else if (shouldGetLeaderboardOnRequestSuccess)
		{
			shouldGetLeaderboardOnRequestSuccess = false;
			Singleton<AudioManager>.Instance.PlaySuccess();

			Singleton<JavaScriptCommunicator>.Instance.CacheStep("Loading Leaderboard");
			Singleton<PersistentUIController>.Instance.SetLoadingText("Loading Leaderboard...");

			requestType = RequestType.GetLeaderboard;
			Singleton<RequestHandler>.Instance.GetLeaderboard();
		}
		else
		{
			Singleton<AudioManager>.Instance.StopEffects();
		}
	}

	private void PlayButtonTouched()
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Play Button Touched");
		if (walkthroughState == WalkthroughState.DoneWithWalkthrough)
		{
            Singleton<AudioManager>.Instance.StopVoice();

            if (shouldSaveStudent)
			{
                Debug.Log("Save!");
				// The play is chained through the save, so the next sprint loads only after the
				// server has the student.
				shouldPlayGameOnRequestSuccess = true;
				Singleton<Data>.Instance.currentStudent.finished_walkthrough = true;
				SaveStudent();
			}
			else
			{
                playButton.interactable = false;
                if (dashboardMissionController.ShouldPlayArcadeMode())
                {
                    Singleton<SceneLoader>.Instance.LoadArcadeSprint(GameMode.Game, dashboardMissionController.GetSelectedProcedure());
                }
                else
                {
                    Singleton<SceneLoader>.Instance.LoadNextGameSprint();
                }

                // Re-enables play after one second of scaled time in case the scene load has not
                // replaced this screen yet.
                StartCoroutine(enablePlayButton());

            }
		}
	}

    IEnumerator enablePlayButton()
    {
        yield return new WaitForSeconds(1);
        playButton.interactable = true;
    }

    public void RobotMessageControllerOkPressed()
    {
        // Dismissing the intro during the tour opens the first small tour hint. Otherwise it only
        // stops the voice-over.
        if (!Singleton<Data>.Instance.currentStudent.finished_walkthrough)
        {
            robotMessagePanelControllerSmall.Show();
            robotMessagePanelControllerSmall.SetMessate(Singleton<LocalizationManager>.Instance.GetCurrentTranslation("WalkthroughMission"));
            Singleton<AudioManager>.Instance.WalkthroughMission();
        }
        else
        {
            Singleton<AudioManager>.Instance.StopVoice();
        }
    }

    public void CheckSchoolHours()
    {
        // Only pretest and posttest sprints are blocked outside school hours. Other sprint types
        // show nothing.
        if (!Singleton<Data>.Instance.currentStatistics.in_school_hours && Singleton<Data>.Instance.currentStatistics.sprint_type == "Sprint::Pretest")
        {
            robotMessagePanelControllerSmall.SetMessate("YOU HAVE A PRETEST WAITING! \nYour schools hours are " + Singleton<Data>.Instance.currentStatistics.HoursRange() + " in your schools timezone on weekdays. You cannot take tests outside that range.  You will be re-directed to arcade mode instead of any tests.  Restart the game or play a round to re-check hours");
            robotMessagePanelControllerSmall.Show();
        }
        else if (!Singleton<Data>.Instance.currentStatistics.in_school_hours && Singleton<Data>.Instance.currentStatistics.sprint_type == "Sprint::Posttest")
        {
            robotMessagePanelControllerSmall.SetMessate("YOU HAVE A POSTTEST WAITING! \nYour schools hours are " + Singleton<Data>.Instance.currentStatistics.HoursRange() + " in your schools timezone on weekdays. You cannot take tests outside that range.  You will be re-directed to arcade mode instead of any tests.  Restart the game or play a round to re-check hours");
            robotMessagePanelControllerSmall.Show();
        }
    }

    public void DisableAgentPanel()
    {
        // Dims the label and blocks clicks, but the tour could still point at this tab.
        navigationAgentButtonLabel.alpha = .2f;
        navigationAgentButton.interactable = false;
    }
}
