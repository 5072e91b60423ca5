using System.Collections;
using UnityEngine;

/// <summary>
/// Blinks the SpriteRenderer of its object while the object is active: PlayerDisabler turns the
/// object on, calls FlashObject, and turns it off again when the player recovers.
/// </summary>
public class FlashingObject : MonoBehaviour
{
    public float flashSeconds = 0.1f;

    public void FlashObject()
    {
        StopAllCoroutines();
        StartCoroutine(Flash(GetComponent<SpriteRenderer>()));
    }

    private IEnumerator Flash(SpriteRenderer spriteRenderer)
    {
        bool visible = true;
        while (true)
        {
            spriteRenderer.enabled = visible;
            yield return new WaitForSeconds(flashSeconds);
            visible = !visible;
        }
    }
}
