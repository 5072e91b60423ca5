/*
 * Animates a fill bar's width to a percentage of its background's width over half a second. The
 * fill switches to the danger color below 50 percent and back to the main color at 50 or above.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class ProgressBar : MonoBehaviour
{

    public GameObject background;
    private RectTransform backgroundRect;
    public GameObject progressFill;
    private RectTransform progressRect;
    private ProceduralImage progressFillImage;

    public Color mainFillColor;
    public Color dangerColor;

    private bool isDangerColor = false;

    private Coroutine currentRoutine = null;

    void Awake()
    {
        backgroundRect = background.GetComponent<RectTransform>();
        progressRect = progressFill.GetComponent<RectTransform>();
        progressFillImage = progressFill.GetComponent<ProceduralImage>();
    }

    void Start()
    {
        // Starts from zero width, so the first SetPercent(100) animates the bar filling up.
        progressRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
        SetPercent(100f);
    }

    public void SetPercent(float percent)
    {
        float progressBarPercent = 0;

        // The current percent is read from the live widths, so a call made during an animation
        // starts from wherever the bar is; for example, a fill of 50 on a background of 200 is
        // 25%.
        progressBarPercent = (progressRect.rect.width / backgroundRect.rect.width) * 100;

        if (percent < 50 && isDangerColor == false) {
            progressFillImage.color = dangerColor;
            isDangerColor = true;
        } 
        
        if (percent >= 50 && isDangerColor == true) {
            progressFillImage.color = mainFillColor;
            isDangerColor = false;
        }

        // Only one animation runs at a time, because a new call stops the previous one.
        if (currentRoutine != null) {
            StopCoroutine(currentRoutine);
        }
        
        float oldAmount = progressBarPercent * (backgroundRect.rect.width / 100f);
        float newAmount = percent * (backgroundRect.rect.width / 100f);

        currentRoutine = StartCoroutine(LerpRectWidth(newAmount, oldAmount));

    }

    IEnumerator LerpRectWidth(float fromWidth, float toWidth)
    {

        float time = 0.5f;

        float originalTime = time;

        while (time > 0.0f)
        {
            time -= Time.deltaTime;

            // time/originalTime falls from 1 to 0, so the width moves from the second argument
            // (the old width) to the first (the new width). The final negative ratio is clamped to
            // 0, which lands exactly on the new width.
            progressRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(fromWidth, toWidth, time/originalTime));
            yield return new WaitForSeconds(0.001f);
        }

    }
}
