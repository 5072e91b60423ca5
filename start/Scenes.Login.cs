/*
 * Registers the login scene builder. It creates the persistent objects, the session-resetting
 * spawner, the crash reporter and an event system at the top level. It then builds the login HUD
 * on a deactivated object and activates it only once every field, button, alert part and language
 * button is in place, so that the four controllers on it wake with all their children present.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// "StudentLogin": the persistent objects (a later load makes copies that destroy themselves), the
    /// spawner that resets the session, the crash reporter, and the login HUD with its fields, buttons,
    /// secret code panel, alert banner and language buttons.
    /// </summary>
    static partial void RegisterLogin()
    {
        Host.RegisterScene(SceneLoader.LoginScene, () =>
        {
            Persistent();
            // A null parent puts these objects at the top of the scene instead of under a root.
            Make("PersistentComputerSpawner", null, typeof(PersistentComputerSpawner));
            Make("CrashReporter", null, typeof(CrashReporter));
            Make("EventSystem", null, typeof(EventSystem));

            // Made directly with new GameObject and switched off at once, before any child or
            // controller is added.
            var hud = new GameObject("LoginHud");
            hud.SetActive(false);
            Make("StudentIDInputField", hud.transform, typeof(InputField));
            // The password field's content type is set to Password, so what is typed is masked.
            Make("PasswordInputField", hud.transform, typeof(InputField)).GetComponent<InputField>().contentType = InputField.ContentType.Password;
            Make("LoginButton", hud.transform, typeof(Button));
            Make("ServerInfoButton", hud.transform, typeof(Button));
            Make("ServerInfoText", hud.transform, typeof(Text));
            Make("SecretInputField", hud.transform, typeof(InputField));
            Make("SecretOKButton", hud.transform, typeof(Button));
            var alert = Make("AlertPanelContainer", hud.transform);
            var blur = Make("AlertBlurPanel", alert.transform);
            // The blur panel starts at y 800, and its target marker is placed 100 lower at y 700.
            blur.transform.position = new Vector3(0, 800, 0);
            Make("AlertBlurPanelTarget", alert.transform).transform.position = new Vector3(0, 700, 0);
            Make("AlertPanel", blur.transform, typeof(Button));
            Make("AlertPanelCloseButton", blur.transform, typeof(Button));
            Make("AlertTitleLabel", blur.transform, typeof(TextMeshProUGUI));
            Make("AlertDescriptionLabel", blur.transform, typeof(TextMeshProUGUI));
            // Adds the LocalizationPanel with its English and Spanish buttons under the login HUD.
            LanguagePanel(hud.transform);
            hud.AddComponent<LoginController>();
            hud.AddComponent<InputTabController>();
            hud.AddComponent<SecretPanelController>();
            hud.AddComponent<AlertPanelController>();
            // Activated last, so LoginController and the other three controllers wake together
            // with the whole HUD built.
            hud.SetActive(true);
        });
    }
}
