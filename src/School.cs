/*
 * Serializable school record with id, name, city, state, zip and district, built from JSON by
 * JsonUtility.
 */
using System;
using UnityEngine;

[Serializable]
public class School {
  public string id;
  public string name;
  public string city;
  public string state;
  public string zip;
  public string district;

  public School () { }

  public static School CreateFromJSON(string jsonString) {
    School school = JsonUtility.FromJson<School>(jsonString);

    return school;
  }
}
