using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// The localization and quality part of the scenes: the language buttons of the login screen and the
/// quality section of the persistent pause menu, built where those scenes are built.
/// </summary>
public static partial class Scenes
{
    /// <summary>The English/Spanish buttons and their controller (the Spanish one shows while English is current).</summary>
    public static GameObject LanguagePanel(Transform parent)
    {
        var panel = Make("LocalizationPanel", parent);
        Make("EnglishButton", panel.transform, typeof(Button), typeof(ProceduralImage));
        Make("SpanishButton", panel.transform, typeof(Button), typeof(ProceduralImage));
        panel.AddComponent<LocalizationPanelController>();
        return panel;
    }

    /// <summary>The quality buttons and frame-rate labels that QualityController looks up in its Awake.</summary>
    public static void QualitySection(Transform section)
    {
        foreach (var name in new[] { "HighQualityButton", "MedQualityButton", "LowQualityButton" })
            Make(name, section, typeof(Button), typeof(ProceduralImage));
        Make("QualityFPSLabel", section, typeof(TextMeshProUGUI));
        Make("QualitySpeedLabel", section, typeof(TextMeshProUGUI));
    }
}
