/*
 * Serializable round record that holds two team ids and timestamps, read through JsonUtility and
 * written back wrapped under a "ctf_multiplayer_round" key.
 */
using System;
using UnityEngine;

[Serializable]
public class CtfMultiplayerRound {
  public string created_at;
  public string updated_at;
  public string id;

  public int ctf_multiplayer_round_team_1_id;
  public int ctf_multiplayer_round_team_2_id;

  public CtfMultiplayerRound () { }

  public static CtfMultiplayerRound CreateFromJSON(string jsonString) {
    CtfMultiplayerRound round = JsonUtility.FromJson<CtfMultiplayerRound>(jsonString);

    return round;
  }

  public string ToJSON() {
    return "{\"ctf_multiplayer_round\": " + JsonUtility.ToJson(this) + "}";
  }
}
