/*
 * Models store categories. FromJson parses a JSON object through the wrapper class and returns its
 * unlockable_categories array, since JsonUtility cannot parse a top-level array.
 */
using System;
using UnityEngine;

[Serializable]
class UnlockableCategoryWrapper<T>
{
  public T[] unlockable_categories;
}

[Serializable]
public class UnlockableCategory
{
  public static T[] FromJson<T>(string json)
  {
    UnlockableCategoryWrapper<T> wrapper = JsonUtility.FromJson<UnlockableCategoryWrapper<T>>(json);
    return wrapper.unlockable_categories;
  }

  public string ToJSON()
  {
    return JsonUtility.ToJson(this);
  }

  public string id;
  public string uid;
  public string created_at;
  public string updated_at;
  public string name;
  public string description;
  public string hidden_from_store;
}
