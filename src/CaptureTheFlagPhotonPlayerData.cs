/*
 * Takes a snapshot of one Photon player's custom properties at construction, reading each field
 * through CTFMultiplayerData by a string key. It is marked Serializable, so the snapshot can be
 * stored or passed around as plain data. The constructor does not set photonViewID, so it keeps
 * its default of 0 unless a caller assigns it.
 */
using System;
using UnityEngine;

[Serializable]
public class CaptureTheFlagPhotonPlayerData {

  public int ID;

  public string name;
  public string grade;
  public string location;
  public string color;
  public bool is_girl;
  public string team;
  public int game_points;
  public string student_id;
  public string sprint_id;

  public string state;

  public string PrimaryColorId;
  public string IconId;
  public string PatternId;
  public string BotPatternId;
  public string VisorId;

  public int photonViewID;

  /// <summary>
  /// Each key string must match the property name under which the value was stored on the player. A
  /// mismatched key does not fail here; the field just gets whatever the CTFMultiplayerData getter
  /// returns for a missing key.
  /// </summary>
  public CaptureTheFlagPhotonPlayerData(PhotonPlayer player){
    ID = player.ID;
    name = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "name");
    grade = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "grade");
    location = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "location");
    color = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "color");
    is_girl = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomBool(player, "is_girl");
    team = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "team");
    game_points = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomInt(player, "game_points");
    student_id = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "student_id");
    sprint_id = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "sprint_id");
    state = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "state");
    PrimaryColorId = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "PrimaryColorId");
    IconId = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "IconId");
    PatternId = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "PatternId");
    BotPatternId = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "BotPatternId");
    VisorId = Singleton<CTFMultiplayerData>.Instance.GetPlayerCustomString(player, "VisorId");
  }

}
