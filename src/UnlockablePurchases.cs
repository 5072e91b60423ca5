/*
 * Models purchase records that link a student_id to an unlockable_id, with the cost as text.
 * FromJson returns the unlockable_purchases array from a wrapping JSON object.
 */
using System;
using UnityEngine;

[Serializable]
class UnlockablePurchaseWrapper<T>
{
  public T[] unlockable_purchases;
}

[Serializable]
public class UnlockablePurchases
{
  public static T[] FromJson<T>(string json)
  {
    UnlockablePurchaseWrapper<T> wrapper = JsonUtility.FromJson<UnlockablePurchaseWrapper<T>>(json);
    return wrapper.unlockable_purchases;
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
  public string cost;
}
