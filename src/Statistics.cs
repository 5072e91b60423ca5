/*
 * Holds one student's progress snapshot decoded from server JSON: school and schedule details,
 * per-operation scores, pretest and posttest results for levels 1 to 3, and per-problem heatmap
 * counts. CreateFromJSON builds an instance, and AddFieldsFromJSON overlays further JSON onto it.
 * When AddFieldsFromJSON is given an operator symbol, it also cuts that operation's three heatmaps
 * out of the raw text and converts them to dictionaries. Exceptions while parsing are caught and
 * recorded in load_error_message, and PostLoadProcess must be called separately to mark the data
 * as loaded. The query methods pick fields by operation, given as MathProcedure or as a symbol,
 * and by level, then turn them into display strings, partly through the LocalizationManager
 * singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Public fields are matched by name to keys of the incoming JSON. In this class the Hashtable and
/// Dictionary heatmap fields are assigned only by PostHeatmapLoadProcess, one operation at a time.
/// </summary>
[Serializable]
public class Statistics
{
	/// <summary>
	/// CreateFromJSON or AddFieldsFromJSON set this to a short failure text when parsing throws.
	/// PostLoadProcess clears it to String.Empty.
	/// </summary>
	public String load_error_message;
	public String school_name;
	public String school_id;
	public String school_location;
	public String course_name;
	public String course_id;
	public String current_grade;
	public String sprint_type;
	public int credits;
	public bool has_completed_a_learning_card_round;
	/// <summary>
	/// HoursRange reads these as 24-hour values: an hour above 12 has 12 subtracted and is labelled
	/// PM.
	/// </summary>
	public int schoolday_start_hour;
	public int schoolday_start_minute;
	public int schoolday_end_hour;
	public int schoolday_end_minute;
	public int schoolday_timezone_offset;
	public bool in_school_hours;
	public int current_level;
	/// <summary>
	/// Holds an operator symbol. GetCurrentProcedure maps "+", "-" and "*" to their MathProcedure
	/// values and treats anything else as Division.
	/// </summary>
	public String current_procedure;
	public int addition_score;
	public int addition_high_score;
	public int addition_high_streak;
	/// <summary>
	/// LevelIsBeaten compares posttest percents with exactly 100. The display-label methods show
	/// both pretest and posttest percents with a trailing %.
	/// </summary>
	public int addition_level1_pretest_percent;
	public int addition_level1_posttest_percent;
	public int addition_level2_pretest_percent;
	public int addition_level2_posttest_percent;
	public int addition_level3_pretest_percent;
	public int addition_level3_posttest_percent;
	/// <summary>
	/// TestHasAnAttempt treats an empty date string as a test never taken. TestDate parses a
	/// non-empty one with Convert.ToDateTime, so it must be in a form that call accepts.
	/// </summary>
	public String addition_level1_pretest_date;
	public String addition_level1_posttest_date;
	public String addition_level2_pretest_date;
	public String addition_level2_posttest_date;
	public String addition_level3_pretest_date;
	public String addition_level3_posttest_date;
	/// <summary>
	/// Only TestFailureStringForStats reads these durations: a full score with a duration above 4
	/// yields the FailedComplete text.
	/// </summary>
	public float addition_level1_pretest_duration;
	public float addition_level2_pretest_duration;
	public float addition_level3_pretest_duration;
	public float addition_level1_posttest_duration;
	public float addition_level2_posttest_duration;
	public float addition_level3_posttest_duration;
	public int subtraction_score;
	public int subtraction_high_score;
	public int subtraction_high_streak;
	public int subtraction_level1_pretest_percent;
	public int subtraction_level1_posttest_percent;
	public int subtraction_level2_pretest_percent;
	public int subtraction_level2_posttest_percent;
	public int subtraction_level3_pretest_percent;
	public int subtraction_level3_posttest_percent;
	public String subtraction_level1_pretest_date;
	public String subtraction_level1_posttest_date;
	public String subtraction_level2_pretest_date;
	public String subtraction_level2_posttest_date;
	public String subtraction_level3_pretest_date;
	public String subtraction_level3_posttest_date;
	public String subtraction_level1_duration;
	public String subtraction_level2_duration;
	public String subtraction_level3_duration;
	public float subtraction_level1_pretest_duration;
	public float subtraction_level2_pretest_duration;
	public float subtraction_level3_pretest_duration;
	public float subtraction_level1_posttest_duration;
	public float subtraction_level2_posttest_duration;
	public float subtraction_level3_posttest_duration;
	public int division_score;
	public int division_high_score;
	public int division_high_streak;
	public int division_level1_pretest_percent;
	public int division_level1_posttest_percent;
	public int division_level2_pretest_percent;
	public int division_level2_posttest_percent;
	public int division_level3_pretest_percent;
	public int division_level3_posttest_percent;
	public String division_level1_pretest_date;
	public String division_level1_posttest_date;
	public String division_level2_pretest_date;
	public String division_level2_posttest_date;
	public String division_level3_pretest_date;
	public String division_level3_posttest_date;
	public float division_level1_pretest_duration;
	public float division_level2_pretest_duration;
	public float division_level3_pretest_duration;
	public float division_level1_posttest_duration;
	public float division_level2_posttest_duration;
	public float division_level3_posttest_duration;
	public int multiplication_score;
	public int multiplication_high_score;
	public int multiplication_high_streak;
	public int multiplication_level1_pretest_percent;
	public int multiplication_level1_posttest_percent;
	public int multiplication_level2_pretest_percent;
	public int multiplication_level2_posttest_percent;
	public int multiplication_level3_pretest_percent;
	public int multiplication_level3_posttest_percent;
	public String multiplication_level1_pretest_date;
	public String multiplication_level1_posttest_date;
	public String multiplication_level2_pretest_date;
	public String multiplication_level2_posttest_date;
	public String multiplication_level3_pretest_date;
	public String multiplication_level3_posttest_date;
	public float multiplication_level1_pretest_duration;
	public float multiplication_level2_pretest_duration;
	public float multiplication_level3_pretest_duration;
	public float multiplication_level1_posttest_duration;
	public float multiplication_level2_posttest_duration;
	public float multiplication_level3_posttest_duration;		
	public int mastered_problems_count;
	public int semi_mastered_problems_count;
	public int total_problems_count;
	public String message_for_student_on_dashboard;
	/// <summary>
	/// Decoded tables per operation and level, taken by PostHeatmapLoadProcess from a JSON object
	/// embedded as a string value in the payload.
	/// </summary>
	public Hashtable addition_level1_heatmap_hash;
	public Hashtable addition_level2_heatmap_hash;
	public Hashtable addition_level3_heatmap_hash;
	public Hashtable subtraction_level1_heatmap_hash;
	public Hashtable subtraction_level2_heatmap_hash;
	public Hashtable subtraction_level3_heatmap_hash;	
	public Hashtable division_level1_heatmap_hash;
	public Hashtable division_level2_heatmap_hash;
	public Hashtable division_level3_heatmap_hash;
	public Hashtable multiplication_level1_heatmap_hash;
	public Hashtable multiplication_level2_heatmap_hash;
	public Hashtable multiplication_level3_heatmap_hash;	
	/// <summary>
	/// Each maps a problem key to an integer count built from the matching Hashtable.
	/// MasteredAtLoad counts values of 7 or more and SemiMasteredAtLoad values of 3 or more.
	/// IsValid requires all twelve to be non-null.
	/// </summary>
	public Dictionary<string, int> addition_level1_heatmap_dict;
	public Dictionary<string, int> addition_level2_heatmap_dict;
	public Dictionary<string, int> addition_level3_heatmap_dict;
	public Dictionary<string, int> subtraction_level1_heatmap_dict;
	public Dictionary<string, int> subtraction_level2_heatmap_dict;
	public Dictionary<string, int> subtraction_level3_heatmap_dict;
	public Dictionary<string, int> division_level1_heatmap_dict;
	public Dictionary<string, int> division_level2_heatmap_dict;
	public Dictionary<string, int> division_level3_heatmap_dict;	
	public Dictionary<string, int> multiplication_level1_heatmap_dict;
	public Dictionary<string, int> multiplication_level2_heatmap_dict;
	public Dictionary<string, int> multiplication_level3_heatmap_dict;
	public String time_spent_on_agent_store_today;
	/// <summary>
	/// Becomes true only in PostLoadProcess, and nothing in this class sets it back to false.
	/// </summary>
	private bool loaded;
	private MathProcedure procedure;
	/// <summary>
	/// Starts at 1.
	/// </summary>
	private int level = 1;

	/// <summary>
	/// Leaves every field at its default. CreateFromJSON's failure path returns such an instance
	/// with only load_error_message set.
	/// </summary>
	public Statistics ()
	{
	}

	public static Statistics CreateFromJSON(string jsonString)
	{
		try
		{
			// Drops any text before the first {"school, so a prefix ahead of the JSON object is
			// ignored; for example, xx{"school_name":... is parsed from the brace. If the marker
			// is absent, IndexOf gives -1, Substring throws, and the catch below handles it.
			String validJSON = jsonString.Substring(jsonString.IndexOf("{\"school"));
			Statistics newStats = JsonUtility.FromJson<Statistics>(validJSON);
			return newStats;
		}

		catch (Exception)
		{
			Statistics newStats = new Statistics();
			// Builds the error text from the first five and last five characters. For example,
			// "hello world!" gives "Failed To Parse Statistics - hello...orld!". Math.Min and
			// Math.Max keep inputs shorter than five characters in range.
			String firstLetters = jsonString.Substring(0, Math.Min(5, jsonString.Length));
			String lastLetters = jsonString.Substring(Math.Max(0, jsonString.Length - 5));
			newStats.load_error_message = "Failed To Parse Statistics - " + firstLetters + "..." + lastLetters;
			return newStats;
		}
	}

	public void AddFieldsFromJSON(string jsonString, string postLoadProcedure = "")
	{
		try
		{
			// Overwrites only fields whose keys appear in this JSON, so values from earlier loads
			// remain. That is what lets several partial payloads be merged into one instance.
			JsonUtility.FromJsonOverwrite(jsonString, this);
			// The default empty string, or any value other than the four operator symbols, matches
			// no case and skips heatmap extraction.
			if (postLoadProcedure != null) {
				switch (postLoadProcedure)
				{
					case "+":
						// The heatmaps are read from the raw jsonString text, not from the fields
						// that FromJsonOverwrite just filled.
						PostHeatmapLoadProcess(jsonString, "+");
						break;
					case "-":
						PostHeatmapLoadProcess(jsonString, "-");
						break;
					case "*":
						PostHeatmapLoadProcess(jsonString, "*");
						break;
					case "/":
						PostHeatmapLoadProcess(jsonString, "/");
						break;
				}
			}
		}

		catch (Exception)
		{
			// An exception from heatmap extraction arrives here after FromJsonOverwrite has
			// already run, so the scalar fields keep their new values while load_error_message is
			// set. This message uses the first five and last four characters.
			String firstLetters = jsonString.Substring(0, Math.Min(5, jsonString.Length));
			String lastLetters = jsonString.Substring(Math.Max(0, jsonString.Length - 4));
			load_error_message = "Failed To Parse Statistics - " + firstLetters + "..." + lastLetters;
		}

	}

	public void PostHeatmapLoadProcess(string jsonString, string procedure)
	{
		// Each heatmap is cut out between its own key and the next heatmap key. Extraction
		// therefore relies on the payload listing them in the order addition 1 to 3, subtraction 1
		// to 3, multiplication 1 to 3, division 1 to 3, all on one line. If an end key comes
		// before its start key, nothing matches.
		if (procedure == "+") {
			// The value is a JSON object encoded as a string. For example,
			// "addition_level1_heatmap_hash":"{\"1+1\"=\"5\"}","addition_level2_heatmap_hash"
			// becomes {"1+1":"5"} after GetStringBetween. That text is then decoded by
			// easy.JSON.JsonDecode and cast to Hashtable.
			this.addition_level1_heatmap_hash = (Hashtable)easy.JSON.JsonDecode(GetStringBetween("\"addition_level1_heatmap_hash\":\"", "\",\"addition_level2_heatmap_hash\"", jsonString));
			this.addition_level2_heatmap_hash = (Hashtable)easy.JSON.JsonDecode(GetStringBetween("\"addition_level2_heatmap_hash\":\"", "\",\"addition_level3_heatmap_hash\"", jsonString));
			this.addition_level3_heatmap_hash = (Hashtable)easy.JSON.JsonDecode(GetStringBetween("\"addition_level3_heatmap_hash\":\"", "\",\"subtraction_level1_heatmap_hash\"", jsonString));
			// A null decode result leaves the previous dictionary for that level unchanged rather
			// than clearing it.
			if (this.addition_level1_heatmap_hash != null) {
				this.addition_level1_heatmap_dict = HashtableToDictionary<string, string> (this.addition_level1_heatmap_hash);
			}
			if (this.addition_level2_heatmap_hash != null) {
				this.addition_level2_heatmap_dict = HashtableToDictionary<string, string> (this.addition_level2_heatmap_hash);
			}
			if (this.addition_level3_heatmap_hash != null) {
				this.addition_level3_heatmap_dict = HashtableToDictionary<string, string> (this.addition_level3_heatmap_hash);
			}
		}

		else if (procedure == "-") {
			// Subtraction level 3 ends at the multiplication_level1 key, which follows it in the
			// expected order.
			this.subtraction_level1_heatmap_hash = (Hashtable)easy.JSON.JsonDecode(GetStringBetween("\"subtraction_level1_heatmap_hash\":\"", "\",\"subtraction_level2_heatmap_hash\"", jsonString));
			this.subtraction_level2_heatmap_hash = (Hashtable)easy.JSON.JsonDecode(GetStringBetween("\"subtraction_level2_heatmap_hash\":\"", "\",\"subtraction_level3_heatmap_hash\"", jsonString));
			this.subtraction_level3_heatmap_hash = (Hashtable)easy.JSON.JsonDecode(GetStringBetween("\"subtraction_level3_heatmap_hash\":\"", "\",\"multiplication_level1_heatmap_hash\"", jsonString));
			if (this.subtraction_level1_heatmap_hash != null) {
				this.subtraction_level1_heatmap_dict = HashtableToDictionary<string, string> (this.subtraction_level1_heatmap_hash);
			}
			if (this.subtraction_level2_heatmap_hash != null) {
				this.subtraction_level2_heatmap_dict = HashtableToDictionary<string, string> (this.subtraction_level2_heatmap_hash);
			}
			if (this.subtraction_level3_heatmap_hash != null) {
				this.subtraction_level3_heatmap_dict = HashtableToDictionary<string, string> (this.subtraction_level3_heatmap_hash);
			}
		}

		else if (procedure == "*") {
			// Multiplication is the third block, so its level 3 ends at the division_level1 key.
			this.multiplication_level1_heatmap_hash = (Hashtable)easy.JSON.JsonDecode(GetStringBetween("\"multiplication_level1_heatmap_hash\":\"", "\",\"multiplication_level2_heatmap_hash\"", jsonString));
			this.multiplication_level2_heatmap_hash = (Hashtable)easy.JSON.JsonDecode(GetStringBetween("\"multiplication_level2_heatmap_hash\":\"", "\",\"multiplication_level3_heatmap_hash\"", jsonString));
			this.multiplication_level3_heatmap_hash = (Hashtable)easy.JSON.JsonDecode(GetStringBetween("\"multiplication_level3_heatmap_hash\":\"", "\",\"division_level1_heatmap_hash\"", jsonString));
			if (this.multiplication_level1_heatmap_hash != null) {
				this.multiplication_level1_heatmap_dict = HashtableToDictionary<string, string> (this.multiplication_level1_heatmap_hash);
			}
			if (this.multiplication_level2_heatmap_hash != null) {
				this.multiplication_level2_heatmap_dict = HashtableToDictionary<string, string> (this.multiplication_level2_heatmap_hash);
			}
			if (this.multiplication_level3_heatmap_hash != null) {
				this.multiplication_level3_heatmap_dict = HashtableToDictionary<string, string> (this.multiplication_level3_heatmap_hash);
			}
		}

		else if (procedure == "/") {
			this.division_level1_heatmap_hash = (Hashtable)easy.JSON.JsonDecode(GetStringBetween("\"division_level1_heatmap_hash\":\"", "\",\"division_level2_heatmap_hash\"", jsonString));
			this.division_level2_heatmap_hash = (Hashtable)easy.JSON.JsonDecode(GetStringBetween("\"division_level2_heatmap_hash\":\"", "\",\"division_level3_heatmap_hash\"", jsonString));
			// Division level 3 is last, so it has no end marker. The decoded text is then
			// everything after the start key up to the end of that line.
			this.division_level3_heatmap_hash = (Hashtable)easy.JSON.JsonDecode(GetStringBetween("\"division_level3_heatmap_hash\":\"", "", jsonString));
			if (this.division_level1_heatmap_hash != null) {
				this.division_level1_heatmap_dict = HashtableToDictionary<string, string> (this.division_level1_heatmap_hash);
			}
			if (this.division_level2_heatmap_hash != null) {
				this.division_level2_heatmap_dict = HashtableToDictionary<string, string> (this.division_level2_heatmap_hash);
			}
			if (this.division_level3_heatmap_hash != null) {
				this.division_level3_heatmap_dict = HashtableToDictionary<string, string> (this.division_level3_heatmap_hash);
			}
		}
	}

	public void PostLoadProcess()
	{
		// IsLoaded returns true only after this call. CreateFromJSON and AddFieldsFromJSON never
		// set the flag, so this must be called separately after loading.
		loaded = true;
		load_error_message = String.Empty;
	}

	public bool IsValid()
	{
		// All twelve dictionaries must be present. In this class that means AddFieldsFromJSON ran
		// with each of "+", "-", "*" and "/", and every decode returned a table.
		if (this.addition_level1_heatmap_dict == null || this.addition_level2_heatmap_dict == null || this.addition_level3_heatmap_dict == null)
		{
			return false;
		}

		if (this.subtraction_level1_heatmap_dict == null || this.subtraction_level2_heatmap_dict == null || this.subtraction_level3_heatmap_dict == null)
		{
			return false;
		}

		if (this.multiplication_level1_heatmap_dict == null || this.multiplication_level2_heatmap_dict == null || this.multiplication_level3_heatmap_dict == null)
		{
			return false;
		}

		if (this.division_level1_heatmap_dict == null || this.division_level2_heatmap_dict == null || this.division_level3_heatmap_dict == null)
		{
			return false;
		}

		return true;
	}		

	public bool IsLoaded()
	{
		return loaded;
	}

	public bool TestHasAnAttempt(MathProcedure procedure, int level, bool pretest)
	{
		// Only a date equal to String.Empty counts as no attempt; a null date compares unequal and
		// counts as attempted. A level outside 1 to 3, or an unmatched procedure, falls through to
		// false.
		if (procedure == MathProcedure.Addition)
		{
			if (level == 1)
			{
				return pretest ? this.addition_level1_pretest_date != String.Empty :
								 this.addition_level1_posttest_date != String.Empty;
			}
			else if (level == 2)
			{
				return pretest ? this.addition_level2_pretest_date != String.Empty :
								 this.addition_level2_posttest_date != String.Empty;
			}
			else if (level == 3)
			{
				return pretest ? this.addition_level3_pretest_date != String.Empty :
								 this.addition_level3_posttest_date != String.Empty;
			}
		}
		else if (procedure == MathProcedure.Subtraction)
		{
			if (level == 1)
			{
				return pretest ? this.subtraction_level1_pretest_date != String.Empty :
								 this.subtraction_level1_posttest_date != String.Empty;
			}
			else if (level == 2)
			{
				return pretest ? this.subtraction_level2_pretest_date != String.Empty :
								 this.subtraction_level2_posttest_date != String.Empty;
			}
			else if (level == 3)
			{
				return pretest ? this.subtraction_level3_pretest_date != String.Empty :
								 this.subtraction_level3_posttest_date != String.Empty;
			}
		}
		else if (procedure == MathProcedure.Division)
		{
			if (level == 1)
			{
				return pretest ? this.division_level1_pretest_date != String.Empty :
								 this.division_level1_posttest_date != String.Empty;
			}
			else if (level == 2)
			{
				return pretest ? this.division_level2_pretest_date != String.Empty :
								 this.division_level2_posttest_date != String.Empty;
			}
			else if (level == 3)
			{
				return pretest ? this.division_level3_pretest_date != String.Empty :
								 this.division_level3_posttest_date != String.Empty;
			}
		}
		else if (procedure == MathProcedure.Multiplication)
		{
			if (level == 1)
			{
				return pretest ? this.multiplication_level1_pretest_date != String.Empty :
								 this.multiplication_level1_posttest_date != String.Empty;
			}
			else if (level == 2)
			{
				return pretest ? this.multiplication_level2_pretest_date != String.Empty :
								 this.multiplication_level2_posttest_date != String.Empty;
			}
			else if (level == 3)
			{
				return pretest ? this.multiplication_level3_pretest_date != String.Empty :
								 this.multiplication_level3_posttest_date != String.Empty;
			}
		}

		return false;
	}

	public bool LevelIsBeaten(MathProcedure procedure, int level)
	{
		if (procedure == MathProcedure.Addition)
		{
			if (level == 1)
			{
				// A level is beaten only by a posttest score of exactly 100; pretest scores are
				// never consulted.
				return this.addition_level1_posttest_percent == 100;
			}
			else if (level == 2)
			{
				return this.addition_level2_posttest_percent == 100;
			}
			else if (level == 3)
			{
				return this.addition_level3_posttest_percent == 100;
			}
		}
		else if (procedure == MathProcedure.Subtraction)
		{
			if (level == 1)
			{
				return this.subtraction_level1_posttest_percent == 100;
			}
			else if (level == 2)
			{
				return this.subtraction_level2_posttest_percent == 100;
			}
			else if (level == 3)
			{
				return this.subtraction_level3_posttest_percent == 100;
			}
		}
		else if (procedure == MathProcedure.Division)
		{
			if (level == 1)
			{
				return this.division_level1_posttest_percent == 100;
			}
			else if (level == 2)
			{
				return this.division_level2_posttest_percent == 100;
			}
			else if (level == 3)
			{
				return this.division_level3_posttest_percent == 100;
			}
		}
		else if (procedure == MathProcedure.Multiplication)
		{
			if (level == 1)
			{
				return this.multiplication_level1_posttest_percent == 100;
			}
			else if (level == 2)
			{
				return this.multiplication_level2_posttest_percent == 100;
			}
			else if (level == 3)
			{
				return this.multiplication_level3_posttest_percent == 100;
			}
		}

		return false;
	}

	public String TestDate(MathProcedure procedure, int level, bool pretest)
	{
		// Selects the stored date for the procedure, level and test kind and formats it with
		// FormatDate. An empty date or a level outside 1 to 3 gives an empty string.
		if (procedure == MathProcedure.Addition)
		{
			if (level == 1)
			{
				return pretest ? FormatDate(this.addition_level1_pretest_date) :
								 FormatDate(this.addition_level1_posttest_date);
			}
			else if (level == 2)
			{
				return pretest ? FormatDate(this.addition_level2_pretest_date) :
								 FormatDate(this.addition_level2_posttest_date);
			}
			else if (level == 3)
			{
				return pretest ? FormatDate(this.addition_level3_pretest_date) :
								 FormatDate(this.addition_level3_posttest_date);
			}
		}
		else if (procedure == MathProcedure.Subtraction)
		{
			if (level == 1)
			{
				return pretest ? FormatDate(this.subtraction_level1_pretest_date) :
								 FormatDate(this.subtraction_level1_posttest_date);
			}
			else if (level == 2)
			{
				return pretest ? FormatDate(this.subtraction_level2_pretest_date) :
								 FormatDate(this.subtraction_level2_posttest_date);
			}
			else if (level == 3)
			{
				return pretest ? FormatDate(this.subtraction_level3_pretest_date) :
								 FormatDate(this.subtraction_level3_posttest_date);
			}
		}
		else if (procedure == MathProcedure.Division)
		{
			if (level == 1)
			{
				return pretest ? FormatDate(this.division_level1_pretest_date) :
								 FormatDate(this.division_level1_posttest_date);
			}
			else if (level == 2)
			{
				return pretest ? FormatDate(this.division_level2_pretest_date) :
								 FormatDate(this.division_level2_posttest_date);
			}
			else if (level == 3)
			{
				return pretest ? FormatDate(this.division_level3_pretest_date) :
								 FormatDate(this.division_level3_posttest_date);
			}
		}
		else if (procedure == MathProcedure.Multiplication)
		{
			if (level == 1)
			{
				return pretest ? FormatDate(this.multiplication_level1_pretest_date) :
								 FormatDate(this.multiplication_level1_posttest_date);
			}
			else if (level == 2)
			{
				return pretest ? FormatDate(this.multiplication_level2_pretest_date) :
								 FormatDate(this.multiplication_level2_posttest_date);
			}
				else if (level == 3)
			{
				return pretest ? FormatDate(this.multiplication_level3_pretest_date) :
								 FormatDate(this.multiplication_level3_posttest_date);
			}
		}	

		return String.Empty;
	}

	public String TestFailureString(MathProcedure procedure, int level, bool pretest)
	{
		// A test never taken gives no failure text, so its default percent of 0 is not reported as
		// a failure.
		if (!TestHasAnAttempt(procedure, level, pretest))
		{
			return String.Empty;
		}

		if (procedure == MathProcedure.Addition)			
		{
			if (level == 1)
			{
				return pretest ? this.TestFailureStringForStats(this.addition_level1_pretest_percent, this.addition_level1_pretest_duration) :
								 this.TestFailureStringForStats(this.addition_level1_posttest_percent, this.addition_level1_posttest_duration);
			}
			else if (level == 2)
			{
				return pretest ? this.TestFailureStringForStats(this.addition_level2_pretest_percent, this.addition_level2_pretest_duration) :
								 this.TestFailureStringForStats(this.addition_level2_posttest_percent, this.addition_level2_posttest_duration);
			}
			else if (level == 3)
			{
				return pretest ? this.TestFailureStringForStats(this.addition_level3_pretest_percent, this.addition_level3_pretest_duration) :
								 this.TestFailureStringForStats(this.addition_level3_posttest_percent, this.addition_level3_posttest_duration);
			}
		}
		else if (procedure == MathProcedure.Subtraction)
		{
			if (level == 1)
			{
				return pretest ? this.TestFailureStringForStats(this.subtraction_level1_pretest_percent, this.subtraction_level1_pretest_duration) :
								 this.TestFailureStringForStats(this.subtraction_level1_posttest_percent, this.subtraction_level1_posttest_duration);
			}
			else if (level == 2)
			{
				return pretest ? this.TestFailureStringForStats(this.subtraction_level2_pretest_percent, this.subtraction_level2_pretest_duration) :
								 this.TestFailureStringForStats(this.subtraction_level2_posttest_percent, this.subtraction_level2_posttest_duration);
			}
			else if (level == 3)
			{
				return pretest ? this.TestFailureStringForStats(this.subtraction_level3_pretest_percent, this.subtraction_level3_pretest_duration) :
								 this.TestFailureStringForStats(this.subtraction_level3_posttest_percent, this.subtraction_level3_posttest_duration);
			}
		}
		else if (procedure == MathProcedure.Multiplication)
		{
			if (level == 1)
			{
				return pretest ? this.TestFailureStringForStats(this.multiplication_level1_pretest_percent, this.multiplication_level1_pretest_duration) :
								 this.TestFailureStringForStats(this.multiplication_level1_posttest_percent, this.multiplication_level1_posttest_duration);
			}
			else if (level == 2)
			{
				return pretest ? this.TestFailureStringForStats(this.multiplication_level2_pretest_percent, this.multiplication_level2_pretest_duration) :
								 this.TestFailureStringForStats(this.multiplication_level2_posttest_percent, this.multiplication_level2_posttest_duration);
			}
			else if (level == 3)
			{
				return pretest ? this.TestFailureStringForStats(this.multiplication_level3_pretest_percent, this.multiplication_level3_pretest_duration) :
								 this.TestFailureStringForStats(this.multiplication_level3_posttest_percent, this.multiplication_level3_posttest_duration);
			}
		}
		else if (procedure == MathProcedure.Division)
		{
			if (level == 1)
			{
				return pretest ? this.TestFailureStringForStats(this.division_level1_pretest_percent, this.division_level1_pretest_duration) :
								 this.TestFailureStringForStats(this.division_level1_posttest_percent, this.division_level1_posttest_duration);
			}
			else if (level == 2)
			{
				return pretest ? this.TestFailureStringForStats(this.division_level2_pretest_percent, this.division_level2_pretest_duration) :
								 this.TestFailureStringForStats(this.division_level2_posttest_percent, this.division_level2_posttest_duration);
			}
			else if (level == 3)
			{
				return pretest ? this.TestFailureStringForStats(this.division_level3_pretest_percent, this.division_level3_pretest_duration) :
								 this.TestFailureStringForStats(this.division_level3_posttest_percent, this.division_level3_posttest_duration);
			}
		}

		return String.Empty;
	}

	private String TestFailureStringForStats(float test_percent, float duration)
	{
		// The score is checked first: any score below 100 gives FailedGet whatever the duration.
		// With 100, a duration above 4 gives FailedComplete and 4 or less gives an empty string.
		// For example, (90, 2) gives FailedGet, (100, 4.5) gives FailedComplete and (100, 4) gives
		// an empty string.
		if (test_percent < 100)
		{
			return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("FailedGet");
		}
		else if (duration > 4)
		{
			return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("FailedComplete");
		}
		else
		{
			return String.Empty;
		}
	}

	private bool StudentSkippedTest(MathProcedure procedure, int level, bool pretest)
	{
		// The comparison uses the enum's underlying values, so it depends on MathProcedure's
		// declaration order. A procedure at or after the current one is never skipped. One before
		// it counts as skipped only when the test has no attempt.
		if (procedure >= this.GetCurrentProcedure())
		{
			return false;
		}

		return !this.TestHasAnAttempt(procedure, level, pretest);
	}

	public String PosttestPercentDisplayLabel(MathProcedure procedure, int level)
	{
		// The skipped check must come first, because a skipped test also has no attempt and would
		// otherwise show "-". TestHasAnAttempt is false for levels outside 1 to 3, so such levels
		// end here with SKIPPED or "-". A stored posttest percent of 85 shows as "85%".
		if (StudentSkippedTest(procedure, level, false))
		{
			return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Skipped").ToUpper();
		}
		else if (!TestHasAnAttempt(procedure, level, false))
		{
			return "-";
		}

		if (procedure == MathProcedure.Addition)
		{
			if (level == 1)
			{
				return this.addition_level1_posttest_percent.ToString() + "%";
			}
			else if (level == 2)
			{
				return this.addition_level2_posttest_percent.ToString() + "%";
			}
			else if (level == 3)
			{
				return this.addition_level3_posttest_percent.ToString() + "%";
			}
			return String.Empty;
		}
		else if (procedure == MathProcedure.Subtraction)
		{
			if (level == 1)
			{
				return this.subtraction_level1_posttest_percent.ToString() + "%";
			}
			else if (level == 2)
			{
				return this.subtraction_level2_posttest_percent.ToString() + "%";
			}
			else if (level == 3)
			{
				return this.subtraction_level3_posttest_percent.ToString() + "%";
			}
			return String.Empty;
		}
		else if (procedure == MathProcedure.Division)
		{
			if (level == 1)
			{
				return this.division_level1_posttest_percent.ToString() + "%";
			}
			else if (level == 2)
			{
				return this.division_level2_posttest_percent.ToString() + "%";
			}
			else if (level == 3)
			{
				return this.division_level3_posttest_percent.ToString() + "%";
			}
			return String.Empty;
		}
		else if (procedure == MathProcedure.Multiplication)
		{
			if (level == 1)
			{
				return this.multiplication_level1_posttest_percent.ToString() + "%";
			}
			else if (level == 2)
			{
				return this.multiplication_level2_posttest_percent.ToString() + "%";
			}
			else if (level == 3)
			{
				return this.multiplication_level3_posttest_percent.ToString() + "%";
			}
			return String.Empty;
		}	

		return "-";
	}

	public String PretestPercentDisplayLabel(MathProcedure procedure, int level)
	{
		// Same rules as PosttestPercentDisplayLabel, applied to the pretest percents and pretest
		// dates.
		if (StudentSkippedTest(procedure, level, true))
		{
			return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Skipped").ToUpper();
		}
		else if (!TestHasAnAttempt(procedure, level, true))
		{
			return "-";
		}

		if (procedure == MathProcedure.Addition)
		{
			if (level == 1)
			{
				return this.addition_level1_pretest_percent.ToString() + "%";
			}
			else if (level == 2)
			{
				return this.addition_level2_pretest_percent.ToString() + "%";
			}
			else if (level == 3)
			{
				return this.addition_level3_pretest_percent.ToString() + "%";
			}
			return String.Empty;
		}
		else if (procedure == MathProcedure.Subtraction)
		{
			if (level == 1)
			{
				return this.subtraction_level1_pretest_percent.ToString() + "%";
			}
			else if (level == 2)
			{
				return this.subtraction_level2_pretest_percent.ToString() + "%";
			}
			else if (level == 3)
			{
				return this.subtraction_level3_pretest_percent.ToString() + "%";
			}
			return String.Empty;
		}
		else if (procedure == MathProcedure.Division)
		{
			if (level == 1)
			{
				return this.division_level1_pretest_percent.ToString() + "%";
			}
			else if (level == 2)
			{
				return this.division_level2_pretest_percent.ToString() + "%";
			}
			else if (level == 3)
			{
				return this.division_level3_pretest_percent.ToString() + "%";
			}
			return String.Empty;
		}
		else if (procedure == MathProcedure.Multiplication)
		{
			if (level == 1)
			{
				return this.multiplication_level1_pretest_percent.ToString() + "%";
			}
			else if (level == 2)
			{
				return this.multiplication_level2_pretest_percent.ToString() + "%";
			}
			else if (level == 3)
			{
				return this.multiplication_level3_pretest_percent.ToString() + "%";
			}
			return String.Empty;
		}

		return "-";
	}

	/// <summary>
	/// Label for the step after current_level within the current operation.
	/// Order is addition, subtraction, multiplication, division, each through levels 1 to 3,
	/// and after division level 3 the GameComplete text is returned. Translations are joined with
	/// two spaces and the number follows the Level text with no space, e.g. "Addition" and "Level"
	/// give "Addition  Level2". A level outside 1 to 3 gives an empty string.
	/// </summary>
	public String NextLevelSpelledOut()
	{
		// GetCurrentProcedure sends any unrecognized current_procedure, including null, to the
		// Division branch. It is re-evaluated in each else-if.
		if (GetCurrentProcedure() == MathProcedure.Addition)
		{
			switch (current_level)
			{
				case 1:
					return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Addition") + "  " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + "2";
				case 2:
					return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Addition") + "  " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + "3";
				case 3:
					return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Subtraction") + "  " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + "1";
			}
		}
		else if (GetCurrentProcedure() == MathProcedure.Subtraction)
		{
			switch (current_level)
			{
				case 1:
					return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Subtraction") + "  " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + "2";
				case 2:
					return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Subtraction") + "  " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + "3";
				case 3:
					return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Multiplication") + "  " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + "1";
			}
		}
		else if (GetCurrentProcedure() == MathProcedure.Multiplication)
		{
			switch (current_level)
			{
				case 1:
					return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Multiplication") + "  " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + "2";
				case 2:
					return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Multiplication") + "  " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + "3";
				case 3:
					return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Division") + "  " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + "1";
			}
		}
		else if (GetCurrentProcedure() == MathProcedure.Division)
		{
			switch (current_level)
			{
				case 1:
					return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Division") + "  " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + "2";
				case 2:
					return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Division") + "  " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Level") + "3";
				case 3:
					return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("GameComplete");
			}
		}

		return String.Empty;
	}

	public static Dictionary<string, int> HashtableToDictionary<K, V> (Hashtable table)
	{
		// K and V do not affect the body. Each key is cast to string, which throws for a
		// non-string key. Each value goes through Convert.ToInt32, so "5" and 5 both give 5, and
		// non-numeric text throws FormatException. Hashtable keys are unique, so ToDictionary sees
		// no duplicates.
		return table.Cast<DictionaryEntry>().ToDictionary(kvp => (string)kvp.Key, kvp => Convert.ToInt32(kvp.Value));
	}

	public int MasteredAtLoad(string procedure, int level)
	{
		// Mastered means a count of 7 or more. Levels 1 and 2 use their own dictionary, and any
		// other level, including 0 or 4, falls through to level 3. The dictionary must already be
		// built because Where throws on null. An unknown symbol returns 0.
		if (procedure == "+") {
			switch (level)
			{
				case 1:
					return this.addition_level1_heatmap_dict.Where(kvp => kvp.Value >= 7).Count();
				case 2:
					return this.addition_level2_heatmap_dict.Where(kvp => kvp.Value >= 7).Count();
			}	
			return this.addition_level3_heatmap_dict.Where(kvp => kvp.Value >= 7).Count();
		}

		else if (procedure == "-") {
			switch (level)
			{
				case 1:
					return this.subtraction_level1_heatmap_dict.Where(kvp => kvp.Value >= 7).Count();
				case 2:
					return this.subtraction_level2_heatmap_dict.Where(kvp => kvp.Value >= 7).Count();
			}	
			return this.subtraction_level3_heatmap_dict.Where(kvp => kvp.Value >= 7).Count();
		}

		else if (procedure == "/") {
			switch (level)
			{
				case 1:
					return this.division_level1_heatmap_dict.Where(kvp => kvp.Value >= 7).Count();
				case 2:
					return this.division_level2_heatmap_dict.Where(kvp => kvp.Value >= 7).Count();
			}	
			return this.division_level3_heatmap_dict.Where(kvp => kvp.Value >= 7).Count();
		}

		else if (procedure == "*") {
			switch (level)
			{
				case 1:
					return this.multiplication_level1_heatmap_dict.Where(kvp => kvp.Value >= 7).Count();
				case 2:
					return this.multiplication_level2_heatmap_dict.Where(kvp => kvp.Value >= 7).Count();
			}	
			return this.multiplication_level3_heatmap_dict.Where(kvp => kvp.Value >= 7).Count();
		}

		return 0;
	}

	public int SemiMasteredAtLoad(string procedure, int level)
	{
		// The threshold of 3 also includes mastered entries. For example, values 2, 3, 7 and 9
		// give 3 here and 2 from MasteredAtLoad.
		if (procedure == "+") {
			switch (level)
			{
				case 1:
					return this.addition_level1_heatmap_dict.Where(kvp => kvp.Value >= 3).Count();
				case 2:
					return this.addition_level2_heatmap_dict.Where(kvp => kvp.Value >= 3).Count();
			}	
			return this.addition_level3_heatmap_dict.Where(kvp => kvp.Value >= 3).Count();
		}

		else if (procedure == "-") {
			switch (level)
			{
				case 1:
					return this.subtraction_level1_heatmap_dict.Where(kvp => kvp.Value >= 3).Count();
				case 2:
					return this.subtraction_level2_heatmap_dict.Where(kvp => kvp.Value >= 3).Count();
			}	
			return this.subtraction_level3_heatmap_dict.Where(kvp => kvp.Value >= 3).Count();
		}

		else if (procedure == "/") {
			switch (level)
			{
				case 1:
					return this.division_level1_heatmap_dict.Where(kvp => kvp.Value >= 3).Count();
				case 2:
					return this.division_level2_heatmap_dict.Where(kvp => kvp.Value >= 3).Count();
			}	
			return this.division_level3_heatmap_dict.Where(kvp => kvp.Value >= 3).Count();
		}

		else if (procedure == "*") {
			switch (level)
			{
				case 1:
					return this.multiplication_level1_heatmap_dict.Where(kvp => kvp.Value >= 3).Count();
				case 2:
					return this.multiplication_level2_heatmap_dict.Where(kvp => kvp.Value >= 3).Count();
			}	
			return this.multiplication_level3_heatmap_dict.Where(kvp => kvp.Value >= 3).Count();
		}
	
		return 0;
	}

	private String FormatDate(String dateString)
	{
		// An empty string means no attempt and is passed through unchanged. Otherwise
		// Convert.ToDateTime parses with the current culture and throws on text it cannot read.
		if (dateString == String.Empty)
		{
			return String.Empty;
		}

		DateTime date = Convert.ToDateTime(dateString);

		// Gives the abbreviated month name in the current culture, a space, the day without a
		// leading zero, a comma, then the year with no space before it.
		return date.ToString("MMM") + " " + date.Day + "," + date.Year;
	}

	private static String GetStringBetween(string firstValue, string secondValue, string valueToParse)
	{
		// The markers are used as a regex pattern without escaping. The ones passed in contain
		// only quotes, colons, commas, underscores, letters and digits, so they match literally.
		// The greedy .* runs to the last end marker on the line, and with no match the result is
		// an empty string.
		var match = new System.Text.RegularExpressions.Regex(firstValue + ".*" + secondValue);

		var result = match.Match(valueToParse);
		if (secondValue.Length > 0) {
			return result.Value.Replace(firstValue, String.Empty).Replace(secondValue, String.Empty).Replace("\\", String.Empty).Replace("u003e", String.Empty).Replace("\"=\"", "\":\"")
				.Replace("*", "×").Replace("/", "÷");
		}			
		// With no end marker the match runs to the end of the line.
		return result.Value.Replace(firstValue, String.Empty).Replace("\\", String.Empty).Replace("u003e", String.Empty).Replace("\"=\"", "\":\"")
			.Replace("*", "×").Replace("/", "÷");
	}

	public String HoursRange()
	{
		// Converts 24-hour values for display; for example, 8:05 to 15:30 gives "8:05 AM - 3:30
		// PM". Here 15 is over 12, so it becomes 3 PM, and minutes under 10 get a leading zero.
		int startHour = schoolday_start_hour <= 12 ? schoolday_start_hour : schoolday_start_hour - 12;
		String startHourAM = schoolday_start_hour <= 12 ? "AM" : "PM";
		String startMinute = schoolday_start_minute >= 10 ? schoolday_start_minute.ToString() : "0" + schoolday_start_minute.ToString();
		int endHour = schoolday_end_hour <= 12 ? schoolday_end_hour : schoolday_end_hour - 12;
		String endHourAM = schoolday_end_hour <= 12 ? "AM" : "PM";
		String endMinute = schoolday_end_minute >= 10 ? schoolday_end_minute.ToString() : "0" + schoolday_end_minute.ToString();

		return startHour.ToString() + ":" + startMinute + " " + startHourAM +  " - " + endHour.ToString() + ":" + endMinute + " " + endHourAM;

	}

	public MathProcedure GetCurrentProcedure()
	{
		// Procedures are stored as operator symbols. Anything other than "+", "-" or "*",
		// including null or "/", maps to Division.
		switch (this.current_procedure)
		{
			case "+":
				return MathProcedure.Addition;
			case "-":
				return MathProcedure.Subtraction;
			case "*":
				return MathProcedure.Multiplication;
			default:
				return MathProcedure.Division;
			}
	}
}
