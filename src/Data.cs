/*
 * Holds the current session's sprint, student, statistics, leaderboard, schools and game type on a
 * singleton, and wraps sprint access in null-checked helpers. Round timing, credits, attempts and
 * problem counts all go through currentSprint. Each helper does nothing, or returns zero or an
 * empty array, when no sprint is set. ResetComponent swaps in fresh empty objects, and Start picks
 * the day's game type, which NextRoundTitle uses to choose a localized title.
 */
using UnityEngine;
using System;

public class Data : Singleton<Data>
{
	public Sprint currentSprint;
	public Student currentStudent;
	public Statistics currentStatistics;
	public Leaderboard currentLeaderboard;
	public School[] currentSchools;
	public GameType currentGameType;

	/// <summary>
	/// Leaves currentGameType alone, so the day's game choice survives a reset.
	/// </summary>
	public void ResetComponent()
	{
		this.currentSprint = new Sprint ();
		this.currentStudent = new Student ();
		this.currentStatistics = new Statistics ();
		this.currentLeaderboard = new Leaderboard ();
		this.currentSchools = new School[0];
	}

	public override void Awake()
	{
		base.Awake ();

	}


	public override void OnApplicationQuit()
	{
		base.OnApplicationQuit ();
	}

	void Start()
	{
		// Rotates by local calendar day: day 45 gives 0 (Defender), day 46 gives 1 (Platform), day
		// 47 gives 2 (Racing).
		switch ((DateTime.Now.DayOfYear % 3)) {
		case 0:
			this.currentGameType = GameType.Defender;
			break;
		case 1:
			this.currentGameType = GameType.Platform;
			break;
		default:
			this.currentGameType = GameType.Racing;
			break;
		}
	}

	public void AddAttempt(Attempt attempt)
	{
		if (currentSprint != null) {
			currentSprint.AddAttempt(attempt);
		}
	}

	public void AddCredits(int points)
	{
		if (currentSprint != null) {
			currentSprint.points += points;
		}
	}

	public int CurrentCredits()
	{
		if (currentSprint != null) {
			return currentSprint.points;
		}
		return 0;
	}

	public Problem[] CurrentProblems()
	{
		if (currentSprint != null) {
			return currentSprint.problems;
		}
		return new Problem[0];
	}

	public void StartRound()
	{
		if (currentSprint != null) {
			currentSprint.setStartTime (DateTime.UtcNow);
		}
	}

	public void StartRound(DateTime time)
	{
		if (currentSprint != null) {
			currentSprint.setStartTime (time);
		}
	}

	/// <summary>
	/// Measures the round from the sprint's stored start and end times, so StartRound must run
	/// first for the figure to be a round length; the overload below takes the seconds from the
	/// caller instead.
	/// </summary>
	public void EndRound()
	{
		if (currentSprint != null) {
			currentSprint.setEndTime (DateTime.UtcNow);
			currentSprint.gameplay_seconds = (currentSprint._endedAt - currentSprint._startedAt).TotalSeconds;
		}
	}

	public void EndRound(double gameplaySeconds)
	{
		if (currentSprint != null) {
			currentSprint.setEndTime (DateTime.UtcNow);
			currentSprint.gameplay_seconds = gameplaySeconds;
		}
	}

	public int TotalProblems()
	{
		if (currentSprint != null) {
			return currentSprint.problems.Length;
		}
		return 0;
	}

	public int NumberOfAttempts()
	{
		if (currentSprint != null) {
			return currentSprint.attempts.Length;
		}
		return 0;
	}

	/// <summary>
	/// Returns 0 both when no sprint is set and when no attempt is correct.
	/// </summary>
	public int NumberOfCorrectAttempts()
	{
		if (currentSprint != null) {
			int correct = 0;
			foreach (Attempt attempt in currentSprint.attempts) {
				if (attempt.correct) {
					correct++;
				}
			}
			return correct;
		}
		return 0;
	}

	public void SetSprintGameType(string gametype)
	{
		if (currentSprint != null) {
			currentSprint.gametype = gametype;
		}
	}

	/// <summary>
	/// Only pretest and posttest depend on in_school_hours: a Sprint::Pretest outside school hours
	/// falls through to the unlocalized "ARCADE" label, as does any unrecognized sprint_type.
	/// </summary>
	public string NextRoundTitle()
	{
		if (currentStatistics.sprint_type == "Sprint::Game") {
			return NextGameRoundTitle ();
        }
		else if (currentStatistics.sprint_type == "Sprint::Pretest" && currentStatistics.in_school_hours) {
			return LocalizationManager.Instance.GetCurrentTranslation ("Pretest");
		} else if (currentStatistics.sprint_type == "Sprint::Posttest" && currentStatistics.in_school_hours) {
			return LocalizationManager.Instance.GetCurrentTranslation ("Posttest");
		} else if (currentStatistics.sprint_type == "Sprint::Learning") {
			return LocalizationManager.Instance.GetCurrentTranslation ("LearningCards");
		} else {
			return "ARCADE";
		}
	}

	public string NextGameRoundTitle()
	{
		switch(currentGameType)
		{
			case GameType.Defender:
				return LocalizationManager.Instance.GetCurrentTranslation("EarthDefenderTitle");
			case GameType.Platform:
				return LocalizationManager.Instance.GetCurrentTranslation("MoonWalkerTitle");
			case GameType.Racing:
				return LocalizationManager.Instance.GetCurrentTranslation("SpaceRacerTitle");
			case GameType.JetpackParty:
				return LocalizationManager.Instance.GetCurrentTranslation("JetpackpartyTitle");
			default:
				// Reached by CaptureTheFlag and by any other game type not listed above.
				return LocalizationManager.Instance.GetCurrentTranslation("CaptureTheFlagTitle");
		}
	}

	public string GetCourseID()
	{
		return currentStatistics.course_id;
	}
}
