/*
 * Models one arithmetic problem read from JSON and renders it as text. Equation shows it with
 * display symbols and a question mark in the blank slot. FullEquation shows it complete with the
 * raw operator. AWSPollyScript builds a comma-separated spoken form from localized words.
 * _displayedMastery is kept only in memory, since JsonUtility skips private fields.
 */
using System;
using UnityEngine;

[Serializable]
public class Problem {
  public string created_at;
  public string updated_at;
  public string id;
  public int first_operand;
  public int second_operand;
  public string procedure;
  public int answer;
  public int blank_position;
  public int level;

  private bool _displayedMastery;

  /// <summary>
  /// Leaves id, level and the timestamps at their defaults.
  /// </summary>
  public Problem (int first_operand, int second_operand, string procedure, int answer, int blank_position) {
    this.first_operand = first_operand;
    this.second_operand = second_operand;
    this.procedure = procedure;
    this.answer = answer;
    this.blank_position = blank_position;
  }

  public static Problem CreateFromJSON(string jsonString) {
    Problem problem = JsonUtility.FromJson<Problem>(jsonString);

    return problem;
  }

  /// <summary>
  /// Display symbols, also used by Equation so that its keys match the heatmaps.
  /// </summary>
  public string prettyProcedure()
  {
    if (procedure == "/") {
      return "÷";
    } else if (procedure == "*") {
      return "×";
    }

    return procedure;
  }

  public string Equation()
  {
    // For 3 × 4 = 12, blank_position 1 gives "?×4=12" and 2 gives "3×?=12". Any other value hides
    // the answer: "3×4=?".
    if (blank_position == 1)
    {
      return "?" + prettyProcedure() + second_operand.ToString() + "=" + answer;
    }
    else if (blank_position == 2)
    {
      return first_operand.ToString() + prettyProcedure() + "?=" + answer;
    }

    return first_operand.ToString() + prettyProcedure() + second_operand.ToString() + "=?";
  }

  public string FullEquation()
  {
    // Uses the raw procedure, so the same problem reads "3*4=12".
    return first_operand + procedure + second_operand.ToString() + "=" + answer;
  }

  public bool GetDisplayedMastery()
  {
    return _displayedMastery;
  }

  public void SetDisplayedMastery(bool displayedMastery)
  {
    _displayedMastery = displayedMastery;
  }

  public string AWSPollyScript() {
    return first_operand + ", " + AWSPollySafeProcedure() + ", " + second_operand + ", " + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Equals") + ", " + answer;
  }

  /// <summary>
  /// Any procedure other than +, - and / is spoken with the Times key.
  /// </summary>
  public string AWSPollySafeProcedure() {
    if (procedure == "+") {
	    return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Plus");
	  } else if (procedure == "-") {
	    return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Minus");
	  } else if (procedure == "/") {
	    return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("DividedBy");
	  }
	  return Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Times");
  }
}
