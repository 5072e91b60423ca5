/*
 * Drives the summary screen after a pretest or posttest sprint. ShowPostTestMenu opens the screen,
 * sets the title and streak, and submits the sprint. SetScore then fills the score, mastery and
 * clock labels according to the sprint type, and attaches the button handlers. Both buttons show a
 * saving indicator and poll every 0.2 seconds until the submit succeeds, then load the next sprint
 * or the dashboard. A failed submit sends the player to login instead.
 */
using TMPro;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PostTestMenuController : MonoBehaviour, IRequestDelegate
{
	public float postTestMinBlur;

	public float postTestMaxBlur = 3f;

	private TextMeshProUGUI postTestLongestStreakLabel;

	private Image postTestMenu;

	private Image postTestPanel;

	private TextMeshProUGUI postTestFractionLabel;

	private TextMeshProUGUI postTestLevelLabel;

	private TextMeshProUGUI postTestScorePercentLabel;

	private TextMeshProUGUI postTestSemiMasteredFractionLabel;

	private TextMeshProUGUI postTestMasteredFractionLabel;

	private TextMeshProUGUI postTestLearningCardsLabel;

	private TextMeshProUGUI postTestLearningCardsDescription;

	private TextMeshProUGUI postTestTimeLabel;

	private TextMeshProUGUI postTestTimeDescription;

	private TextMeshProUGUI postTestNewlyMasteredLabel;

	private TextMeshProUGUI postTestNewlySemiMasteredLabel;

	private TextMeshProUGUI postTestNextRoundDescription;

	private TextMeshProUGUI postTestTitle;

	private Button postTestNextRoundButton;

	private Button postTestMainMenuButton;

	/// <summary>
	/// Set only by RequestSuccess. Both navigation coroutines wait for it.
	/// </summary>
	private bool hasSubmittedSprint;

	/// <summary>
	/// Resolves every UI reference by name through ReferenceManager. The other methods use these
	/// fields without checking them, so Awake must run first.
	/// </summary>
	private void Awake()
	{
		postTestMenu = ReferenceManager.Instance.Find("PostTestMenuBlur").GetComponent<Image>();
		postTestPanel = ReferenceManager.Instance.Find("PostTestPanel").GetComponent<Image>();
		postTestLongestStreakLabel = ReferenceManager.Instance.Find("PostTestLongestStreakLabel")
			.GetComponent<TextMeshProUGUI>();
		postTestFractionLabel = ReferenceManager.Instance.Find("PostTestFractionLabel")
			.GetComponent<TextMeshProUGUI>();
		postTestScorePercentLabel = ReferenceManager.Instance.Find("PostTestScorePercentLabel")
			.GetComponent<TextMeshProUGUI>();
		postTestSemiMasteredFractionLabel = ReferenceManager.Instance.Find("PostTestSemiMasteredFractionLabel")
			.GetComponent<TextMeshProUGUI>();
		postTestMasteredFractionLabel = ReferenceManager.Instance.Find("PostTestMasteredFractionLabel")
			.GetComponent<TextMeshProUGUI>();
		postTestLearningCardsLabel = ReferenceManager.Instance.Find("PostTestLearningCardsLabel")
			.GetComponent<TextMeshProUGUI>();
		postTestLearningCardsDescription = ReferenceManager.Instance.Find("PostTestLearningCardsDescription")
			.GetComponent<TextMeshProUGUI>();
		postTestTimeLabel = ReferenceManager.Instance.Find("PostTestTimeLabel").GetComponent<TextMeshProUGUI>();
		postTestTimeDescription = ReferenceManager.Instance.Find("PostTestTimeDescription")
			.GetComponent<TextMeshProUGUI>();
		postTestNextRoundDescription = ReferenceManager.Instance.Find("PostTestNextRoundDescription")
			.GetComponent<TextMeshProUGUI>();
		postTestTitle = ReferenceManager.Instance.Find("PostTestTitle").GetComponent<TextMeshProUGUI>();
		postTestLevelLabel = ReferenceManager.Instance.Find("PostTestLevelLabel").GetComponent<TextMeshProUGUI>();
		postTestNextRoundButton = ReferenceManager.Instance.Find("PostTestNextRoundButton").GetComponent<Button>();
		postTestMainMenuButton = ReferenceManager.Instance.Find("PostTestMainMenuButton").GetComponent<Button>();
		postTestNewlyMasteredLabel = ReferenceManager.Instance.Find("PostTestNewlyMasteredLabel")
			.GetComponent<TextMeshProUGUI>();
		postTestNewlySemiMasteredLabel = ReferenceManager.Instance.Find("PostTestNewlySemiMasteredLabel")
			.GetComponent<TextMeshProUGUI>();
	}

	private void Start()
	{
		postTestMenu.gameObject.SetActive(false);
	}

	/// <summary>
	/// Nothing happens without a current sprint: the menu stays hidden and nothing is submitted.
	/// The title is set only for the two test types; any other type keeps the existing title text.
	/// </summary>
	public void ShowPostTestMenu()
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Test Shown");
		if (Singleton<Data>.Instance.currentSprint != null)
		{
			postTestMenu.gameObject.SetActive(true);
			if (Singleton<Data>.Instance.currentSprint.type == "Sprint::Pretest")
			{
				postTestTitle.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("PretestSummary");
			}
			if (Singleton<Data>.Instance.currentSprint.type == "Sprint::Posttest")
			{
				postTestTitle.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("PosttestSummary");
			}
			// The longest streak comes from the StateController on this same GameObject.
			postTestLongestStreakLabel.text = gameObject.GetComponent<StateController>().longestStreak.ToString();
			Singleton<RequestHandler>.Instance.del = this;
			Singleton<RequestHandler>.Instance.SubmitSprint();
		}
	}

	public void HidePostTestMenu()
	{
		postTestMenu.gameObject.SetActive(false);
	}

	public void RequestSuccess(string responseText = "")
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Test Submitted Sprint");
		hasSubmittedSprint = true;
	}

	/// <summary>
	/// Disables the next-round button, then sends the player to login with the error.
	/// hasSubmittedSprint stays false, so a pending navigation coroutine keeps polling.
	/// </summary>
	public void RequestError(string ErrorString, int statusCode)
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Test Request Error");
		HideLoadingIndicator();
		Singleton<SceneLoader>.Instance.GoToLoginWithError(ErrorString);
		print("ERROR SUBMITTING SPRINT: " + ErrorString);
	}

	/// <summary>
	/// Dispatches on the sprint type. Sprints that are not pretests or posttests get no labels and
	/// no button handlers.
	/// </summary>
	public void SetScore(int numberCorrect, int numberTotal, float minutes)
	{
		if (Singleton<Data>.Instance.currentSprint != null &&
		    Singleton<Data>.Instance.currentSprint.type == "Sprint::Pretest")
		{
			PretestScoreSet(numberCorrect, numberTotal, minutes);
		}
		if (Singleton<Data>.Instance.currentSprint != null &&
		    Singleton<Data>.Instance.currentSprint.type == "Sprint::Posttest")
		{
			PosttestScoreSet(numberCorrect, numberTotal, minutes);
		}
	}

	private void PretestScoreSet(int numberCorrect, int numberTotal, float minutes)
	{
		// Pads single-digit counts with a leading zero, so 7 correct of 20 shows "07/20".
		postTestFractionLabel.text = ((numberCorrect.ToString().Length != 1) ? numberCorrect.ToString() : ("0" + numberCorrect)) + "/" + ((numberTotal.ToString().Length != 1) ? numberTotal.ToString() : ("0" + numberTotal));
		// Uses float division truncated to an int, so 7 of 20 gives "35%" and 2 of 3 gives "66%".
		// A zero total raises no exception.
		postTestScorePercentLabel.text = ((int)((float)numberCorrect * 1f / ((float)numberTotal * 1f) * 100f)).ToString() + "%";
		// Button handlers are attached here rather than in Start, so the buttons do nothing until
		// SetScore has run for a pretest or posttest.
		postTestNextRoundButton.onClick.AddListener(delegate
		{
			NextTouched();
		});
		postTestMainMenuButton.onClick.AddListener(delegate
		{
			MainMenuTouched();
		});
		SetClock(minutes);
		// The mastery denominators in this class are the fixed text 66, not a value read from the
		// sprint.
		postTestSemiMasteredFractionLabel.text = "0/66";
		postTestNewlySemiMasteredLabel.text = "+0";
		postTestMasteredFractionLabel.text = numberCorrect + "/66";
		postTestNewlyMasteredLabel.text = "+" + numberCorrect;
		// A perfect result needs every answer correct and at most 4 minutes. For example, 20/20 in
		// 4.5 minutes takes the failed branch and shows "+2" cards.
		if (numberCorrect == numberTotal && minutes <= 4f)
		{
			postTestNextRoundDescription.text = Copy.PreTestPerfect(Singleton<Data>.Instance.currentSprint.StrigifiedProcedure(StringCase.Default), Singleton<Data>.Instance.currentSprint.level);
			Singleton<AudioManager>.Instance.PreTestPerfect(Singleton<Data>.Instance.currentSprint.StrigifiedProcedure(StringCase.Default), Singleton<Data>.Instance.currentSprint.level);
			postTestLearningCardsLabel.text = "-";
		}
		else
		{
			postTestNextRoundDescription.text = Copy.PreTestFailed(Singleton<Data>.Instance.currentSprint.StrigifiedProcedure(StringCase.Default), Singleton<Data>.Instance.currentSprint.level);
			Singleton<AudioManager>.Instance.PreTestFailed(Singleton<Data>.Instance.currentSprint.StrigifiedProcedure(StringCase.Default), Singleton<Data>.Instance.currentSprint.level);
			postTestLearningCardsLabel.text = "+2";
		}

		postTestLevelLabel.text = Singleton<Data>.Instance.currentSprint.StrigifiedProcedure(StringCase.Upper) + "\n" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + Singleton<Data>.Instance.currentSprint.level;
	}

	/// <summary>
	/// Fills the posttest labels. A perfect run, meaning all correct within 4 minutes, shows full
	/// mastery. Otherwise mastery is recounted from the attempts and shown as a loss against the
	/// count at load.
	/// </summary>
	private void PosttestScoreSet(int numberCorrect, int numberTotal, float minutes)
	{
		postTestFractionLabel.text = ((numberCorrect.ToString().Length != 1) ? numberCorrect.ToString() : ("0" + numberCorrect)) + "/" + ((numberTotal.ToString().Length != 1) ? numberTotal.ToString() : ("0" + numberTotal));
		postTestScorePercentLabel.text = ((int)((float)numberCorrect * 1f / ((float)numberTotal * 1f) * 100f)).ToString() + "%";
		if (numberCorrect == numberTotal && minutes <= 4f)
		{
			postTestSemiMasteredFractionLabel.text = "0/66";
			postTestNewlySemiMasteredLabel.text = "+0";
			postTestMasteredFractionLabel.text = "66/66";
			postTestLearningCardsLabel.text = "-";
			// The gain is the full denominator minus the count mastered at load, so 50 at load
			// shows "+16".
			postTestNewlyMasteredLabel.text = "+" + (66 - Singleton<Data>.Instance.currentSprint.MasteredAtLoad());
			postTestNextRoundDescription.text = Copy.PostTestPerfect(Singleton<Data>.Instance.currentSprint.StrigifiedProcedure(StringCase.Upper), Singleton<Data>.Instance.currentSprint.level);
			Singleton<AudioManager>.Instance.PostTestPerfect(Singleton<Data>.Instance.currentSprint.StrigifiedProcedure(StringCase.Upper), Singleton<Data>.Instance.currentSprint.level);
		}
		else
		{
			// Starts from the count mastered at load and subtracts one for each incorrect attempt
			// on a problem whose starting mastery is above 6. A problem answered wrong twice is
			// subtracted twice. For example, 50 at load with wrong answers on problems starting at
			// 8 and 3 gives 49.
			int num = Singleton<Data>.Instance.currentSprint.MasteredAtLoad();
			foreach (Attempt attempt in Singleton<Data>.Instance.currentSprint.attempts)
			{
				Problem problemById = Singleton<Data>.Instance.currentSprint.GetProblemById(attempt.problem_id);
				if (attempt.correct == false && Singleton<Data>.Instance.currentSprint.StartingMastery(problemById) > 6)
				{
					num--;
				}
			}
			postTestNewlySemiMasteredLabel.text = "+0";
			postTestSemiMasteredFractionLabel.text = Singleton<Data>.Instance.currentSprint.SemiMasteredAtLoad() + "/66";
			if (numberCorrect != numberTotal)
			{
				postTestMasteredFractionLabel.text = num + "/66";
				postTestNewlyMasteredLabel.text = "-" + (Singleton<Data>.Instance.currentSprint.MasteredAtLoad() - num);
				postTestLearningCardsLabel.text = "+2";
			}
			else
			{
				postTestMasteredFractionLabel.text = ((num == 66) ? "42/66" : (num + "/66"));
				postTestNewlyMasteredLabel.text = ((num == 66) ? "-24" : ("-" + (Singleton<Data>.Instance.currentSprint.MasteredAtLoad() - num)));
				postTestLearningCardsLabel.text = "-";
			}

			postTestNextRoundDescription.text = Copy.PostTestFailed();
			Singleton<AudioManager>.Instance.PostTestFailed();
		}
		SetClock(minutes);
		postTestNextRoundButton.onClick.AddListener(delegate
		{
			NextTouched();
		});
		postTestMainMenuButton.onClick.AddListener(delegate
		{
			MainMenuTouched();
		});
		postTestLevelLabel.text = Singleton<Data>.Instance.currentSprint.StrigifiedProcedure(StringCase.Upper) + "\n" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + Singleton<Data>.Instance.currentSprint.level;
	}

	/// <summary>
	/// Splits fractional minutes into whole minutes and padded seconds, so 2.5 shows "2:30". Times
	/// over 4 minutes turn the label red, and nothing here resets the color.
	/// </summary>
	private void SetClock(float minutes)
	{
		if (minutes > 4f)
		{
			postTestTimeLabel.color = SyneZa.BMColor.Red();
		}
		string text;
		double num = Math.Floor(minutes);
		text = num.ToString();
		// The seconds come from the fractional part times 60, floored, then padded to two digits.
		string text2 = Math.Floor((minutes - (float)Math.Floor(minutes)) * 60f).ToString();
		text2 = ((text2.Length != 1) ? text2 : ("0" + text2));
		postTestTimeLabel.text = text + ":" + text2;
	}

	/// <summary>
	/// Shows the saving indicator and disables both buttons before polling, so a second press
	/// cannot start a second navigation coroutine.
	/// </summary>
	public void NextTouched()
	{
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Test Saving And Moving To NExt");
		Singleton<PersistentUIController>.Instance.SetLoadingText(Singleton<LocalizationManager>.Instance
			.GetCurrentTranslation("Saving"));
		Singleton<PersistentUIController>.Instance.StartIndicator();
		postTestNextRoundButton.interactable = false;
		postTestMainMenuButton.interactable = false;
		StartCoroutine(StartNextGame());
	}

	/// <summary>
	/// Polls every 0.2 seconds by starting a fresh copy of itself until the submit succeeds, then
	/// loads the next sprint.
	/// </summary>
	private IEnumerator StartNextGame()
	{
		if (hasSubmittedSprint)
		{
			Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Test Start Next  Sprint");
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
		Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Test Saving And Moving To Main Menu ");
		Singleton<PersistentUIController>.Instance.SetLoadingText(Singleton<LocalizationManager>.Instance
			.GetCurrentTranslation("Saving"));
		Singleton<PersistentUIController>.Instance.StartIndicator();
		postTestNextRoundButton.interactable = false;
		postTestMainMenuButton.interactable = false;
		StartCoroutine(StartMainMenuGame());
	}

	/// <summary>
	/// Does the same polling as StartNextGame, but navigates to the dashboard once the sprint is
	/// submitted.
	/// </summary>
	private IEnumerator StartMainMenuGame()
	{
		if (hasSubmittedSprint)
		{
			Singleton<JavaScriptCommunicator>.Instance.CacheStep("Post Test Start Main Menu");
			Singleton<SceneLoader>.Instance.NavigateToDashboard();
		}
		else
		{
			yield return new WaitForSeconds(0.2f);
			StartCoroutine(StartMainMenuGame());
		}
	}
	/// <summary>
	/// Sets enabled to false on the next-round Button component. This is the action RequestError
	/// takes before leaving the scene.
	/// </summary>
	public void HideLoadingIndicator()
	{
		postTestNextRoundButton.enabled = false;
	}
}
