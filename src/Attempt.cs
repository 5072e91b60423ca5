/*
 * Records one attempt at a Problem and holds its data for upload, keeping the start and end times
 * both as DateTime values and as formatted strings. The constructor stamps the start with the
 * current UTC time. ended_at stays unset until setEndTime is called. ToJSON wraps the fields under
 * an "attempt" key.
 */
using UnityEngine;
using System;

[Serializable]
public class Attempt {
  public string problem_id;
  public bool correct;
  public float seconds;
  public int attempted_answer;
  public int weight;

  /// <summary>
  /// JsonUtility does not serialize DateTime, so these two values exist only in memory. The string
  /// fields carry the times in JSON, and after CreateFromJSON only those strings are filled.
  /// </summary>
  public DateTime _startedAt;
  public DateTime _endedAt;

  // Real, serialized variables. Should only be used for serialization
  public string started_at;
  public string ended_at;

  public Attempt(Problem problem) {
    problem_id = problem.id;
    setStartTime(DateTime.UtcNow);
  }

  public void setStartTime(DateTime time) {
    _startedAt = time;
    // Serialize the time stamp to be Java compatible
    var isoDatePattern = "yyyy-MM-dd-THH:mm:ss.fffZ";
    started_at = time.ToString(isoDatePattern);
  }

  public void setEndTime(DateTime time) {
    _endedAt = time;

    // Serialize the time stamp to be Java compatible
    var isoDatePattern = "yyyy-MM-dd-THH:mm:ss.fffZ";
    ended_at = time.ToString(isoDatePattern);
  }

  public static Attempt CreateFromJSON(string jsonString) {
    return JsonUtility.FromJson<Attempt>(jsonString);
  }

  public string ToJSON() {
    return "{\"attempt\": " + JsonUtility.ToJson(this) + "}";
  }

  public override string ToString() {
    string result = "Attempt:{\n";

    result += "\ncorrect: " + correct.ToString() + "\n";
    result += "\nstartTime: " + started_at + "\n";
    result += "\nendTime: " + ended_at + "\n";
    result += "\nseconds: " + seconds.ToString() + "\n";

    result += "\n}\n";

    return result;
  }
}
