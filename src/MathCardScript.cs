/*
 * Shows a value on a card and colors the card and its text by weight.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MathCardScript : MonoBehaviour {

    Image image;
    TextMeshProUGUI label;
    
    void Awake()
    {
        image = GetComponent<Image>();
        label = GetComponentInChildren<TextMeshProUGUI>();
    }

    public void SetValue(string value, int weight)
    {
        label.text = value;
        // Weight bands: below 3 gives a grey-blue card with white text, 3 to 6 a CharacterBlue
        // card, and 7 or more a green card; for example, weight 5 lands in the middle band.
        if (weight < 3)
        {
            label.color = Color.white;
            image.color = SyneZa.BMColor.GreyBlueAlpha();
            return;
        }
        if (weight < 7)
        {
            label.color = SyneZa.BMColor.DarkBlue();
            image.color = SyneZa.BMColor.CharacterBlue();
            return;
        }
        label.color = SyneZa.BMColor.DarkBlue();
        image.color = SyneZa.BMColor.Green();
    }
}
