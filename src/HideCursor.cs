/*
 * Swaps the cursor for the assigned texture at start, with its hotspot five pixels in from the
 * corner.
 */
using UnityEngine;

public class HideCursor : MonoBehaviour
{
    public Texture2D cursorTexture;

    void Start()
    {
        Cursor.SetCursor(cursorTexture, new Vector2(5, 5), CursorMode.Auto);
        GUIUtility.RotateAroundPivot(45, new Vector2(32, 32));
    }
}
