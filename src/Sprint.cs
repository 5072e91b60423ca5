/*
 * Holds one practice round: its problems, attempts, score, timing and device details.
 * CreateFromJSON builds it with Unity's JsonUtility, replaces null arrays with empty ones, and
 * stamps version and device fields; ToJSON writes it back out. The mastery queries add a starting
 * value, looked up in the Statistics passed to SetCurrentStats, to credits summed from this
 * round's attempts. SetCurrentStats must therefore run before StartingMastery or any method built
 * on it, or current_statistics is null. AddAttempt grows the attempts array, and
 * RemoveIncorrectAttempt shrinks it.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
public class Sprint
{
    // ---- Member Variables ---- \\

    public string created_at;

    public string updated_at;

    public string id;

    public string type;

    public string level;

    public string procedure;

    public bool arcade;

    public string student_id;

    public Problem[] problems;

    public Problem[] mastered_problems;

    public Problem[] unmastered_problems;

    public Attempt[] attempts;

    public int points;

    public int high_streak;

    /// <summary>
    /// DateTime is not a type JsonUtility serializes, so setStartTime and setEndTime also store
    /// string copies in started_at and ended_at for the JSON.
    /// </summary>
    public DateTime _startedAt;

    public DateTime _endedAt;

    public string started_at;

    public string ended_at;

    public double gameplay_seconds;

    public string gametype;

    public string build_version;

    public string api_version;

    /// <summary>
    /// Private and unmarked, so JsonUtility neither reads nor writes it; it is only set through
    /// SetCurrentStats.
    /// </summary>
    Statistics current_statistics;

    bool has_mastered_a_problem;

    /// <summary>
    /// Latch that lets LearningCardsUnlocked report a newly reached mastery only once per Sprint.
    /// </summary>
    bool alreadyUnlockedLearningCard;

    public string device_type;

    public string device_model;

    public string device_os;

    public string device_system_memory;

    bool is_mastered;

    public static Sprint CreateFromJSON(string jsonString)
    {
        // Arrays can come back null; emptying them lets IsValid, the attempt sums, ToString and
        // GetProblemById iterate without null checks.
        Sprint sprint = JsonUtility.FromJson<Sprint>(jsonString);
        if(sprint.problems == null) {
            sprint.problems = new Problem[]{};
        }
        if(sprint.unmastered_problems == null) {
            sprint.unmastered_problems = new Problem[]{};
        }
        if(sprint.mastered_problems == null) {
            sprint.mastered_problems = new Problem[]{};
        }
        if(sprint.attempts == null) {
            sprint.attempts = new Attempt[]{};
        }
        // Only an exactly empty level becomes "1"; a null level is left as it is, and IsValid then
        // rejects the sprint.
        if(sprint.level == string.Empty) {
            sprint.level = "1";
        }
        // These overwrite any values read from the JSON, so ToJSON always reports this build and
        // device.
        sprint.api_version = "v5";
        sprint.build_version = "8.2";
        sprint.device_type = SystemInfo.deviceType.ToString();
        sprint.device_model = SystemInfo.deviceModel;
        sprint.device_os = SystemInfo.operatingSystem;
        // systemMemorySize is in megabytes, so a device reporting 4096 is stored as "4096MB".
        sprint.device_system_memory = SystemInfo.systemMemorySize.ToString() + "MB";

        // Set all already mastered problems to already mastered
        foreach (Problem problem in sprint.mastered_problems)
        {
            problem.SetDisplayedMastery(true);
        }

        return sprint;
    }

    // Checks that all non-nullable values are present and that there is at least one problem
    public bool IsValid()
    {
        // Relies on the arrays being non-null, as CreateFromJSON ensures. A sprint passes if any
        // one of the three problem arrays has an entry.
        return type != null && procedure != null && level != null && 
            !(problems.Length == 0 && unmastered_problems.Length == 0 && mastered_problems.Length == 0);
    }

    public void setStartTime(DateTime time) {
        _startedAt = time;
        // In this custom format, Z is not a specifier and is copied literally, whatever the
        // DateTime's Kind. The hyphen before T is part of the output.
        string dateFormat = "yyyy-MM-dd-THH:mm:ss.fffZ";
        this.started_at = time.ToString(dateFormat);
    }

    public void setEndTime(DateTime time) {
        _endedAt = time;
        string dateFormat = "yyyy-MM-dd-THH:mm:ss.fffZ";
        this.ended_at = time.ToString(dateFormat);
    }

    public void SetCurrentStats(Statistics stats) {
        current_statistics = stats;
    }

    /// <summary>
    /// Despite its name, this is the setter; the parameterless overload reads the value back.
    /// </summary>
    public void GetIsMastered(bool mastered) {
        this.is_mastered = mastered;
    }

    public int StartingMastery(Problem problem)
    {
        // Picks the heatmap for this operator and level and looks up the problem's Equation() key.
        // Any level other than 1 or 2 uses the level 3 table. An operator other than the four
        // listed gives 0.
        if (problem.procedure == "+")
        {
            switch (problem.level) {
            case 1:
                return Convert.ToInt32(current_statistics.addition_level1_heatmap_hash[problem.Equation()]);
            case 2:
                return Convert.ToInt32(current_statistics.addition_level2_heatmap_hash[problem.Equation()]);
            default:
                return Convert.ToInt32(current_statistics.addition_level3_heatmap_hash[problem.Equation()]);
            }
        }
        else if (problem.procedure == "-")
        {
            switch (problem.level) {
            case 1:
                return Convert.ToInt32(current_statistics.subtraction_level1_heatmap_hash[problem.Equation()]);
            case 2:
                return Convert.ToInt32(current_statistics.subtraction_level2_heatmap_hash[problem.Equation()]);
            default:
                return Convert.ToInt32(current_statistics.subtraction_level3_heatmap_hash[problem.Equation()]);
            }
        }
        else if (problem.procedure == "/")
        {
            switch (problem.level) {
            case 1:
                return Convert.ToInt32(current_statistics.division_level1_heatmap_hash[problem.Equation()]);
            case 2:
                return Convert.ToInt32(current_statistics.division_level2_heatmap_hash[problem.Equation()]);
            default:
                return Convert.ToInt32(current_statistics.division_level3_heatmap_hash[problem.Equation()]);
            }
        }
        else if (problem.procedure == "*")
        {
            switch (problem.level) {
            case 1:
                return Convert.ToInt32(current_statistics.multiplication_level1_heatmap_hash[problem.Equation()]);
            case 2:
                return Convert.ToInt32(current_statistics.multiplication_level2_heatmap_hash[problem.Equation()]);
            default:
                return Convert.ToInt32(current_statistics.multiplication_level3_heatmap_hash[problem.Equation()]);
            }
        }
        return 0;
    }

    public int CurrentMastery(Problem problem) {
        int startingMastery = StartingMastery(problem);
        int masteryCreditsThisRound = MasteryCreditsThisRound(problem);
        // Example: a starting mastery of 5 plus attempt weights of 1 and 1 gives 7.
        return startingMastery + masteryCreditsThisRound;
    }

    public int MasteredSinceLoad() {
        int newlyMastered = 0;
        foreach (Problem problem in unmastered_problems) {
            int startingMastery = StartingMastery(problem);
            int masteryCreditsThisRound = MasteryCreditsThisRound(problem);
            // Counts a problem only if this round took it across 7. For example, starting 6 plus 1
            // credit counts, but starting 7 does not. Only unmastered_problems are scanned.
            if (startingMastery < 7 && startingMastery + masteryCreditsThisRound >= 7) {
                newlyMastered++;
            }
        }
        return newlyMastered;
    }

    public int MasteredTotal() {
        return MasteredAtLoad() + MasteredSinceLoad();
    }

    public int SemiMasteredAtLoad() {
        // The level string is parsed with Convert.ToInt32, which throws for non-numeric text.
        return current_statistics.SemiMasteredAtLoad(procedure, Convert.ToInt32(level));
    }

    public int SemiMasteredSinceLoad() {
        int newlySemiMastered = 0;
        foreach (Problem problem in unmastered_problems) {
            int startingMastery = StartingMastery(problem);
            // Semi-mastery uses the count of correct attempts rather than their weights, with a
            // threshold of 3. For example, starting at 1 with 2 correct attempts counts.
            int masteryCreditsThisRound = CorrectAttemptsThisRound(problem);
            if (startingMastery < 3 && startingMastery + masteryCreditsThisRound >= 3) {
                newlySemiMastered++;
            }
        }
        return newlySemiMastered;
    }

    public int SemiMasteredTotal() {
        return SemiMasteredAtLoad() + SemiMasteredSinceLoad();
    }

    public bool GetIsMastered() {
        return is_mastered;
    }

    public int MasteryCreditsThisRound(Problem problem) {
        // Every attempt on this problem adds its weight, whether or not it is marked correct;
        // attempts on other problems add 0.
        var correctAttempts = attempts.Select(x => x.problem_id == problem.id ? x.weight : 0);
        return correctAttempts.Sum();
    }

    public int CorrectAttemptsThisRound(Problem problem) {
        // Convert.ToInt32 turns true into 1 and false into 0, so this counts the correct attempts
        // on one problem.
        var correctAttempts = attempts.Select(x => x.problem_id == problem.id ? Convert.ToInt32(x.correct) : 0);
        return correctAttempts.Sum();
    }

    public int CorrectAttemptsThisRound() {
        // Same count, but across every problem in the round.
        var correctAttempts = attempts.Select(x => Convert.ToInt32(x.correct));
        return (correctAttempts.Sum());

    }

    public Problem RemoveIncorrectAttempt() {
        Problem incorrectProblem = null;
        // If several attempts are incorrect, the problem of the last one wins. With none, the
        // method returns null. GetProblemById throws if that attempt's id matches no problem.
        foreach (Attempt attempt in attempts) {
            if (!attempt.correct) {
                incorrectProblem = GetProblemById(attempt.problem_id);
            }
        }
        // Drops every incorrect attempt, not just the one whose problem is returned.
        attempts = Array.FindAll(attempts, delegate(Attempt a) { return a.correct; } );
        return incorrectProblem;
    }

    public string StrigifiedProcedure(StringCase stringCase = StringCase.Default)
    {
        // Returns a localized name chosen by operator and case. An unrecognized operator gets a
        // fixed English string that is not translated.
        if (this.procedure == "+")
        {
            switch (stringCase)
            {
            case StringCase.Lower:
                return LocalizationManager.Instance.GetCurrentTranslation("AdditionLowerCase");
            case StringCase.Upper:
                return LocalizationManager.Instance.GetCurrentTranslation("AdditionUpperCase");
            default:
                return LocalizationManager.Instance.GetCurrentTranslation("Addition");
            }
        }
        else if (this.procedure == "-")
        {
            switch (stringCase)
            {
            case StringCase.Lower:
                return LocalizationManager.Instance.GetCurrentTranslation("SubtractionLowerCase");
            case StringCase.Upper:
                return LocalizationManager.Instance.GetCurrentTranslation("SubtractionUpperCase");
            default:
                return LocalizationManager.Instance.GetCurrentTranslation("Subtraction");
            }
        }
        else if (this.procedure == "/")
        {
            switch (stringCase)
            {
            case StringCase.Lower:
                return LocalizationManager.Instance.GetCurrentTranslation("DivisionLowerCase");
            case StringCase.Upper:
                return LocalizationManager.Instance.GetCurrentTranslation("DivisionUpperCase");
            default:
                return LocalizationManager.Instance.GetCurrentTranslation("Division");
            }
        }
        else if (this.procedure == "*")
        {
            switch (stringCase)
            {
            case StringCase.Lower:
                return LocalizationManager.Instance.GetCurrentTranslation("MultiplicationLowerCase");
            case StringCase.Upper:
                return LocalizationManager.Instance.GetCurrentTranslation("MultiplicationUpperCase");
            default:
                return LocalizationManager.Instance.GetCurrentTranslation("Multiplication");
            }
        }
        else
        {
            return "UNKNOWN OPERATION";
        }
    }

    public MathProcedure GetProcedureEnum()
    {
        // Anything other than "+", "-" or "*", including null, falls through to Division.
        if (this.procedure == "+")
            return MathProcedure.Addition;
        else if (this.procedure == "-")
            return MathProcedure.Subtraction;
        else if (this.procedure == "*")
            return MathProcedure.Multiplication;
        else // division
            return MathProcedure.Division;
    }

    public string ToJSON()
    {
        // Wraps the serialized fields under a top-level "sprint" key. Private fields such as
        // current_statistics are not included.
        string jsonString = "{\"sprint\": " + JsonUtility.ToJson(this) + "}";
        return jsonString;
    }

    public override string ToString()
    {
        string result = "Sprint:{\n";
        result = result + "Points: " + points + ":";
        result += "Problems: {";
        foreach (Problem problem in problems)
        {
            result += problem.ToString();
        }
        result += "\n}\n";
        result += "Attempts: {";
        foreach (Attempt attempt in attempts)
        {
            result += attempt.ToString();
        }
        result += "\n}";
        result += "\n}\n";
        return result;
    }

    // Gets the problem by id.
    public Problem GetProblemById(string id)
    {
        // Searches problems, then mastered_problems, then unmastered_problems, and the first id
        // match wins.
        foreach(Problem problem in problems.Concat(mastered_problems).Concat(unmastered_problems))
        {
            if(problem.id == id)
                return problem;
        }

        // The message lists only ids from problems, not from the other two arrays.
        Exception e = new System.Exception("Could not find problem with id = " + id + ", problem ids = " + string.Join(",", problems.Select(x => x.id).ToArray()));
        throw e;
    }

	/// <summary>
	/// Returns 0 once a card has been unlocked in this sprint. Otherwise it checks whether this
	/// problem just crossed 7, as MasteredSinceLoad does. On crossing, the result depends on the
	/// Statistics counts: 0 if every problem is already mastered, 1 if one short, else 2. For
	/// example, 9 of 10 mastered gives 1.
	/// </summary>
	public int LearningCardsUnlocked(Problem problem) {
        if(this.alreadyUnlockedLearningCard)
            return 0;
        int startingMastery = StartingMastery(problem);
        int masteryCreditsThisRound = MasteryCreditsThisRound(problem);
        if (startingMastery < 7 && startingMastery + masteryCreditsThisRound >= 7) {
            this.alreadyUnlockedLearningCard = true;
            if (current_statistics.mastered_problems_count == current_statistics.total_problems_count)
                return 0;
            else if (current_statistics.mastered_problems_count == current_statistics.total_problems_count - 1)
                return 1;
            else
                return 2;
        }
        return 0;
	}

    public float MathProblemDuration() {
        // Both times must have been set, or the DateTime defaults are subtracted. For example, 90
        // seconds between start and end gives 1.5.
        return (float)(this._endedAt - this._startedAt).TotalMinutes;
    }

    public void AddAttempt(Attempt attempt) {
        // Extend array
        Attempt[] newAttempts = new Attempt[attempts != null ? attempts.Length + 1: 1];

        // Copy over data in array to new array
        for(int i = 0; attempts != null && i < attempts.Length; ++i)
                newAttempts[i] = attempts[i];
        // append new attempt to end of new array
        newAttempts[newAttempts.Length - 1] = attempt;

        // set this objects attempt array to new array
        attempts = newAttempts;

    }

    public int MasteredAtLoad() {
        // Delegates to Statistics with the level parsed as an int, as SemiMasteredAtLoad does.
        return current_statistics.MasteredAtLoad(procedure, Convert.ToInt32(level));
    }
}
