/*
 * Colors a ship: the player's ship uses the equipped primary color and a computer player gets a
 * random one. The color tints the bubble sprite and its material, the first booster's particles
 * fade from white to the color over their lifetime with alpha dropping from 0.58 to 0.082, and the
 * second booster's particles start in the color.
 */
using UnityEngine;

public class RacerPlayerVisualManager : MonoBehaviour {

    private ParticleSystem jetSystem1;
    private ParticleSystem jetSystem2;
    private SpriteRenderer bubble;
    public bool isComputerPlayer;
    AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;

    void Awake()
    {
        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
        jetSystem1 = transform.Find("MainBoost").transform.Find("BoosterO").GetComponent<ParticleSystem>();
        jetSystem2 = transform.Find("MainBoost").transform.Find("Booster").GetComponent<ParticleSystem>();
        bubble = transform.Find("Bubble").GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        Color color;
        var htmlString = "#" + (!isComputerPlayer ? agentStoreUserEquipUnlockables.GetPrimaryColor() : agentStoreUserEquipUnlockables.GetRandomColor());
        ColorUtility.TryParseHtmlString(htmlString, out color);
        SetColorOnBubble(color);

        var asd = jetSystem1.colorOverLifetime;
        Gradient grad = new Gradient();
        grad.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(color, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(0.58f, 0.0f), new GradientAlphaKey(0.082f, 1.0f) });
        asd.color = new ParticleSystem.MinMaxGradient(grad);


        var main = jetSystem2.main;
        main.startColor = new ParticleSystem.MinMaxGradient(color);

    }

    public void SetColorOnBubble(Color color)
    {
        bubble.color = color;
        bubble.color = color;
        float h, s, v;
        Color.RGBToHSV(color, out h, out s, out v);
        // Only the hue and value go to the shader's _HSVAAdjust vector; the saturation slot is
        // zero.
        bubble.material.SetVector("_HSVAAdjust", new Vector4(h, 0, v, 0));
    }
}
