/*
 * Tints this object's Image and ProceduralImage with the unlockable's hex colour when the primary
 * colour event is raised, and listens only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class DashboardAgentPrimaryColorEventListener : DashboardAgentStoreEventListenerBase {

    private Image image;
    private ProceduralImage proceduralImage;

    public void Awake() {
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentPrimaryColorEvent");

        image = GetComponent<Image>();
        proceduralImage = GetComponent<ProceduralImage>();
    }

    public void OnEnable() {
        dashBoardAgentStoreEvent.RegisterListener(this);
    }

    public void OnDisable() {
        dashBoardAgentStoreEvent.UnRegisterListener(this);
    }

    void OnApplicationQuit() {
        dashBoardAgentStoreEvent.UnRegisterListener(this);
    }

    public override void EventRaised(Unlockable unlockable) {
        Color color;
        // A '#' is added in front of the stored hex, so "FF0000" parses as red.
        ColorUtility.TryParseHtmlString("#" + unlockable.hex_color, out color);

        // Either component may be missing; each one present gets the same colour.
        if (image != null)
            image.color = color;
        if (proceduralImage != null)
            proceduralImage.color = color;

    }
}
