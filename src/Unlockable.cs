/*
 * Models one store unlockable as read from and written to JSON. Every value is held as a string,
 * including cost and hidden_from_store, so any numeric or flag use needs conversion by the caller.
 */
using System;
using UnityEngine;

[Serializable]
public class Unlockable
{
  /// <summary>
  /// JsonUtility cannot read a bare JSON array. The input must therefore be an object whose array
  /// sits in the wrapper's unlockables field, and that array is returned.
  /// </summary>
  public static T[] FromJson<T>(string json)
  {
    Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
    return wrapper.unlockables;
  }

  /// <summary>
  /// Serializes this instance's public fields back to JSON with JsonUtility.
  /// </summary>
  public string ToJSON()
  {
    return JsonUtility.ToJson(this);
  }

  /// <summary>
  /// Field names double as JSON keys, so they must match the JSON's snake_case names exactly for
  /// JsonUtility to fill them.
  /// </summary>
  public string id;
  public string created_at;
  public string updated_at;
  public string unlockable_category_id;
  public string name;
  public string hex_color;
  public string cost;
  public string hidden_from_store;
  public string store_icon_url;
  public string store_display_lq_url;
  public string store_display_mq_url;
  public string store_display_hq_url;
  /// <summary>
  /// Each asset comes as a low, medium and high quality URL trio (lq, mq, hq). The icon trios list
  /// the same three in reverse order.
  /// </summary>
  public string earth_defender_lq_url;
  public string earth_defender_mq_url;
  public string earth_defender_hq_url;
  public string moon_walker_lq_url;
  public string moon_walker_mq_url;
  public string moon_walker_hq_url;
  public string space_racer_lq_url;
  public string space_racer_mq_url;
  public string space_racer_hq_url;
  public string jetpack_party_lq_url;
  public string jetpack_party_mq_url;
  public string jetpack_party_hq_url;
  public string avatar_lq_url;
  public string avatar_mq_url;
  public string avatar_hq_url;
  public string jetpack_party_female_lq_url;
  public string jetpack_party_female_mq_url;
  public string jetpack_party_female_hq_url;
  public string avatar_female_lq_url;
  public string avatar_female_mq_url;
  public string avatar_female_hq_url;
  public string astronaut_lq_url;
  public string astronaut_mq_url;
  public string astronaut_hq_url;
  public string astronaut_female_lq_url;
  public string astronaut_female_mq_url;
  public string astronaut_female_hq_url;
  public string turret_lq_url;
  public string turret_mq_url;
  public string turret_hq_url;
  public string robot_lq_url;
  public string robot_mq_url;
  public string robot_hq_url;
  public string spaceship_lq_url;
  public string spaceship_mq_url;
  public string spaceship_hq_url;
  public string icon_hq_url;
  public string icon_mq_url;
  public string icon_lq_url;
  public string icon_2_hq_url;
  public string icon_2_mq_url;
  public string icon_2_lq_url;
  public string icon_3_hq_url;
  public string icon_3_mq_url;
  public string icon_3_lq_url;
}
