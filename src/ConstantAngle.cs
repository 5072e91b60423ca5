using UnityEngine;

/// <summary>
/// Locks an angle to 0 degrees at all times, usually used for the visual display of Mother on the main board
/// </summary>

public class ConstantAngle : MonoBehaviour {

  /// <summary>
  /// Writing world eulerAngles every frame cancels any rotation inherited from a parent.
  /// </summary>
  void Update()
  {
    // Constantly maintain a 0 angle for the transform
    transform.eulerAngles = Vector3.zero;
  }
	
}
