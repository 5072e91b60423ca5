/*
 * Makes a points label rise and show a series of text stages in turn, then deactivates the label's
 * object. It works with either a TextMeshPro or a TextMeshProUGUI component, whichever the object
 * has. Display clears the text, sets an upward gravity and starts the first stage. Each stage
 * shows its attributes for its lifespan, goes blank for 0.05 s, and then starts the next stage.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TMPro;

public class PointsLabelLifespan : MonoBehaviour
{
    private TextMeshProUGUI labelUI;
    private TextMeshPro label;
    private Rigidbody2D body;

    public float seconds = 3f;

    /// <summary>
    /// Stages are shown in array order; an empty array deactivates the label after a single frame.
    /// </summary>
    public PointsLabelAttributes[] pointsLabelAttributes = new PointsLabelAttributes[] { };

    private void Awake()
    {
        labelUI = GetComponent<TextMeshProUGUI>();
        label = GetComponent<TextMeshPro>();
        body = GetComponent<Rigidbody2D>();
    }

    public void Display(float speedMultiplier = 1f)
    {
        if (label != null) { label.text = string.Empty; }
        if (labelUI != null) { labelUI.text = string.Empty; }

        // A negative gravity scale makes the body rise; a speedMultiplier of 2 gives -10 and a
        // faster climb.
        body.gravityScale = -5f * speedMultiplier;
        StartCoroutine(DisplayLabelRoutine(0));
    }

    private IEnumerator DisplayLabelRoutine(int index)
    {
        if (pointsLabelAttributes.Length > index)
        {
            PointsLabelAttributes attributes = pointsLabelAttributes[index];

            if (label != null)
            {
                label.text = attributes.text;
                label.fontSize = attributes.fontSize;
                label.color = attributes.color;
            }
            if (labelUI != null)
            {
                labelUI.text = attributes.text;
                labelUI.fontSize = attributes.fontSize;
                labelUI.color = attributes.color;
            }

            // Uses scaled time, so stages hold while game time is paused.
            yield return new WaitForSeconds(attributes.lifespan);

            if (label != null) { label.text = string.Empty; }
            if (labelUI != null) { labelUI.text = string.Empty; }

            yield return new WaitForSeconds(0.05f);

            // Each stage starts the next as a new coroutine, carrying the index forward until it
            // passes the array's end.
            StartCoroutine(DisplayLabelRoutine(index + 1));
        }
        else
        {
            yield return new WaitForEndOfFrame();
            
            // Deactivation stops further updates; Display has to be called again for the label to
            // show.
            this.gameObject.SetActive(false);
        }
    }
}
