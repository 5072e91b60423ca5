/*
 * Extends the UI Button with a press highlight on a child image named secondImage or SecondImage.
 * The image is hidden when the button is enabled, shown instantly and scaled up when a press
 * begins, and faded out over half a second when the press ends. Update polls IsPressed every
 * frame, and the flags make each press start the effect once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class AnimatedNumberButton : Button
{

    private bool hasProcessedPress = false;
    private bool hasRegisteredPressDown = false;
    private bool hasRegisteredPressUp = false;

    private UnityEngine.UI.Image secondImage = null;

    protected override void OnEnable()
    {
        base.OnEnable();
        Image[] images = GetComponentsInChildren<Image>();
        foreach (Image image in images)
        {
            if (image.gameObject.name == "secondImage" || image.gameObject.name == "SecondImage") {
                secondImage = image;
            }
        }
        // An alpha of 0 with a duration of 0 hides the highlight immediately.
        secondImage.CrossFadeAlpha(0f, 0f, false);
    }

    public void Update()
    {
        if (interactable == true && IsPressed() == true && hasRegisteredPressDown == false)
        {
            secondImage.CrossFadeAlpha(1, 0f, false);
            StartCoroutine(LerpScale(0.05f));
            hasRegisteredPressDown = true;
            hasRegisteredPressUp = false;
        }
        else if (IsPressed() == false && hasRegisteredPressDown == true && hasRegisteredPressUp == false)
        {
            secondImage.CrossFadeAlpha(0, 0.5f, false);
            hasRegisteredPressDown = false;
            hasRegisteredPressUp = false;
        }
    }


    IEnumerator LerpScale(float time)
    {
        Vector3 originalScale = new Vector3(1f, 1f, 1f);
        secondImage.transform.localScale = originalScale;
        Vector3 targetScale = new Vector3(1.05f, 1.1f, 1.0f);

        float originalTime = time;

        while (time > 0.0f)
        {
            time -= Time.deltaTime;

            // Over 0.05 s the ratio time/originalTime falls from 1 toward 0, so the scale moves
            // from (1,1,1) to (1.05,1.1,1). The last step may give a negative ratio, which
            // Vector3.Lerp clamps to 0, so the scale ends exactly at the target.
            secondImage.transform.localScale = Vector3.Lerp(targetScale, originalScale, (time / originalTime));
            
            yield return new WaitForSeconds(0.001f);
        }

    }

}
