/*
 * Holds the text, font size, colour, display duration and x and y offsets for one stage of a
 * points label, with both offsets defaulting to zero.
 */
using UnityEngine;

public class PointsLabelAttributes
{
    public string text;
    public int fontSize;
    public Color color;
    public float lifespan;
    public float xOffset;
    public float yOffset;

    public PointsLabelAttributes(string text, int fontsize, Color color, float lifespan, float xOffset = 0f, float yOffset = 0f)
    {
        this.text = text;
        this.fontSize = fontsize;
        this.color = color;
        this.lifespan = lifespan;
        this.xOffset = xOffset;
        this.yOffset = yOffset;
    }
}
