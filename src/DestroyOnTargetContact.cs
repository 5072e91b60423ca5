using UnityEngine;

/// <summary>
/// Destroys an object when another object with a set tag comes into contact with the game object in question
/// Requires a collider and a rigidbody to set up the collision.
/// </summary>
public class DestroyOnTargetContact : MonoBehaviour {
  public string tag;
  public bool instantDestroy = true;

  /// <summary>
  /// Compares the other object's tag with this field, not with this object's own tag.
  /// </summary>
  void OnCollisionEnter2D(Collision2D coll)
  {
    if (coll.gameObject.tag == tag)
    {
      if (instantDestroy)
      {
        Destroy(gameObject);
      }
      else
      {
        // This path requires a DeathScript on the same object.
        GetComponent<DeathScript>().Die();
      }
    }
  }
}
