using Photon;
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Summary screen shown after a multiplayer round. It submits the sprint, has the master update the
/// round, fetches stats, and holds navigation until that chain finishes and the client has left
/// Photon.
/// </summary>
public class PostMultiGameMenuController : MonoBehaviour, IRequestDelegate
{
	private GameObject postMultiMenu;

	private TextMeshProUGUI postMultiCreditsEarnedLabel;

	private TextMeshProUGUI postMultiPlaceLabel;

	private TextMeshProUGUI postMultiLearningCardsLabel;

	private TextMeshProUGUI postMultiNewlyMasteredLabel;

	private TextMeshProUGUI postMultiMasteredFractionLabel;

	private TextMeshProUGUI postMultiSemiMasteredFractionLabel;

	private TextMeshProUGUI postMultiNewlySemiMasteredLabel;

	private TextMeshProUGUI postMultiLevelLabel;

	private Button postMultiMainMenuButton;

	private Button postMultiNextRoundButton;

	/// <summary>
	/// Set only once the GetStats response arrives, the last step of the request chain. Both
	/// navigation coroutines wait on it.
	/// </summary>
	private bool finishedWithRequests;

	/// <summary>
	/// Only the master client sends the multiplayer round update. Other clients skip that request
	/// and go straight on to GetStats.
	/// </summary>
	public bool isMaster;

	/// <summary>
	/// Left at its default, SubmitSprint (the first enum member). That matches the first request
	/// ShowPostMultiMenu sends, so the first RequestSuccess is treated as the sprint submission.
	/// </summary>
	private RequestType requestType;

	private HUDRankingPanelController rankingPanelContoller;

	private JetpackPartyNetworkManager jetpackPartyNetworkManager;

	private CaptureTheFlagNetworkManager captureTheFlagNetworkManager;

	private IEventController eventController;

	private void Awake()
	{
		postMultiMenu = ReferenceManager.Instance.Find("PostMultMenuBlur");
		postMultiCreditsEarnedLabel = ReferenceManager.Instance.Find("PostMultiCreditsEarnedLabel")
			.GetComponent<TextMeshProUGUI>();
		postMultiPlaceLabel = ReferenceManager.Instance.Find("PostMultiPlaceLabel").GetComponent<TextMeshProUGUI>();
		postMultiLearningCardsLabel = ReferenceManager.Instance.Find("PostMultiLearningCardsLabel")
			.GetComponent<TextMeshProUGUI>();
		postMultiNewlyMasteredLabel = ReferenceManager.Instance.Find("PostMultiNewlyMasteredLabel")
			.GetComponent<TextMeshProUGUI>();
		postMultiMasteredFractionLabel = ReferenceManager.Instance.Find("PostMultiMasteredFractionLabel")
			.GetComponent<TextMeshProUGUI>();
		postMultiSemiMasteredFractionLabel = ReferenceManager.Instance.Find("PostMultiSemiMasteredFractionLabel")
			.GetComponent<TextMeshProUGUI>();
		postMultiNewlySemiMasteredLabel = ReferenceManager.Instance.Find("PostMultiNewlySemiMasteredLabel")
			.GetComponent<TextMeshProUGUI>();
		postMultiLevelLabel = ReferenceManager.Instance.Find("PostMultiLevelLabel").GetComponent<TextMeshProUGUI>();
		postMultiNextRoundButton = ReferenceManager.Instance.Find("PostMultiNextRoundButton")
			.GetComponent<Button>();
		postMultiMainMenuButton = ReferenceManager.Instance.Find("PostMultiMainMenuButton").GetComponent<Button>();
		rankingPanelContoller = ReferenceManager.Instance.Find("PostMultiRankingPanel")
			.GetComponent<HUDRankingPanelController>();
		// The same EventController object carries a different network manager per game type. Only
		// the matching field is filled, and the other stays null.
		if (Singleton<Data>.Instance.currentGameType == GameType.JetpackParty)
		{
			jetpackPartyNetworkManager = GameObject.FindGameObjectWithTag("EventController")
				.GetComponent<JetpackPartyNetworkManager>();
		}
		else
		{
			captureTheFlagNetworkManager = GameObject.FindGameObjectWithTag("EventController")
				.GetComponent<CaptureTheFlagNetworkManager>();
		}
		eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(IEventController))
			as IEventController;
	}

	private void Start()
	{
		// Starts hidden so it appears only through ShowPostMultiMenu at round end.
		postMultiMenu.SetActive(false);
		postMultiNextRoundButton.onClick.AddListener(delegate
		{
			NextTouched();
		});
		postMultiMainMenuButton.onClick.AddListener(delegate
		{
			MainMenuTouched();
		});
	}

	public void ShowPostMultiMenu()
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Multi Shown");
		postMultiMenu.SetActive(true);
		if (Singleton<Data>.Instance.currentSprint != null)
		{
			postMultiCreditsEarnedLabel.text = "<sprite=0> " + Singleton<Data>.Instance.currentSprint.points;
			// Default placing, used when this player is not found in the ordered list.
			postMultiPlaceLabel.text = "1<size=-10>st";
			postMultiLevelLabel.text = Singleton<Data>.Instance.currentSprint.StrigifiedProcedure(StringCase.Upper) + "\n" +
			                           Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") +
			                           Singleton<Data>.Instance.currentSprint.level;
			int num = Singleton<Data>.Instance.currentSprint.MasteredTotal();
			int num2 = Singleton<Data>.Instance.currentSprint.SemiMasteredTotal();
			int num3 = Singleton<Data>.Instance.currentSprint.MasteredSinceLoad();
			int num4 = Singleton<Data>.Instance.currentSprint.SemiMasteredSinceLoad();
			postMultiMasteredFractionLabel.text = num + "/" +
			                                      Singleton<Data>.Instance.currentStatistics.total_problems_count;
			// The semi-mastered total includes the mastered ones, so mastered is subtracted to
			// show only the semi-only count. Example: 30 semi-mastered and 20 mastered shows
			// "10/…".
			postMultiSemiMasteredFractionLabel.text = num2 - num + "/" +
			                                          Singleton<Data>.Instance.currentStatistics.total_problems_count;
			postMultiNewlyMasteredLabel.text = num3.ToString();
			postMultiNewlySemiMasteredLabel.text = num4.ToString();
			// Two learning cards are awarded only if something was mastered this session and at
			// least two problems are still unmastered. With one left the award is +1, and with
			// none, or nothing newly mastered, it is +0.
			if (Singleton<Data>.Instance.currentSprint.MasteredSinceLoad() > 0 &&
			    Singleton<Data>.Instance.currentSprint.MasteredTotal() <
			    Singleton<Data>.Instance.currentStatistics.total_problems_count - 1)
			{
				postMultiLearningCardsLabel.text = "+2";
			}
			else if (Singleton<Data>.Instance.currentSprint.MasteredSinceLoad() > 0 &&
			         Singleton<Data>.Instance.currentSprint.MasteredTotal() <
			         Singleton<Data>.Instance.currentStatistics.total_problems_count)
			{
				postMultiLearningCardsLabel.text = "+1";
			}
			else
			{
				postMultiLearningCardsLabel.text = "+0";
			}
			IOrderedEnumerable<PhotonPlayerWrapper> orderedPhotonIds =
				Singleton<MultiplayerData>.Instance.JetpackPartyOrderedPlayers();
			// The list index is the placing, so index 0 is 1st. Only the first four places have
			// labels; from 5th on the default "1st" label stays.
			for (int i = 0; i < orderedPhotonIds.Count(); i++)
			{
				// ToArray re-evaluates the ordered query on every pass of the loop.
				PhotonPlayerWrapper photonPlayerWrapper = orderedPhotonIds.ToArray()[i];
				if (photonPlayerWrapper.photonPlayer == PhotonNetwork.player)
				{
					switch (i)
					{
						case 0:
							postMultiPlaceLabel.text = "1<size=-10>st";
							break;
						case 1:
							postMultiPlaceLabel.text = "2<size=-10>nd";
							break;
						case 2:
							postMultiPlaceLabel.text = "3<size=-10>rd";
							break;
						case 3:
							postMultiPlaceLabel.text = "4<size=-10>th";
							break;
					}
				}
			}
			// The board is refreshed before the scores are pushed and the sprint is sent, so it
			// shows the standings as they are at round end.
			rankingPanelContoller.UpdateBoard();
			Singleton<MultiplayerData>.Instance.UpdateMultiplayerRoundScores();
			// The delegate must be set before each request so its RequestSuccess or RequestError
			// callback comes back to this controller.
			Singleton<RequestHandler>.Instance.del = this;
			Singleton<RequestHandler>.Instance.SubmitSprint();
		}
	}

	public void HidePostMultiMenu()
	{
		postMultiMenu.SetActive(false);
	}

	/// <summary>
	/// Acts as a three-step state machine driven by requestType: SubmitSprint, then
	/// UpdateMultiplayerRound, then GetStats. Each success starts the next request.
	/// </summary>
	public void RequestSuccess(string responseText = "")
	{
		if (requestType == RequestType.GetStats)
		{
			Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Multi Got Stats");
			finishedWithRequests = true;
			return;
		}
		if (requestType == RequestType.SubmitSprint)
		{
			Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Multi Submitted Sprints");
			// The type is advanced before the request goes out, so its success callback falls
			// through to the GetStats step.
			requestType = RequestType.UpdateMultiplayerRound;
			Singleton<RequestHandler>.Instance.del = this;
			if (isMaster)
			{
				Singleton<RequestHandler>.Instance.SubmitMultiplayerRoundUpdate();
				return;
			}
			requestType = RequestType.UpdateMultiplayerRound;
			// Clients that are not the master fake a successful round update so the chain still
			// reaches GetStats.
			RequestSuccess();
			return;
		}
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Multi Updated Multiplayer Round");
		requestType = RequestType.GetStats;
		Singleton<RequestHandler>.Instance.del = this;
		Singleton<RequestHandler>.Instance.GetStats();
			rankingPanelContoller.UpdateBoard();
	}

	public void RequestError(string ErrorString, int statusCode)
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Multi Request Error");
		// Any failed request in the chain sends the player to login with the error text, and
		// finishedWithRequests is never set.
		Singleton<SceneLoader>.Instance.GoToLoginWithError(ErrorString);
	}

	public void NextTouched()
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Multi Next Touched");
		postMultiNextRoundButton.interactable = false;
		postMultiMainMenuButton.interactable = false;
		// Both buttons are disabled first so a second tap cannot start a second waiting coroutine.
		StartCoroutine(StartNextGame());
	}

	private IEnumerator StartNextGame()
	{
		Singleton<PersistentUIController>.Instance.SetLoadingText("Saving and Moving to Next");
		Singleton<PersistentUIController>.Instance.StartIndicator();
		// The scene changes only after every request has finished and Photon has disconnected.
		// Until then the coroutine checks again every 0.2 s by starting a fresh copy of itself.
		if (finishedWithRequests && IsDisconnectedFromPhoton())
		{
			eventController.PrepareToChangeScenes();
			Singleton<SceneLoader>.Instance.LoadNextGameSprint();
		}
		else
		{
			yield return new WaitForSeconds(0.2f);
			StartCoroutine(StartNextGame());
		}
	}

	public void MainMenuTouched()
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Multi Main Menu Touched");
		postMultiNextRoundButton.interactable = false;
		postMultiMainMenuButton.interactable = false;
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Multi Main Menu interactable set false: starting coroutines");
		if (gameObject == null)
		{
			Singleton<JavaScriptCommunicator>.Instance.ReportError("PostMultiGameMenuController GO Null");
		}
		if (!gameObject.activeInHierarchy)
		{
			Singleton<JavaScriptCommunicator>.Instance.ReportError("PostMultiGameMenuController GO Not Active!");
		}
		StartCoroutine(StartMainMenuProcess());
	}
	private IEnumerator StartMainMenuProcess()
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Multi StartMainMenuProcess Started");
		Singleton<PersistentUIController>.Instance.SetLoadingText("Saving and moving to Main Menu");
		Singleton<PersistentUIController>.Instance.StartIndicator();
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Multi StartMainMenuProcess Indicator Set");
		// Polls every 0.2 s until the request chain has finished and the client has left Photon.
		while (!finishedWithRequests || !IsDisconnectedFromPhoton())
		{
			yield return new WaitForSeconds(0.2f);
		}

		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Multi StartMainMenuProcess submitted, nagivating to dash");
		// PrepareToChangeScenes runs before navigation so the event controller can tear down
		// before the scene unloads.
		eventController.PrepareToChangeScenes();
		Singleton<SceneLoader>.Instance.NavigateToDashboard();
	}

	private bool IsDisconnectedFromPhoton()
	{
		// JetpackParty asks its network manager. Other game types check the Photon connection directly.
		return Singleton<Data>.Instance.currentGameType == GameType.JetpackParty
			? jetpackPartyNetworkManager.IsDisconnectedFromPhoton()
			: !PhotonNetwork.connected;
	}
		
	private enum RequestType
	{
		SubmitSprint,
		GetStats,
		UpdateMultiplayerRound
	}
}
