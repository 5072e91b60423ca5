/*
 * Holds leaderboard JSON as flat fields. The platform, racer and defender boards each have five
 * places with id, name, time, date, color and an is_girl flag. The jetpack party board has five
 * places, each with four *_rounds strings and a score. CreateFromJSON is the entry point: when
 * parsing throws, it returns an empty instance carrying only load_error_message, and IsValid
 * reports such an instance as unusable. PlayerGender searches the id fields of all four boards for
 * one student.
 */
using System;
using UnityEngine;

[Serializable]
public class Leaderboard {
  /// <summary>
  /// Set only by the catch path of CreateFromJSON in this class.
  /// </summary>
  public string load_error_message;

  /// <summary>
  /// Place 1 of the platform board. Places 2 to 5 repeat the same six fields, and time and date are
  /// kept as strings.
  /// </summary>
  public string platform_place_1_id;
  public string platform_place_1_name;
  public string platform_place_1_time;
  public string platform_place_1_date;

  public string platform_place_1_color;
  public bool platform_place_1_is_girl;

  public string platform_place_2_id;
  public string platform_place_2_name;
  public string platform_place_2_time;
  public string platform_place_2_date;

  public string platform_place_2_color;
  public bool platform_place_2_is_girl;

  public string platform_place_3_id;
  public string platform_place_3_name;
  public string platform_place_3_time;
  public string platform_place_3_date;

  public string platform_place_3_color;
  public bool platform_place_3_is_girl;

  public string platform_place_4_id;
  public string platform_place_4_name;
  public string platform_place_4_time;
  public string platform_place_4_date;

  public string platform_place_4_color;
  public bool platform_place_4_is_girl;

  public string platform_place_5_id;
  public string platform_place_5_name;
  public string platform_place_5_time;
  public string platform_place_5_date;

  public string platform_place_5_color;
  public bool platform_place_5_is_girl;
  /// <summary>
  /// Only place 5 of the platform, racer and defender boards has this flag, and on these three
  /// boards it is a bool.
  /// </summary>
  public bool platform_place_5_should_be_question;

  /// <summary>
  /// Racer board, laid out like the platform board.
  /// </summary>
  public string racer_place_1_id;
  public string racer_place_1_name;
  public string racer_place_1_time;
  public string racer_place_1_date;

  public string racer_place_1_color;
  public bool racer_place_1_is_girl;

  public string racer_place_2_id;
  public string racer_place_2_name;
  public string racer_place_2_time;
  public string racer_place_2_date;

  public string racer_place_2_color;
  public bool racer_place_2_is_girl;

  public string racer_place_3_id;
  public string racer_place_3_name;
  public string racer_place_3_time;
  public string racer_place_3_date;

  public string racer_place_3_color;
  public bool racer_place_3_is_girl;

  public string racer_place_4_id;
  public string racer_place_4_name;
  public string racer_place_4_time;
  public string racer_place_4_date;

  public string racer_place_4_color;
  public bool racer_place_4_is_girl;

  public string racer_place_5_id;
  public string racer_place_5_name;
  public string racer_place_5_time;
  public string racer_place_5_date;

  public string racer_place_5_color;
  public bool racer_place_5_is_girl;
  public bool racer_place_5_should_be_question;

  /// <summary>
  /// Defender board, same layout again.
  /// </summary>
  public string defender_place_1_id;
  public string defender_place_1_name;
  public string defender_place_1_time;
  public string defender_place_1_date;

  public string defender_place_1_color;
  public bool defender_place_1_is_girl;

  public string defender_place_2_id;
  public string defender_place_2_name;
  public string defender_place_2_time;
  public string defender_place_2_date;

  public string defender_place_2_color;
  public bool defender_place_2_is_girl;

  public string defender_place_3_id;
  public string defender_place_3_name;
  public string defender_place_3_time;
  public string defender_place_3_date;

  public string defender_place_3_color;
  public bool defender_place_3_is_girl;

  public string defender_place_4_id;
  public string defender_place_4_name;
  public string defender_place_4_time;
  public string defender_place_4_date;

  public string defender_place_4_color;
  public bool defender_place_4_is_girl;

  public string defender_place_5_id;
  public string defender_place_5_name;
  public string defender_place_5_time;
  public string defender_place_5_date;

  public string defender_place_5_color;
  public bool defender_place_5_is_girl;
  public bool defender_place_5_should_be_question;

  /// <summary>
  /// Jetpack party places have no time or date. Instead, four *_rounds strings and a score follow
  /// the color and is_girl pair.
  /// </summary>
  public string jetpack_party_place_1_id;
  public string jetpack_party_place_1_name;

  public string jetpack_party_place_1_color;
  public bool jetpack_party_place_1_is_girl;

  public string jetpack_party_place_1_1st_rounds;
  public string jetpack_party_place_1_2nd_rounds;
  public string jetpack_party_place_1_3rd_rounds;
  public string jetpack_party_place_1_4th_rounds;

  public string jetpack_party_place_1_score;

  public string jetpack_party_place_2_id;
  public string jetpack_party_place_2_name;

  public string jetpack_party_place_2_color;
  public bool jetpack_party_place_2_is_girl;

  public string jetpack_party_place_2_1st_rounds;
  public string jetpack_party_place_2_2nd_rounds;
  public string jetpack_party_place_2_3rd_rounds;
  public string jetpack_party_place_2_4th_rounds;

  public string jetpack_party_place_2_score;

  public string jetpack_party_place_3_id;
  public string jetpack_party_place_3_name;

  public string jetpack_party_place_3_color;
  public bool jetpack_party_place_3_is_girl;

  public string jetpack_party_place_3_1st_rounds;
  public string jetpack_party_place_3_2nd_rounds;
  public string jetpack_party_place_3_3rd_rounds;
  public string jetpack_party_place_3_4th_rounds;

  public string jetpack_party_place_3_score;

  public string jetpack_party_place_4_id;
  public string jetpack_party_place_4_name;

  public string jetpack_party_place_4_color;
  public bool jetpack_party_place_4_is_girl;

  public string jetpack_party_place_4_1st_rounds;
  public string jetpack_party_place_4_2nd_rounds;
  public string jetpack_party_place_4_3rd_rounds;
  public string jetpack_party_place_4_4th_rounds;

  public string jetpack_party_place_4_score;

  public string jetpack_party_place_5_id;
  public string jetpack_party_place_5_name;

  public string jetpack_party_place_5_color;
  public bool jetpack_party_place_5_is_girl;

  public string jetpack_party_place_5_1st_rounds;
  public string jetpack_party_place_5_2nd_rounds;
  public string jetpack_party_place_5_3rd_rounds;
  public string jetpack_party_place_5_4th_rounds;

  /// <summary>
  /// Declared as a string here, while the matching place 5 fields of the other three boards are
  /// bools.
  /// </summary>
  public string jetpack_party_place_5_should_be_question;

  public string jetpack_party_place_5_score;

  /// <summary>
  /// JsonUtility fills this from a JSON array of objects.
  /// </summary>
  public UserEquippedUnlockables[] user_equipped_unlockables;

  /// <summary>
  /// Starts as string.Empty, so IsValid returns false for an instance whose class_name was never
  /// filled, such as the error instance built in CreateFromJSON.
  /// </summary>
  public string class_name = string.Empty;

  /// <summary>
  /// Used by the failure path of CreateFromJSON to get an instance with every field at its default.
  /// </summary>
  public Leaderboard () { }

  public static Leaderboard CreateFromJSON(string jsonString) {
    // Turns a parse exception into a returned Leaderboard, so callers check IsValid or
    // load_error_message instead of catching.
    try {
      Leaderboard leaderboard = JsonUtility.FromJson<Leaderboard>(jsonString);
      return leaderboard;
    } catch (Exception) {
      Leaderboard error_leaderboard = new Leaderboard();
      // Keeps at most the first five characters. For "abc", Math.Min(5, 3) = 3 keeps the whole
      // string.
      string start_of_message = jsonString.Substring(0, Math.Min(5, jsonString.Length));
      // Keeps at most the last five characters. For a 20-character input, Math.Max(0, 15) starts
      // at index 15. For "abc", Math.Max(0, -2) = 0, so the message reads "Failed To Parse
      // Leaderboard - abc...abc".
      string end_of_message   = jsonString.Substring(Math.Max(0, jsonString.Length - 5));
      error_leaderboard.load_error_message = "Failed To Parse Leaderboard - " + start_of_message + "..." + end_of_message;
      return error_leaderboard;
    }
  }

  /// <summary>
  /// Validity rests only on class_name being non-empty. No place fields are checked.
  /// </summary>
  public bool IsValid() {
    if (class_name.Length == 0){
      return false;
    }

    return true;
  }

  /// <summary>
  /// Unlike the other model classes' ToJSON, this output has no outer wrapping key.
  /// </summary>
  public string ToJSON() {
    return JsonUtility.ToJson(this);
  }

  /// <summary>
  /// Returns the is_girl flag of the first place whose id equals student_id exactly
  /// (case-sensitive). Jetpack party places 1 to 5 are tried first, then platform, racer and
  /// defender. A student listed on several boards therefore gets the jetpack party flag.
  /// </summary>
  public bool PlayerGender(string student_id) {
    if (student_id == jetpack_party_place_1_id) {
      return jetpack_party_place_1_is_girl;
    } else if (student_id == jetpack_party_place_2_id) {
      return jetpack_party_place_2_is_girl;
    } else if (student_id == jetpack_party_place_3_id) {
      return jetpack_party_place_3_is_girl;
    } else if (student_id == jetpack_party_place_4_id) {
      return jetpack_party_place_4_is_girl;
    } else if (student_id == jetpack_party_place_5_id) {
      return jetpack_party_place_5_is_girl;
    } else if (student_id == platform_place_1_id) {
      return platform_place_1_is_girl;
    } else if (student_id == platform_place_2_id) {
      return platform_place_2_is_girl;
    } else if (student_id == platform_place_3_id) {
      return platform_place_3_is_girl;
    } else if (student_id == platform_place_4_id) {
      return platform_place_4_is_girl;
    } else if (student_id == platform_place_5_id) {
      return platform_place_5_is_girl;
    } else if (student_id == racer_place_1_id) {
      return racer_place_1_is_girl;
    } else if (student_id == racer_place_2_id) {
      return racer_place_2_is_girl;
    } else if (student_id == racer_place_3_id) {
      return racer_place_3_is_girl;
    } else if (student_id == racer_place_4_id) {
      return racer_place_4_is_girl;
    } else if (student_id == racer_place_5_id) {
      return racer_place_5_is_girl;
    } else if (student_id == defender_place_1_id) {
      return defender_place_1_is_girl;
    } else if (student_id == defender_place_2_id) {
      return defender_place_2_is_girl;
    } else if (student_id == defender_place_3_id) {
      return defender_place_3_is_girl;
    } else if (student_id == defender_place_4_id) {
      return defender_place_4_is_girl;
    } else if (student_id == defender_place_5_id) {
      return defender_place_5_is_girl;
    } else {
      return false;
    }

  }
}
