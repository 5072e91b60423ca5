/*
 * Models which unlockable, and which of its categories, is equipped for a student. FromJson
 * extracts the user_equipped_unlockables array from a wrapping JSON object, as JsonUtility
 * requires.
 */
using System;
using UnityEngine;

[Serializable]
class UserEquippedUnlockablesWrapper<T>
{
  public T[] user_equipped_unlockables;
}

[Serializable]
public class UserEquippedUnlockables
{
  public static T[] FromJson<T>(string json)
  {
    UserEquippedUnlockablesWrapper<T> wrapper = JsonUtility.FromJson<UserEquippedUnlockablesWrapper<T>>(json);
    return wrapper.user_equipped_unlockables;
  }

  public string ToJSON()
  {
    return JsonUtility.ToJson(this);
  }
  public string id;
  public string created_at;
  public string updated_at;

  public string student_id;
  public string unlockable_id;
  public string unlockable_category_id;
}
