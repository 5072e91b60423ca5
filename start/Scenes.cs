using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the Unity editor's part for the scenes: each scene name gets the objects that the scene holds.
/// Scenes and prefabs are not part of the scripts, so only what the jobs need is created here, one
/// partial file per part of the game.
/// </summary>
public static partial class Scenes
{
    public const string First = "Initialize";

    public static void Register()
    {
        Host.RegisterScene(First, () => new GameObject("InitializeGame").AddComponent<InitializeGame>());
        RegisterLogin();
        RegisterLocalization();
        RegisterDashboard();
        RegisterRound();
        RegisterSinglePlayer();
        RegisterJetpack();
        RegisterCaptureTheFlag();
    }

    static partial void RegisterLogin();
    static partial void RegisterLocalization();
    static partial void RegisterDashboard();
    static partial void RegisterRound();
    static partial void RegisterSinglePlayer();
    static partial void RegisterJetpack();
    static partial void RegisterCaptureTheFlag();

    /// <summary>A named object under the parent, with the components given.</summary>
    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// The objects that live across scenes, as the login scene holds them: the session singletons,
    /// each on its own object (a later copy destroys its whole object), and the persistent UI.
    /// </summary>
    public static void Persistent()
    {
        Make("ReferenceManager", null, typeof(ReferenceManager));
        Make("LocalizationManager", null, typeof(LocalizationManager));
        var requests = Make("RequestHandler", null, typeof(RequestHandler));
        requests.GetComponent<RequestHandler>().pingText = Make("PingText", requests.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        Make("Data", null, typeof(Data));
        Make("SceneLoader", null, typeof(SceneLoader));
        Make("MultiplayerData", null, typeof(MultiplayerData));
        Make("AudioManager", null, typeof(AudioManager));
        Make("AutoLogoutController", null, typeof(AutoLogoutController));

        var ui = new GameObject("PersistentUI");
        ui.SetActive(false);
        Make("PersistentLoadingIndicator", ui.transform, typeof(RawImage));
        Make("LoadingIndicatorDarkPanel", ui.transform, typeof(RawImage));
        Make("LoadingIndicatorLogoImage", ui.transform, typeof(Image));
        Make("LoadingIndicatorLabel", ui.transform, typeof(TextMeshProUGUI));
        Make("LoadingIndicatorTipsLabel", ui.transform, typeof(TextMeshProUGUI));
        Make("LoadingIndicatorParticles", ui.transform, typeof(ParticleSystem));
        var error = Make("PersistentErrorDisplay", ui.transform);
        Make("PersistentErrorLabel", error.transform, typeof(TextMeshProUGUI));
        Make("PersistentErrorExitButton", error.transform, typeof(Button));
        Make("PersistentPauseButton", ui.transform, typeof(Button));
        Make("PersistentVolumePanel", ui.transform);
        Make("PersistentQualityButton", ui.transform, typeof(Button));
        QualitySection(Make("PersistentQualitySection", ui.transform).transform);
        Make("PersistentPauseInstructions", ui.transform);
        ui.AddComponent<PersistentUIController>();
        ui.SetActive(true);
        Make("QualityController", null, typeof(QualityController));
    }
}
