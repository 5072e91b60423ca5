/*
 * Tests the round bookkeeping for a single student. Data.Instance collects attempts, credits and
 * start and end times for its current Sprint. A Sprint tracks mastery against a Statistics object
 * built from a school answer plus the heatmap answer, and it can drop incorrect attempts and
 * report whether it is valid. The tests also cover the equation text a Problem produces, the JSON
 * an Attempt writes, and how Statistics handles parse errors, test dates, beaten levels and school
 * hours. Heatmaps and LoadStatistics build the statistics that the mastery test links into its
 * sprints through SetCurrentStats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Round bookkeeping in Data and Sprint, and the rules of Statistics, Problem and Attempt.</summary>
public class RoundTests
{
    /// <summary>
    /// The order here fixes the key order Heatmaps writes: four operations times levels 1 to 3, so
    /// twelve keys.
    /// </summary>
    static readonly string[] Ops = { "addition", "subtraction", "multiplication", "division" };

    /// <summary>The heatmap_stats answer: each map a JSON text under its key, in the server's order.</summary>
    public static string Heatmaps(Dictionary<string, string> maps)
    {
        var parts = new List<string>();
        foreach (var op in Ops)
            for (int level = 1; level <= 3; level++)
            {
                string key = op + "_level" + level;
                // A key missing from maps still gets an empty map, so every one of the twelve keys
                // is present in the answer.
                string map = maps.TryGetValue(key, out var m) ? m : "{}";
                // Inner quotes are escaped so each map becomes a JSON string value. For example,
                // addition_level1 with {"1+1=?":5} gives
                // "addition_level1_heatmap_hash":"{\"1+1=?\":5}".
                parts.Add("\"" + key + "_heatmap_hash\":\"" + map.Replace("\"", "\\\"") + "\"");
            }
        return "{" + string.Join(",", parts) + "}";
    }

    /// <summary>
    /// The school JSON is parsed first, then the same combined heatmap answer is added once per
    /// operation symbol. The mastery test relies on this to read addition, multiplication and
    /// division maps from one answer.
    /// </summary>
    public static Statistics LoadStatistics(string school, Dictionary<string, string> maps)
    {
        var stats = Statistics.CreateFromJSON(school);
        foreach (var symbol in new[] { "+", "-", "*", "/" }) stats.AddFieldsFromJSON(Heatmaps(maps), symbol);
        return stats;
    }

    /// <summary>
    /// Writes the field names that Problem reads through JsonUtility. blank_position 1, 2 or 3
    /// blanks the first operand, the second operand or the answer, as the equation test shows.
    /// </summary>
    static string ProblemJson(string id, int a, string op, int b, int answer, int blank, int level)
    {
        return "{\"id\":\"" + id + "\",\"first_operand\":" + a + ",\"procedure\":\"" + op + "\",\"second_operand\":" + b
            + ",\"answer\":" + answer + ",\"blank_position\":" + blank + ",\"level\":" + level + "}";
    }

    /// <summary>
    /// Only correct and weight are set; every other Attempt field keeps the value the constructor
    /// gives it.
    /// </summary>
    static Attempt Attempt(Problem p, bool correct, int weight)
    {
        return new Attempt(p) { correct = correct, weight = weight };
    }

    [Fact]
    public void DataKeepsTheRoundsAttemptsCreditsAndTimes()
    {
        // Data.Instance is shared, so the host is reset before the test reads its counts.
        Host.Reset();
        var data = Data.Instance;
        // With no current sprint, the null attempt and the 5 credits are expected to be ignored,
        // so the sum of the three counts stays 0.
        data.currentSprint = null;
        data.AddAttempt(null);
        data.AddCredits(5);
        Assert.Equal(0, data.NumberOfAttempts() + data.CurrentCredits() + data.TotalProblems());
        Assert.Empty(data.CurrentProblems());

        data.currentSprint = Sprint.CreateFromJSON("{\"id\":\"9\",\"type\":\"Sprint::Game\",\"level\":\"\",\"procedure\":\"+\",\"problems\":["
            + ProblemJson("1", 1, "+", 2, 3, 3, 1) + "," + ProblemJson("2", 2, "+", 2, 4, 1, 1) + "]}");
        Assert.True(data.currentSprint.IsValid());
        Assert.Equal("1", data.currentSprint.level);
        var problems = data.CurrentProblems();
        data.AddAttempt(Attempt(problems[0], true, 1));
        data.AddAttempt(Attempt(problems[1], false, 1));
        data.AddAttempt(Attempt(problems[1], true, 1));
        // Only these credits count, because the earlier 5 came while there was no sprint: 5 + 7 =
        // 12.
        data.AddCredits(5);
        data.AddCredits(7);
        Assert.Equal(3, data.NumberOfAttempts());
        Assert.Equal(2, data.NumberOfCorrectAttempts());
        Assert.Equal(12, data.CurrentCredits());

        // started_at is written as year-month-day, then -T, then time with zero-padded
        // milliseconds and a Z, so 45 ms becomes .045.
        data.StartRound(new DateTime(2024, 3, 5, 14, 7, 9, 45));
        Assert.Equal("2024-03-05-T14:07:09.045Z", data.currentSprint.started_at);
        // Starting 90 s in the past and ending now should give about 90 gameplay seconds; the 89
        // to 95 range leaves room for the time the test itself takes.
        data.StartRound(DateTime.UtcNow.AddSeconds(-90));
        data.EndRound();
        Assert.InRange(data.currentSprint.gameplay_seconds, 89, 95);
    }

    [Fact]
    public void SprintMasteryCountsProblemsCrossingSevenAndThreeOncePerRound()
    {
        // The addition level 1 map holds values 5, 1 and 8. Only 8 reaches 7, so one problem is
        // mastered at load; 5 and 8 reach 3, so two are semi-mastered at load.
        var stats = LoadStatistics("{\"school_name\":\"Maple\",\"mastered_problems_count\":3,\"total_problems_count\":10}",
            new Dictionary<string, string>
            {
                { "addition_level1", "{\"1+1=?\":5,\"1+2=?\":1,\"1+3=?\":8}" },
                { "multiplication_level1", "{\"2*3=?\":6}" },
                { "division_level3", "{\"?/2=3\":4}" },
            });
        Assert.True(stats.IsValid());
        Assert.Equal(1, stats.MasteredAtLoad("+", 1));
        Assert.Equal(2, stats.SemiMasteredAtLoad("+", 1));

        var sprint = Sprint.CreateFromJSON("{\"id\":\"9\",\"type\":\"Sprint::Game\",\"level\":\"1\",\"procedure\":\"+\",\"unmastered_problems\":["
            + ProblemJson("a", 1, "+", 1, 2, 3, 1) + "," + ProblemJson("b", 1, "+", 2, 3, 3, 1) + "],\"mastered_problems\":["
            + ProblemJson("c", 1, "+", 3, 4, 3, 1) + "]}");
        // Linking the stats makes the problems start from their heatmap values rather than from
        // zero.
        sprint.SetCurrentStats(stats);
        var a = sprint.GetProblemById("a");
        var b = sprint.GetProblemById("b");
        // A problem listed under mastered_problems is expected to show as mastered.
        Assert.True(sprint.GetProblemById("c").GetDisplayedMastery());

        // Problem a starts at 5, and one correct weight-1 attempt is not enough to reach 7, so
        // nothing is newly mastered and no learning cards unlock yet.
        sprint.AddAttempt(Attempt(a, true, 1));
        Assert.Equal(0, sprint.MasteredSinceLoad());
        Assert.Equal(0, sprint.LearningCardsUnlocked(a));
        sprint.AddAttempt(Attempt(a, false, 1));
        sprint.AddAttempt(Attempt(b, true, 1));
        sprint.AddAttempt(Attempt(b, true, 1));
        // After these attempts a is at 7, so it counts as newly mastered, and b has moved from 1
        // to 3, so it counts as newly semi-mastered. The totals add the load counts: 1 + 1 = 2 and
        // 2 + 1 = 3.
        Assert.Equal(7, sprint.CurrentMastery(a));
        Assert.Equal(1, sprint.MasteredSinceLoad());
        Assert.Equal(2, sprint.MasteredTotal());
        Assert.Equal(1, sprint.SemiMasteredSinceLoad());
        Assert.Equal(3, sprint.SemiMasteredTotal());
        Assert.Equal(2, sprint.LearningCardsUnlocked(a));
        // The second call returns 0, so cards are reported only once per round.
        Assert.Equal(0, sprint.LearningCardsUnlocked(a));

        // The count is changed on the shared stats object, so the new sprint reads 9 once it is
        // linked through SetCurrentStats.
        stats.mastered_problems_count = 9;
        var next = Sprint.CreateFromJSON("{\"type\":\"Sprint::Game\",\"level\":\"1\",\"procedure\":\"+\",\"problems\":[" + ProblemJson("a", 1, "+", 1, 2, 3, 1) + "]}");
        next.SetCurrentStats(stats);
        next.AddAttempt(Attempt(next.problems[0], true, 2));
        Assert.Equal(1, next.LearningCardsUnlocked(next.problems[0]));

        // The heatmaps keep × and ÷ in their keys, and rounds look problems up the same way.
        var times = JsonUtility.FromJson<Problem>(ProblemJson("m", 2, "*", 3, 6, 3, 1));
        var divide = JsonUtility.FromJson<Problem>(ProblemJson("d", 6, "/", 2, 3, 1, 3));
        // The equation text has to match the heatmap keys. 2*3=? reads 6 from
        // multiplication_level1, and ?/2=3 at level 3 reads 4 from division_level3.
        Assert.Equal(6, sprint.StartingMastery(times));
        Assert.Equal(4, sprint.StartingMastery(divide));
    }

    [Fact]
    public void SprintDropsIncorrectAttemptsAndRejectsUnknownProblemsAndEmptyRounds()
    {
        var sprint = Sprint.CreateFromJSON("{\"type\":\"Sprint::Game\",\"level\":\"2\",\"procedure\":\"-\",\"problems\":["
            + ProblemJson("1", 5, "-", 2, 3, 3, 2) + "," + ProblemJson("2", 9, "-", 4, 5, 2, 2) + "]}");
        // With no attempts there is nothing to remove, so the result is null.
        Assert.Null(sprint.RemoveIncorrectAttempt());
        sprint.AddAttempt(Attempt(sprint.problems[0], false, 1));
        sprint.AddAttempt(Attempt(sprint.problems[1], true, 1));
        sprint.AddAttempt(Attempt(sprint.problems[1], false, 1));
        // The test expects both incorrect attempts to be dropped, leaving only the correct one.
        // The returned problem is the one of the last attempt, id 2.
        Assert.Equal("2", sprint.RemoveIncorrectAttempt().id);
        Assert.Single(sprint.attempts);
        Assert.Equal(1, sprint.CorrectAttemptsThisRound());
        // An unknown id throws the plain Exception type; Assert.Throws does not accept a subclass.
        Assert.Throws<Exception>(() => sprint.GetProblemById("7"));
        Assert.Equal(MathProcedure.Subtraction, sprint.GetProcedureEnum());

        Assert.False(Sprint.CreateFromJSON("{\"type\":\"Sprint::Game\",\"level\":\"1\",\"procedure\":\"+\"}").IsValid());
        // Neither round has an id; the first has no problems and the second has no level, and both
        // are expected to be invalid.
        Assert.False(Sprint.CreateFromJSON("{\"type\":\"Sprint::Game\",\"procedure\":\"+\",\"problems\":[" + ProblemJson("1", 1, "+", 1, 2, 3, 1) + "]}").IsValid());
    }

    [Fact]
    public void ProblemsAndAttemptsWriteWhatTheServerAndHeatmapsRead()
    {
        var p = JsonUtility.FromJson<Problem>(ProblemJson("1", 3, "+", 4, 7, 1, 1));
        // Changing blank_position alone moves the ? between the first operand, the second operand
        // and the answer.
        Assert.Equal("?+4=7", p.Equation());
        p.blank_position = 2;
        Assert.Equal("3+?=7", p.Equation());
        p.blank_position = 3;
        Assert.Equal("3+4=?", p.Equation());
        Assert.Equal("3+4=7", p.FullEquation());

        var attempt = new Attempt(p) { correct = true, seconds = 2.5f, attempted_answer = 7, weight = 1 };
        attempt.setEndTime(new DateTime(2024, 12, 1, 9, 0, 0, 5));
        string json = attempt.ToJSON();
        // The object is wrapped under an "attempt" key, with a space after its colon, and
        // problem_id comes first.
        Assert.StartsWith("{\"attempt\": {\"problem_id\":\"1\",\"correct\":true,\"seconds\":2.5,", json);
        Assert.Contains("\"ended_at\":\"2024-12-01-T09:00:00.005Z\"", json);
        // The private start time must not appear in the JSON sent to the server.
        Assert.DoesNotContain("_startedAt", json);
    }

    [Fact]
    public void StatisticsReportsParseErrorsTestsLevelsAndHours()
    {
        var broken = Statistics.CreateFromJSON("<html>oops</html>");
        // Text that fails to parse keeps its first five and last five characters: "<html" + "..."
        // + "html>".
        Assert.Equal("Failed To Parse Statistics - <html...html>", broken.load_error_message);

        var stats = Statistics.CreateFromJSON("{\"school_name\":\"Maple\",\"current_procedure\":\"*\",\"addition_level1_pretest_date\":\"2024-02-03\","
            + "\"addition_level1_posttest_date\":\"\",\"addition_level1_posttest_percent\":100,\"addition_level2_posttest_percent\":95,"
            + "\"schoolday_start_hour\":8,\"schoolday_start_minute\":5,\"schoolday_end_hour\":15,\"schoolday_end_minute\":30}");
        Assert.Null(stats.load_error_message);
        // Parsing succeeded, but IsValid stays false even after the "+" heatmaps are added. In the
        // mastery test, statistics loaded with all four symbols do pass.
        Assert.False(stats.IsValid());
        stats.AddFieldsFromJSON(Heatmaps(new Dictionary<string, string>()), "+");
        Assert.False(stats.IsValid());
        // A non-empty pretest date counts as an attempt, an empty posttest date does not, and
        // level 4 is outside the tracked levels.
        Assert.True(stats.TestHasAnAttempt(MathProcedure.Addition, 1, true));
        Assert.False(stats.TestHasAnAttempt(MathProcedure.Addition, 1, false));
        Assert.False(stats.TestHasAnAttempt(MathProcedure.Addition, 4, true));
        // A posttest score of 100 beats level 1, but 95 does not beat level 2.
        Assert.True(stats.LevelIsBeaten(MathProcedure.Addition, 1));
        Assert.False(stats.LevelIsBeaten(MathProcedure.Addition, 2));
        // The hours are shown on a 12-hour clock with two-digit minutes: 8:05 stays AM and 15:30
        // becomes 3:30 PM.
        Assert.Equal("8:05 AM - 3:30 PM", stats.HoursRange());
        Assert.Equal(MathProcedure.Multiplication, stats.GetCurrentProcedure());
        stats.current_procedure = "?";
        // A procedure symbol that is not recognized comes back as Division.
        Assert.Equal(MathProcedure.Division, stats.GetCurrentProcedure());
    }
}
