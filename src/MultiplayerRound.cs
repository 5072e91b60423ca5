/*
 * Serializable multiplayer round with four student slots, each holding a sprint id, a student id
 * and a score. JsonUtility reads it, and ToJSON writes it wrapped under a "multiplayer_round" key.
 * Unlike CtfMultiplayerRoundTeam, it has no total or win flag.
 */
using System;
using UnityEngine;

[Serializable]
public class MultiplayerRound
{
  public string created_at;
  public string updated_at;
  public string id;

  public int student_1_sprint_id;
  public int student_2_sprint_id;
  public int student_3_sprint_id;
  public int student_4_sprint_id;

  public int student_1_id;
  public int student_2_id;
  public int student_3_id;
  public int student_4_id;

  public int student_1_score;
  public int student_2_score;
  public int student_3_score;
  public int student_4_score;

  public MultiplayerRound () { }

  public static MultiplayerRound CreateFromJSON(string jsonString) {
    MultiplayerRound round = JsonUtility.FromJson<MultiplayerRound>(jsonString);

    return round;
  }

  public string ToJSON() {
    return "{\"multiplayer_round\": " + JsonUtility.ToJson(this) + "}";
  }
}
