using UnityEngine;

public class ConstantRotation : MonoBehaviour
{
  /// <summary>
  /// Degrees per second about Z. At 8, one full turn takes 45 s.
  /// </summary>
  public float factor = 8f;
  void Update()
  {
    // Rotate the object constantly by a factor
    transform.Rotate(new Vector3(0, 0, 1) * factor * Time.deltaTime);
  }
}
