/*
 * Fades a blur on this object's Image material in or out by stepping the shader's _Size float in
 * equal increments. Show activates the object before the fade in, and Hide deactivates it only
 * after the fade out ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Blurable : MonoBehaviour {

    private Image image = null;
    public float maxBlur = 3f;
    public int transitionSteps = 20;

	private void Awake () {
        image = (Image)(this.gameObject.GetComponent(typeof(Image)));
    }
	
	/// <summary>
	/// Deactivates once the blur coroutine has finished, since Unity stops coroutines on inactive
	/// objects.
	/// </summary>
	public void Hide (float time) {
        gameObject.SetActive(true);
        image.material.SetFloat("_Size", maxBlur);
        StartCoroutine(HideAfterBlur(time));
    }

    private IEnumerator HideAfterBlur(float time) {
        yield return StartCoroutine(TransitionBlur(maxBlur, 0f, time));
        gameObject.SetActive(false);
    }

    public void Show(float time) {
        image.material.SetFloat("_Size", 0f);
        gameObject.SetActive(true);
        StartCoroutine(TransitionBlur(0f, maxBlur, time));
    }

    IEnumerator TransitionBlur(float startBlur, float endBlur, float time)
    {
        int steps = 0;
        // Each step adds to the material's current _Size, so the start value must be set first, as
        // Show and Hide do. For example, maxBlur 3 over 20 steps and 1 s adds 0.15 every 0.05 s.
        float blurIncrement = (endBlur - startBlur) / transitionSteps;
        float timeIncrement = time / transitionSteps;

        while (steps < transitionSteps)
        {
            image.material.SetFloat("_Size", image.material.GetFloat("_Size") + blurIncrement);
            yield return new WaitForSeconds(timeIncrement);
            steps++;
        }
    }
}
