/*
 * Sizes an orthographic main camera from Screen.height over nativeResolution.y: a 640-pixel screen
 * gives scale 4, pixelsToUnits 4 and size 320 / 4 = 80.
 */
using UnityEngine;

public class PixelPerfectCamera : MonoBehaviour
{
    public static float pixelsToUnits = 1f;
    public static float scale = 1f;
    public Vector2 nativeResolution = new Vector2(240, 160);

    void Awake()
    {
        if (Camera.main.orthographic)
        {
            float previousScale = scale;
            scale = Screen.height / nativeResolution.y;
            pixelsToUnits = pixelsToUnits / previousScale * scale;
            Camera.main.orthographicSize = (Screen.height / 2.0f) / pixelsToUnits;
        }
    }
}
