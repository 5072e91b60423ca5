/*
 * Shows one lobby player slot: a two-line grade and name label, the school, a ready-status icon
 * and text, an avatar, and a start button. The button appears only for the local player who is not
 * yet ready. Awake finds child objects by name and, from the current game type, the lobby that
 * receives the ready click. After that the HUD controller drives the slot through Set,
 * SetupPlayerAvatar, Clear and the ready-button toggles.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PhotonLobbyPlayerContainer : MonoBehaviour {
    public Sprite checkmark;
    public Sprite elipses;

    private TextMeshProUGUI nameLabel;
    private TextMeshProUGUI schoolLabel;
    private TextMeshProUGUI statusLabel;
    private Button readyButton;
    private PhotonLobby photonLobby;
    private CaptureTheFlagPhotonLobby captureTheFlagPhotonLobby;
    private Image statusImage;
    /// <summary>
    /// Size reduction used in the rich-text size tag that Clear writes; the default of 15 gives
    /// "&lt;size=-15&gt;".
    /// </summary>
    public int fontGradeReduction = 15;
    private AvatarControllerBase avatarControllerBase;

    private void Awake() {
        // Slots without a NameLabel child skip all label and button setup, which leaves those
        // fields null. Set checks for the same child and returns early.
        if (transform.Find("NameLabel") != null) {
            nameLabel = transform.Find("NameLabel").GetComponent<TextMeshProUGUI>();
            schoolLabel = transform.Find("SchoolLabel").GetComponent<TextMeshProUGUI>();
            statusLabel = transform.Find("StatusLabel").GetComponent<TextMeshProUGUI>();
            readyButton = transform.Find("ReadyButton").GetComponent<Button>();
            statusImage = transform.Find("StatusContainer").transform.Find("StatusImage").GetComponent<Image>();
            // The button text is translated and upper-cased once, at wake.
            readyButton.gameObject.transform.Find("ReadyButtonLabel").GetComponent<TextMeshProUGUI>().text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Start").ToUpper();
            readyButton.onClick.AddListener(() => { ReadyButtonClicked(); });
        }
        // Only the lobby for the current game type is fetched, and ReadyButtonClicked uses the
        // same test to pick it.
        if (Data.Instance.currentGameType == GameType.JetpackParty) {
            photonLobby = ReferenceManager.Instance.Find("PhotonLobbyHUD").GetComponent<PhotonLobby>();
        } else if (Data.Instance.currentGameType == GameType.CaptureTheFlag) {
            captureTheFlagPhotonLobby = ReferenceManager.Instance.Find("CTFLobbyHUD").GetComponent<CaptureTheFlagPhotonLobby>();
        }
        // Every slot needs an Avatar child that has an AvatarControllerBase.
        avatarControllerBase = transform.Find("Avatar").GetComponent<AvatarControllerBase>();
    }

    public void Set(string name, string grade, string school, string colorString, bool isGirl, bool isReady, bool isLocal) {
        if (transform.Find("NameLabel") == null) {
            return;
        }
        // The rich text puts a smaller grade line above the name, each in its own colour.
        nameLabel.text = "<size=-10><color=#8092FC>Grade " + grade + "\n<size=-0><color=#D5F980>" + name;
        schoolLabel.text = school;
        statusImage.sprite = isReady ? checkmark : elipses;

        // The local player who is not ready sees the start button in place of the status label.
        // Once that player is ready, or for any remote player, the label shows the translated
        // READY or WAITING.
        if (isLocal) {
            if (isReady) {
                statusLabel.gameObject.SetActive(true);
                readyButton.gameObject.SetActive(false);
                statusLabel.text = "<b><color=#55C2FFE8>" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Ready").ToUpper();
            } else {
                readyButton.gameObject.SetActive(true);
                statusLabel.gameObject.SetActive(false);
            }
        } else {
            statusLabel.gameObject.SetActive(true);
            readyButton.gameObject.SetActive(false);
            statusLabel.text = isReady ? "<b><color=#55C2FFE8>" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Ready").ToUpper() :  "<size=-15><color=#A6E9FFFF>" + Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Waiting").ToUpper();
        }
    }

    public void SetupPlayerAvatar(string studentId, string primaryColorId, string IconId, string patternId, string visorId, bool isLocal, bool isGirl) {
        avatarControllerBase.DisplayMultiplayerAvatar(studentId, isLocal, primaryColorId, IconId, visorId, patternId, isGirl);
    }

    public void Clear() {
        nameLabel.text = "-";
        schoolLabel.text = "-";
        statusImage.sprite = elipses;
        // With the default reduction of 15 this reads "<size=-15><color=#A6E9FFFF>-".
        statusLabel.text = "<size=-" + fontGradeReduction + "><color=#A6E9FFFF>-";
        readyButton.gameObject.SetActive(false);
        avatarControllerBase.Clear();
    }

    /// <summary>
    /// Sends the click to whichever lobby Awake fetched for the game type.
    /// </summary>
    public void ReadyButtonClicked() {
        if (Data.Instance.currentGameType == GameType.JetpackParty) {
            photonLobby.PlayerReady();
        } else if (Data.Instance.currentGameType == GameType.CaptureTheFlag) {
            captureTheFlagPhotonLobby.PlayerReady();
        }
    }

    public void DisableReadyButton() {
        readyButton.interactable = false;
    }

    public void EnableReadyButton() {
        readyButton.interactable = true;
    }
}
