/*
 * Keeps a background mesh following the main camera with smoothing, and scrolls its texture by the
 * distance travelled from the starting x, giving a parallax effect.
 */
using UnityEngine;

public class CaptureTheFlagParallaxPlayerFollow : MonoBehaviour
{
    MeshRenderer meshRenderer;
    float originalX;
    float originalY = -1;

    public float yPositionAnchor = -2035;
    public float scaleFactor = 40000f;
    public float yShiftFactor = 2.5f;

    public float deltaPositionTime = 0.3f;

    void Start ()
    {
        originalX = transform.position.x;
        meshRenderer = GetComponent<MeshRenderer> ();
    }

    void Update ()
    {
        // Y moves at 1/yShiftFactor of the camera's offset from the anchor; e.g. a camera at y 465
        // with the defaults gives -2035 + 2500/2.5 = -1035.
        var newY = yPositionAnchor + (Camera.main.transform.position.y - yPositionAnchor) / yShiftFactor;
        var newVector = new Vector3 (Camera.main.transform.position.x, newY, transform.position.z);
        transform.position = Vector3.Lerp (transform.position, newVector, deltaPositionTime);

        var deltaPositionX = transform.position.x - originalX;
        // Because sharedMaterial is changed, the offset applies to every renderer that uses this
        // material.
        meshRenderer.sharedMaterial.mainTextureOffset = new Vector2 (deltaPositionX / scaleFactor, 0.0f);
    }
}
