/*
 * Describes one student record read from JSON with Unity's JsonUtility, whose field names must
 * match the JSON keys. A failed parse still yields a Student, but one carrying only
 * load_error_message, so IsValid reports false for it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Student
{
  public string load_error_message;
  public string id;
  public string uid;
  public string name;
  public string email;
  public bool is_girl;
  public string color;
  public bool finished_walkthrough;

  public static Student CreateFromJSON(string jsonString)
  {
    try
    {
      Student student = JsonUtility.FromJson<Student>(jsonString);
      // Default the student to green if they have no color 
      if (student.color == null)
      {
        student.color = "Green";
      }
      return student;
    }
    catch (Exception)
    {
      Student errorStudent = new Student();
      // Keeps the first and last five characters as a hint. For input "abc" both ends are the
      // whole string, giving "abc...abc".
      string firstFiveChars = jsonString.Substring(0, Math.Min(5, jsonString.Length));
      string lastFiveChars = jsonString.Substring(Math.Max(0, jsonString.Length - 5));
      errorStudent.load_error_message = "Failed To Parse Student - " + firstFiveChars + "..." + lastFiveChars;
      return errorStudent;
    }
  }

  public bool IsValid()
  {
    if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(uid) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(color))
    {
      return false;
    }
    return true;
  }

  public string ToJSON()
  {
    return JsonUtility.ToJson(this);
  }

  /// <summary>
  /// Two or more words give the first word plus the second word's initial, so "First Last" becomes
  /// "First L". Otherwise it returns the text before the first space.
  /// </summary>
  public string ShortName()
  {
    if (name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length > 1)
    {
      string[] parts = name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      return parts[0] + " " + parts[1][0];
    }
    return name.Split(' ')[0];
  }
}
