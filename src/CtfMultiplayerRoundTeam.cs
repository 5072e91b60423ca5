/*
 * Serializable team record with four student slots, each holding a sprint id, a student id and a
 * score, plus total_score and won_game. It is parsed with JsonUtility and written back wrapped
 * under a "ctf_multiplayer_round_team" key.
 */
using System;
using UnityEngine;

[Serializable]
public class CtfMultiplayerRoundTeam {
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
  public int total_score;
  public bool won_game;

  public CtfMultiplayerRoundTeam () { }

  public static CtfMultiplayerRoundTeam CreateFromJSON(string jsonString) {
    CtfMultiplayerRoundTeam round = JsonUtility.FromJson<CtfMultiplayerRoundTeam>(jsonString);

    return round;
  }

  public string ToJSON() {
    return "{\"ctf_multiplayer_round_team\": " + JsonUtility.ToJson(this) + "}";
  }
}
