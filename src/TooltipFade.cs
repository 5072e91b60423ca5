/*
 * Fades a tooltip's image and text to clear, then destroys its object. Start caches both colors
 * and schedules a fade after four seconds; a later left click restarts it immediately.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

public class TooltipFade : MonoBehaviour {

    private Color originalImageColor;
    private Color originalTextColor;
    private TextMeshProUGUI text;
    private ProceduralImage image;
    /// <summary>
    /// Set on any frame without a left-button press, so a press during the first Update does not
    /// fade the tooltip.
    /// </summary>
    private bool canDeleteSelf = false;

    void Start()
    {
        image = GetComponent<ProceduralImage>();
        text = GetComponentInChildren<TextMeshProUGUI>();
        originalImageColor = image.color;
        originalTextColor = text.color;
        StartCoroutine(LerpColor(4));
    }

    public void Fade()
    {
        // Cancels the pending delayed fade so only one fade runs.
        StopAllCoroutines();
        StartCoroutine(LerpColor(0));
    }

    private void Update()
    {
        if (!Input.GetMouseButtonDown(0))
        {
            canDeleteSelf = true;
        }
        else if (canDeleteSelf)
        {
            Fade();
        }
    }

    IEnumerator LerpColor(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        float time = .25f;
        float originalTime = time;
        while (time > 0)
        {
            time -= Time.deltaTime;
            // The ratio falls from 1 to 0; after 0.125 seconds both colors are halfway to clear.
            image.color = Color.Lerp(Color.clear,originalImageColor,time/originalTime);
            text.color = Color.Lerp(Color.clear, originalTextColor, time / originalTime);
            yield return new WaitForSeconds(.001f);
        }
        Destroy(gameObject);
    }
}
