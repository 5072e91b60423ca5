/*
 * Keeps its quality level in step with the QualityController. When the level changes, it
 * re-applies the stored gender and color if a color is set, and otherwise marks the picture as
 * cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using LayoutExtensions;

public class ProfilePictureManager : MonoBehaviour, IQualitySubscriber
{

    bool isGirl;
    string color;
    private Quality quality;
    private bool isClear;
    private int clearCount = 0;

    private void Awake()
    {
        this.QualityChanged(Singleton<QualityController>.Instance.Subscribe(this, this.gameObject));
    }

    private void OnEnable() {
        StartCoroutine(OnEnableAction());
    }

    private IEnumerator OnEnableAction() {
        yield return new WaitForEndOfFrame();
        this.QualityChanged(Singleton<QualityController>.Instance.GetQuality());
    }

    public void SetGenderAndColor(bool isGirl, string color) {
    }

    public void Clear() {
        isClear = true;
    }

    IEnumerator ClearAgain()
    {
        // Waits 0.1 s of unscaled time, so a changed time scale does not stretch the wait, then
        // counts the retry and calls Clear.
        yield return new WaitForSecondsRealtime(0.1f);
        clearCount++;

        Clear();
    }

    public void QualityChanged(Quality quality)
    {

        // A repeat of the current level is ignored, so nothing is re-applied.
        if (this.quality == quality) {
            return;
        }
        this.quality = quality;

        //Update the display if it is already set
        if (color != null && color != "") {
            SetGenderAndColor(isGirl, color);
        } else {
            Clear();
        }
    }
}
