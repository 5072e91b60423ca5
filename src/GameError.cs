/*
 * Error report with a description, device, scene and student id, wrapped under a "game_error" key
 * by ToJSON. The constructor takes student_id second, unlike the field order.
 */
using System;
using UnityEngine;

[Serializable]
public class GameError {
  public string description;
  public string device;
  public string scene;
  public string student_id;

  public GameError(string description, string student_id, string device, string scene) {
    this.description = description;
    this.device = device;
    this.scene = scene;
    this.student_id = student_id;
  }

  public string ToJSON(){
    return "{\"game_error\": " + JsonUtility.ToJson(this) + "}";
  }
}
