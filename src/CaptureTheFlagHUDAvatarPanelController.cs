/*
 * Drives a capture-the-flag HUD with eight player avatar slots and two team colour panels. Awake
 * resolves every slot and panel by name through ReferenceManager and tints the team panels with
 * the colours CTFMultiplayerData gives for teams "A" and "B". After that, RefreshBoard tells each
 * of the eight slots to refresh itself. ClearPlace and DisablePlace address a single slot by a
 * 1-based number, and Hide switches off the whole HUD object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaptureTheFlagHUDAvatarPanelController : MonoBehaviour
{
    private CaptureTheFlagHUDAvatarPanel avatarPanel1;
    private CaptureTheFlagHUDAvatarPanel avatarPanel2;
    private CaptureTheFlagHUDAvatarPanel avatarPanel3;
    private CaptureTheFlagHUDAvatarPanel avatarPanel4;
    private CaptureTheFlagHUDAvatarPanel avatarPanel5;
    private CaptureTheFlagHUDAvatarPanel avatarPanel6;
    private CaptureTheFlagHUDAvatarPanel avatarPanel7;
    private CaptureTheFlagHUDAvatarPanel avatarPanel8;

    private Image TeamAColorPanel;
    private Image TeamBColorPanel;

    /// <summary>
    /// Unity calls Awake once when the component is loaded, before any Start. The slots are
    /// resolved first, then the colour panels are looked up and tinted.
    /// </summary>
    private void Awake()
    {
        SetLobbyPlayerContainers();

        TeamAColorPanel = ReferenceManager.Instance.Find("TeamAColorPanel").GetComponent<Image>();
        TeamBColorPanel = ReferenceManager.Instance.Find("TeamBColorPanel").GetComponent<Image>();

        // A missing panel is only reported to the console here; the method goes on to the colour
        // assignments below.
        if (TeamAColorPanel == null || TeamBColorPanel == null)
        {
            Debug.LogError("Teams Color panels are not properly assigned");
        }

        TeamAColorPanel.color = Singleton<CTFMultiplayerData>.Instance.GetTeamColor("A");
        TeamBColorPanel.color = Singleton<CTFMultiplayerData>.Instance.GetTeamColor("B");
    }

    /// <summary>
    /// Each slot is found by the name "PlayerAvatar" followed by its number, 1 to 8. So slot
    /// numbering in the scene has to match the field numbering.
    /// </summary>
    private void SetLobbyPlayerContainers()
    {
        avatarPanel1 = ReferenceManager.Instance.Find("PlayerAvatar1").GetComponent<CaptureTheFlagHUDAvatarPanel>();
        avatarPanel2 = ReferenceManager.Instance.Find("PlayerAvatar2").GetComponent<CaptureTheFlagHUDAvatarPanel>();
        avatarPanel3 = ReferenceManager.Instance.Find("PlayerAvatar3").GetComponent<CaptureTheFlagHUDAvatarPanel>();
        avatarPanel4 = ReferenceManager.Instance.Find("PlayerAvatar4").GetComponent<CaptureTheFlagHUDAvatarPanel>();
        avatarPanel5 = ReferenceManager.Instance.Find("PlayerAvatar5").GetComponent<CaptureTheFlagHUDAvatarPanel>();
        avatarPanel6 = ReferenceManager.Instance.Find("PlayerAvatar6").GetComponent<CaptureTheFlagHUDAvatarPanel>();
        avatarPanel7 = ReferenceManager.Instance.Find("PlayerAvatar7").GetComponent<CaptureTheFlagHUDAvatarPanel>();
        avatarPanel8 = ReferenceManager.Instance.Find("PlayerAvatar8").GetComponent<CaptureTheFlagHUDAvatarPanel>();

        if (avatarPanel1 == null || avatarPanel2 == null || avatarPanel3 == null || avatarPanel4 == null ||
            avatarPanel5 == null || avatarPanel6 == null || avatarPanel7 == null || avatarPanel8 == null)
        {
            Debug.LogError("Avatar Panels are not properly initialised");
        }
    }

    /// <summary>
    /// Place is 1-based, so place 3 clears avatarPanel3. Values outside 1 to 8 match no case and do
    /// nothing.
    /// </summary>
    private void ClearPlace(int place)
    {
        switch (place)
        {
            case 1:
                // activeInHierarchy is false if the slot or any of its parents is inactive. A slot
                // switched off by DisablePlace is therefore skipped rather than cleared.
                if (avatarPanel1.gameObject.activeInHierarchy)
                {
                    avatarPanel1.Clear();
                }
                break;
            case 2:
                if (avatarPanel2.gameObject.activeInHierarchy)
                {
                    avatarPanel2.Clear();
                }
                break;
            case 3:
                if (avatarPanel3.gameObject.activeInHierarchy)
                {
                    avatarPanel3.Clear();
                }
                break;
            case 4:
                if (avatarPanel4.gameObject.activeInHierarchy)
                {
                    avatarPanel4.Clear();
                }
                break;
            case 5:
                if (avatarPanel5.gameObject.activeInHierarchy)
                {
                    avatarPanel5.Clear();
                }
                break;
            case 6:
                if (avatarPanel6.gameObject.activeInHierarchy)
                {
                    avatarPanel6.Clear();
                }
                break;
            case 7:
                if (avatarPanel7.gameObject.activeInHierarchy)
                {
                    avatarPanel7.Clear();
                }
                break;
            case 8:
                if (avatarPanel8.gameObject.activeInHierarchy)
                {
                    avatarPanel8.Clear();
                }
                break;
        }
    }

    /// <summary>
    /// Uses the same 1-based mapping as ClearPlace. The slot's GameObject is deactivated rather
    /// than cleared, and out-of-range numbers are ignored.
    /// </summary>
    private void DisablePlace(int place)
    {
        switch (place)
        {
            case 1:
                avatarPanel1.gameObject.SetActive(false);
                break;
            case 2:
                avatarPanel2.gameObject.SetActive(false);
                break;
            case 3:
                avatarPanel3.gameObject.SetActive(false);
                break;
            case 4:
                avatarPanel4.gameObject.SetActive(false);
                break;
            case 5:
                avatarPanel5.gameObject.SetActive(false);
                break;
            case 6:
                avatarPanel6.gameObject.SetActive(false);
                break;
            case 7:
                avatarPanel7.gameObject.SetActive(false);
                break;
            case 8:
                avatarPanel8.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// All eight slots are refreshed, including inactive ones, in the fixed order 1 to 8.
    /// </summary>
    public void RefreshBoard()
    {
        avatarPanel1.Refresh();
        avatarPanel2.Refresh();
        avatarPanel3.Refresh();
        avatarPanel4.Refresh();
        avatarPanel5.Refresh();
        avatarPanel6.Refresh();
        avatarPanel7.Refresh();
        avatarPanel8.Refresh();
    }

    /// <summary>
    /// Deactivates only this controller's own GameObject. The slots' fields and contents are left
    /// as they are.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
