/*
 * Holds a team's colour and the key of its name text.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CaptureTheFlagTeamProperties {

  public Color teamColor;
  public string teamNameKey;
}
